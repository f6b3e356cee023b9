/*
 * Activates the highlight object; this class never deactivates it.
 */
using UnityEngine;

public class UIRecommendedQuest : MonoBehaviour
{
	public GameObject highlight;

	public void HighlightQuest()
	{
		NGUITools.SetActive(highlight, true);
	}
}
