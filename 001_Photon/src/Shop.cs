/*
 * Fills the shop's price and reward labels from M2HIAP and starts purchases from the shop buttons.
 * SetCash runs in Awake and again on every OpenShop, so the labels follow the latest IAP prices.
 * Each button handler maps to a fixed product index: 0 to 6 are cash tiers, 7 and 8 cash boosts, 9
 * and 10 XP boosts, and 11 and 12 bundles.
 */
using UnityEngine;
public class Shop : MonoBehaviour {

	public static Shop SP;

	//Cash menu stuffs
	public int[] cashGainTier;
	public UILabel[] cashAmounts;
	public float[] cashPrizeTier;
	public UILabel[] cashPrizes;

	//free for 'big' cash buys
	public int[] percentageFree;
	public UILabel[] freeLabels;

	//Boosters
	public float xpBoostDayPrize;
	public float xpBoostWeekPrize;
	public float CashBoostDayPrize;
	public float CashBoostWeekPrize;
	// Booster bundles
	public float BundleDayPrize;
	public float BundleWeekPrize;
 	// Booster menu	
	public UILabel xpBoostDayPrizeLabel, xpBoostWeekPrizeLabel;
	public UILabel CashBoostDayPrizeLabel, CashBoostWeekPrizeLabel;
	public UILabel BundleDayPrizeLabel, BundleWeekPrizeLabel;


	void Awake(){
		SP = this;
		SetCash();
	}

	public void SetCash() {
		// A non-positive first price is taken as prices not yet set, so the inspector tiers fill
		// slots 0 to 6 before everything is read back. cashPrizeTier and cashGainTier need at
		// least seven entries.
		if (M2HIAP.SP.IAPprices[0] <= 0){
			for (int t=0;t<=6;t++){
				M2HIAP.SP.IAPprices[t] = cashPrizeTier[t];
			}
		}
		for (int t=0;t<=6;t++){
			cashPrizeTier[t] = M2HIAP.SP.IAPprices[t];
			cashGainTier[t] = M2HIAP.SP.GetCreditsForProduct(t);
		}
		CashBoostDayPrize = M2HIAP.SP.IAPprices[7];
		CashBoostWeekPrize = M2HIAP.SP.IAPprices[8];
		xpBoostDayPrize = M2HIAP.SP.IAPprices[9];
		xpBoostWeekPrize = M2HIAP.SP.IAPprices[10];
		BundleDayPrize = M2HIAP.SP.IAPprices[11];
		BundleWeekPrize = M2HIAP.SP.IAPprices[12];

		//Cash
		for (int q=0;q<cashPrizeTier.Length;q++){		
			// N2 gives two decimals with group separators, e.g. 4.99 followed by the currency from
			// M2HIAP. cashPrizes needs one label per tier.
			cashPrizes[q].text = cashPrizeTier[q].ToString("N2") + " " + M2HIAP.SP.IAPCurrency;
		}
		for(int q = 0; q < cashGainTier.Length; q++) {
			// N0 drops decimals, e.g. 25000 becomes $25,000 in an English culture.
			cashAmounts[q].text = "$" + (cashGainTier[q]).ToString("N0");
		}

		//free cash for certain packs?
		for (int i=0;i<percentageFree.Length;i++){
			// Keys are one-based, e.g. index 0 reads iap_cash_1_perc_free. The default of -1 keeps
			// the inspector value.
			int p = OnlineSettings.GetInt("iap_cash_"+(i+1)+"_perc_free", -1, true);
			if (p >= 0){
				percentageFree[i] = p;
			}
			// A label is written only for a non-zero percentage, e.g. 20 gives "%20 FREE", so a
			// label set earlier is not cleared when the value later becomes 0.
			if (percentageFree[i] != 0){
				freeLabels[i].text = "%" + percentageFree[i] + " FREE";
			}
		}

		//Boosters
		CashBoostDayPrizeLabel.text = CashBoostDayPrize.ToString("N2") + " " + M2HIAP.SP.IAPCurrency;
		CashBoostWeekPrizeLabel.text = CashBoostWeekPrize.ToString("N2") + " " + M2HIAP.SP.IAPCurrency;
		xpBoostDayPrizeLabel.text = xpBoostDayPrize.ToString("N2") + " " + M2HIAP.SP.IAPCurrency;
		xpBoostWeekPrizeLabel.text = xpBoostWeekPrize.ToString("N2") + " " + M2HIAP.SP.IAPCurrency;
		//Bundle
		BundleDayPrizeLabel.text = BundleDayPrize.ToString("N2") + " " + M2HIAP.SP.IAPCurrency;
		BundleWeekPrizeLabel.text = BundleWeekPrize.ToString("N2") + " " + M2HIAP.SP.IAPCurrency;
	}

	public void OpenShop(){
		// Does nothing in builds without a shop; otherwise prices are refreshed before the window
		// opens.
		if (!GameUtils.HasShop()){
			return;
		}

		SetCash();
		ShopGUI.SP.OpenShopWindow();
	}
	public void CloseShop(){
		ShopGUI.SP.CloseShopWindow();
	}

	//shop Menu buttons
	void OnPress_CloseShop(){ CloseShop();}

	void OnPress_Boosters(){
		ShopGUI.SP.SwitchPanel(ShopGUI.PanelState.booster);
	}

	void OnPress_Cash(){
		ShopGUI.SP.SwitchPanel(ShopGUI.PanelState.cash);
	}
	void OnPress_Bundles() {
		ShopGUI.SP.SwitchPanel(ShopGUI.PanelState.bundles);
	}

	/// <summary>
	/// Tier buttons 1 to 7 buy products 0 to 6 in order.
	/// </summary>
	void OnPress_CashTier1(){
		M2HIAP.BuyPack(0);
	}
	void OnPress_CashTier2(){
		M2HIAP.BuyPack(1);
	}
	void OnPress_CashTier3(){
		M2HIAP.BuyPack(2);
	}
	void OnPress_CashTier4(){
		M2HIAP.BuyPack(3);
	}
	void OnPress_CashTier5(){
		M2HIAP.BuyPack(4);
	}
	void OnPress_CashTier6(){
		M2HIAP.BuyPack(5);
	}
	void OnPress_CashTier7(){
		M2HIAP.BuyPack(6);
	}
	void OnPress_EarnFreeCredits() {
		FreeCreditsGUI.SP.OpenFreeCredits();
	}

	void OnPress_CashBoostDay(){
		M2HIAP.BuyPack(7);
	}
	void OnPress_CashBoostWeek(){
		M2HIAP.BuyPack(8);
	}
	void OnPress_XPBoostDay(){
		M2HIAP.BuyPack(9);
	}
	void OnPress_XPBoostWeek(){
		M2HIAP.BuyPack(10);
	}
	//booster bundles
	void OnPress_DayBundle(){
		M2HIAP.BuyPack(11);
	}
 	void OnPress_WeekBundle(){
		M2HIAP.BuyPack(12);
	}

}
