/*
 * Sets up Unity IAP consumable products and grants their rewards when the store reports a
 * purchase. Awake registers itself as SP, builds products (product id to cash amount), copies its
 * keys into IAPNames, whose order gives each product's index, and starts store initialization.
 * OnInitialized keeps the controller and fills prices by index, so BuyPack and BuyProductID need
 * it to have run first. ProcessPurchase hands each new transaction to BoughtProduct, which grants
 * cash, timed cash or XP boosts kept in PlayerPrefs as seconds, or a shady-dealer win, chosen by
 * product index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class M2HIAP : MonoBehaviour, IStoreListener {

	public  static M2HIAP SP;
	
	void Awake () {
		SP = this;
		products = new Dictionary<string, int>();

		// BoughtProduct's index checks assume IAPNames follows this insertion order: 0-6 cash
		// packs, 7-10 boosts, 11-12 bundles, 13 the sabotage item.
		products.Add (SetCase("CD2cash1"),OnlineSettings.GetInt("CD2cash1",45000,true));
		products.Add (SetCase("CD2cash2"),OnlineSettings.GetInt("CD2cash2",100500,true));
		products.Add (SetCase("CD2cash3"),OnlineSettings.GetInt("CD2cash3",300000,true));
		products.Add (SetCase("CD2cash4"),OnlineSettings.GetInt("CD2cash4",750000,true));
		products.Add (SetCase("CD2cash5"),OnlineSettings.GetInt("CD2cash5",1650000,true));
		products.Add (SetCase("CD2cash6"),OnlineSettings.GetInt("CD2cash6",4500000,true));
		products.Add (SetCase("CD2cash7"),OnlineSettings.GetInt("CD2cash7",7500000,true));
		// Boosts give no cash; their reward is the boost time BoughtProduct adds.
		products.Add (SetCase("CD2boostcashday"),0);
		products.Add (SetCase("CD2boostcashweek"),0);
		products.Add (SetCase("CD2boostxpday"),0);
		products.Add (SetCase("CD2boostxpweek"),0);
		products.Add (SetCase("CD2bundleday"),OnlineSettings.GetInt("CD2bundleday",200000,true));
		products.Add (SetCase("CD2bundleweek"),OnlineSettings.GetInt("CD2bundleweek",1000000,true));
		products.Add (SetCase("CD2sabotageshady"),0);
		
		IAPNames = new List<string>(products.Keys).ToArray();
		
		// Entries stay 0 until OnInitialized writes each product's price at its index.
		IAPprices = new float[IAPNames.Length];
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (string id in IAPNames) builder.AddProduct(id, ProductType.Consumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public static bool hasBoughtAdRemove {
		get {
			return PlayerPrefs.GetInt("MadeAnyPayment",0) == 1;
		}
	}

	public string IAPCurrency = "USD";
	public float[] IAPprices = new float[14];//CD2ADITEMS+1
	public static string[] IAPNames = new string[14];//CD2ADITEMS+1

	public static bool googleIABEnabled = false;
	public static bool canBuyCredits {
		get {
			return (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor  || (GameUtils.buildSettings.IsGooglePlay() && googleIABEnabled));
		}
	}
	/// <summary>
	/// On the macOS player ids get a MAC suffix and boost ids an extra 3, e.g. CD2boostxpday
	/// becomes CD2boostxpdayMAC3; other platforms keep the key.
	/// </summary>
	private string SetCase(string key) {
		if(Application.platform == RuntimePlatform.OSXPlayer) {
			key += "MAC";
			if(key.Contains("boost")) {
				key += "3";
			}
		}
		return key;
	}
	/// <summary>
	/// Case-insensitive linear search; an unknown name logs an error and yields 0, the first cash
	/// pack's index.
	/// </summary>
	public static int GetIAPNumberByName(string pname) {
		int num = 0;
		foreach(string name in M2HIAP.IAPNames) {
			if (name.ToLower () == pname.ToLower ())
				return num;
			num++;
		}
		Debug.LogError ("COULD NOT FIND IAP FOR " + pname);
		return 0;
	}

	private static string lastPurchaseAttempt = "";
	private static int lastPurchaseIDAttempt = -1;
	/// <summary>
	/// buyPack must be a valid IAPNames index, and controller is null until OnInitialized runs.
	/// </summary>
	public static void BuyPack(int buyPack) {
		lastPurchaseAttempt = M2HIAP.IAPNames [buyPack];
		lastPurchaseIDAttempt = buyPack;

		controller.InitiatePurchase(lastPurchaseAttempt); 

		M2HMobileAds.SP.TrackEvent("BuyPack",new Dictionary<string,string>(1){{"Item",lastPurchaseAttempt}});//track log
	}
	public int GetCreditsForProduct(int nr) {
		return products[IAPNames[nr]];
	}
	public static void BoughtProduct(string productIdentifier) {
		int a = GetIAPNumberByName (productIdentifier);
		
		// Sets the flag that hasBoughtAdRemove reads, for every product except the sabotage item.
		if(productIdentifier != "CD2sabotageshady" && a != 13) {
			PlayerPrefs.SetInt("MadeAnyPayment",1);
		}
		// This lookup is case-sensitive, unlike the index lookup above, so only an exact id grants
		// cash.
		if(!SP.products.ContainsKey(productIdentifier)) {
			Debug.LogError("M2HIAP error, we dont have product:" + productIdentifier);
			return;
		}
		int amt = SP.products[productIdentifier];
		// Boosts and the sabotage item map to 0, so they skip the cash grant and save.
		if(amt > 0) {
			PlayerManager.SP.GiveCash(amt);
			PlayerManager.SP.SaveInfo();
		}
		if(a != 13) {
			GUIUtils.SP.ShowPopup(Language.Get("PURCHASE_SUC","Shop"),Language.Get("PURCHASE_SUC3","Shop"),Language.Get("POPUP_UNDERSTOOD","MainMenu"));
		}

		// 7/8 are day/week cash boosts, 9/10 day/week XP boosts, 11/12 bundles add both for 1 or 7
		// days.
		if(a == 7){AddCashBoostTime(1);}
		if(a == 8){AddCashBoostTime(7);}
		if(a == 9){AddXPBoostTime(1);}
		if(a == 10){AddXPBoostTime(7);}
		if(a == 11){AddCashBoostTime(1);AddXPBoostTime(1);}
		if(a == 12){AddCashBoostTime(7);AddXPBoostTime(7);}
		// The sabotage item shows its own popup in place of the generic one skipped above.
		if(a == 13) {
			ShadyDealerStart.shouldWinShadyDealer = true;
			if(ShadyDealer.SP != null) {
				ShadyDealer.SP.willWin = true;
			}
			GUIUtils.SP.ShowPopup(Language.Get("PURCHASE_SUC","Shop"),Language.Get("PURCHASE_SUC2","Shop"),Language.Get("POPUP_UNDERSTOOD","MainMenu"));
		}
	}
	private static void AddCashBoostTime(int days) {
		AddBoostTime(0,days);
	}
	public static bool IsCashBoostActive() {
		return IsBoostActive(0);
	}
	public static int CashBoostHoursLeft() {
		return BoostHoursLeft(0);
	}
	private static void AddXPBoostTime(int days) {
		AddBoostTime(1,days);
	}
	public static bool IsXPBoostActive() {
		return IsBoostActive(1);
	}
	public static int XPBoostHoursLeft() {
		return BoostHoursLeft(1);
	}

	/// <summary>
	/// Boost end times in seconds, index 0 cash and 1 XP; -2 means not yet read from PlayerPrefs,
	/// -1 means no boost.
	/// </summary>
	private static long[] boostUntill = new long[]{-2,-2};
	private static void AddBoostTime(int boost, int days) {
		// Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds.
		long ticksNow = System.DateTime.Now.Ticks/10000000;
		if(boostUntill[boost] == -2) {
			boostUntill[boost] = long.Parse(PlayerPrefs.GetString("bID"+boost,"-1"));
		}
		// Time stacks: an active boost extends from its end, an expired one from now; ending 3600
		// s ahead plus one day gives now+90000.
		long until = boostUntill[boost] > ticksNow ? boostUntill[boost] : ticksNow;
		until += days*3600*24;
		boostUntill[boost] = until;
		
		PlayerPrefs.SetString("bID"+boost,until+"");
	}
	
	private static bool IsBoostActive(int boost) {
		long ticksNow = System.DateTime.Now.Ticks/10000000;
		// This load-time check runs on the first call for each boost: a clock earlier than the
		// stored highest time clears both boosts, and the highest time is raised to now.
		if(boostUntill[boost] == -2) {
			boostUntill[boost] = long.Parse(PlayerPrefs.GetString("bID"+boost,"-1"));
			//cheat prevention
			long highest = long.Parse(PlayerPrefs.GetString("highestTime","0"));
			if(highest != 0 && highest > ticksNow) {//someone went back in time
				Debug.LogError("Boost cheater, reset boosts.");
				boostUntill[0] = -1;
				boostUntill[1] = -1;
				PlayerPrefs.SetString("bID"+0,"-1");
				PlayerPrefs.SetString("bID"+1,"-1");
			}
			if(ticksNow > highest) {
				PlayerPrefs.SetString("highestTime",ticksNow+"");
			}
			// An expired end time is cleared in PlayerPrefs only; the cached value stays and still
			// compares as inactive.
			if(boostUntill[boost] < ticksNow) {
				PlayerPrefs.SetString("bID"+boost,"-1");
			}
		}
		return ticksNow < boostUntill[boost];
	}
	private static int BoostHoursLeft(int boost) {
		if(!IsBoostActive(boost)) {return 0;}
		
		long ticksNow = System.DateTime.Now.Ticks/10000000;
		// Hours round up: 5401 seconds left is 1.5, giving 2.
		return (int)Mathf.Ceil((float)(boostUntill[boost]-ticksNow)/3600);
	}
	
	public static bool doingSpecialOffer = false;
	public static bool CheckSpecialOffer() {
		if(hasBoughtAdRemove){return false;}
		// Both are 1440, so the interval is 1440*60 = 86400 seconds, one day.
		int onHour = 1440;
		int everyHour = onHour;
		long ticksNow = System.DateTime.Now.Ticks/10000000;
		long lastTime = long.Parse(PlayerPrefs.GetString("lastSpecialOffer","0"));
		// While an offer runs the timestamp is refreshed, delaying the next offer a full day.
		if(doingSpecialOffer) {
			PlayerPrefs.SetString("lastSpecialOffer",""+ticksNow);	
			return false;
		}

		if(lastTime < ticksNow-(everyHour*60)) {
			// The first call only records the time, so no offer shows on a first run.
			if(lastTime == 0) {
				PlayerPrefs.SetString("lastSpecialOffer",""+ticksNow);
				//special offer next time!
			}else{
				if(MainMenu.SP != null) {
					// onHour-everyHour is 0, so this stores now; without a MainMenu true is still
					// returned but the timestamp is left unchanged.
					PlayerPrefs.SetString("lastSpecialOffer",""+(ticksNow-((onHour-everyHour)*60)));
					SP.MakeSpecialOffer();
				}
				return true;
			}
		}
		return false;
	}

	public bool MakeSpecialOffer() {
		return false;//dont welcome back
	}
	
	


	
	//IAP STUFF
	public void OnInitializeFailed(InitializationFailureReason error) {
	}
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		// The transaction id is a PlayerPrefs key so each transaction grants once; repeats are
		// still marked Complete without a reward.
		if(PlayerPrefs.GetInt(e.purchasedProduct.transactionID,0) == 0) {
			PlayerPrefs.SetInt(e.purchasedProduct.transactionID,1);
			BoughtProduct (e.purchasedProduct.definition.id);
		}
		return PurchaseProcessingResult.Complete;
	}
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
		// Restores normal game speed after a failed purchase.
		Time.timeScale = 1;
		if(p != PurchaseFailureReason.UserCancelled) {
			GUIUtils.SP.ShowPopup(Language.Get("PURCHASE_FAILED","Shop"),Language.Get("PURCHASE_FAILED2","Shop") + ": " + p,Language.Get("POPUP_UNDERSTOOD","MainMenu"));
		}
		Debug.Log ("purchase failed with error: " + p + " for product " + i);
	}
	
	
	public void OnInitialized(IStoreController cont, IExtensionProvider extensions) {
		controller = cont;
		this.extensions = extensions;
		
		foreach(Product product in controller.products.all) {
			int id = GetIAPNumberByName(product.definition.id);
			Debug.Log(SP.IAPprices.Length + " get " + id + " for " + product.definition.id);
			// Prices go to each product's IAPNames index; the currency ends up being the last
			// product's.
			SP.IAPprices[id] = (float)product.metadata.localizedPrice;
			SP.IAPCurrency = product.metadata.isoCurrencyCode;
		}

		if(Shop.SP != null) {
			Shop.SP.SetCash();
		}
	}
	/// <summary>
	/// Static so the static buy methods can reach it; null until OnInitialized.
	/// </summary>
	private static IStoreController controller;
	private IExtensionProvider extensions;
	public static void BuyProductID(string productId) {
		controller.InitiatePurchase(productId);
	}
	
	public Dictionary<string, int> products;

	public void RestoreIOSTransactions() {
    }
}
