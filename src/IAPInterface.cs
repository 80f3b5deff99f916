using UnityEngine;
using System;
using System.Collections.Generic;

public enum IAPProductType { kIAPProductPowerup, kIAPProductPaywall }

/// <summary>
/// In-app purchase wrapper over the store's billing service. The product list asked from the store
/// holds every product of the powerup and in-app configs, with the configured price; store product
/// ids are "com.garvitra.zalretra." followed by the config's product_id.
/// </summary>
public class IAPInterface : MonoBehaviour
{
	const string kPurchasePrefix = "com.garvitra.zalretra.";

	static IAPInterface s_globalRef = null;

	// Store price text by product id; null until the store has answered.
	Dictionary<string, string> mProductPrices = null;

	void Awake()
	{
		s_globalRef = this;
	}

	void Start()
	{
		FetchProductPriceList();
	}

	public static IAPInterface SharedInstance()
	{
		if (s_globalRef == null)
		{
			GameObject go = InterfaceUtility.GetInterfaceUtilityParent();
			GameObject cs = new GameObject("IAPInterface");
			cs.transform.parent = go.transform;
			s_globalRef = cs.AddComponent<IAPInterface>();
		}

		return s_globalRef;
	}

	void FetchProductPriceList()
	{
		Zalretra.GameEngine.CIGameEngine engine = Zalretra.GameEngine.CIGameEngine.Instance();
		Dictionary<string, object> products = new Dictionary<string, object>();
		foreach (Dictionary<string, object> config in new Dictionary<string, object>[] { engine.mPowerUpDetails, engine.mInAppDetails })
		{
			foreach (object list in config.Values)
			{
				if (list is List<object>)
				{
					foreach (object item in (List<object>)list)
					{
						Dictionary<string, object> product = item as Dictionary<string, object>;
						if (product != null && product.ContainsKey("product_id") && product.ContainsKey("price"))
							products[kPurchasePrefix + product["product_id"]] = product["price"];
					}
				}
			}
		}
		BillingStore.RequestProductData(products, delegate(Dictionary<string, string> productPrices) {
			mProductPrices = productPrices;
		});
	}

	public bool isProductPriceListFetched()
	{
		return mProductPrices != null;
	}

	/// <summary>
	/// The price text of a product in the fetched list, or null when the list has not arrived or
	/// does not hold the product.
	/// </summary>
	public string GetPriceForProductInProductList(string productId)
	{
		string price = null;
		if (mProductPrices != null)
			mProductPrices.TryGetValue(productId, out price);
		return price;
	}

	/// <summary>
	/// Calls back before returning, with the price text, or null when the store has no price for
	/// the product. The list is fetched first if it has not been.
	/// </summary>
	public void GetPriceForProduct(string productId, Action<string> completionHandler)
	{
		if (mProductPrices == null)
			FetchProductPriceList();
		completionHandler(GetPriceForProductInProductList(productId));
	}

	public void PurchaseProduct(string productId, int quantity, Action<bool, string> completionHandler, CashPackType cashPackType)
	{
		DebugUtility.Log("IAP purchase " + productId + " x" + quantity);
		BillingStore.PurchaseProduct(productId, quantity, completionHandler);
	}
}
