// Stand-in for the app store's billing service behind the game's IAPInterface: no store here.
// The product list answers each product with the price the game's own config gives it, formatted
// as a price; every purchase answers unpaid. Only a test's own call to SetNextPurchasePaid(true)
// makes the next purchase answer paid; nothing else sets it.
using System;
using System.Collections.Generic;
using System.Globalization;

public static class BillingStore
{
	static bool sNextPurchasePaid = false;

	/// <summary>For tests only: the next purchase answers paid (true) or unpaid (false).</summary>
	public static void SetNextPurchasePaid(bool paid)
	{
		sNextPurchasePaid = paid;
	}

	/// <summary>Answers at once with a formatted price for every product whose price is a number.</summary>
	public static void RequestProductData(Dictionary<string, object> productPrices, Action<Dictionary<string, string>> onProductList)
	{
		Dictionary<string, string> productList = new Dictionary<string, string>();
		foreach (KeyValuePair<string, object> product in productPrices)
		{
			decimal price;
			if (decimal.TryParse(Convert.ToString(product.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out price))
				productList[product.Key] = price.ToString("$0.00", CultureInfo.InvariantCulture);
		}
		onProductList(productList);
	}

	public static void PurchaseProduct(string productId, int quantity, Action<bool, string> onFinished)
	{
		bool paid = sNextPurchasePaid;
		sNextPurchasePaid = false;
		UnityEngine.Debug.Log("Store: purchase of " + quantity + " x " + productId + (paid ? " paid (test)" : " not paid"));
		onFinished(paid, paid ? "test-transaction-" + Guid.NewGuid().ToString("N") : null);
	}
}
