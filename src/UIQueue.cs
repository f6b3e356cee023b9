/*
 * Lists running queue timers as progress bars in a grid, collapsed to activeProgressBarsDisplay
 * rows behind a "more" button. DisplayTimer adds a bar for a timer, stretches it to this panel's
 * width and repositions the grid, then CheckActiveProgressBars counts the children of
 * queueDisplayTransform to show or hide the panel, the button and the panel height.
 * ToggleProgressBarsDisplay switches between collapsed and expanded heights, and
 * isProgressBarGroupExpanded decides which one later recounts use. CheckVideoAdsIndicator marks at
 * most one eligible timer with the video indicator.
 */
using UnityEngine;
using I2.Loc;

public class UIQueue : MonoBehaviour {

	public GameObject queueTimerPrefab;
	public GameObject progressBarGroupButton;
	
	public UIWidget heightModifier;
	public UIGrid queueGrid;	
	public Transform queueDisplayTransform;
	
	public UIPanel progressBarPanel;
	
	public int activeProgressBarsDisplay = 2;
	
	private GameObject m_QueueTimer;
	private UIWidget m_ProgressBarForeground;	
	
	private float progressBarHeight;
	private UIProgressBarGroupButton uiProgressBarGroupButton;
	private bool isProgressBarGroupExpanded;
	
	private int activeProgressBars;

    void Awake()
    {		
		// The grid's cell height is cached as the height of one bar for the panel height
		// calculation.
		progressBarHeight = queueGrid.cellHeight;	
		uiProgressBarGroupButton = progressBarGroupButton.GetComponent<UIProgressBarGroupButton>();
		queueGrid.onCustomSort = Utils.SortById;
    }
	
	public void OnEnable ()
	{
		if (queueDisplayTransform.childCount > 0) {
			NGUITools.SetActive (progressBarPanel.cachedGameObject, true);						
			queueGrid.Reposition ();
			queueGrid.repositionNow = true;
			CheckActiveProgressBars ();
			
		} else {
			NGUITools.SetActive (progressBarPanel.cachedGameObject, false);				
		}
	}
    
    /// <summary>
    /// display a timer that expires soon!
    /// </summary>
    /// <param name="queueTimer">
    /// A <see cref="QueueTimer"/>
    /// </param>   
    public void DisplayTimer(QueueTimer queueTimer)
    {   

		NGUITools.SetActive (progressBarPanel.cachedGameObject, true);
		
		// The bar starts empty; the timer component then displays the given timer.
		m_QueueTimer = NGUITools.AddChild(gameObject, queueTimerPrefab);
		m_QueueTimer.GetComponent<UIProgressBar>().value = 0;
		
		m_QueueTimer.GetComponent<UIQueueTimer>().DisplayTimer(queueTimer);
		
		UIWidget widget = m_QueueTimer.GetComponent<UIWidget>();  

		// Anchors are refreshed every update while both sides are tied to this transform with zero
		// offset, so the bar stretches to the full width; switching to OnEnable afterwards stops
		// per-frame recalculation.
		widget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		widget.ResetAndUpdateAnchors();
		widget.leftAnchor.target = transform;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target = transform;  
		widget.rightAnchor.absolute = 0;
		widget.ResetAndUpdateAnchors();  
		widget.name = queueTimer.TimeLeft.ToString ();  
		widget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
		
		queueGrid.Reposition ();
		queueGrid.repositionNow = true;
		
		CheckActiveProgressBars();

		if(VideoAdHandler.CanShowVideoAd()){
			CheckVideoAdsIndicator();
		} //End if VideoAdHandler.CanShowVideoAd()

		if(!isProgressBarGroupExpanded
		   && uiProgressBarGroupButton != null){
			// With five bars and two displayed, the collapsed button reads "3" followed by the
			// lower-cased localized "more" text.
			uiProgressBarGroupButton.buttonLabel.text = (activeProgressBars - activeProgressBarsDisplay) + " " +  ScriptLocalization.MoreButton.ToLower();		
		}
     
    } //End function DisplayTimer

	public void CheckVideoAdsIndicator(){
		// Passing true includes inactive timers, so hidden bars are also considered and cleared.
		UIQueueTimer[] uiQueueTimersList = transform.GetComponentsInChildren<UIQueueTimer> (true);
		UIQueueTimer currentTimer = null;

		//Identify which timer gets the video indicator: the first eligible one, replaced by any
		//eligible timer that has more time left.
		foreach (UIQueueTimer queueTimer in uiQueueTimersList){
			QueueTimer qt = queueTimer.QueueTimer;
			
			if(qt is UpgradeBuildingTimer 
			   || qt is TrainTroopsTimer 
			   || qt is ResearchTimer
			   || qt is DailyQuestTimer 
			   || qt is AllianceQuestTimer
			   || qt is VipQuestTimer
			   || qt is UpgradeHeroEquipmentTimer){ 

				if(currentTimer == null){
					currentTimer = queueTimer;
				}else{
					// The strict comparison keeps the earlier timer on a tie.
					if(currentTimer.QueueTimer.TimeLeft < queueTimer.QueueTimer.TimeLeft){
						currentTimer = queueTimer;
					}
				}			   
			}

			//Little trick to make sure that all of them won't show the indicator and clean it all	
			queueTimer.SetVideoIndicator(false);		
		}

		if (currentTimer != null) {
			currentTimer.SetVideoIndicator (true);		
		}
	}

	/// <summary>
	/// The count comes from queueDisplayTransform's children, so it must be called again after bars
	/// are added or removed.
	/// </summary>
	public void CheckActiveProgressBars ()
	{
		activeProgressBars = queueDisplayTransform.childCount;
		
		//.. If no progress bars, hide the panel
		NGUITools.SetActive (progressBarPanel.cachedGameObject, activeProgressBars > 0);
		
		if (activeProgressBars > activeProgressBarsDisplay) {
			
			// The button toggles after 0.5 seconds through Invoke, which finds the methods by
			// their string names, so renaming them silently breaks this.
			Invoke("InvokeEnableMoreButton", 0.5f);	
			
			if (isProgressBarGroupExpanded) {
				SetProgressBarPanelHeight (activeProgressBars);
			} else {
				// While collapsed, only the label changes; the height stays at the collapsed size
				// set by ToggleProgressBarsDisplay.
				uiProgressBarGroupButton.buttonLabel.text = (activeProgressBars - activeProgressBarsDisplay) + " " +  ScriptLocalization.MoreButton.ToLower();
			}
		} else {
			Invoke("InvokeDisableMoreButton", 0.5f);
			SetProgressBarPanelHeight (activeProgressBars);
		}
	}
	
	private void InvokeEnableMoreButton() {
		NGUITools.SetActive (progressBarGroupButton, true);
		
	}
	
	private void InvokeDisableMoreButton() {
		NGUITools.SetActive (progressBarGroupButton, false);
	}

	private void SetProgressBarPanelHeight (int modifier)
	{
		// Height is the bar count times the cached cell height plus 12; for example, three bars of
		// height 40 give 132, tweened over 0.1 seconds.
		TweenHeight.Begin (heightModifier, 0.1f, System.Convert.ToInt32 (modifier * progressBarHeight) + 12);
		progressBarPanel.ResetAndUpdateAnchors ();
	}

	/// <summary>
	/// Each switch is logged as a city view action, then applies the other height and label:
	/// collapsing shows activeProgressBarsDisplay rows and the "N more" text, expanding shows every
	/// bar and the localized close text.
	/// </summary>
	public void ToggleProgressBarsDisplay ()
	{    
		if (isProgressBarGroupExpanded) {
			MetricsManagerHandler.Log_ActionCityView (new string[]{"Progress Bar", "Less Bars"});
			SetProgressBarPanelHeight (activeProgressBarsDisplay);
			uiProgressBarGroupButton.buttonLabel.text = (activeProgressBars - activeProgressBarsDisplay) + " " + ScriptLocalization.MoreButton.ToLower();
			isProgressBarGroupExpanded = false;
		} else {
			MetricsManagerHandler.Log_ActionCityView (new string[]{"Progress Bar", "More Bars"});
			SetProgressBarPanelHeight (activeProgressBars);
			uiProgressBarGroupButton.buttonLabel.text = ScriptLocalization.Close;
			isProgressBarGroupExpanded = true;
		}
	}

	public void ClearQueue ()
	{
		if (!GameManager.isShuttingDown) {
			// The loop ends only if each destroy removes the child from queueDisplayTransform at
			// once, since a deferred Destroy alone would leave childCount unchanged.
			while (queueDisplayTransform.childCount > 0) {
				NGUITools.Destroy (queueDisplayTransform.GetChild (0).gameObject);	
			}
		
			// The "more" button is hidden directly here, and any pending Invoke from
			// CheckActiveProgressBars can still change it later.
			if (uiProgressBarGroupButton != null) {
				uiProgressBarGroupButton.gameObject.SetActive (false);				
			}
		}
	}
	
}
