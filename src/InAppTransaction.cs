/*
 * Wraps a Prime31 GooglePurchase so that store purchases and saved or backend payment data can
 * pass through the same validation and consume calls. The PartialSetUp overloads replace the
 * wrapped purchase and return the same instance for chaining.
 */
using System.Collections.Generic;
using SimpleJson;

public class InAppTransaction
{
    private Prime31.GooglePurchase _transaction;

    public InAppTransaction()
    {

    }

    public InAppTransaction(Prime31.GooglePurchase purchase)
    {
        _transaction = purchase;
    }

    public Prime31.GooglePurchase Transaction
	{
		get { return _transaction; }
	}

	/// <summary>
	/// Maps backend payment fields to GooglePurchase keys: productCode to productId,
	/// originalPurchaseAsJsonText to originalJson, and paymentSeq to orderId. Any field that is
	/// missing is left out.
	/// </summary>
	public InAppTransaction PartialSetUp(JSONNode jsonPayment)
	{
        Dictionary<string, object> paramDic = new Dictionary<string, object>();

        object valueAux;
        if (jsonPayment.TryGetValue("productCode", out valueAux))
        { paramDic.Add("productId", ConvertJson.ToString(valueAux)); }

        if (jsonPayment.TryGetValue("signature", out valueAux))
        { paramDic.Add("signature", ConvertJson.ToString(valueAux)); }

        if (jsonPayment.TryGetValue("originalPurchaseAsJsonText", out valueAux))
        { paramDic.Add("originalJson", ConvertJson.ToString(valueAux)); }

        if (jsonPayment.TryGetValue("paymentSeq", out valueAux))
        { paramDic.Add("orderId", ConvertJson.ToString(valueAux)); }

		_transaction = new Prime31.GooglePurchase(paramDic);

		return this;
	}

    /// <summary>
    /// Builds a purchase from only a product id, signature and original JSON, which is enough for
    /// validation and for consuming by product id.
    /// </summary>
    public InAppTransaction PartialSetUp(string productId, string purchaseData, string signatureData)
    {
        Dictionary<string, object> http = null;
        http = new Dictionary<string, object> { { "productId", productId }, { "signature", signatureData }, { "originalJson", purchaseData } };
        _transaction = new Prime31.GooglePurchase(http);

        return this;
    }
}
