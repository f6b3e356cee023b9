using UnityEngine;

/// <summary>
/// A toggle with an on and an off look. A tap flips the toggle and the look follows.
/// </summary>
public class UIToggleButtons : MonoBehaviour
{
	public UIToggle toggle;
	public GameObject onState;
	public GameObject offState;

	public void CheckState()
	{
		NGUITools.SetActive(onState, toggle.value);
		NGUITools.SetActive(offState, !toggle.value);
	}

	void OnClick()
	{
		CheckState();
	}
}
