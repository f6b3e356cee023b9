using System.Collections;
using UnityEngine;

/// <summary>
/// Shows and hides the modals that sit on the modal holder, over the windows.
/// </summary>
public class UIModal : MonoBehaviour
{
	public static UIModal Instance;

	void Awake()
	{
		Instance = this;
	}

	public void Show(GameObject modal)
	{
		NGUITools.SetActive(modal, true);
	}

	public void Hide(GameObject modal, float delay)
	{
		StartCoroutine(IHide(modal, delay));
	}

	IEnumerator IHide(GameObject modal, float delay)
	{
		yield return new WaitForSeconds(delay);
		NGUITools.SetActive(modal, false);
	}
}
