using UnityEngine;

/// <summary>
/// One day's row in the daily rewards window. Collected rows show rewardCollected; collected and
/// locked rows are darkened.
/// </summary>
public class UIDailyReward : MonoBehaviour
{
	public UILabel dayLabel;
	public UILabel itemLabel;
	public UISprite itemIcon;
	public UISprite rewardCollected;
	public UISprite darkOverlay;

	public void SetCollected(Item item, int day)
	{
		Set(item, day, true, true);
	}

	public void SetToCollect(Item item, int day)
	{
		Set(item, day, false, false);
	}

	public void SetLocked(Item item, int day)
	{
		Set(item, day, false, true);
	}

	void Set(Item item, int day, bool collected, bool dark)
	{
		dayLabel.text = day.ToString();
		itemLabel.text = item.Name;
		itemIcon.spriteName = item.Icon;
		NGUITools.SetActive(rewardCollected.gameObject, collected);
		NGUITools.SetActive(darkOverlay.gameObject, dark);
	}
}
