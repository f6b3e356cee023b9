/*
 * Drives a Facebook account linking flow across five panels under container and shows one at a
 * time. IntroButtonOnClick initializes the SDK if needed and logs in. FacebookLoginCallback then
 * passes the token to GameManager.FacebookLinkAccount, with ShowFailedConnectWindow and
 * ShowConnectWindow as callbacks. ShowConnectWindow either completes the link, when the response
 * has no facebook entry, or shows the device account beside the Facebook one. Picking one goes
 * through ShowConfirmWindow and ConfirmOnClick, which send "mobile" or "facebook" and reuse the
 * same callbacks. isConnectedToFacebook resets on enable; if it is still false when the modal
 * closes, OnDisable undoes the login.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using I2.Loc;
using SimpleJson;
using UnityEngine;

/// <summary>
/// Panels under container; each step deactivates all container children and activates one of these.
/// </summary>
[Serializable]
public class UIFacebookConnectModalView
{
	public UnityEngine.GameObject introView;
	public UnityEngine.GameObject selectAccountView;
	public UnityEngine.GameObject confirmView;
	public UnityEngine.GameObject succesfulConnectView;
	public UnityEngine.GameObject failedConnectView;
}

/// <summary>
/// Labels of the confirm step, filled by ShowConfirmWindow for whichever account was picked.
/// </summary>
[Serializable]
public class FBConfirmView
{
	public UILabel title;
	public UILabel info1;
	public UILabel info2;
	public UILabel sourceName;
	public UISprite sourceIcon;
}

/// <summary>
/// Labels of the select step, setting the device account beside the Facebook account returned by
/// the link request.
/// </summary>
[Serializable]
public class FBSelectAccountView
{
	public UILabel mobileUsername;
	public UILabel facebookName;
	public UILabel mobilePower;
	public UILabel facebookPower;
	public UILabel mobileKingdom;
	public UILabel facebookKingdom;
}

public class UIFacebookModal : MonoBehaviour
{
	public UnityEngine.GameObject container;
	public FBConfirmView fbConfirmView;
	public FBSelectAccountView fbSelectAccountView;
	public UIFacebookConnectModalView views;
	/// <summary>
	/// Set true once a link is confirmed or completed; while false, OnDisable treats closing the
	/// modal as a failed connection.
	/// </summary>
	public bool isConnectedToFacebook;
	private bool isMobileAccount;
	/// <summary>
	/// Response of the link request; its facebook entry feeds both the select and confirm views.
	/// </summary>
	private JSONNode selectedAccounts;

	public void OnEnable()
	{
		this.isConnectedToFacebook = false;
		this.selectedAccounts = null;
		this.isMobileAccount = false;
		NGUITools.SetActiveChildren(this.container, false);
		NGUITools.SetActive(this.views.introView, true);
	}

	private void OnDisable()
	{
		// Closing before success clears the authenticated flag, refreshes the connectivity
		// options, logs out if the SDK is initialized and logged in, and shows a failure notice.
		if (!this.isConnectedToFacebook)
		{
			AccountManager.IsFbAuthentificated = false;
			GameManager.Instance.uiScripts.uiMoreWindows.windows.connectivity.GetComponent<UIConnectivityOptions>().RefreshFacebookOptions();
			if (FB.IsInitialized && FB.IsLoggedIn)
			{
				FB.LogOut();
			}
			UINotification.Instance.Show(ScriptLocalization.FailedConnectedFacebook, ScriptLocalization.FacebookFailToConnectfulInfo1, "error_icon");
		}
	}

	private void FacebookLoginCallback(ILoginResult result)
	{
		if (FB.IsLoggedIn)
		{
			GameManager.Instance.GetFBUserName();
			GameManager.Instance.BlockUI();
			// Failure callback first, success callback second. Both unblock the UI, except
			// ShowConnectWindow with reloadScene, which reinitializes the game instead.
			GameManager.Instance.FacebookLinkAccount(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString, this.ShowFailedConnectWindow, this.ShowConnectWindow);
		}
		else
		{
			this.ShowFailedConnectWindow();
		}
	}

	public void IntroButtonOnClick()
	{
		if (FB.IsInitialized)
		{
			// Already logged in: the click does nothing.
			if (!FB.IsLoggedIn)
			{
				FB.LogInWithReadPermissions(new List<string>
				{
					"public_profile",
					"email",
					"user_friends"
				}, this.FacebookLoginCallback);
			}
		}
		else
		{
			// SDK not initialized yet: the login runs from the init-complete callback with the
			// same permissions.
			FB.Init(delegate
			{
				FB.LogInWithReadPermissions(new List<string>
				{
					"public_profile",
					"email",
					"user_friends"
				}, this.FacebookLoginCallback);
			}, null, null);
		}
	}

	public void SelectMobileAccountOnClick()
	{
		this.ShowConfirmWindow(true);
	}

	public void SelectFacebookAccountOnClick()
	{
		this.ShowConfirmWindow(false);
	}

	public void ConfirmOnClick()
	{
		// Set before the request, so closing the modal from here on skips OnDisable's logout and
		// failure notice.
		this.isConnectedToFacebook = true;
		GameManager.Instance.BlockUI();
		// Sends which account to keep; the response goes to the same two callbacks as the first
		// link request.
		GameManager.Instance.StartCoroutine(GameManager.Instance.IChooseFacebookLinkAccount(this.isMobileAccount ? "mobile" : "facebook", this.ShowFailedConnectWindow, this.ShowConnectWindow));
	}

	private void ShowFailedConnectWindow()
	{
		GameManager.Instance.UnBlockUI();
		NGUITools.SetActiveChildren(this.container, false);
		NGUITools.SetActive(this.views.failedConnectView, true);
		UINotification.Instance.Show(ScriptLocalization.FailedConnectedFacebook, ScriptLocalization.FacebookFailToConnectfulInfo1, "error_icon");
		UIWindow.ShowClean(null, true);
		// Logs out on each failure, so the next intro click starts a new login.
		FB.LogOut();
	}

	private void ShowConfirmWindow(bool isMobile)
	{
		this.isMobileAccount = isMobile;
		NGUITools.SetActiveChildren(this.container, false);
		NGUITools.SetActive(this.views.confirmView, true);
		if (isMobile)
		{
			this.fbConfirmView.sourceIcon.spriteName = "mobile_round_icon";
			this.fbConfirmView.title.text = ScriptLocalization.SelectAccountMobileConfirm;
			this.fbConfirmView.sourceName.text = Game.Instance.User.Name;
			this.fbConfirmView.info1.text = ScriptLocalization.SelectAccountMobileInfo1;
			this.fbConfirmView.info2.text = ScriptLocalization.SelectAccountMobileInfo2;
		}
		else
		{
			this.fbConfirmView.sourceIcon.spriteName = "fb_icon_round";
			string accountName = string.Empty;
			object value;
			// Needs selectedAccounts from a ShowConnectWindow response that held a facebook entry;
			// a missing name leaves the label empty.
			if (this.selectedAccounts["facebook"].TryGetValue("name", out value))
			{
				accountName = ConvertJson.ToString(value);
			}
			this.fbConfirmView.title.text = ScriptLocalization.SelectAccountFacebookConfirm;
			this.fbConfirmView.sourceName.text = accountName;
			this.fbConfirmView.info1.text = ScriptLocalization.SelectAccountFacebookInfo1;
			this.fbConfirmView.info2.text = ScriptLocalization.SelectAccountFacebookInfo2;
		}
	}

	private void ShowConnectWindow(JSONNode json, bool reloadScene = false)
	{
		this.selectedAccounts = json;
		object account;
		// No facebook entry means the link went through with nothing to choose; otherwise the
		// server returned an existing Facebook account and the player must pick one.
		if (json == null || !json.TryGetValue("facebook", out account))
		{
			this.isConnectedToFacebook = true;
			NGUITools.SetActiveChildren(this.container, false);
			NGUITools.SetActive(this.views.succesfulConnectView, true);
			GameManager.Instance.uiScripts.uiMoreWindows.windows.connectivity.GetComponent<UIConnectivityOptions>().RefreshFacebookOptions();
			// With reloadScene the game is reinitialized and the UI is not unblocked here;
			// otherwise the flag is set and the options are refreshed a second time.
			if (reloadScene)
			{
				GameManager.Instance.InitGame(null, true);
			}
			else
			{
				AccountManager.IsFbAuthentificated = true;
				GameManager.Instance.uiScripts.uiMoreWindows.windows.connectivity.GetComponent<UIConnectivityOptions>().RefreshFacebookOptions();
				GameManager.Instance.UnBlockUI();
			}
			UINotification.Instance.Show(ScriptLocalization.SuccesfulConnectedFacebook, ScriptLocalization.FacebookConnectedSuccesfulInfo1, "fb_icon_round");
			UIWindow.ShowClean(null, true);
		}
		else
		{
			NGUITools.SetActiveChildren(this.container, false);
			NGUITools.SetActive(this.views.selectAccountView, true);
			GameManager.Instance.UnBlockUI();
			string accountName = string.Empty;
			string accountPower = string.Empty;
			string accountKingdom = string.Empty;
			object value;
			if (this.selectedAccounts["facebook"].TryGetValue("name", out value))
			{
				accountName = ConvertJson.ToString(value);
			}
			if (this.selectedAccounts["facebook"].TryGetValue("power", out value))
			{
				accountPower = Utils.FormatNumber(ConvertJson.ToInt32(value));
			}
			// k is read as a string, then parsed as an int kingdom id for its display name, so k
			// 12 becomes GetDisplayKingdomName(12); a missing or null k leaves the kingdom label
			// empty.
			if (this.selectedAccounts["facebook"].TryGetValue("k", out value) && value != null)
			{
				accountKingdom = ConvertJson.ToString(value);
			}
			accountKingdom = (accountKingdom != string.Empty) ? Game.Instance.Kingdoms.GetDisplayKingdomName(ConvertJson.ToInt32(accountKingdom)) : string.Empty;
			// The device account shows its raw DisplayKingdomId, not a name from
			// GetDisplayKingdomName.
			string mobileKingdom = Game.Instance.User.DisplayKingdomId.ToString();
			this.fbSelectAccountView.mobileUsername.text = Game.Instance.User.Name;
			this.fbSelectAccountView.facebookName.text = accountName;
			this.fbSelectAccountView.mobilePower.text = Utils.FormatNumber(Game.Instance.User.Power);
			this.fbSelectAccountView.facebookPower.text = accountPower;
			this.fbSelectAccountView.mobileKingdom.text = mobileKingdom;
			this.fbSelectAccountView.facebookKingdom.text = accountKingdom;
		}
	}
}
