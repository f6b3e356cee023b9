/*
 * Copies the Google SKU details that the game uses into a read-only product record, and logs the
 * price, title and currency at error level on creation. IAPStoreManager reads productId, price and
 * currencyCode from it when it sets store prices.
 */
using UnityEngine;
using Prime31;

namespace Prime31
{
	public class IAPProduct
	{
        public IAPProduct(GoogleSkuInfo prod)
        {
			Debug.LogError("PRICE: " + prod.price);
			Debug.LogError("PROD: " + prod.title + " " + prod.priceCurrencyCode);
            productId = prod.productId;
			title = prod.title;
			price = prod.price;
			description = prod.description;
			// The currency code is the SKU's priceCurrencyCode, and IAPStoreManager reports it
			// from the first product only.
			currencyCode = prod.priceCurrencyCode;
        }
        
		public string productId { get; private set; }
		public string title { get; private set; }
		public string price { get; private set; }
		public string description { get; private set; }
		public string currencyCode { get; private set; }


		public override string ToString()
		{
			return string.Format( "[IAPProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]", productId, title, price, description, currencyCode );
		}
	}
}
