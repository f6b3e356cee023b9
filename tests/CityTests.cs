using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CityTests
{
	[Fact]
	public void CompletingAnOnboardingBuildingSavesTracksAndHighlightsTheQuest()
	{
		TestGame.Start();
		// TestGame.Log hands back the text logged while OnboardingCompleted runs, which must hold
		// the completion message naming the PlayerPrefs key.
		string log = TestGame.Log(UIOnboardingBuild.OnboardingCompleted);
		Assert.True(UIOnboardingBuild.IsOnboardCompleted());
		Assert.Equal(1, PlayerPrefs.GetInt("onboardingUBarracksCompleted"));
		Assert.Contains("onboarding completed onboardingUBarracksCompleted", log);
		Assert.True(TestGame.Find("City/RecommendedQuest/highlight").activeSelf);
	}

	[Fact]
	public void ResourceChecksNeedMoreThanTheirThresholds()
	{
		TestGame.Start();
		Assert.True(UIOnboardingBuild.HasResourcesTrain());
		Assert.False(UIOnboardingBuild.HasResourcesResearch());
		// A second Start in the same test restarts with resources 4 and 5 set to 100 and 451,
		// which turns the train check false and the research check true, the reverse of the
		// default data.
		TestGame.Start(data =>
		{
			data["server"]["accounts"]["1001"]["resources"]["4"] = 100;
			data["server"]["accounts"]["1001"]["resources"]["5"] = 451;
		});
		Assert.False(UIOnboardingBuild.HasResourcesTrain());
		Assert.True(UIOnboardingBuild.HasResourcesResearch());
	}

	[Fact]
	public void DisablingAnOnboardingBuildingRestoresTheCityViewUnlessShuttingDown()
	{
		TestGame.Start();
		GameManager gm = GameManager.Instance;
		// Puts the city view into an altered state first: modal holder hidden, overlay alpha 0,
		// scrolling and pinch zoom off and the camera size at 3.
		gm.uiComponents.uiModalHolder.SetActive(false);
		gm.uiComponents.overlayHolder.GetComponent<UIRect>().alpha = 0f;
		gm.uiComponents.cityScrollView.GetComponent<UIScrollView>().enabled = false;
		gm.uiScripts.cityViewPinchZoom.enabled = false;
		gm.uiScripts.cityViewPinchZoom.GetComponent<Camera>().orthographicSize = 3f;
		// GameManager.isShuttingDown is static and so outlives the test; it is reset to false
		// before the second building is disabled.
		GameManager.isShuttingDown = true;
		TestGame.Find("City/ScrollView/House").SetActive(false);
		Assert.False(gm.uiComponents.uiModalHolder.activeSelf);
		GameManager.isShuttingDown = false;
		// Disabling Quarry while not shutting down restores everything: modal holder shown, alpha
		// 1, scrolling and pinch zoom on, center-on-child off, camera size 1, and the building's
		// FSM set to restart on enable.
		TestGame.Find("City/ScrollView/Quarry").SetActive(false);
		Assert.True(gm.uiComponents.uiModalHolder.activeSelf);
		Assert.Equal(1f, gm.uiComponents.overlayHolder.GetComponent<UIRect>().alpha);
		Assert.True(gm.uiComponents.cityScrollView.GetComponent<UIScrollView>().enabled);
		Assert.False(gm.uiComponents.cityScrollView.GetComponent<UICenterOnChild>().enabled);
		Assert.True(gm.uiScripts.cityViewPinchZoom.enabled);
		Assert.Equal(1f, gm.uiScripts.cityViewPinchZoom.GetComponent<Camera>().orthographicSize);
		Assert.True(TestGame.Find("City/ScrollView/Quarry").GetComponent<PlayMakerFSM>().Fsm.RestartOnEnable);
	}

	[Fact]
	public void PowerDisplayFollowsTheLoadedUserAndPowerUpdates()
	{
		TestGame.Start();
		Assert.Equal("12,500", TestGame.Text("UIRoot/HUD/Power/powerAmountLabel"));
		// The account's user entry in the server data is changed directly; the HUD is expected to
		// show 13,000 only after the daily-reward collect, with thousands grouped by a comma.
		Dictionary<string, object> user = StandInData.Current["server"]["accounts"]["1001"]["user"];
		user["power"] = 13000L;
		TestGame.Tap("UIRoot/HUD/DailyRewardsButton");
		TestGame.Tap("UIRoot/Windows/DailyRewards/collectButton");
		Assert.Equal("13,000", TestGame.Text("UIRoot/HUD/Power/powerAmountLabel"));
	}

	[Fact]
	public void SubscriptionIndicatorShowsWhileASubscriptionIsUncollected()
	{
		TestGame.Start();
		Assert.False(TestGame.Find("UIRoot/HUD/SubscriptionIndicator").activeSelf);
		Assert.True(TestGame.Find("UIRoot/HUD/ConnectivityButton").activeSelf);
		// Marking subscription 1 uncollected shows the subscription indicator and hides the
		// connectivity button, the reverse of the default data.
		TestGame.Start(data => data["server"]["accounts"]["1001"]["subscriptions"]["1"]["collected"] = false);
		Assert.True(TestGame.Find("UIRoot/HUD/SubscriptionIndicator").activeSelf);
		Assert.False(TestGame.Find("UIRoot/HUD/ConnectivityButton").activeSelf);
	}

	[Fact]
	public void LandmarkModalShowsTheLandmarkOnTheActiveTileAndItsBonus()
	{
		TestGame.Start();
		// Only the grid position (12, 40) of the active tile is filled in; the modal takes its
		// title and bonus from the landmark there.
		GameManager.Instance.activeKingdomTile = new KingdomTile { cacheResource = new MapCacheResource { GridPosition = new Vector2(12, 40) } };
		UIModal.Instance.Show(TestGame.Find("UIRoot/Modals/LandmarkTileModal"));
		Assert.Equal("Old Lighthouse", TestGame.Text("UIRoot/Modals/LandmarkTileModal/modalTitle"));
		Assert.Equal("Bonus: +10% Gathering", TestGame.Text("UIRoot/Modals/LandmarkTileModal/modalBonus"));
	}

	[Fact]
	public void HeroLevelUpAndGeneralModalsShowTheirValues()
	{
		TestGame.Start();
		// Of the four values, level 4, power gain 120 and total skill points 7 appear in the
		// checked labels; the third value, 2, is shown in none of them.
		TestGame.Find("UIRoot/Modals/HeroLevelUpModal").GetComponent<UIHeroLevelUpModal>().Set(4, 120, 2, 7);
		Assert.Equal("Lord Aldric", TestGame.Text("UIRoot/Modals/HeroLevelUpModal/lordOfCityLabel"));
		Assert.Equal("Level 4", TestGame.Text("UIRoot/Modals/HeroLevelUpModal/heroLevel"));
		Assert.Equal("+120", TestGame.Text("UIRoot/Modals/HeroLevelUpModal/powerGainLabel"));
		Assert.Equal("7", TestGame.Text("UIRoot/Modals/HeroLevelUpModal/totalSkillPointsLabel"));
		UIGeneralModal general = TestGame.Find("UIRoot/Modals/GeneralModal").GetComponent<UIGeneralModal>();
		general.SetValues("Title", "Sub", "Message");
		// The message label's top anchor sits at -55 with a subtitle and moves to -40 when the
		// subtitle is empty.
		Assert.Equal(-55, general.messageLabel.topAnchor.absolute);
		general.SetValues("Title", string.Empty, "Message");
		Assert.Equal(-40, general.messageLabel.topAnchor.absolute);
		Assert.Equal("Message", general.messageLabel.text);
	}
}
