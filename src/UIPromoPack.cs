using UnityEngine;

/// <summary>
/// A promo pack's art from its asset bundle. As the launch popup it also sets its pack view, shows the
/// close button and wires the buy button; as a store row UIStoreProducts does those.
/// </summary>
public class UIPromoPack : MonoBehaviour
{
	public UISprite art;
	public UIStoreIAPProductAssetBundle view;

	public void Set(string bundleName, IAPStoreProduct sp, bool isPopup)
	{
		art.spriteName = bundleName;
		if (isPopup)
		{
			view.Set(sp, GameManager.Instance.uiScripts.store.products.moreButton, false);
			view.SetCloseButtonState(true);
			EventDelegate.Set(view.buyButton.onClick, delegate { GameManager.Instance.BuyPackage(sp); });
		}
	}
}
