using UnityEngine;

/// <summary>
/// The HUD button that opens the connectivity window. It shows while no account is connected.
/// </summary>
public class UIConnectivityButton : MonoBehaviour
{
	public void HandleConnectivity()
	{
		NGUITools.SetActive(gameObject, !AccountManager.IsFbAuthentificated && !GameManager.Instance.isSocialAuthenticated);
	}

	public void DisableButton()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
