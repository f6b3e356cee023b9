using UnityEngine;

/// <summary>
/// The connectivity window: each account's connected state, and the buttons that open the Facebook
/// and Google Play modals. Google Play sign-in starts here and is reported to the modal.
/// </summary>
public class UIConnectivityOptions : MonoBehaviour
{
	public GameObject facebookConnected;
	public GameObject googlePlayConnected;
	public GameObject facebookModal;
	public UIGooglePlayModal googlePlayModal;

	void OnEnable()
	{
		RefreshFacebookOptions();
		RefreshGooglePlayOptions();
	}

	public void RefreshFacebookOptions()
	{
		NGUITools.SetActive(facebookConnected, AccountManager.IsFbAuthentificated);
		GameManager.Instance.uiScripts.uiConnectivityButton.HandleConnectivity();
	}

	public void RefreshGooglePlayOptions()
	{
		NGUITools.SetActive(googlePlayConnected, GameManager.Instance.isSocialAuthenticated);
		GameManager.Instance.uiScripts.uiConnectivityButton.HandleConnectivity();
	}

	public void FacebookOnClick()
	{
		UIModal.Instance.Show(facebookModal);
	}

	public void GooglePlayOnClick()
	{
		UIModal.Instance.Show(googlePlayModal.gameObject);
		Social.localUser.Authenticate(success =>
		{
			GameManager.Instance.isSocialAuthenticated = success;
			if (success)
			{
				googlePlayModal.AuthenticateSucces(Social.localUser.id, string.Empty);
			}
		});
	}
}
