using UnityEngine;

/// <summary>
/// A banner at the top of the screen that shows for a few seconds.
/// </summary>
public class UINotification : MonoBehaviour
{
	public static UINotification Instance;

	public GameObject banner;
	public UILabel titleLabel;
	public UILabel infoLabel;
	public UISprite icon;
	public float showTime = 3f;

	void Awake()
	{
		Instance = this;
	}

	public void Show(string title, string info, string iconName)
	{
		titleLabel.text = title;
		infoLabel.text = info;
		icon.spriteName = iconName;
		NGUITools.SetActive(banner, true);
		CancelInvoke("Hide");
		Invoke("Hide", showTime);
	}

	void Hide()
	{
		NGUITools.SetActive(banner, false);
	}
}
