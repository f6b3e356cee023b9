/*
 * Runs in-app purchases for the game through a static store bridge and a backend validation
 * request, and loads promo asset bundles for purchasable packs. SetUpDeployStore must create the
 * bridge before Init, LoadProducts or any purchase, and Awake must have set Instance before Init.
 * LoadProducts first retries transactions saved in PlayerPrefs, then requests store data, copies
 * prices onto the game's store items and validates purchases the store still lists. A purchase
 * keeps its callback and product in fields and is checked by the server. It then ends in
 * PurchaseCompleted or PurchaseFailed, and both clear the in-progress flag, so only one purchase
 * runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Prime31;
using SimpleJson;

public class IAPStoreManager : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// Set in Awake, and static Init reads its gameObject.
    /// </summary>
    public static IAPStoreManager Instance;
    #endregion

    public enum Stores
    {
        GoogleIOS,
        OneStore,
        NAVER, // korea
        GoogleKoreea,
    }

    /// <summary>
    /// Set together by PurchaseConsumableProduct, then read by PurchaseCompleted and PurchaseFailed
    /// when validation or the store ends that purchase.
    /// </summary>
    private Action<bool, bool, IAPStoreProduct, InAppTransaction> m_PurchaseCallback;
    private IAPStoreProduct m_ProductAwaitingPurchase;
    private bool m_IsTransactionInProgress = false;
    private bool m_ProductsLoadedFromStore = false;

    public List<IAPStoreProduct> assetBundlePacks = new List<IAPStoreProduct>();
    public string currencyCode = string.Empty;

    /// <summary>
    /// PlayerPrefs key names: the count of saved transactions, plus three base keys that get a
    /// 1-based index appended for each saved transaction.
    /// </summary>
    static string nrOfTransactionsString = "nNumberOfUnvalidatedTransactions";
    static string baseOriginalJsonString = "OriginalJson_UnvalidatedTransaction";
    static string baseSignatureString = "Signature_UnvalidatedTransaction";
    static string baseProductBackendId = "ProductBackendId_UnvalidatedTransaction";

    /// <summary>
    /// Stays null until SetUpDeployStore runs, and every store call in this class goes through it.
    /// </summary>
    static BridgeIAP bridgeIAP;

    public bool ProductsLoadedFromStore { get { return m_ProductsLoadedFromStore; } }
    public bool IsTransactionInProgress { get { return m_IsTransactionInProgress; } }

    #region mono

    public void Awake()
    {
        Instance = this;
        // showAssetBundlePack counts Awake calls: it starts at 0 and becomes 1 on the first run,
        // and ILoadAssetBundles reads its parity.
        bool containsKey = PlayerPrefs.HasKey("showAssetBundlePack");
        if (!containsKey)
        {
            PlayerPrefs.SetInt("showAssetBundlePack", 0);
            PlayerPrefs.Save();
        }

        // A missing show counter marks a first run, so the pack rotation also starts at index 0.
        if (!containsKey)
        {
            PlayerPrefs.SetInt("activePackId", 0);
            PlayerPrefs.Save();
        }

        int v = PlayerPrefs.GetInt("showAssetBundlePack");
        PlayerPrefs.SetInt("showAssetBundlePack", ++v);
        PlayerPrefs.Save();
    }

	#endregion
	
    public static void SetUpDeployStore()
    {
        {
            bridgeIAP = new ComboBridge();
        }
    }

    public static void Init()
    {
        bridgeIAP.Init(Instance.gameObject);
    }

    #region Asset Bundle
    public void LoadAssetBundles()
    {
        try
        {
            StartCoroutine(ILoadAssetBundles());
        }
        catch
        {
            Debug.LogError("problem --- loading asset bundle");
        }
    }

    public IEnumerator ILoadAssetBundles()
    {
        // Waits two seconds before reading the rotation state and store items.
        yield return new WaitForSeconds(2f);

        int v = PlayerPrefs.GetInt("showAssetBundlePack");
        int activePack = PlayerPrefs.GetInt("activePackId");
        bool isShowTime;

        // PromosDisplayMode 2 shows a popup on every run. Otherwise only even counter values show
        // one, so a counter of 4 shows and 5 does not.
        if (Game.Instance.PromosDisplayMode == 2)
        {
            isShowTime = true;
        }
        else
        {
            isShowTime = v % 2 == 0;
        }

        // Bundles can't be requested until BundleManager reports ready, so this polls once per
        // frame.
        while (!BundleManager.Instance.isReady)
        {
            yield return null;
        }

        assetBundlePacks = new List<IAPStoreProduct>();
        // Only items that are IAPStoreProductAssetBundle are loaded, in the order of
        // InAppPurchaseStoreItems.
        List<IAPStoreProduct> bundles = Game.Instance.InAppPurchaseStoreItems.FindAll(x => x is IAPStoreProductAssetBundle);
        for (int i = 0; i < bundles.Count; i++)
        {
            yield return new WaitForSeconds(1);
            // Bundles load one after another, one second apart. Only the bundle at index
            // activePack can pop up, so an index at or past Count shows nothing.
            yield return StartCoroutine(ILoadAssetBundle(bundles[i] as IAPStoreProductAssetBundle, (i == activePack) && isShowTime));
        }

        // The index wraps around: with 3 bundles, activePack 1 gives 2 and activePack 2 gives 0.
        int nextPack = (bundles.Count > 0) ? (++activePack % bundles.Count) : 0;
        // The rotation advances only on showing runs, so the next run that shows a popup shows the
        // next pack.
        if (isShowTime)
        {
            PlayerPrefs.SetInt("activePackId", nextPack);
            PlayerPrefs.Save();
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Waits until the end of the frame, then deactivates the daily rewards modal's GameObject.
    /// </summary>
    IEnumerator HideDailyRewardsWindow()
    {
        yield return new WaitForEndOfFrame();

        NGUITools.SetActive(GameManager.Instance.uiWindows.dailyRewardsModal.cachedGameObject, false);
    }

    public IEnumerator ILoadAssetBundle(IAPStoreProductAssetBundle sp, bool willDisplayAsPopup)
    {
        // Several product id forms map to one bundle name. An id that matches none of them leaves
        // the name empty.
        string promoAssetBundleName = string.Empty;
        if (sp.ProductId == "waw_promopack10000" || sp.ProductId == "promopack10000" || sp.ProductId == "http://fb.example/payments/packs/promopack10000.html")
        { promoAssetBundleName = "promopack10000"; }
        else if (sp.ProductId == "waw_promopack5000" || sp.ProductId == "promopack5000" || sp.ProductId == "http://fb.example/payments/packs/promopack5000.html")
        { promoAssetBundleName = "promopack5000"; }
        else if (sp.ProductId == "wawwinterpack" || sp.ProductId == "waw_wawwinterpack")
        { promoAssetBundleName = "wawwinterpack"; }
        else if (sp.ProductId == "newplayerpack" || sp.ProductId == "waw_newplayerpack")
        { promoAssetBundleName = "newplayerpack"; }
        else if (sp.ProductId == "leveluppack" || sp.ProductId == "waw_leveluppack")
        { promoAssetBundleName = "leveluppack"; }
        else if (sp.ProductId == "2ndsubscriptiondays30" || sp.ProductId == "waw_2ndsubscriptiondays30")
        { promoAssetBundleName = "2ndsubscriptiondays30"; }

        if (string.IsNullOrEmpty(promoAssetBundleName))
        {
            Debug.LogError("No asset bunde name defined");
            // An unknown product is never added to assetBundlePacks.
            yield break;
        }

        BundleManager.Instance.LoadBundle(promoAssetBundleName);
        // Polls every frame with no time limit until the bundle is loaded.
        while (!BundleManager.Instance.IsBundleLoaded(promoAssetBundleName))
        {
            yield return null;
        }

        if (willDisplayAsPopup)
        {
            GameManager.Instance.uiScripts.uiPromoDisplay.ShowPromoPack(promoAssetBundleName, sp);
        }

        // The pack is listed once its bundle is loaded, whether or not it was shown.
        assetBundlePacks.Add(sp);
    }
    
    #endregion

    #region IAP Functions
    public void LoadProducts(Action callback)
    {
        ValidateUnvalidatedTransactions();
        // Stays false while the store request is pending, so ProductsLoadedFromStore tells callers
        // when prices are usable.
        m_ProductsLoadedFromStore = false;

        // Ids are sent in the order of InAppPurchaseStoreItems.
        string[] productIds = new string[Game.Instance.InAppPurchaseStoreItems.Count];
        int pos = 0;
        string productIdsLog = string.Empty;

        foreach (var item in Game.Instance.InAppPurchaseStoreItems)
        {
            productIds[pos++] = item.ProductId;
            productIdsLog += item.ProductId + " ";
        }

        Debug.Log("iap> .......... List of backend ids sent: " + productIdsLog);

        bridgeIAP.RequestProductData(productIds, productList =>
        {
            // A null list skips the pricing, the pending validation and the bundle loading, but
            // the lines after this block still mark products loaded and run the callback.
            if (productList != null)
            {
                Debug.Log("iap>Product list received: " + productList.Count);
                if (Debug.isDebugBuild) Prime31.Utils.logObject(productList);


                if (productList.Count > 0)
                {
                    Debug.Log("iap> currency code ----- " + productList[0].currencyCode);
                    currencyCode = productList[0].currencyCode;
                    MobileAppTrackerHandler.TrackCurrencyCode(productList[0].currencyCode);
                }

                var isEuroMonetaryWithComa = false;

                foreach (IAPProduct product in productList)
                {
                    // Every game item whose ProductId matches the store product gets that price,
                    // so duplicates are all updated.
                    foreach (IAPStoreProduct item in Game.Instance.InAppPurchaseStoreItems)
                    {
                        bool idEquals = item.ProductId == product.productId;
                        if (idEquals)
                        {
                            if (isEuroMonetaryWithComa)
                            {
                                item.Price = product.price;
                                item.Price = item.Price + " " + product.currencyCode;
                            }
                            else
                            {
								bool isRightToLeft = I2.Loc.LocalizationManager.IsRight2Left;
								if (isRightToLeft) {
									// For right-to-left languages, p1 keeps only the digits and
									// dots of the price, and p2 keeps the rest with the RTL fix
									// applied. So a price like "1.99 X" becomes "X 1.99".
									string p1 = System.Text.RegularExpressions.Regex.Replace(product.price, "[^0-9.]", "").Trim();
									string p2 = I2.Loc.LocalizationManager.ApplyRTLfix (System.Text.RegularExpressions.Regex.Replace(product.price, "[0-9.]", "").Trim());
									item.Price = p2 + " " + p1;	
								} 
								else
								{
									item.Price = product.price;
								}
                            }                          
                        }
                    }
                }

                // Pending store purchases are validated only after a non-null product list has
                // arrived. They were not started in this session, so they end no purchase.
                bridgeIAP.SendProductsForValidation((transaction, productBackendId) => StartCoroutine(IPurchaseValidation(transaction, productBackendId, false)));

                if (UIOnboardingBuild.IsOnboardCompleted())
                {
                    // Promo bundles load only once onboarding is completed.
                    LoadAssetBundles();
                }
            }

            m_ProductsLoadedFromStore = true;

            if (callback != null)
                callback();
        });
    }

    public void PurchaseConsumableProduct(IAPStoreProduct storeProduct, Action<bool, bool, IAPStoreProduct, InAppTransaction> callback)
    {
        // Only one purchase may run at a time. A second request does not call its callback.
        if (!m_IsTransactionInProgress)
        {
            Debug.Log("iap>--Init Purchase of Consumable Product");
            // The bridge is set up again before each purchase.
            Init();

            m_IsTransactionInProgress = true;
            m_PurchaseCallback = callback;
            m_ProductAwaitingPurchase = storeProduct;

            bridgeIAP.PurchaseConsumableProduct(storeProduct.ProductId, (didSucceed, error, transaction) => 
            {
                if (!didSucceed)
                {
                    Debug.Log("iap>--purchase error: " + (error == null ? "Canceled." : error.ToString()));
                    // Passing true tells the callback that the store itself failed or the user
                    // cancelled, rather than validation.
                    PurchaseFailed(transaction, true);
                }
                else
                {
                    PurchaseValidation(transaction, storeProduct.ProductBackEndId);
                }
            });
        }
        else
        {
            Debug.Log("iap> !!! FAIIILL ---- Purchase already in progress.. ");

			// Unique offers and subscriptions are made available again, which also fires
			// offerStatusChanged.
			if (storeProduct.IsUniqueOffer || storeProduct.Type == IAPStoreProduct.PackType.Subscription)
            {
                storeProduct.IsAvailable = true;
            }
        }
    }
			

    /// <summary>
    /// Validates the purchase in progress, which then ends in PurchaseCompleted or PurchaseFailed.
    /// </summary>
    public void PurchaseValidation(InAppTransaction transaction, string productBackendId)
    {
        StartCoroutine(IPurchaseValidation(transaction, productBackendId));
    }

    /// <summary>
    /// Consumes only when the server answers 200. Any other answer leaves the purchase unconsumed,
    /// so the store lists it as owned again on the next LoadProducts. A pending store purchase
    /// (endsPurchase false) leaves the purchase in progress as it is.
    /// </summary>
    IEnumerator IPurchaseValidation(InAppTransaction transaction, string productBackendId, bool endsPurchase = true)
    {
        // Starts the request one frame later.
        yield return null;

        bool validated = false;

        Debug.Log("iap>validation>-----------------Starting Purchase validation-----------------");
        Response response = new Response();

        // RequestManager fills response, and this waits until that coroutine has finished.
        yield return StartCoroutine(RequestManager.Instance.ValidateAndroidTransaction(transaction.Transaction.originalJson, transaction.Transaction.signature, productBackendId, response));

        Debug.Log("iap>validation>" + "  Checking buy validation..");
        if (response.Code == 200)
        {
            validated = true;
            Debug.Log("iap> !!!!!!!!!!!!! Purchase validated");

            // The purchase is consumed before PurchaseCompleted is reported.
            bridgeIAP.ConsumePurchase(transaction);
        }

        Debug.Log("----------------------------------------------------------------");

        if (!endsPurchase)
            yield break;

        if (validated)
        {
            PurchaseCompleted(transaction);
        }
        else
        {
            PurchaseFailed(transaction);
        }
    }

	/// <summary>
	/// Retries one transaction saved in PlayerPrefs under index playerPrefsId. base64EncodedReceipt
	/// is not read.
	/// </summary>
	IEnumerator IValidateUnvalidatedTransactions(string originalJson, string signature, string productBackendId, string base64EncodedReceipt, int playerPrefsId)
	{
		yield return null;

		Debug.Log("iap>validation>-----------------Starting Purchase validation-----------------");
		Response response = new Response ();

		yield return StartCoroutine (RequestManager.Instance.ValidateAndroidTransaction(originalJson, signature, productBackendId, response));

		Debug.Log("iap>validation>" + "Checking buy validation..");
		if (response.Code == 200) {
			Debug.Log ("iap> !!!!!!!!!!!!! Purchase validated");

			// Clearing the slot makes later ValidateUnvalidatedTransactions calls skip it. The
			// count is not lowered, so new saves always take a higher index.
			PlayerPrefs.SetString (baseOriginalJsonString + playerPrefsId, string.Empty);
			PlayerPrefs.SetString (baseSignatureString + playerPrefsId, string.Empty);
			PlayerPrefs.SetString (baseProductBackendId + playerPrefsId, string.Empty);
			PlayerPrefs.Save();

			// The purchase is rebuilt from the saved JSON and signature and consumed under the
			// first item with this backend id. If no item matches, nothing is consumed, although
			// the slot stays cleared.
			foreach(var item in Game.Instance.InAppPurchaseStoreItems)
			{
				if (item.ProductBackEndId == productBackendId) 
				{
                    bridgeIAP.ConsumePurchase(new InAppTransaction().PartialSetUp(item.ProductId, originalJson, signature));
                    break;
				}
			}
		}

		Debug.Log ("----------------------------------------------------------------");
	}

    /// <summary>
    /// The callback gets (true, false) and the product that was awaiting purchase.
    /// </summary>
    private void PurchaseCompleted(InAppTransaction transaction)
    {
        if (m_PurchaseCallback != null)
            m_PurchaseCallback(true, false, m_ProductAwaitingPurchase, transaction);

        bridgeIAP.PuchaseFinishedEvent();

        // Unique offers and subscriptions are marked unavailable once bought, which fires
        // offerStatusChanged.
        if (m_ProductAwaitingPurchase.IsUniqueOffer || m_ProductAwaitingPurchase.Type == IAPStoreProduct.PackType.Subscription)
        { 
            m_ProductAwaitingPurchase.IsAvailable = false;
		}

        m_IsTransactionInProgress = false;
    }

    /// <summary>
    /// failWhenPurchasingInAppStore is false when server validation fails, and true when the store
    /// purchase fails.
    /// </summary>
    private void PurchaseFailed(InAppTransaction transaction, bool failWhenPurchasingInAppStore = false)
    {
        if (m_PurchaseCallback != null)
            m_PurchaseCallback(false, failWhenPurchasingInAppStore, m_ProductAwaitingPurchase, transaction);

        bridgeIAP.PuchaseFinishedEvent();

		// Unique offers and subscriptions become available again so they can be bought later.
		if (m_ProductAwaitingPurchase.IsUniqueOffer || m_ProductAwaitingPurchase.Type == IAPStoreProduct.PackType.Subscription)
        { 
            m_ProductAwaitingPurchase.IsAvailable = true;
		}

        m_IsTransactionInProgress = false;
    }

    /// <summary>
    /// Saves a transaction under the next index. With a count of 2, the data goes to keys ending in
    /// 3 and the count becomes 3.
    /// </summary>
    public void AddTransactionToBeLaterValidated(InAppTransaction transaction, string productBackendId)
    {
        int transactionsNumber = 0;

        string originalJson = transaction.Transaction.originalJson;
        string signature = transaction.Transaction.signature;

        // With no count saved yet, the first transaction gets index 1.
        if (!PlayerPrefs.HasKey(nrOfTransactionsString)) PlayerPrefs.SetInt(nrOfTransactionsString, 0);
        else transactionsNumber = PlayerPrefs.GetInt(nrOfTransactionsString);

        ++transactionsNumber;

        PlayerPrefs.SetInt(nrOfTransactionsString, transactionsNumber);
        PlayerPrefs.SetString(baseOriginalJsonString + transactionsNumber, originalJson);
        PlayerPrefs.SetString(baseSignatureString + transactionsNumber, signature);
        PlayerPrefs.SetString(baseProductBackendId + transactionsNumber, productBackendId);
        PlayerPrefs.Save();
    }

    public void ValidateUnvalidatedTransactions()
    {
        if (PlayerPrefs.HasKey(nrOfTransactionsString))
        {
            int transactionsNumber = PlayerPrefs.GetInt(nrOfTransactionsString);

            // Indices are 1-based, matching AddTransactionToBeLaterValidated.
            for (int i = 1; i <= transactionsNumber; ++i)
            {
                string originalJson = string.Empty;
                string signature = string.Empty;

                string signatureBase64 = string.Empty;

                string productBackendId = PlayerPrefs.GetString(baseProductBackendId + i);
                originalJson = PlayerPrefs.GetString(baseOriginalJsonString + i);
                signature = PlayerPrefs.GetString(baseSignatureString + i);
                

                // Slots whose backend id was cleared after validation are skipped.
                if (!string.IsNullOrEmpty(productBackendId))
                {
                    // Each retry starts without waiting for the others, so they all run at once.
                    StartCoroutine(IValidateUnvalidatedTransactions(originalJson, signature, productBackendId, signatureBase64, i));
                }
            }
        }
    }
    #endregion
}

internal static class StoresExtensions
{
    /// <summary>
    /// GoogleKoreea counts both as Google Play and as Korean.
    /// </summary>
    public static bool IsGooglePlay(this IAPStoreManager.Stores store)
    {
        switch (store)
        {
            case IAPStoreManager.Stores.GoogleKoreea:
            case IAPStoreManager.Stores.GoogleIOS:
                return true;
            default:
                return false;
        }
    }

    public static bool IsKoreea(this IAPStoreManager.Stores store)
    {
        switch (store)
        {
            case IAPStoreManager.Stores.GoogleKoreea:
            case IAPStoreManager.Stores.NAVER:
                return true;
            default:
                return false;
        }
    }
}
