/*
 * Checks the speed-up window opened from a queue bar: which rows it lists for a timer type, the
 * confirm-then-use flow, the free speed-up, the video row, and cleanup on close. Open replaces the
 * account's timers with a single one, so Game.Instance.Timers[0] is that timer, and it taps the
 * bar whose object name is the timer's starting seconds. Rows reports each row by its item name,
 * or by its object name when it has no item.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

public class SpeedUpTests
{
	const string Window = "UIRoot/Windows/SpeedUp";

	/// <summary>
	/// Starts with one timer of that kind and opens the speed-up window from its bar.
	/// </summary>
	static QueueTimer Open(string type, int secondsLeft, System.Action<JsonNode> edit = null)
	{
		TestGame.Start(data =>
		{
			data["server"]["accounts"]["1001"]["timers"] = JsonNode.Parse("[{\"type\":\"" + type + "\",\"secondsLeft\":" + secondsLeft + "}]");
			if (edit != null)
				edit(data);
		});
		TestGame.Tap("UIRoot/HUD/QueuePanel/Queue/" + secondsLeft + "/speedUpButton", 70);
		return Game.Instance.Timers[0];
	}

	static string[] Rows()
	{
		return TestGame.Find(Window + "/grid").GetComponentsInChildren<UIItem>().Select(x => x.Item == null ? x.name : x.Item.Name).ToArray();
	}

	static UIItem Row(string name)
	{
		return TestGame.Find(Window + "/grid/" + name).GetComponent<UIItem>();
	}

	[Fact]
	public void BuildingTimerListsSpeedUpsWithoutMarchOnesByQuantityAndAMarchOnlyMarchOnes()
	{
		Open("UpgradeBuilding", 1000);
		Assert.Equal(new[] { "_item_free_speed_up", "_item_video", "1 Hour Speed-Up", "5 Minute Speed-Up" }, Rows());
		Open("March", 1000);
		Assert.Equal(new[] { "March Speed-Up" }, Rows());
	}

	[Fact]
	public void UsingAnItemAsksFirstThenShortensTheTimerAndSpendsIt()
	{
		QueueTimer timer = Open("Research", 1000);
		// Child 2 is the first item row, after the free row and the video row.
		TestGame.Find(Window + "/grid").transform.GetChild(2).Find("useButton").SendMessage("OnClick");
		TestGame.Frames(2);
		UIGeneralModalWithConfirmation modal = GameManager.Instance.uiModals.confirmationModal;
		Assert.True(modal.gameObject.activeSelf);
		Assert.Equal("Speed Up", modal.okButtonLabel.text);
		// The ranges allow for seconds passing during the test, and the drop of 300 seconds comes
		// only after OK is pressed.
		Assert.InRange(timer.TimeLeft, 990, 1000);
		modal.okButton.SendMessage("OnClick");
		TestGame.Frames(2);
		Assert.InRange(timer.TimeLeft, 690, 700);
		Assert.Equal(2, Game.Instance.Items.GetItem("101").Quantity);
		Assert.False(modal.gameObject.activeSelf);
	}

	[Fact]
	public void FreeSpeedUpWaitsForTheFreeWindowThenFinishesTheTimer()
	{
		QueueTimer timer = Open("UpgradeBuilding", 302);
		UIItem free = Row("_item_free_speed_up");
		// With 302 seconds left and 2 seconds to wait, the free speed-up opens once 300 seconds
		// are left.
		Assert.Equal("Free speed-up available in [b]0:00:02[/b]", free.description.text);
		Assert.False(free.useButton.isEnabled);
		Thread.Sleep(2100);
		TestGame.Frames(70);
		Assert.True(free.useButton.isEnabled);
		TestGame.Tap(Window + "/grid/_item_free_speed_up/useButton");
		Assert.Equal(0, timer.TimeLeft);
	}

	[Fact]
	public void VipLevelWidensTheFreeWindow()
	{
		Open("UpgradeBuilding", 500, data => data["server"]["accounts"]["1001"]["vip"] = JsonNode.Parse("{\"active\":true,\"level\":1}"));
		// VIP level 1 makes the free speed-up usable with 500 seconds left, so its window is at
		// least that wide.
		Assert.True(Row("_item_free_speed_up").useButton.isEnabled);
		Assert.Equal("Use your free speed-up now!", Row("_item_free_speed_up").description.text);
	}

	[Fact]
	public void VideoRowShowsTheReductionClampedToItsLimits()
	{
		Open("Research", 5400);
		// 5400 seconds gives 540, a tenth; 1000 gives 300 rather than 100, so a floor applies; 100
		// gives 100, never more than the time left.
		Assert.Equal("Watch a video to speed up by [b]0:09:00[/b]", Row("_item_video").description.text);
		Open("Research", 1000);
		Assert.Equal("Watch a video to speed up by [b]0:05:00[/b]", Row("_item_video").description.text);
		Open("Research", 100);
		Assert.Equal("Watch a video to speed up by [b]0:01:40[/b]", Row("_item_video").description.text);
	}

	[Fact]
	public void ClosingTheWindowRemovesItsRowsSoReopeningDoesNotDoubleThem()
	{
		Open("UpgradeBuilding", 1000);
		UIWindow.Hide(GameManager.Instance.uiWindows.speedUpItems);
		TestGame.Frames(2);
		// Hiding the window empties the grid, so reopening shows the same four rows as before.
		Assert.Equal(0, TestGame.Find(Window + "/grid").transform.childCount);
		TestGame.Tap("UIRoot/HUD/QueuePanel/Queue/1000/speedUpButton", 70);
		Assert.Equal(4, Rows().Length);
	}
}
