/*
 * Checks the promo pack popup at launch and the promo rows in the store. Most tests use
 * SecondLaunch, which edits the game data before the first start and then relaunches with the
 * onboarding flag set, because PlayerPrefs survive TestGame.Restart. Results are read from scene
 * objects found by path, from PlayerPrefs and from the IAPStoreManager and Game singletons.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

public class PromoTests
{
	const string Popup = "UIRoot/PromoDisplay/uiPromoPack";

	/// <summary>
	/// A second promo pack, under its web-payment id, whose bundle also loads.
	/// </summary>
	static void TwoPromoPacks(JsonNode data)
	{
		// The entry is copied through a JSON string so the edits leave the original alone and the
		// copy has no parent, which adding a node to a second array requires.
		JsonNode second = JsonNode.Parse(data["server"]["config"]["catalog"][3].ToJsonString());
		second["productId"] = "http://fb.example/payments/packs/promopack10000.html";
		second["backendId"] = "51";
		data["server"]["config"]["catalog"].AsArray().Add(second);
		data["bundles"].AsArray().Add("promopack10000");
	}

	/// <summary>
	/// The first launch, then a launch with onboarding complete, long enough for the bundles to load.
	/// </summary>
	static void SecondLaunch(Action<JsonNode> edit)
	{
		TestGame.Start(edit);
		PlayerPrefs.SetInt("onboardingUBarracksCompleted", 1);
		TestGame.Restart();
		// 300 frames give the pack bundles time to load before any check.
		TestGame.Frames(300);
	}

	static bool PopupShown()
	{
		return TestGame.Find(Popup).activeSelf;
	}

	[Fact]
	public void ShowingLaunchPopsUpTheActivePackAndMovesToTheNextAndTheNextLaunchDoesNot()
	{
		SecondLaunch(TwoPromoPacks);
		Assert.True(PopupShown());
		Assert.Equal("promopack5000", TestGame.Find(Popup + "/art").GetComponent<UISprite>().spriteName);
		Assert.True(TestGame.Find(Popup + "/closeButton").activeSelf);
		// Showing the first pack is expected to leave activePackId at 1, and the next launch,
		// which shows no popup, keeps it there.
		Assert.Equal(1, PlayerPrefs.GetInt("activePackId"));
		Assert.Equal(2, IAPStoreManager.Instance.assetBundlePacks.Count);

		TestGame.Restart();
		TestGame.Frames(300);
		Assert.False(PopupShown());
		Assert.Equal(1, PlayerPrefs.GetInt("activePackId"));
	}

	[Fact]
	public void DisplayModeTwoShowsOnEveryLaunch()
	{
		TestGame.Start(data => data["server"]["config"]["promosDisplayMode"] = 2);
		PlayerPrefs.SetInt("onboardingUBarracksCompleted", 1);
		TestGame.Restart();
		// There are two restarts after the flag is set, so the popup must also show on a later
		// launch, not only the first one that could show it.
		TestGame.Restart();
		TestGame.Frames(300);
		Assert.True(PopupShown());
	}

	[Fact]
	public void NothingLoadsBeforeOnboardingIsComplete()
	{
		TestGame.Start();
		TestGame.Restart();
		TestGame.Frames(300);
		Assert.Empty(IAPStoreManager.Instance.assetBundlePacks);
		Assert.False(PopupShown());
	}

	[Fact]
	public void PackWhoseBundleNeverLoadsGetsNoStoreRow()
	{
		// No bundle loads from an empty list, so neither the popup nor a PromoPack row appears.
		SecondLaunch(data => data["bundles"] = new JsonArray());
		Assert.False(PopupShown());
		TestGame.Tap("UIRoot/HUD/StoreButton");
		Assert.Null(TestGame.Find("UIRoot/Windows/Store/products/grid").transform.Find("PromoPack(Clone)"));
	}

	[Fact]
	public void CloseButtonHidesThePopup()
	{
		SecondLaunch(null);
		TestGame.Tap(Popup + "/closeButton", 10);
		Assert.False(PopupShown());
	}

	[Fact]
	public void PopupClosesItselfWhenThePackExpires()
	{
		// The pack ends four seconds after the data is built, and 4.1 seconds of sleep plus 70
		// frames take the game past that end.
		SecondLaunch(data => data["server"]["config"]["catalog"][3]["end"] = DateTime.Now.AddSeconds(4).ToString("o"));
		Assert.True(PopupShown());
		Thread.Sleep(4100);
		TestGame.Frames(70);
		Assert.False(PopupShown());
		Assert.False(Game.Instance.InAppPurchaseStoreItems[3].IsAvailable);
	}

	[Fact]
	public void LoadedPromoPacksGetTheirStoreRows()
	{
		SecondLaunch(TwoPromoPacks);
		TestGame.Tap("UIRoot/HUD/StoreButton");
		Transform grid = TestGame.Find("UIRoot/Windows/Store/products/grid").transform;
		// Index 3 comes after the three regular rows, and index 4 is the copy that TwoPromoPacks
		// adds.
		Assert.Equal("PromoPack(Clone)", grid.GetChild(3).name);
		Assert.Equal("+370% Bonus Items", grid.GetChild(3).Find("bonusLabel").GetComponent<UILabel>().text);
		Assert.Equal("promopack10000", grid.GetChild(4).Find("art").GetComponent<UISprite>().spriteName);
	}
}
