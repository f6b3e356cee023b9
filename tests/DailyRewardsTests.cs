/*
 * Tests the daily-rewards window reached from the HUD button: which of the five shown rows are
 * collected, darkened or open, what collecting gives, and how the window animates and closes. Open
 * returns the row components under the grid and Rows turns them into a compact string the asserts
 * compare against.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class DailyRewardsTests
{
	const string Window = "UIRoot/Windows/DailyRewards";

	static UIDailyReward[] Open()
	{
		TestGame.Tap("UIRoot/HUD/DailyRewardsButton");
		return TestGame.Find(Window + "/grid").GetComponentsInChildren<UIDailyReward>();
	}

	/// <summary>
	/// Each row gives its day number, then c if the collected mark is active and d if the dark
	/// overlay is; "1cd 2 3d" means day 1 collected, day 2 open to collect and day 3 locked.
	/// </summary>
	static string Rows(UIDailyReward[] rows)
	{
		return string.Join(" ", rows.Select(r => r.dayLabel.text + (r.rewardCollected.gameObject.activeSelf ? "c" : "") + (r.darkOverlay.gameObject.activeSelf ? "d" : "")));
	}

	[Fact]
	public void RowsAreCollectedBeforeTheDayToCollectAndLockedAfterIt()
	{
		TestGame.Start();
		UIDailyReward[] rows = Open();
		Assert.Equal("1cd 2 3d 4d 5d", Rows(rows));
		Assert.Equal("Wood Crate", rows[1].itemLabel.text);
		Assert.True(TestGame.Find(Window + "/collectButton").GetComponent<UIButton>().isEnabled);
		Assert.Equal("You have logged in 1 days in a row!", TestGame.Find(Window + "/daysInARowText").GetComponent<UILabel>().text);
	}

	[Fact]
	public void CollectedDayShowsEveryRowCollectedUpToItWithItsDayNumbers()
	{
		// Starting as device account 2002 shows days 5 to 9 with 5 and 6 collected, so nothing is
		// left to collect and the button is disabled.
		TestGame.Start(data => data["server"]["deviceAccount"] = "2002");
		Assert.Equal("5cd 6cd 7d 8d 9d", Rows(Open()));
		Assert.False(TestGame.Find(Window + "/collectButton").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void CollectingGivesTheItemAnimatesTheRowAndClosesAfterTwoSeconds()
	{
		TestGame.Start();
		Open();
		TestGame.Tap(Window + "/collectButton");
		// Index 1 is the row for day 2, the day collected here.
		UIDailyReward row = TestGame.Find(Window + "/grid").GetComponentsInChildren<UIDailyReward>()[1];
		Assert.False(TestGame.Find(Window + "/collectButton").GetComponent<UIButton>().isEnabled);
		Assert.False(row.GetComponent<UIButton>().isEnabled);
		Assert.Equal(1, Game.Instance.Items.GetItem("105").Quantity);
		Assert.True(row.rewardCollected.gameObject.activeSelf);
		// A fill below 1 right after the tap shows that the collected mark is still animating.
		Assert.True(row.rewardCollected.fillAmount < 1f);
		Assert.False(Game.Instance.isDailyBonusAvailable);
		// 100 frames nearly finish the fill while the window stays open; 30 more are enough for it
		// to close.
		TestGame.Frames(100);
		Assert.True(row.rewardCollected.fillAmount > 0.9f);
		Assert.True(TestGame.Find(Window).activeSelf);
		TestGame.Frames(30);
		Assert.False(TestGame.Find(Window).activeSelf);

		// Reopening shows day 2 collected as well, so the collect lasts beyond the window.
		Assert.Equal("1cd 2cd 3d 4d 5d", Rows(Open()));
	}
}
