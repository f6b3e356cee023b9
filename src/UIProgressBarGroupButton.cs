using UnityEngine;

/// <summary>
/// The queue's "more" button. Its click calls UIQueue.ToggleProgressBarsDisplay.
/// </summary>
public class UIProgressBarGroupButton : MonoBehaviour
{
	public UILabel buttonLabel;
}
