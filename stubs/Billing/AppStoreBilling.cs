// Stand-in for the app store's billing service: products priced by the host (the store console); every purchase
// is answered unpaid unless a test's own call approved the next one.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppStoreBilling {
	static Dictionary<string, string> prices = new Dictionary<string, string>();
	static bool approveNext;

	static AppStoreBilling() {
		Engine.booted += () => {
			approveNext = false;
			prices.Clear();
		};
	}

	public static void Setup(Action onReady) {
		Debug.Log("Billing: set up");
		if (onReady != null)
			onReady();
	}

	public static Dictionary<string, string> QueryProducts(string[] skus) {
		Dictionary<string, string> found = skus.Where(prices.ContainsKey).ToDictionary(s => s, s => prices[s]);
		Debug.Log("Billing: products " + string.Join(", ", found.Select(p => p.Key + " " + p.Value)));
		return found;
	}

	public static void Purchase(string sku, Action<string, bool> onResult) {
		bool paid = approveNext;
		approveNext = false;
		Debug.Log("Billing: purchase " + sku + (paid ? " paid" : " not paid"));
		onResult(sku, paid);
	}

	public static void ApproveNextPurchaseForTest() {
		approveNext = true;
		Debug.Log("Billing: the next purchase is approved by the test");
	}

	public static void SetPrice(string sku, string price) { prices[sku] = price; }
}
