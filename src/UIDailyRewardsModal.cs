/*
 * Builds the daily reward list each time the modal is enabled. OnEnable makes one row per entry of
 * Game.Instance.DailyRewards from prefab under grid and records each day's item. Set then marks
 * every row as collected, to collect or locked, measured against
 * CurrentRewardToBeCollectedForDailyReward, and gives each row a day number. CollectDailyReward
 * asks GameManager to collect. Its callback animates the row saved in rewardToCollect and starts a
 * coroutine that closes the window two seconds later. OnDisable destroys all rows, so each enable
 * starts from an empty grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using I2.Loc;
using SimpleJson;
using UnityEngine;

public class UIDailyRewardsModal : MonoBehaviour
{
	private Item itemToCollect;
	public UIButton collectButton;
	public UIGrid grid;
	public bool isCollected;
	private UIDailyReward rewardToCollect;
	/// <summary>
	/// Filled by position in OnEnable, one element per DailyRewards entry, so more than 30 entries
	/// would run past its end; Set reads the same positions.
	/// </summary>
	public UIDailyReward[] rewards = new UIDailyReward[30];
	private Dictionary<int, Item> rewardItems = new Dictionary<int, Item>();
	public UIScrollView scrollView;
	public UnityEngine.GameObject prefab;
	public UILabel daysInARowText;

	private void Awake()
	{
	}

	public void OnEnable()
	{
		int index = 0;
		// Recreated on each enable so days from an earlier opening do not linger; Add throws if
		// DailyRewards repeats a day value.
		this.rewardItems = new Dictionary<int, Item>();
		// Rows are created in the same order as the entries, so rewards[i] is the row made for the
		// i-th reward.
		Game.Instance.DailyRewards.ForEach(delegate(JSONNode dataObject)
		{
			Item item = Game.Instance.Items.GetItem(ConvertJson.ToString(dataObject.GetValue("itemId")));
			this.rewardItems.Add(ConvertJson.ToInt32(dataObject.GetValue("day")), item);
			UnityEngine.GameObject rewardRow = this.AddDailyReward(this.prefab);
			rewardRow.name = "Day: " + ConvertJson.ToInt32(dataObject.GetValue("day"));
			this.rewards[index] = rewardRow.GetComponent<UIDailyReward>();
			index++;
		});
		this.Set();
	}

	private void OnDisable()
	{
		this.ClearList();
	}

	private void Set()
	{
		int rowDay = Game.Instance.CurrentDayInARowForDailyReward;
		int currentDayInARow = Game.Instance.CurrentDayInARow;
		// 1 when the first day in rewardItems is the one to collect, otherwise 2, which also
		// lowers rowDay by one before the loop.
		int firstRowCase = (this.rewardItems.Keys.ToList()[0] != Game.Instance.CurrentRewardToBeCollectedForDailyReward) ? 2 : 1;
		this.isCollected = !Game.Instance.isDailyBonusAvailable;
		this.collectButton.isEnabled = !this.isCollected;
		if (firstRowCase == 1)
		{
			this.daysInARowText.text = ScriptLocalization.Get("DailyRewardsInfoText");
		}
		else
		{
			this.daysInARowText.text = ScriptLocalization.DailyRewardsDaysInARow.Replace("{DAYS}", currentDayInARow.ToString() + " " + ScriptLocalization.Days);
			// Example: CurrentDayInARowForDailyReward 5, not collected, three rows. rowDay becomes
			// 4 and the rows receive 4, 5 and 6.
			rowDay--;
		}
		bool toCollectReached = false;
		int row = 0;
		// Pairs each dictionary entry with the next row in rewards. Entries before the day to
		// collect become collected rows, the matching entry becomes the row to collect (or a
		// collected row once claimed), and every later entry becomes locked.
		foreach (KeyValuePair<int, Item> current in this.rewardItems)
		{
			if (!toCollectReached && current.Key != Game.Instance.CurrentRewardToBeCollectedForDailyReward)
			{
				if (this.isCollected)
				{
					this.rewards[row++].SetCollected(this.GetRewardForDay(current.Key), currentDayInARow + rowDay);
				}
				else
				{
					this.rewards[row++].SetCollected(this.GetRewardForDay(current.Key), rowDay++);
				}
			}
			else if (!toCollectReached && current.Key == Game.Instance.CurrentRewardToBeCollectedForDailyReward)
			{
				this.itemToCollect = this.GetRewardForDay(current.Key);
				// Taken before row advances, so it is the row set in this branch.
				// AnimateCollectSucces animates this row.
				this.rewardToCollect = this.rewards[row];
				// Once claimed, the day numbers come from currentDayInARow, which keeps counting
				// up through the locked rows after this one.
				if (this.isCollected)
				{
					this.rewards[row++].SetCollected(this.itemToCollect, currentDayInARow++);
				}
				else
				{
					this.rewards[row++].SetToCollect(this.itemToCollect, rowDay++);
				}
				toCollectReached = true;
			}
			else if (this.isCollected)
			{
				this.rewards[row++].SetLocked(this.GetRewardForDay(current.Key), currentDayInARow++);
			}
			else
			{
				this.rewards[row++].SetLocked(this.GetRewardForDay(current.Key), rowDay++);
			}
		}
	}

	private Item GetRewardForDay(int day)
	{
		return this.rewardItems[day];
	}

	public void CollectDailyReward()
	{
		this.collectButton.isEnabled = false;
		// The callback runs after the collect request: it animates, schedules the close and clears
		// the availability flag. Nothing here re-enables the button before Set runs on the next
		// enable.
		GameManager.Instance.CollectDailyBonus(delegate
		{
			this.AnimateCollectSucces();
			// Started by name, so the string must match the coroutine method exactly.
			base.StartCoroutine("CloseDailyRewardsWindow");
			Game.Instance.isDailyBonusAvailable = false;
		});
	}

	private void AnimateCollectSucces()
	{
		// The check mark starts empty and five times its size before it is shown; both tweens wait
		// 0.7 s, then fill it over 1.4 s and shrink it to unit scale over 1 s.
		this.rewardToCollect.rewardCollected.fillAmount = 0f;
		this.rewardToCollect.rewardCollected.transform.localScale = 5f * Vector3.one;
		NGUITools.SetActive(this.rewardToCollect.rewardCollected.gameObject, true);
		NGUITools.SetActive(this.rewardToCollect.darkOverlay.gameObject, true);
		HOTween.To(this.rewardToCollect.rewardCollected, 1.4f, new TweenParms().Prop("fillAmount", 1).Ease(EaseType.EaseOutBack).Delay(0.7f));
		HOTween.To(this.rewardToCollect.rewardCollected.transform, 1f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack).Delay(0.7f));
		// Only when the row has a TweenScale: it is set to play once toward unit scale.
		if (this.rewardToCollect.gameObject.GetComponent<TweenScale>() != null)
		{
			this.rewardToCollect.gameObject.GetComponent<TweenScale>().style = UITweener.Style.Once;
			this.rewardToCollect.gameObject.GetComponent<TweenScale>().to = new Vector3(1f, 1f, 1f);
		}
		this.rewardToCollect.GetComponent<UIButton>().isEnabled = false;
	}

	private IEnumerator CloseDailyRewardsWindow()
	{
		yield return new WaitForSeconds(2f);
		yield return new WaitForEndOfFrame();
		UIWindow.Hide(GameManager.Instance.uiWindows.dailyRewardsModal);
		// Deactivating this object triggers OnDisable, which destroys all rows.
		this.gameObject.SetActive(false);
	}

	private UnityEngine.GameObject AddDailyReward(UnityEngine.GameObject prefab)
	{
		UnityEngine.GameObject rewardRow = NGUITools.AddChild(this.grid.gameObject, prefab);
		// Repositions after each add so the grid lays out rows as they arrive.
		this.grid.Reposition();
		return rewardRow;
	}

	private void ClearList()
	{
		// Always takes child 0, so the loop ends only if NGUITools.Destroy detaches that child
		// from grid at once.
		while (this.grid.transform.childCount > 0)
		{
			NGUITools.Destroy(this.grid.transform.GetChild(0).gameObject);
		}
	}
}
