/*
 * Checks the store window opened from the HUD button. It covers which rows the window builds and
 * in what order, their labels, reward lists and details view, timed and subscription rows, buying
 * from a row, and rebuilding on reopen. Each test starts through TestGame, reads labels by path,
 * and counts rows by object name among direct children.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

public class StoreTests
{
	const string Store = "UIRoot/Windows/Store";
	const string Grid = Store + "/products/grid";

	static void OpenStore()
	{
		TestGame.Tap("UIRoot/HUD/StoreButton");
	}

	static int Count(string path, string name)
	{
		// Casting a Transform walks only its direct children, so nested objects with the same name
		// are not counted.
		return TestGame.Find(path).transform.Cast<Transform>().Count(t => t.name == name);
	}

	[Fact]
	public void StoreListsTheAvailablePacksInCatalogOrderWithPricesAndBanners()
	{
		TestGame.Start();
		TestGame.Pack("subscription_30").IsAvailable = false;
		OpenStore();
		// With the subscription set unavailable, two rows remain in catalog order; the promo pack,
		// whose bundle loads only after onboarding, gets no row.
		Assert.Equal(new[] { "NormalPack(Clone)", "SpecialPack(Clone)" }, TestGame.Find(Grid).transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal("$4.99", TestGame.Text(Grid + "/NormalPack(Clone)/priceLabel"));
		Assert.Equal("Pouch of Gold", TestGame.Text(Grid + "/NormalPack(Clone)/titleLabel"));
		Assert.False(TestGame.Find(Grid + "/NormalPack(Clone)/bonusDisplay").activeSelf);
		Assert.Equal("+150% Bonus Items", TestGame.Text(Grid + "/SpecialPack(Clone)/bonusLabel"));
		Assert.True(TestGame.Find(Grid + "/SpecialPack(Clone)/bonusDisplay").activeSelf);
		Assert.True(TestGame.Find(Store + "/products").activeSelf);
		Assert.False(TestGame.Find(Store + "/productDetails").activeSelf);
	}

	[Fact]
	public void RowsShowFiveRewardsAndOnlyMoreThanFiveGetMoreWhichOpensTheDetails()
	{
		TestGame.Start(data =>
		{
			JsonArray rewards = data["server"]["config"]["catalog"][0]["rewards"].AsArray();
			// Pads the first catalog entry to exactly five rewards, the most a row shows without a
			// more button.
			while (rewards.Count < 5)
				rewards.Add(JsonNode.Parse("{\"text\":\"Wood\",\"amount\":1,\"icon\":\"wood_s\"}"));
		});
		OpenStore();
		Assert.Equal(5, Count(Grid + "/NormalPack(Clone)/rewardsGrid", "RewardRow(Clone)"));
		// ZZZZZZZ is the more button's object name. The special pack's details list seven rewards,
		// so its row gets the button after the five it shows.
		Assert.Equal(0, Count(Grid + "/NormalPack(Clone)/rewardsGrid", "ZZZZZZZ"));
		Assert.Equal(5, Count(Grid + "/SpecialPack(Clone)/rewardsGrid", "RewardRow(Clone)"));
		Assert.Equal("ZZZZZZZ", TestGame.Find(Grid + "/SpecialPack(Clone)/rewardsGrid").transform.GetChild(5).name);

		TestGame.Tap(Grid + "/SpecialPack(Clone)/rewardsGrid/ZZZZZZZ");
		Assert.True(TestGame.Find(Store + "/productDetails").activeSelf);
		Assert.Equal(7, Count(Store + "/productDetails/view/trueRewardsGrid", "RewardRow(Clone)"));
		Assert.Equal("Knight's Chest", TestGame.Text(Store + "/productDetails/view/titleLabel"));
	}

	[Fact]
	public void BuyButtonRunsThePurchase()
	{
		TestGame.Start();
		OpenStore();
		// Payments are off after TestGame.Start, so a failed purchase line shows that the button
		// reached the purchase path.
		string log = TestGame.Log(() => TestGame.Tap(Grid + "/NormalPack(Clone)/buyButton"));
		Assert.Contains("Purchase of pack_gold_small failed", log);
	}

	[Fact]
	public void TimedPackCountsDownAndHidesItsBuyButtonAtExpiry()
	{
		TestGame.Start(data =>
		{
			data["server"]["config"]["catalog"][0]["start"] = DateTime.Now.AddDays(-1).ToString("o");
			data["server"]["config"]["catalog"][0]["end"] = DateTime.Now.AddSeconds(2).ToString("o");
		});
		OpenStore();
		Assert.False(TestGame.Find(Grid + "/SpecialPack(Clone)/timer").activeSelf);
		// The label reads 1 or 2 seconds, depending on how much time has passed since the data was
		// built.
		Assert.Matches("^0:00:0[12]$", TestGame.Text(Grid + "/NormalPack(Clone)/timer/timerLabel"));
		Assert.True(TestGame.Find(Grid + "/NormalPack(Clone)/buyButton").activeSelf);
		Thread.Sleep(2100);
		// The sleep passes the end, and 70 frames let the row refresh.
		TestGame.Frames(70);
		Assert.False(TestGame.Find(Grid + "/NormalPack(Clone)/buyButton").activeSelf);
		Assert.False(TestGame.Pack("pack_gold_small").IsAvailable);
	}

	[Fact]
	public void SubscriptionRowShowsItsTextsAndHidesItsBuyButtonWhenTheOfferEnds()
	{
		TestGame.Start();
		string log = TestGame.Log(() => { OpenStore(); TestGame.Frames(70); });
		// This message must not appear while the row updates for 70 frames.
		Assert.DoesNotContain("couldn't be called", log);
		const string Row = Grid + "/SubscriptionPack(Clone)";
		Assert.Equal("Royal Subscription", TestGame.Text(Row + "/subscriptionTitleLabel"));
		Assert.Equal("Gold every day for 30 days", TestGame.Text(Row + "/expirationLabel"));
		Assert.Equal("300 gold on each of 30 days", TestGame.Text(Row + "/infoLabel"));
		// No frames run between this change and the check, so the button is expected to hide as
		// soon as IsAvailable is set.
		TestGame.Pack("subscription_30").IsAvailable = false;
		Assert.False(TestGame.Find(Row + "/buyButton").activeSelf);
	}

	[Fact]
	public void ReopeningTheStoreRebuildsTheRowsWithoutDoubles()
	{
		TestGame.Start();
		OpenStore();
		UIWindow.Hide(TestGame.Find(Store).GetComponent<UIPanel>());
		OpenStore();
		// There are three rows, not six, so reopening rebuilds the rows rather than adding to
		// them.
		Assert.Equal(3, TestGame.Find(Grid).transform.childCount);
	}

	[Fact]
	public void StoreShowsTheDetailsInsteadOfTheListWhenAskedTo()
	{
		TestGame.Start();
		// This is set before opening, so the window starts on the details view.
		TestGame.Find(Store).GetComponent<UIStore>().showProducts = false;
		OpenStore();
		Assert.False(TestGame.Find(Store + "/products").activeSelf);
		Assert.True(TestGame.Find(Store + "/productDetails").activeSelf);
	}
}
