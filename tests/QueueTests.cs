/*
 * Checks the HUD queue panel that is built from the timers in the game data. It covers one
 * UIQueueTimer bar per timer, a MoreBars button when there are more than two timers, the video
 * mark, and clearing. Bars searches inactive children too, so hidden bars are counted.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class QueueTests
{
	const string Panel = "UIRoot/HUD/QueuePanel";

	static UIQueueTimer[] Bars()
	{
		return TestGame.Find(Panel + "/Queue").GetComponentsInChildren<UIQueueTimer>(true);
	}

	[Fact]
	public void EachTimerGetsABarAndMoreThanTwoGetAMoreButtonThatExpandsAndCollapses()
	{
		TestGame.Start();
		Assert.Equal(new[] { "0:05:20", "0:30:00", "1:30:00" }, Bars().Select(b => b.timeLabel.text));
		Assert.Equal(0.25f, Bars()[2].progressBar.value, 2);
		TestGame.Frames(30);
		Assert.True(TestGame.Find(Panel + "/MoreBars").activeSelf);
		Assert.Equal("1 more", TestGame.Find(Panel + "/MoreBars/buttonLabel").GetComponent<UILabel>().text);
		UIWidget height = TestGame.Find(Panel + "/Background").GetComponent<UIWidget>();
		TestGame.Tap(Panel + "/MoreBars", 10);
		Assert.Equal("Close", TestGame.Find(Panel + "/MoreBars/buttonLabel").GetComponent<UILabel>().text);
		// The expected height is 60 per visible bar plus 12, with three bars when expanded and two
		// when collapsed.
		Assert.Equal(3 * 60 + 12, height.height);
		TestGame.Tap(Panel + "/MoreBars", 10);
		Assert.Equal("1 more", TestGame.Find(Panel + "/MoreBars/buttonLabel").GetComponent<UILabel>().text);
		Assert.Equal(2 * 60 + 12, height.height);
	}

	[Fact]
	public void VideoMarkGoesToTheEligibleTimerWithTheMostTimeLeft()
	{
		TestGame.Start(data => data["server"]["accounts"]["1001"]["timers"].AsArray().Add(JsonNode.Parse("{\"type\":\"HealTroops\",\"secondsLeft\":9000}")));
		// The added 9000-second HealTroops timer has the most time left, yet the mark is expected
		// on the third bar and not the fourth. With ads not ready, no bar has the mark.
		Assert.Equal(new[] { false, false, true, false }, Bars().Select(b => b.videoIndicator.activeSelf));
		TestGame.Start(data => data["ads"]["ready"] = false);
		Assert.DoesNotContain(Bars(), b => b.videoIndicator.activeSelf);
	}

	[Fact]
	public void ClearingTheQueueRemovesTheBars()
	{
		TestGame.Start();
		TestGame.Find(Panel + "/Queue").GetComponent<UIQueue>().ClearQueue();
		Assert.Empty(Bars());
		Assert.False(TestGame.Find(Panel + "/MoreBars").activeSelf);
	}
}
