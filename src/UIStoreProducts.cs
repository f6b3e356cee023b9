/*
 * Builds the store list. On enable it destroys all rows, waits for the end of the frame, then adds
 * a row for each available in-app purchase product and resets the scroll position; disabling
 * clears it again. CreateStoreProduct picks a prefab by pack type, maps promo bundles to a promo
 * key and anchors each row to the scroll view's width. For rows with UIStoreIAPProduct it also
 * calls Set and hooks up the more and buy buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class UIStoreProducts : MonoBehaviour {
    public UITable grid;
	
	[SerializeField]
	private UIScrollView scrollView;
	
	[SerializeField]
	public GameObject moreButton;

	[SerializeField]
	private GameObject storePackNormalPrefab;

	[SerializeField]
	private GameObject storePackSpecialPrefab;

	[SerializeField]
	private GameObject storePackSubscription;

	[SerializeField]
	private GameObject promoPackPrefab;
    /// <summary>
    /// Updates the view by clearing and replacing all the available store packs.
    /// </summary>
    /// <returns>The update view.</returns>
    public IEnumerator IUpdateView()
    {
        Clear();
        yield return new WaitForEndOfFrame();

        ShowProducts();
	}
	
	public void OnEnable()
	{
		StartCoroutine(IUpdateView());
	}

    void Clear()
    {
        // The loop relies on NGUITools.Destroy detaching the child at once in play mode. With a
        // plain Destroy the child count would not drop until frame end, and the loop would not
        // finish.
        while (grid.transform.childCount > 0)
        {
            NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
        }
    }

    public void OnDisable()
    {
        Clear();
    }

    void ShowProducts()
    {
		int sortOrder = 65;
		// List order is kept, and unavailable packs get no row.
		foreach (IAPStoreProduct pack in Game.Instance.InAppPurchaseStoreItems)
		{
			if(pack.IsAvailable)
				CreateStoreProduct(pack, sortOrder++);
		}
		
        grid.Reposition();
		scrollView.ResetPosition();
    }

	void CreateStoreProduct( IAPStoreProduct sp, int sortOrder)
	{
		// Every row grows with its reward count.
		bool shouldUpdateSize = true;
		GameObject go = null;

		if(sp.Type == IAPStoreProduct.PackType.Normal)
		{
			go = NGUITools.AddChild(grid.gameObject, storePackNormalPrefab);
		}
		else if(sp.Type == IAPStoreProduct.PackType.Special)
		{
			go = NGUITools.AddChild(grid.gameObject, storePackSpecialPrefab);
		}
		else if(sp.Type == IAPStoreProduct.PackType.Subscription) {
			go = NGUITools.AddChild(grid.gameObject, storePackSubscription);
		}
		else if(sp is IAPStoreProductAssetBundle) {
		if((sp as IAPStoreProductAssetBundle).TimeLeft <= 0) {
				// not available
				return;
			}
			if(IAPStoreManager.Instance.assetBundlePacks.Count > 0)
			{
				go = NGUITools.AddChild(grid.gameObject, promoPackPrefab);
				UIPromoPack promoPack = go.GetComponent<UIPromoPack>();

				// Several id spellings map to one promo key. An unmatched id has no bundle to
				// display, so its row is taken out again.
				if (sp.ProductId == "waw_promopack10000"
				    || sp.ProductId == "promopack10000"
				    || sp.ProductId == "http://fb.example/payments/packs/promopack10000.html")
				{
					promoPack.Set("promopack10000", sp, false);
				}
				else if (sp.ProductId == "waw_promopack5000"
				         || sp.ProductId == "promopack5000"
				         || sp.ProductId == "http://fb.example/payments/packs/promopack5000.html")
				{
					promoPack.Set("promopack5000", sp, false);
				}
				else if (sp.ProductId == "wawwinterpack"
				         || sp.ProductId == "waw_wawwinterpack")
				{
					promoPack.Set("wawwinterpack", sp, false);
				}
				else if (sp.ProductId == "newplayerpack"
				         || sp.ProductId == "waw_newplayerpack")
				{
					promoPack.Set("newplayerpack", sp, false);
				}
				else if (sp.ProductId == "leveluppack"
				         || sp.ProductId == "waw_leveluppack")
				{
					promoPack.Set("leveluppack", sp, false);
				}
				else if (sp.ProductId == "2ndsubscriptiondays30"
				         || sp.ProductId == "waw_2ndsubscriptiondays30")
				{
					promoPack.Set("2ndsubscriptiondays30", sp, false);
				}				
				else
				{
					NGUITools.Destroy(go);
					return;
				}
			}
			else
				return; // Don't have a scene to display this stuff in!
		}

		// Reached when the type matched none of the above and the pack is not a bundle.
		if(go == null)
		{
			Debug.LogError("Error: No pack type type. Returning... ");
			return;
		}
		
		UIWidget w = go.GetComponent<UIWidget>();

        // Zero left and right offsets make the row as wide as the scroll view.
        w.leftAnchor.target = scrollView.transform;
        w.leftAnchor.absolute = 0;
        w.rightAnchor.target = scrollView.transform;
        w.rightAnchor.absolute = 0;

		// Rows without UIStoreIAPProduct, such as a promo prefab that lacks it, get anchoring
		// only.
		if(go.GetComponent<UIStoreIAPProduct>() != null)
		{
			go.GetComponent<UIStoreIAPProduct>().Set(sp, moreButton, shouldUpdateSize);
			
			UIButton maybeMore =  go.GetComponent<UIStoreIAPProduct>().moreButtonScript;
			if(maybeMore != null)
			{
				// The lambda captures this call's sp, so each row opens the details window for its
				// own product.
				EventDelegate.Add(maybeMore.onClick, ()=>{  
					GameManager.Instance.uiScripts.store.productDetails.SetProduct(sp);
					UIWindow.Show(GameManager.Instance.uiScripts.store.productDetails.transform.GetComponent<UIPanel>(), false);
				});
			}
			
			// Buying goes through GameManager.BuyPackage with this row's product.
			EventDelegate.Add(go.GetComponent<UIStoreIAPProduct>().buyButton.onClick, () => { GameManager.Instance.BuyPackage(sp); } );
		}
	}
}
