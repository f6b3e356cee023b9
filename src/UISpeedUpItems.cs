/*
 * Lists the speed-up items that fit the timer held in the static timerPressed, plus a free
 * speed-up row for building upgrades and a watch-ad row when video ads can be shown. On enable it
 * sizes the timer header, adds the extra rows, refreshes the item list and subscribes OnQueueTick
 * to the timer display. Each tick then rewrites the extra rows' descriptions from the time left.
 * ClearWindow keeps the extra rows between refreshes, and OnDisable drops their references first
 * so they are destroyed with the rest.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using System.Linq;
using System.Collections;


public class UISpeedUpItems : UIScrollableUIItemsList
{
	public GameObject freeSpeedUpitemPrefab;
	public GameObject videoItemPrefab;
	public GameObject timeDisplayHolder;
	public UIQueueTimer timerDisplay;
	/// <summary>
	/// Static, so it is shared across instances, and OnEnable and IRefreshView both read it, so it
	/// must be assigned before the window is enabled. When it is null the list stays empty and
	/// there is no header, free row or video row.
	/// </summary>
	public static QueueTimer timerPressed;
	
	/// <summary>
	/// Non-null only while the free speed-up row exists. CheckActiveTimers uses it to avoid
	/// building the row twice, and ClearWindow uses it to decide whether to spare the row.
	/// </summary>
	private GameObject goFreeSpeedUp;
	private UIWidget goFreeSpeedUpWidget;
	private UIButton  freeSpeedUpButton;
	private UIItem goFreeSpeedUpItem;
	
	private GameObject goVideo;
	private UIItem goVideoItem;
	private UIButton videoUpButton;

	/// <summary>
	/// ClearWindow matches these row names to spare the extra rows when it clears the grid.
	/// </summary>
	private const string freeSpeedUpItemName = "_item_free_speed_up";
	private const string videoItemName = "_item_video";

	// Use this for initialization
	void Awake ()
	{
		grid = GetComponentInChildren<UIGrid>();
		if(scrollView == null)
		{
			scrollView = gameObject.GetComponent<UIScrollView>();
		}
		// Row prefabs are reused from the UIResourcesItems component on the resources window.
		myItemPrefab = GameManager.Instance.uiWindows.resourcesItems.GetComponent<UIResourcesItems>().myItemPrefab;
		storeItemPrefab = GameManager.Instance.uiWindows.resourcesItems.GetComponent<UIResourcesItems>().storeItemPrefab;
	}
	
	// Unity's Messages
	private void OnEnable()
	{
		// CheckActiveTimers hands timerPressed to the header display, so it runs only once a timer
		// has been chosen.
		if(timerPressed != null)
		{
			CheckActiveTimers();
		}	

		// Only these timer types get the watch-ad row, so march and heal timers get none.
		if (VideoAdHandler.CanShowVideoAd())
		{
			if (timerPressed is UpgradeBuildingTimer ||
				timerPressed is UpgradeHeroEquipmentTimer ||
				timerPressed is TrainTroopsTimer ||
				timerPressed is ResearchTimer ||
				timerPressed is DailyQuestTimer ||
				timerPressed is AllianceQuestTimer ||
				timerPressed is VipQuestTimer)
			{
				addVideoItem();
			}
		}
		RefreshView();
		// Subscribed here and removed in OnDisable, so each enable adds exactly one handler.
		timerDisplay.QueueTick += OnQueueTick;
		scrollView.ResetPosition();
		scrollView.SetDragAmount(0,0, true);
	}
	private void OnDisable()
	{
		// References are cleared before ClearWindow runs, so it no longer spares the free and
		// video rows and destroys them too.
		goFreeSpeedUp = null;
		goVideo = null;
		ClearWindow();
		timerDisplay.DisplayTimer(null);
		timerDisplay.QueueTick -= OnQueueTick;
	}
	
	public override System.Collections.IEnumerator IRefreshView()
	{
		yield return new WaitForEndOfFrame();
		var receivedItemsList = new List<Item>();
		var marchSpeedUps = false;
		// Timers outside this set leave the list empty, so no item rows are shown.
		if(timerPressed is TrainTroopsTimer || timerPressed is UpgradeBuildingTimer || timerPressed is UpgradeHeroEquipmentTimer || timerPressed is ResearchTimer || timerPressed is DailyQuestTimer || timerPressed is HealTroopsTimer || timerPressed is AllianceQuestTimer || timerPressed is VipQuestTimer || timerPressed is MarchTimer)
		{
			// Get All speed ups
			receivedItemsList = Game.Instance.Items.GetMyAndStoreItems(ItemsHandler.ItemCategory.Speedup);
		}
		if(timerPressed is MarchTimer)
		{
			marchSpeedUps = true;
		}
		
		// March timers see only march speed-ups, and every other timer sees every speed-up except
		// those.
		if(!marchSpeedUps)	
		{
			//Remove March Speedup item
			receivedItemsList.RemoveAll(x => x is ItemMarchSpeedUp);
		}
		else
		{
			receivedItemsList.RemoveAll(x => !(x is ItemMarchSpeedUp));
		}
		
		// Sorted ascending by quantity, so quantities 3, 0 and 10 display as 0, 3, 10.
		receivedItemsList.Sort((x, y) => x.Quantity.CompareTo(y.Quantity));
		DisplayContent(receivedItemsList, hasBuyButton: false);
	}
	
	public override Vector3 ClearWindow()
    {
        // Returns the panel's position from before clearing, or zero when the scroll view has no
        // panel.
        var prevPos = scrollView.panel == null ? new Vector3(0f,0f,0f):scrollView.panel.transform.localPosition;

		// ToList copies the children first, so destroying them does not disturb the enumeration.
		foreach (var child in grid.transform.Cast<Transform>().ToList())
		{
			if((goFreeSpeedUp != null && child.name == freeSpeedUpItemName) ||
				(goVideo != null && child.name == videoItemName && VideoAdHandler.CanShowVideoAd()))
			{continue;}
			NGUITools.Destroy(child.gameObject);
		}
		return prevPos;
	}
	
	protected override List<KeyValuePair<string, UIItem>> GetAddedObjects()
	{
		// Keys are item ids as strings, and UIItem components with no Item are left out.
		return grid.gameObject.GetComponentsInChildren<UIItem>().Where(y => y.Item != null).Select(x => new KeyValuePair<string, UIItem>(x.Item.Id.ToString(), x)).ToList();
	}
	
	protected override void SetupAddedItem(GameObject go)
	{
		base.SetupAddedItem(go);
		// Each new row carries the timer the window was opened for.
		go.GetComponent<UIItem>().Timer = timerPressed;
	}
	
	protected override void SetMyItem(Item item, UIItem uiItem)
	{
		item.SetItemForDisplay(uiItem, showDialogue: true);
	}
	
	private void CheckActiveTimers()
	{
		// The header is shown when any queue is busy or the player has at least one march.
		var checkTimers = GameManager.isEquipmentUpgradeInProgress || GameManager.isBuildingInProgress || GameManager.isTrainingTroopsInProgress || GameManager.isResearchInProgress || GameManager.isDailyQuestInProgress || GameManager.isHealingTroopsInProgress || GameManager.isAllianceQuestInProgress || GameManager.isVipQuestInProgress || (GameManager.Instance.PlayerMarchesInfo.Count > 0);
		var timer = timeDisplayHolder.GetComponent<UIWidget>();
		if(checkTimers)
		{			
			// The visible header is 84 units high. The else branch hides it by collapsing height
			// and alpha to zero rather than deactivating it.
			timer.SetDimensions(timer.width,84);
			timer.alpha = 1;
			timerDisplay.DisplayTimer(timerPressed);		
			NGUITools.SetActive(timeDisplayHolder.gameObject, true);
		}
		else
		{
			timer.height = 0;
			timer.alpha = 0;
		}
        
		// Only building-upgrade timers get the free row, and it is created once per opening.
		if(goFreeSpeedUp == null && timerPressed is UpgradeBuildingTimer)
		{
			goFreeSpeedUp = NGUITools.AddChild(grid.gameObject, freeSpeedUpitemPrefab);

			goFreeSpeedUpWidget = goFreeSpeedUp.GetComponent<UIWidget>();
			goFreeSpeedUpItem = goFreeSpeedUp.GetComponent<UIItem>();
			freeSpeedUpButton = goFreeSpeedUp.GetComponentInChildren<UIButton>();
			if(freeSpeedUpButton != null)
			{
				EventDelegate.Add(freeSpeedUpButton.onClick, GameManager.Instance.UseFreeSpeedUp);
			}
			
			// Zero offsets on both sides of the anchor object make the row exactly as wide as that
			// object.
			goFreeSpeedUpWidget.leftAnchor.target = GameManager.Instance.uiScripts.uiItems.anchorObject.transform;
			goFreeSpeedUpWidget.leftAnchor.absolute = 0;
			goFreeSpeedUpWidget.rightAnchor.target = GameManager.Instance.uiScripts.uiItems.anchorObject.transform;
			goFreeSpeedUpWidget.rightAnchor.absolute = 0;
			goFreeSpeedUpWidget.ResetAndUpdateAnchors();
			// The name must match freeSpeedUpItemName, or ClearWindow destroys the row on the next
			// refresh.
			goFreeSpeedUp.name = freeSpeedUpItemName;
		}
	}	
		
	/// <summary>
	/// Builds the watch-ad row once; while goVideo is set, later enables return early instead of
	/// stacking copies.
	/// </summary>
	private void addVideoItem()
	{
		// already added
		if (goVideo != null)
			return;

		goVideo = NGUITools.AddChild(grid.gameObject, videoItemPrefab);
		UIWidget goVideoWidget = goVideo.GetComponent<UIWidget>();
		goVideoItem = goVideo.GetComponent<UIItem>();
		videoUpButton = goVideo.GetComponentInChildren<UIButton>();
		if (videoUpButton != null)
		{
			EventDelegate.Add(videoUpButton.onClick, VideoAdsButtonClick);
		}

		goVideoWidget.leftAnchor.target = GameManager.Instance.uiScripts.uiItems.anchorObject.transform;
		goVideoWidget.leftAnchor.absolute = 0;
		goVideoWidget.rightAnchor.target = GameManager.Instance.uiScripts.uiItems.anchorObject.transform;
		goVideoWidget.rightAnchor.absolute = 0;
		goVideoWidget.ResetAndUpdateAnchors();
		goVideo.name = videoItemName;
									
	}
	
	public void VideoAdsButtonClick()
	{
		// Passes the window's current timer along to the ad handler.
		VideoAdHandler.ShowSpeedUpVideoAd(timerPressed);
	}
	
	private void OnQueueTick(QueueTimer queueTimer)
	{
		if(queueTimer is UpgradeBuildingTimer && goFreeSpeedUpItem != null && freeSpeedUpButton != null)
		{
			// The free threshold, in minutes, comes from the VIP level when VIP is active and is 5
			// otherwise. With 5 minutes and 900 left, 900 > 300, so the row shows 600 until free
			// and keeps the button disabled.
			var freeSpeedUpMinutes = Game.Instance.VipState.IsActive ? Game.VIPLevels[Game.Instance.VipState.Level].FreeSpeedUp : 5;
			
			if (queueTimer.TimeLeft > freeSpeedUpMinutes * 60)
			{
				goFreeSpeedUpItem.description.text = I2.Loc.ScriptLocalization.FreeSpeedUpAvailableSpeedUpWindow + " [b]" + Utils.FormatTime(queueTimer.TimeLeft - freeSpeedUpMinutes * 60) + "[/b]";
				freeSpeedUpButton.isEnabled = false;
			}
			else
			{
				goFreeSpeedUpItem.description.text = I2.Loc.ScriptLocalization.UseFREESpeedUpWindow;
				//enable the button
				freeSpeedUpButton.isEnabled = true;
			}
		}

		if(goVideo != null)
		{
			// The shown reduction is TimeLeft times the configured percent, clamped to the
			// configured min and max, then capped at TimeLeft. With 0.1, min 300 and max 1800,
			// 3600 left gives 360. With 600 left, 60 is raised to 300.
			var  timeReduction = Game.Instance.VideoAdsSpeedupPercent *	queueTimer.TimeLeft;
			goVideoItem.description.text = I2.Loc.ScriptLocalization.WatchAdDescription.Replace("{TIME}", 
			                                                                                 " [b]" + Utils.FormatTime( Mathf.Min(queueTimer.TimeLeft, (int)Mathf.Max( Mathf.Min(timeReduction,Game.Instance.VideoAdsMaxTimer), Game.Instance.VideoAdsMinTimer ))) + "[/b]");
		}
	}
}
