/*
 * Extends the store row for promo bundles. After the base setup it fills a second title for the
 * winter promo, overrides the bonus label for two promo product ids and writes the bundle's raw
 * time left. CloseWindow simulates a click on the close button, which the base countdown calls
 * when the bundle expires. For the winter promo, Start measures the reward list and Update scrolls
 * it down and back continuously.
 */
using UnityEngine;

public class UIStoreIAPProductAssetBundle : UIStoreIAPProduct {
    public GameObject closeButton;
	
	public UILabel specialTitle;
	public UILabel specialTitleDescription;

	[Header("Winter Holiday Promo")]
	public bool isWinterPromo = false;
	public UILabel secondTitle;
	public UIScrollView scrollView;
	public UIGrid grid;
	public BoxCollider innerScrollViewCollider;
	
	/// <summary>
	/// Sets the pack with details for what we should be displaying.
	/// </summary>
	/// <param name="sp">Store Product Pack.</param>
	/// <param name="moreButton">Prefab for the "more" button.</param>
	/// <param name="shouldUpdateSize">If set to <c>true</c> should update size.</param>
	public override void Set(IAPStoreProduct sp, GameObject moreButton, bool shouldUpdateSize = false)
	{
		base.Set(sp, moreButton, shouldUpdateSize);


		IAPStoreProductAssetBundle aBundle = sp as IAPStoreProductAssetBundle;

		if(isWinterPromo)
		{
			secondTitle.text = sp.PackName;
		}

		if (sp.ProductId == "waw_promopack10000"
			|| sp.ProductId == "promopack10000")
		{
			if (bonusLabel != null)
			{
				bonusLabel.text = "+350% " + I2.Loc.ScriptLocalization.BonusItemsStore;
			}
		}

		if (sp.ProductId == "waw_promopack5000"
			|| sp.ProductId == "promopack5000")
		{
			if (bonusLabel != null)
			{
				bonusLabel.text = "+370% " + I2.Loc.ScriptLocalization.BonusItemsStore;
			}
		}
		
		// This is the raw value. For timed packs, the repeating UpdateTimeLeft replaces it with
		// formatted text shortly after.
		timerLabel.text = aBundle.TimeLeft.ToString();
    }
	
	
	public void SetCloseButtonState(bool isOn)
	{
		closeButton.SetActive(isOn);
	}
	
	public void CloseWindow()
	{
		if(closeButton != null)
		{
			// Sends OnClick to the close button and its children, running whatever close handler
			// they carry.
			closeButton.BroadcastMessage("OnClick");
		}
	}
	
	// Use this for initialization
	void Start () {
		if(isWinterPromo)
		{
			var itemsCount = grid.GetChildList().Count;
			
			var cellHeight = grid.cellHeight;
			
			// Total list height, so 5 items with a cell height of 60 give 300.
			rewardsOffset = itemsCount * cellHeight;
		}
	}
	
	private float rewardsOffset;
	private bool reverseScroll = false;
	
	// Update is called once per frame
	void Update () {
		if(isWinterPromo)
		{
			if(!reverseScroll)
			{
				// Scrolls down until clipOffset.y passes -(offset - 136), then back up until it is
				// above -120. With an offset of 300 the turn happens at -164.
				scrollView.Scroll(Time.deltaTime * -.35f);
				
				if(scrollView.panel.clipOffset.y < -(rewardsOffset - 120f - 20f + 4f))
				{
					reverseScroll = true;	
				}
			}
			else
			{
				scrollView.Scroll(Time.deltaTime * .35f);
				
				if(scrollView.panel.clipOffset.y > -120f)
				{
					reverseScroll = false;	
				}
			}
		}
	}
}
