/*
 * Connects the garage to the app store's billing: Init sets billing up, and its ready callback
 * keeps the prices the store returns for the four coin packs and vehicle 13 in storeProduct. A
 * paid purchase of the vehicle unlocks car 13 in the garage, any other paid SKU goes to
 * GarageManager.UpdatePurchase, and an unpaid answer is only logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreProduct {
	public string sku;
	public string price;
}

public class AndroidPaymentManager : MonoBehaviour {
	private static AndroidPaymentManager _instance = null;

	public static AndroidPaymentManager instance
	{
		get
		{
			if (_instance == null) {
				GameObject managerObject = new GameObject ("AndroidPaymentManager");
				_instance = managerObject.AddComponent<AndroidPaymentManager> ();
			}
			return _instance;
		}
	}

	// The coin packs and vehicle 13, as GarageManager names them.
	const string VEHICLE_SKU = "com.sylanor.miniracingadventures.minifj";
	readonly string[] SKUS = new string[] {
		"com.sylanor.miniracingadventures.10000coins",
		"com.sylanor.miniracingadventures.60000coins",
		"com.sylanor.miniracingadventures.150000coins",
		"com.sylanor.miniracingadventures.500000coins",
		VEHICLE_SKU
	};

	public bool isInited = false;
	public List<StoreProduct> storeProduct = new List<StoreProduct> ();

	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}

	public void Init ()
	{
		Debug.Log ("Init Payment");
		AppStoreBilling.Setup (OnReady);
	}

	void OnReady ()
	{
		Debug.Log ("Payment Ready");
		isInited = true;
		// Clearing first makes a repeated ready callback rebuild the list instead of appending
		// duplicates; only SKUs the store prices are kept, in SKUS order.
		storeProduct.Clear ();
		Dictionary<string, string> prices = AppStoreBilling.QueryProducts (SKUS);
		foreach (string sku in SKUS) {
			if (prices.ContainsKey (sku)) {
				StoreProduct prod = new StoreProduct ();
				prod.sku = sku;
				prod.price = prices[sku];
				storeProduct.Add (prod);
			}
		}
		// Outside the garage the products just wait in storeProduct.
		if (Application.loadedLevelName == "Garage") {
			GarageManager.instance.LoadProducts ();
		}
	}

	public void purchase (string sku)
	{
		Debug.Log ("Purchase : " + sku);
		AppStoreBilling.Purchase (sku, OnPurchase);
	}

	void OnPurchase (string sku, bool paid)
	{
		Debug.Log ((paid ? "Purchase Paid : " : "Purchase Failed : ") + sku);
		if (!paid) {
			return;
		}
		if (sku == VEHICLE_SKU) {
			GarageManager.instance.UnlockCar ((VehicleType)13);
		} else {
			GarageManager.instance.UpdatePurchase (sku);
		}
	}
}
