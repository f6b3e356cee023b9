using UnityEngine;

/// <summary>
/// One pack with all its rewards, opened by a store row's "more" button.
/// </summary>
public class UIIAPDetails : MonoBehaviour
{
	public UIStoreIAPProduct view;

	public void SetProduct(IAPStoreProduct sp)
	{
		while (view.trueRewardsGrid.transform.childCount > 0)
		{
			NGUITools.Destroy(view.trueRewardsGrid.transform.GetChild(0).gameObject);
		}
		view.Set(sp, null, false);
		EventDelegate.Set(view.buyButton.onClick, delegate { GameManager.Instance.BuyPackage(sp); });
	}
}
