/*
 * Drives the game with scripted GameRun commands to test the garage's shop: its panels and price
 * labels, purchases that fail unless UnityPurchasing approves the next one, and what each approved
 * pack gives. Results are read from PlayerManager cash and M2HIAP boost hours, and again after a
 * restart on the same prefs file. Boost expiry is set up by writing boost end times and the
 * highest seen time into fresh prefs before boot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The shop from the garage, the store behind it (unpaid unless a test approves), and the boost rules.</summary>
public class ShopTests
{
	static PlayerManager PM { get { return PlayerManager.SP; } }
	/// <summary>
	/// Whole seconds of local time: a tick is 100 ns, so dividing by 10,000,000 gives seconds since
	/// year 1. This is the same scale as the times written to bID0, bID1 and highestTime below.
	/// </summary>
	static long Now { get { return DateTime.Now.Ticks / 10000000; } }

	[Fact]
	public void ShopOpensOnTheCashPageWithItsPricesAndSwitchesPages()
	{
		GarageTests.ToGarage("Android");
		GameRun.Do("press OnPress_Shop");
		Assert.True(ShopGUI.SP.isVisible);
		Assert.True(ShopGUI.SP.cashPanel.gameObject.activeSelf);
		// The starting cash of 15000 is shown with a thousands separator.
		Assert.Equal("15,000", ShopGUI.SP.cashText.text);
		Assert.StartsWith("0.99", Shop.SP.cashPrizes[0].text);
		Assert.StartsWith("99.99", Shop.SP.cashPrizes[6].text);
		Assert.Equal("$45,000", Shop.SP.cashAmounts[0].text);
		Assert.Equal("$7,500,000", Shop.SP.cashAmounts[6].text);
		Assert.Equal("%30 FREE", Shop.SP.freeLabels[6].text);
		Assert.StartsWith("0.00", Shop.SP.BundleWeekPrizeLabel.text);
		GameRun.Do("press OnPress_Boosters");
		Assert.True(ShopGUI.SP.boosterPanel.gameObject.activeSelf);
		Assert.False(ShopGUI.SP.cashPanel.gameObject.activeSelf);
		GameRun.Do("press OnPress_Bundles");
		Assert.Equal(ShopGUI.PanelState.bundles, ShopGUI.SP.panelState);
		GameRun.Do("press OnPress_Cash");
		Assert.True(ShopGUI.SP.cashPanel.gameObject.activeSelf);
		GameRun.Do("press OnPress_CloseShop", "wait 1");
		Assert.False(ShopGUI.SP.isVisible);

		// A Steam build has no shop.
		GarageTests.ToGarage();
		GameRun.Do("press OnPress_Shop");
		Assert.False(ShopGUI.SP.isVisible);
	}

	[Fact]
	public void EveryPurchaseFailsUnpaid()
	{
		GarageTests.ToGarage("Android");
		GameRun.Do("press OnPress_Shop");
		foreach (string pack in new[] { "CashTier1", "CashTier7", "CashBoostDay", "XPBoostWeek", "DayBundle", "WeekBundle" })
		{
			GameRun.Do("press OnPress_" + pack);
			Assert.Equal("Purchase failed", GUIUtils.SP.titleLabel.text);
			// With no approval queued, the store declines each pack, and the popup must be
			// dismissed before the next press.
			Assert.Equal("The purchase could not be completed: PaymentDeclined", GUIUtils.SP.textLabel.text);
			GameRun.Do("press PopupOKPressed");
		}
		// Declined purchases leave cash at the start value and no boost or ad removal.
		Assert.Equal(15000, PM.GetCash());
		Assert.False(M2HIAP.IsCashBoostActive() || M2HIAP.IsXPBoostActive() || M2HIAP.hasBoughtAdRemove);
	}

	[Fact]
	public void ApprovedPurchasesGiveTheirPackAndTheMenuShowsTheBoosts()
	{
		string prefs = GarageTests.ToGarage("Android");
		GameRun.Do("press OnPress_Shop");
		Buy("CashTier2");
		// CashTier2 adds 100500 to the starting 15000.
		Assert.Equal(15000 + 100500, PM.GetCash());
		Assert.Equal("Purchase successful", GUIUtils.SP.titleLabel.text);
		Assert.Equal("115,500", ShopGUI.SP.cashText.text);
		Buy("CashBoostDay");
		// A cash boost gives hours, not cash.
		Assert.Equal(115500, PM.GetCash());
		Assert.Equal(24, M2HIAP.CashBoostHoursLeft());
		Assert.Equal(0, M2HIAP.XPBoostHoursLeft());
		Buy("XPBoostWeek");
		Assert.Equal(168, M2HIAP.XPBoostHoursLeft());
		// The bundle's cash is doubled by the cash boost already running.
		Buy("DayBundle");
		Assert.Equal(115500 + 400000, PM.GetCash());
		// The bundle adds 24 hours to each boost: 24+24 = 48 cash hours and 168+24 = 192 XP hours.
		Assert.Equal(48, M2HIAP.CashBoostHoursLeft());
		Assert.Equal(192, M2HIAP.XPBoostHoursLeft());
		Assert.True(M2HIAP.hasBoughtAdRemove);
		GameRun.Do("press OnPress_BackToMain", "wait 2");
		// 192 hours shows as 8 days 0 hours, and 48 hours as 2 days 0 hours.
		Assert.Equal("XP boost active: 8 days 0 hours\nCash boost active: 2 days 0 hours\n", MainMenuGUI.SP.boostStatusLabel.text);
		GameRun.Do("quit");
		// Restarting on the same prefs file checks that the cash and boost time were saved.
		GameRun.ToMainMenu("Android", prefs);
		Assert.Equal(515500, PM.GetCash());
		Assert.Equal(48, M2HIAP.CashBoostHoursLeft());
	}

	static void Buy(string pack)
	{
		// The approval covers only the next purchase, so it is queued before every press.
		UnityPurchasing.TestApproveNextPurchase();
		GameRun.Do("press OnPress_" + pack);
	}

	[Fact]
	public void BoostsEndWhenTheirTimeRunsOutOrTheClockWasSetBack()
	{
		// The three cases are: a cash boost ending in 5 hours; one that ended 10 seconds ago; and
		// one ending in 5 hours while highestTime is an hour ahead of now, which reads as a clock
		// set back.
		foreach (var (cashUntil, highest, hours) in new[] { (Now + 5 * 3600, 0L, 5), (Now - 10, 0L, 0), (Now + 5 * 3600, Now + 3600, 0) })
		{
			Boot.Setup("Android", GameRun.NewPrefsFile());
			// bID0 holds the cash boost's end time and bID1 the XP boost's end, here 48 hours
			// ahead.
			PlayerPrefs.SetString("bID0", cashUntil.ToString());
			PlayerPrefs.SetString("bID1", (Now + 48 * 3600).ToString());
			PlayerPrefs.SetString("highestTime", highest.ToString());
			List<string> log = new List<string>();
			Application.logMessageReceived += (m, s, t) => log.Add(m);
			Boot.Start();
			GameRun.Do("wait 15");
			Assert.Equal(hours, M2HIAP.CashBoostHoursLeft());
			Assert.Equal(hours > 0, MainMenuGUI.SP.boostStatusLabel.text.Contains("Cash boost active: 0 days 5 hours"));
			// An ended or reset cash boost is stored as "-1".
			if (hours == 0) Assert.Equal("-1", PlayerPrefs.GetString("bID0"));
			// A clock set back (an earlier time than one already seen) takes every boost away.
			Assert.Equal(highest != 0, log.Contains("Boost cheater, reset boosts."));
			Assert.Equal(highest == 0 ? 48 : 0, M2HIAP.XPBoostHoursLeft());
			// After boot, the saved highestTime never drops below the one given and is at least
			// about the current time, with 60 s of slack.
			Assert.InRange(long.Parse(PlayerPrefs.GetString("highestTime")), Math.Max(highest, Now - 60), long.MaxValue);
		}
	}
}
