using UnityEngine;
using System.Collections;

public class UIPromoDisplay : MonoBehaviour {

	public UIPromoPack uiPromoPack;		
	public BoxCollider overlayCollider; 
	
	void Awake() {		
	}
	
	/// Coroutine for activating a promo		
	IEnumerator EnableWindow() {
		
		// The collider blocks input before the fade starts. The tween waits until the end of the
		// frame, after the pack has been set up.
		overlayCollider.enabled = true;
		yield return new WaitForEndOfFrame();
		TweenAlpha.Begin(gameObject, 0.4f, 1f);
			
	}
	
	/// Coroutine for hiding a promo
	IEnumerator HideWindow() {

		// Input is released at once. The pack is only deactivated after the 0.1 s fade.
		overlayCollider.enabled = false;
		TweenAlpha.Begin(gameObject, 0.1f, 0f);
		yield return new WaitForSeconds(0.1f);
		uiPromoPack.gameObject.SetActive(false);

	}
	
	/// Helper method to hide a promo
	public void Hide() {
		StartCoroutine(HideWindow());
	}
	
	/// Helper method to show a promo
	public void ShowPromoPack(string promoPackName, IAPStoreProductAssetBundle sp) {
		
		// The pack must be active before Set runs. Starting the coroutine also needs this object
		// to be active.
		uiPromoPack.gameObject.SetActive(true);
		uiPromoPack.Set(promoPackName, sp, true);
		StartCoroutine(EnableWindow());
	}
}
