using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the game's windows. A window is shown by its panel; animate fades it in.
/// </summary>
public static class UIWindow
{
	static readonly List<UIPanel> shown = new List<UIPanel>();

	public static void Show(UIPanel panel, bool animate)
	{
		shown.Remove(panel);
		shown.Add(panel);
		NGUITools.SetActive(panel.gameObject, true);
		if (animate)
		{
			panel.alpha = 0f;
			TweenAlpha.Begin(panel.gameObject, 0.25f, 1f);
		}
	}

	public static void Hide(UIPanel panel)
	{
		shown.Remove(panel);
		NGUITools.SetActive(panel.gameObject, false);
	}

	/// <summary>
	/// Hides every shown window, then shows panel when it isn't null.
	/// </summary>
	public static void ShowClean(UIPanel panel, bool animate)
	{
		shown.RemoveAll(x => x == null);
		foreach (UIPanel window in shown.ToArray())
		{
			Hide(window);
		}
		if (panel != null)
		{
			Show(panel, animate);
		}
	}
}
