/*
 * Connects the game to in-app billing through OpenIAB. Start maps five internal product ids to
 * store ids and then initializes the plugin. Once billing is reported supported, the inventory is
 * queried and each product's price goes to ResourceLoader. A successful purchase grants mana,
 * unlimited mana or ad removal through Statistics, and the three hint packs are consumed. Both
 * purchase callbacks set GameController.previous_buy back to true. Handlers are attached in
 * OnEnable and detached in OnDisable, so a disabled object receives no events.
 */
using UnityEngine;
using System.Collections.Generic;
using OnePF;

public class DoodleOpenIABManager : MonoBehaviour
{
	public const string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	public const string HINT3 = "3hints";
	public const string HINT7 = "7hints";
	public const string HINT20 = "20hints";
	public const string UNLMANA = "unlmana";
	public const string DISABLEADS = "disableads";
	/// <summary>
	/// Set in Start, and used by both the inventory query and the price loop.
	/// </summary>
	string[] skus;
	
	void OnEnable()
	{
		OpenIAB.enableDebugLogging(true);
		OpenIABEventManager.purchaseSucceededEvent += HandlepurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += HandlepurchaseFailedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += HandlequeryInventorySucceededEvent; 
		OpenIABEventManager.queryInventoryFailedEvent += HandlequeryInventoryFailedEvent; 
		OpenIABEventManager.consumePurchaseSucceededEvent += HandleconsumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += HandleconsumePurchaseFailedEvent;
		OpenIABEventManager.billingSupportedEvent += HandlebillingSupportedEvent;
	
	}

	void HandleconsumePurchaseFailedEvent (string obj)
	{
		Debug.Log(obj);
	}

	void HandleconsumePurchaseSucceededEvent (Purchase obj)
	{
		Debug.Log(obj.AppstoreName + " succesfully consumed");
	}

	void HandlebillingSupportedEvent ()
	{
		// Prices are requested only after the plugin confirms billing support, because InitOptions
		// turns off the startup inventory check.
		GetPrices();
	}

	void HandlequeryInventoryFailedEvent (string obj)
	{
		Debug.Log("InventoryFailed because: " + obj);
	}

	void HandlequeryInventorySucceededEvent (Inventory obj)
	{
		Debug.Log("Inventory sucess!!");
		List<Purchase> purchases = obj.GetAllPurchases();
		
		foreach (string inapp_id in skus)
		{
			// Each of the five ids is paired with the price the store reported for it.
			ResourceLoader.Instance.PriceAdd(inapp_id, obj.GetSkuDetails(inapp_id).Price);
		}
	}

	void OnDisable()
	{
		OpenIABEventManager.purchaseSucceededEvent -= HandlepurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= HandlepurchaseFailedEvent; 
		OpenIABEventManager.queryInventorySucceededEvent -= HandlequeryInventorySucceededEvent; 
		OpenIABEventManager.queryInventoryFailedEvent -= HandlequeryInventoryFailedEvent; 
		OpenIABEventManager.consumePurchaseSucceededEvent -= HandleconsumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= HandleconsumePurchaseFailedEvent;
		OpenIABEventManager.billingSupportedEvent -= HandlebillingSupportedEvent;
	}
	
	void HandlepurchaseFailedEvent (int arg1, string arg2)
	{
		// Resetting the flag lets GameController accept the next market tap even though nothing
		// was bought.
		GameController.Instance.previous_buy = true;
		Debug.Log("Purchase failed " + arg2 + " " + arg1);
	}
	
	void HandlepurchaseSucceededEvent (Purchase purchase)
	{
		GameController.Instance.previous_buy = true;
		// Hint packs add mana and are consumed so they can be bought again. Unlimited mana and ad
		// removal are not consumed, so the store keeps them owned.
		switch (purchase.Sku)
		{
		case HINT3:
			Statistics.Instance.AddMana(3);
			OpenIAB.consumeProduct(purchase);
			break;
		
		case HINT7:
			Statistics.Instance.AddMana(7);
			OpenIAB.consumeProduct(purchase);
			break;
			
		case HINT20:
			Statistics.Instance.AddMana(20);
			OpenIAB.consumeProduct(purchase);
			break;
			
		case UNLMANA:
			Statistics.Instance.UnlMana();
			break;
			
		case DISABLEADS:
			Statistics.Instance.DisableAds();
			break;
		}
	}
	
	void Start()
	{
		skus = new string[]{HINT3, HINT7, HINT20, UNLMANA, DISABLEADS};
		// Keeps the billing object and its event subscriptions alive across scene loads.
		DontDestroyOnLoad(this.gameObject );
		// Mapping runs before InitOptions, so the store-specific ids are registered before the
		// plugin starts.
		MapPurchase();		
		InitOptions();
		
	}

	public void GetPrices()
	{
		OpenIAB.queryInventory(skus);
	}
	
	void MapPurchase()
	{
		// On both stores, each internal id maps to the same external id string.
		OpenIAB.mapSku(HINT3, OpenIAB_iOS.STORE, "com.minevex.escapefromalcatraz.3hints");
		OpenIAB.mapSku(HINT7, OpenIAB_iOS.STORE, "com.minevex.escapefromalcatraz.7hints");
		OpenIAB.mapSku(HINT20, OpenIAB_iOS.STORE, "com.minevex.escapefromalcatraz.20hints");
		OpenIAB.mapSku(UNLMANA, OpenIAB_iOS.STORE, "com.minevex.escapefromalcatraz.infenergy");
		OpenIAB.mapSku(DISABLEADS, OpenIAB_iOS.STORE, "com.minevex.escapefromalcatraz.purchase");
		
		OpenIAB.mapSku(HINT3, OpenIAB_Android.STORE_GOOGLE, "com.minevex.escapefromalcatraz.3hints");
		OpenIAB.mapSku(HINT7, OpenIAB_Android.STORE_GOOGLE, "com.minevex.escapefromalcatraz.7hints");
		OpenIAB.mapSku(HINT20, OpenIAB_Android.STORE_GOOGLE, "com.minevex.escapefromalcatraz.20hints");
		OpenIAB.mapSku(UNLMANA, OpenIAB_Android.STORE_GOOGLE, "com.minevex.escapefromalcatraz.infenergy");
		OpenIAB.mapSku(DISABLEADS, OpenIAB_Android.STORE_GOOGLE, "com.minevex.escapefromalcatraz.purchase");
	}
	
	void InitOptions()
	{
		Options opt = new Options();
		opt.checkInventory = false;
		// Stores are searched by installer, and a public key is registered for Google Play only.
		opt.storeSearchStrategy = SearchStrategy.INSTALLER;
		opt.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, publicKey);
		opt.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
		OpenIAB.init(opt);
	}
	
	private static Dictionary<string, int> bh;
	
}
