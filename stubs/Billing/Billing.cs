// Stand-in for the Android and iOS store plug-in (UnionAssets.FLE events): the Android store answers on a later frame, as its events come back from Java, and every purchase unpaid.
using System;
using System.Collections.Generic;
using UnionAssets.FLE;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public object data;
		public CEvent(object data) { this.data = data; }
	}

	public delegate void DataEventHandlerFunction(CEvent e);
}

public class SA_Singleton<T> where T : class, new()
{
	static T _instance;
	public static T instance { get { return _instance ??= new T(); } }
}

public class AndroidNativeSettings
{
	public static readonly AndroidNativeSettings Instance = new AndroidNativeSettings();
	public string base64EncodedPublicKey = "";
}

public class GoogleProductTemplate { public string SKU, price; }

public class GooglePurchaseTemplate { public string SKU, orderId, signature, originalJson; }

public class Inventory { public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>(); }

public class BillingResult
{
	public bool isSuccess;
	public GooglePurchaseTemplate purchase;
}

public class AndroidInAppPurchaseManager
{
	readonly List<(string name, DataEventHandlerFunction f)> listeners = new List<(string, DataEventHandlerFunction)>();
	public Inventory inventory = new Inventory();

	public void addEventListener(string name, DataEventHandlerFunction f) { listeners.Add((name, f)); }

	public void removeEventListener(string name, DataEventHandlerFunction f) { listeners.Remove((name, f)); }

	// The listeners are those registered when the answer arrives, on the next frame.
	void Answer(string name, BillingResult result)
	{
		FrameLoop.Context.Post(_ =>
		{
			foreach (var l in listeners.ToArray())
				if (l.name == name) l.f(new CEvent(result));
		}, null);
	}

	public void loadStore(string key) { Answer("on_billing_setup_finished", new BillingResult { isSuccess = true }); }

	public void retrieveProducDetails()
	{
		inventory.products = new List<GoogleProductTemplate>();
		for (int i = 1; i <= 3; i++)
			inventory.products.Add(new GoogleProductTemplate { SKU = "item_yurutama_" + i, price = "¥" + 120 * (2 * i - 1) });
		Answer("on_retrieve_produc_finished", new BillingResult { isSuccess = true });
	}

	public void purchase(string sku)
	{
		var result = new BillingResult();
		if (Paid(sku))
			result = new BillingResult { isSuccess = true, purchase = new GooglePurchaseTemplate {
				SKU = sku, orderId = "GPA.0000-" + sku, signature = "c2lnbmF0dXJl", originalJson = "{\"productId\":\"" + sku + "\"}" } };
		Answer("on_product_purchased", result);
	}

	public void consume(string sku)
	{
		Answer("on_product_consumed", new BillingResult { isSuccess = true, purchase = new GooglePurchaseTemplate { SKU = sku } });
	}

	// The store's verdict on a purchase: always unpaid. Only a test's subclass says otherwise.
	protected virtual bool Paid(string sku) { return false; }
}

public class ISN_Result { public bool IsSucceeded; }

public class IOSProductTemplate { public string id, localizedPrice; }

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSStoreKitResponse
{
	public string productIdentifier, receipt;
	public InAppPurchaseState state;
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
	// The iOS store is never started here, so nobody is told.
	public event Action<ISN_Result> OnStoreKitInitComplete { add { } remove { } }
	public List<IOSProductTemplate> products = new List<IOSProductTemplate>();
}
