/*
 * Fills one store row from an IAPStoreProduct: price, title, bonus badge, subscription texts and
 * one reward row per offering, plus a more button when the custom grid overflows. Set is the entry
 * point. For timed products it starts a one-second UpdateTimeLeft loop that formats the countdown
 * and shows the buy button only while the product is available. Subscriptions start a similar loop
 * on CheckSubscriptionStatus. OnEnable restarts the countdown and subscribes to
 * offerStatusChanged, and OnDisable cancels both loops and unsubscribes.
 */
using UnityEngine;

public class UIStoreIAPProduct : MonoBehaviour {
	
	public IAPStoreProduct storeProduct;
	
	public GameObject addedRewardRow;
	public UILabel titleLabel;
	public UILabel priceLabel;

    /// <summary>
    /// When this is set, rows are capped at five and a more button is added; trueRewardsGrid is
    /// used only when it is null.
    /// </summary>
    public UICustomGridList rewardsGrid;
	
	// Straight grid
	public UIGrid trueRewardsGrid;
	
	public UILabel bonusLabel;
	
	public GameObject bonusDisplay;

	public UIButton buyButton;
	
	/// <summary>
	/// Set replaces this with the button of the created more row, so the caller can hook its click.
	/// </summary>
	public UIButton moreButtonScript;
	
	public UILabel timerLabel;
	

	[Header("Subscription")]
	public UILabel subscriptionTitleLabel;
	public UILabel expirationLabel;
	public UILabel infoLabel;
	
	/// <summary>
	/// Sets the stats for pack we are representing
	/// </summary>
	/// <param name="sp">Store Product Pack.</param>
	/// <param name="moreButton">Prefab for the "more" button.</param>
	/// <param name="shouldUpdateSize">If set to <c>true</c> should update size.</param>
	public virtual void Set(IAPStoreProduct sp, GameObject moreButton, bool shouldUpdateSize = false)
	{
		storeProduct = sp;

		int count = 0;
		int maxOfferings = 5;
		
		priceLabel.text = storeProduct.Price;

		string bonusText = string.Empty;
		// The back-end id is read as a number and matched to the bonus pack types. Any other value
		// means no bonus badge.
		int packType = System.Convert.ToInt32(storeProduct.ProductBackEndId);

		bool isBonusPack = false;
				
		switch(packType)
		{
			case (int)IAPStoreProduct.BackEndPackType.Pack50percentBonus:
				bonusText = "+50% " + I2.Loc.ScriptLocalization.BonusItemsStore;
				isBonusPack = true;
			break;
			
			case (int)IAPStoreProduct.BackEndPackType.Pack150percentBonus:
				bonusText = "+150% " + I2.Loc.ScriptLocalization.BonusItemsStore;
				isBonusPack = true;
			break;
			
			case (int)IAPStoreProduct.BackEndPackType.Pack160percentBonus:
				bonusText = "+160% " + I2.Loc.ScriptLocalization.BonusItemsStore;
				isBonusPack = true;
			break;
			
			case (int)IAPStoreProduct.BackEndPackType.Pack180percentbonus:
				bonusText = "+180% " + I2.Loc.ScriptLocalization.BonusItemsStore;
				isBonusPack = true;
			break;
			
			case (int)IAPStoreProduct.BackEndPackType.Pack200percentBonus:
				bonusText = "+200% " + I2.Loc.ScriptLocalization.BonusItemsStore;
				isBonusPack = true;
			break;
			
			case (int)IAPStoreProduct.BackEndPackType.Pack250percentBonus:
				bonusText = "+250% " + I2.Loc.ScriptLocalization.BonusItemsStore;
				isBonusPack = true;
			break;
			
			case (int)IAPStoreProduct.BackEndPackType.Pack300percentBonus:
				bonusText = "+300% " + I2.Loc.ScriptLocalization.BonusItemsStore;
				isBonusPack = true;
			break;
			
			default:
				bonusText = storeProduct.PackName;
				isBonusPack = false;
			break;
		}

		// Title anchors move only for custom-grid rows that are not subscriptions: bonus packs sit
		// at -31/-83 and the others at -38/-90.
		if(rewardsGrid != null && sp.Type != IAPStoreProduct.PackType.Subscription)
		{
			if(isBonusPack)
			{
				titleLabel.topAnchor.absolute = -31;
				titleLabel.bottomAnchor.absolute = -83;
				bonusLabel.text = bonusText;
			}
			else
			{
				titleLabel.topAnchor.absolute = -38;
				titleLabel.bottomAnchor.absolute = -90;
			}
		}
		titleLabel.ResetAndUpdateAnchors();
		// The bonus badge is shown only for bonus pack types, whichever grid is used.
		NGUITools.SetActive(bonusDisplay, isBonusPack);

		titleLabel.text = storeProduct.PackName;
		
		if(storeProduct.Type == IAPStoreProduct.PackType.Subscription)
		{
			// Subscription texts are localized from keys built by appending Title or Tease to
			// SpecialTitle.
			subscriptionTitleLabel.text = I2.Loc.ScriptLocalization.Get(storeProduct.SpecialTitle + "Title");
			expirationLabel.text = I2.Loc.ScriptLocalization.Get(storeProduct.SpecialTitle + "Tease");
			infoLabel.text = storeProduct.SpecialDescription;
		}

		UIWidget root = this.GetComponent<UIWidget>();

		if(shouldUpdateSize)
		{
			// The row grows by 60 per offering, up to five. For example, 7 offerings add
			// min(7,5)*60 = 300, and 2 offerings add 120.
			root.height += Mathf.Clamp(storeProduct.ProductOffering.Count, 0, Mathf.Min(storeProduct.ProductOffering.Count,maxOfferings)) * 60;
		}

		if(timerLabel != null)
		{
			// Without a timer the label's parent object is hidden, not just the label.
			if(!sp.HasTimer)
			{
				timerLabel.transform.parent.gameObject.SetActive(false);
			}
		}

		foreach(StoreProductDisplay product in storeProduct.ProductOffering)
		{
			count ++;
			GameObject reward = null;
			// The custom grid takes precedence over the plain grid when both are assigned.
			if(rewardsGrid != null)
			{
				reward = NGUITools.AddChild(rewardsGrid.gameObject, addedRewardRow);
			}
			else if(trueRewardsGrid != null)
			{
				reward = NGUITools.AddChild(trueRewardsGrid.gameObject, addedRewardRow);
			}
			
			UIWidget w = reward.GetComponent<UIWidget>();
			
			if(w != null)
			{
				Transform rewardGridTransform;

				if(rewardsGrid != null)
				{
					rewardGridTransform = rewardsGrid.transform;
				}
				else
				{
					rewardGridTransform = trueRewardsGrid.transform;
				}

				w.leftAnchor.target = rewardGridTransform;
				w.leftAnchor.absolute = 15;
				w.rightAnchor.target = rewardGridTransform;
				w.rightAnchor.absolute = -15;
				w.ResetAndUpdateAnchors();


				// The row prefab needs children named Name, Value and Icon; an amount of 3 reads
				// as "3 x".
				w.transform.Find("Name").GetComponent<UILabel>().text = product.displayText;
				w.transform.Find("Value").GetComponent<UILabel>().text = product.displayAmount + " x";
				w.transform.Find("Icon").GetComponent<UISprite>().spriteName = product.displayIcon;
			}

			// Only the custom grid is limited to maxOfferings; the plain grid gets a row for every
			// offering.
			if(rewardsGrid != null)
			{
				if(count == maxOfferings)
				{
					break;
				}
			}
		}


		if(rewardsGrid != null)
		{
			if(count == maxOfferings)
			{
				// A more row is added only when there are more than five offerings, and it adds 80
				// to the height when resizing.
				if(count < storeProduct.ProductOffering.Count)
				{
					if(shouldUpdateSize)
					{
						root.height += 80;
					}

					GameObject more = NGUITools.AddChild(rewardsGrid.gameObject, moreButton);

					// Named so the grid sorts it to the end.
					more.name = "ZZZZZZZ";

					UILabel maybeMoreLabel = more.GetComponentInChildren<UILabel>();
					if(maybeMoreLabel!=null)
					{
						more.GetComponentInChildren<UILabel>().fontSize = 22;
						more.GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.More;
					}

					UIWidget w = more.GetComponent<UIWidget>();

					if(w != null)
					{
						w.leftAnchor.target = rewardsGrid.transform;
						w.leftAnchor.absolute = 15;
						w.rightAnchor.target = rewardsGrid.transform;
						w.rightAnchor.absolute = -15;
						w.height = 60;
						w.ResetAndUpdateAnchors();
					}

					moreButtonScript = more.GetComponent<UIButton>();
				}
			}
			rewardsGrid.Reposition();
		}



		// UpdateTimeLeft runs once right away, so the label and buy button are correct before the
		// first repeat.
		if(storeProduct.HasTimer)
		{
			UpdateTimeLeft();
			
			StartRepeatingUpdateTimeLeft();
		}
		
		if(storeProduct.Type == IAPStoreProduct.PackType.Subscription)
		{
			RepeatCheckSubscriptionStatus();
		}

	}
	
	/// <summary>
	/// At zero or less the product is marked unavailable, and a promo-bundle row also closes its
	/// window.
	/// </summary>
	private void UpdateTimeLeft()
	{
		// this method changes the buy button too, so it's better off having a specific check clock.
		
		float timeLeft = storeProduct.TimeLeft;
		
		if(timerLabel != null)
		{	
			if(rewardsGrid != null)
			{
				timerLabel.text = Utils.FormatTime(timeLeft);
			}
			else
			{
				timerLabel.text = Utils.FormatTime(timeLeft);
			}
		}
		
		if(timeLeft <= 0.0f)
		{
			// If it's a bundle then close the window since it's expiring!
			UIStoreIAPProductAssetBundle assetBundle = this as UIStoreIAPProductAssetBundle;
			
			if(assetBundle != null)
			{
				assetBundle.CloseWindow();
			}

			storeProduct.IsAvailable = false;
		}


		// The buy button and timer label follow IsAvailable whatever set it, not only expiry.
		if(!storeProduct.IsAvailable )
		{
			buyButton.gameObject.SetActive(false);
			
			if(timerLabel != null)
			{
				timerLabel.enabled = false;
			}
		}
		else
		{
			buyButton.gameObject.SetActive(true);		
			
			if(timerLabel != null)
			{
				timerLabel.enabled = true;
			}
		}
	}
	
	public void Update()
	{
		// reposition the grid constantly to fit the windows within the available size
		if(rewardsGrid != null)
		{
			rewardsGrid.Reposition();
		}
	}
	
	void OnEnable()
	{
		// Set starts the loop the first time; this restarts it after a disable cancelled it, once
		// a product has been assigned.
		if(storeProduct!= null && storeProduct.HasTimer)
		{
			StartRepeatingUpdateTimeLeft();
		}		
		
	
		// Paired with the removal in OnDisable, so each enabled row holds one handler.
		IAPStoreProduct.offerStatusChanged+= CheckSubscriptionStatus;
	}
	
	void OnDisable()
	{
		CancelInvoke("UpdateTimeLeft");
		CancelInvoke("CheckSubscriptionStatus");
		
		IAPStoreProduct.offerStatusChanged -= CheckSubscriptionStatus;
	}
	
	void StartRepeatingUpdateTimeLeft()
	{
		// Cancelling first stops Set followed by OnEnable from running two loops.
		CancelInvoke("UpdateTimeLeft");
		InvokeRepeating("UpdateTimeLeft", 0.001f, 1f);
	}
	
	private void CheckSubscriptionStatus(string id)
	{
		if(storeProduct == null)
		{
			return;
		}
		
		// Status events for other products are ignored.
		if(storeProduct.ProductId == id)
		{
			if(storeProduct.IsAvailable)
			{
				buyButton.gameObject.SetActive(true);				
			}
			else
			{
				buyButton.gameObject.SetActive(false);
			}		
		}
	}
	/// <summary>
	/// Parameterless form that checks this row's own product.
	/// </summary>
	private void CheckSubscriptionStatus()
	{
		CheckSubscriptionStatus(storeProduct.ProductId);
	}

	void RepeatCheckSubscriptionStatus()
	{
		CancelInvoke("CheckSubscriptionStatus");
		InvokeRepeating("CheckSubscriptionStatus", 0.001f, 1f);	
	}
	
}
