/// <summary>
/// UI onboarding build.
/// Handle the building in the onboarding that doesn't need tutorial panel.
/// </summary>
using UnityEngine;

/// <summary>
/// Each instance picks its completion key and tutorial type from its GameObject name; the static
/// members then read whatever the most recently enabled instance stored.
/// </summary>
public class UIOnboardingBuild : MonoBehaviour
{
	public PlayMakerFSM fsm;
	private string onboardingTitle;

	public static string TutorialType = string.Empty;
	public static string onboardingCompletedText;

	/// <summary>
	/// Both statics are shared by every instance, so the last enabled building decides the key used
	/// by OnboardingCompleted and IsOnboardCompleted; a name matching no case keeps the previous
	/// values.
	/// </summary>
	void OnEnable ()
	{
		onboardingTitle = gameObject.name;

		switch (onboardingTitle) {
		case "Lumber Camp":
			onboardingCompletedText = "onboardingLumberCampCompleted";
			TutorialType = "LumberCamp";
			break;
		case "University":
			onboardingCompletedText = "onboardingUniversityCompleted";
			TutorialType = "University";
			break;
		case "Quarry":
			onboardingCompletedText = "onboardingQuarryCompleted";
			TutorialType = "Quarry";
			break;
		case "IronMine":
			onboardingCompletedText = "onboardingIronMineCompleted";
			TutorialType = "IronMine";
			break;
		case "House":
			onboardingCompletedText = "onboardingHouseCompleted";
			TutorialType = "House";
			break;
		case "Barracks":
			onboardingCompletedText = "onboardingUBarracksCompleted";
			TutorialType = "Barracks";
			break;
		}
	}

	/// <summary>
	/// Restores the city view when the onboarding object is hidden: modal holder shown, overlay and
	/// notifications fully opaque, scrolling and pinch zoom back on, centering off and zoom reset
	/// to size 1; all of it is skipped while GameManager.isShuttingDown is set.
	/// </summary>
	public void OnDisable ()
	{
		if (!GameManager.isShuttingDown) {
			GameManager.Instance.uiComponents.uiModalHolder.SetActive (true);

			GameManager.Instance.uiComponents.overlayHolder.GetComponent<UIRect> ().alpha = 1f;
			GameManager.Instance.uiComponents.notificationHolder.GetComponent<UIRect> ().alpha = 1f;

			GameManager.Instance.uiComponents.cityScrollView.GetComponent<UIScrollView> ().enabled = true;
			GameManager.Instance.uiComponents.cityScrollView.GetComponent<UICenterOnChild> ().enabled = false;
			GameManager.Instance.uiScripts.cityViewPinchZoom.enabled = true;
			GameManager.Instance.uiScripts.cityViewPinchZoom.gameObject.GetComponent<Camera> ().orthographicSize = 1f;

			// Makes the FSM start over the next time this object is enabled.
			fsm.Fsm.RestartOnEnable = true;
		}
	}

	public static void OnboardingCompleted ()
	{	
		// The key is saved at once so the completion survives a quit before the next automatic
		// save.
		PlayerPrefs.SetInt (onboardingCompletedText, 1);
		PlayerPrefs.Save ();

		MobileAppTrackerHandler.TrackOnboardingCompleted (onboardingCompletedText);

		GameManager.Instance.uiComponents.highlightRecommendedQuest.GetComponent<UIRecommendedQuest> ().HighlightQuest ();

		// The daily reward modal opens only when the stored key is exactly "onboardingCompleted"
		// and a daily bonus is available.
		if (Game.Instance.isDailyBonusAvailable && onboardingCompletedText == "onboardingCompleted") {
			GameManager.Instance.ShowDailyRewardModal();
		}

	}

	/// <summary>
	/// Only the key's presence is checked, so any stored value counts as completed.
	/// </summary>
	public static bool IsOnboardCompleted ()
	{
		if (PlayerPrefs.HasKey (onboardingCompletedText)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Every comparison is strict: 100 food or 100 wood fails and 101 passes; housing must exceed
	/// 76.
	/// </summary>
	public static bool HasResourcesTrain(){
		bool isFoodAvailable = Game.Instance.getResource (2).Amount > 100;
		bool isHousingAvailable = Game.Instance.getResource (3).Amount > 76;
		bool isWoodAvailable = Game.Instance.getResource (4).Amount > 100;

		if (isFoodAvailable && isHousingAvailable && isWoodAvailable) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Science must exceed 450, so exactly 450 returns false.
	/// </summary>
	public static bool HasResourcesResearch(){
		bool isScienceAvailable = Game.Instance.getResource (5).Amount > 450; 

		if (isScienceAvailable) {
			return true;
		} else {
			return false;
		}
	}
}
