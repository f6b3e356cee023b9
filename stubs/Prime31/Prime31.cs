// Stand-in for Prime31's Google Play billing plug-in (IAP, GoogleIAB, GooglePurchase, GoogleSkuInfo,
// Utils). Product data comes from the store's SKU list in the stand-in data. It answers unpaid: a
// purchase fails unless a test's own call sets paymentsOn. A paid purchase is recorded as owned and
// stays in androidPurchasedItems until it is consumed. unbindService unbinds until the next init.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using SimpleJson;
using UnityEngine;

namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string title { get; set; }
		public string price { get; set; }
		public string description { get; set; }
		public string productId { get; set; }
		public string priceCurrencyCode { get; set; }
	}

	public class GooglePurchase
	{
		public GooglePurchase(Dictionary<string, object> dict)
		{
			orderId = Field(dict, "orderId");
			productId = Field(dict, "productId");
			purchaseToken = Field(dict, "purchaseToken");
			originalJson = Field(dict, "originalJson");
			signature = Field(dict, "signature");
		}

		static string Field(Dictionary<string, object> dict, string key)
		{
			object value;
			return dict.TryGetValue(key, out value) ? value as string : null;
		}

		public string orderId { get; private set; }
		public string productId { get; private set; }
		public string purchaseToken { get; private set; }
		public string originalJson { get; private set; }
		public string signature { get; private set; }
	}

	public static class IAP
	{
		/// <summary>
		/// Off: the store declines every payment. Only a test's own call switches it on.
		/// </summary>
		public static bool paymentsOn;

		internal static bool bound;
		internal static readonly List<GooglePurchase> recorded = new List<GooglePurchase>();

		public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

		public static void init(string key)
		{
			bound = true;
		}

		public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
		{
			if (!bound)
			{
				completionHandler(null);
				return;
			}
			List<IAPProduct> products = new List<IAPProduct>();
			foreach (JSONNode sku in ((JSONArray)StandInData.Current["store"].GetValue("skus")).Cast<JSONNode>())
			{
				if (androidSkus.Contains(ConvertJson.ToString(sku.GetValue("productId"))))
					products.Add(new IAPProduct(new GoogleSkuInfo
					{
						productId = ConvertJson.ToString(sku.GetValue("productId")),
						title = ConvertJson.ToString(sku.GetValue("title")),
						price = ConvertJson.ToString(sku.GetValue("price")),
						description = ConvertJson.ToString(sku.GetValue("description")),
						priceCurrencyCode = ConvertJson.ToString(sku.GetValue("priceCurrencyCode")),
					}));
			}
			completionHandler(products);
		}

		public static void purchaseNonconsumableProduct(string productId, Action<bool, string, InAppTransaction> completionHandler)
		{
			if (!bound || !paymentsOn)
			{
				completionHandler(false, bound ? "Payment declined." : "Billing service not bound.", null);
				return;
			}
			string orderId = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 16);
			string originalJson = JsonSerializer.Serialize(new Dictionary<string, object> { { "orderId", orderId }, { "productId", productId }, { "purchaseTime", DateTime.UtcNow.Ticks } });
			GooglePurchase purchase = new GooglePurchase(new Dictionary<string, object>
			{
				{ "orderId", orderId },
				{ "productId", productId },
				{ "purchaseToken", Guid.NewGuid().ToString("N") },
				{ "originalJson", originalJson },
				{ "signature", Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(originalJson))) },
			});
			recorded.Add(purchase);
			androidPurchasedItems.Add(purchase);
			completionHandler(true, null, new InAppTransaction(purchase));
		}
	}

	public static class GoogleIAB
	{
		public static void unbindService()
		{
			IAP.bound = false;
		}

		/// <summary>
		/// Removes the owned purchase of that product, so it can be bought again.
		/// </summary>
		public static void consumeProduct(string sku)
		{
			if (!IAP.bound)
			{
				Debug.Log("consumeProduct: billing service not bound");
				return;
			}
			IAP.androidPurchasedItems.RemoveAll(p => p.productId == sku);
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			if (obj is System.Collections.IEnumerable)
				foreach (object item in (System.Collections.IEnumerable)obj)
					Debug.Log(item);
			else
				Debug.Log(obj);
		}
	}
}
