/*
 * Drives a Google Play account linking flow across five panels under container and shows one at a
 * time. The flow starts at AuthenticateSucces, which passes an id and token to
 * GameManager.GooglePlayLinkAccount, with ShowFailedConnectWindow and ShowConnectWindow as
 * callbacks. ShowConnectWindow either completes the link, when the response has no googleplay
 * entry, or shows the device account beside the Google Play one. Picking one goes through
 * ShowConfirmWindow and ConfirmOnClick, which send "mobile" or "googleplay" and reuse the same
 * callbacks. Closing the modal while GameManager.isSocialAuthenticated is false counts as a
 * failure.
 */
using System;
using I2.Loc;
using SimpleJson;
using UnityEngine;

/// <summary>
/// Panels under container; each step deactivates all container children and activates one of these.
/// </summary>
[Serializable]
public class UIGooglePlayConnectModalView
{
	public UnityEngine.GameObject introView;
	public UnityEngine.GameObject selectAccountView;
	public UnityEngine.GameObject confirmView;
	public UnityEngine.GameObject succesfulConnectView;
	public UnityEngine.GameObject failedConnectView;
}

/// <summary>
/// Labels of the confirm step, filled by ShowConfirmWindow.
/// </summary>
[Serializable]
public class GPConfirmView
{
	public UILabel title;
	public UILabel info1;
	public UILabel info2;
	public UILabel sourceName;
	public UISprite sourceIcon;
}

/// <summary>
/// Labels of the select step, setting the device account beside the Google Play account from the
/// response.
/// </summary>
[Serializable]
public class GPSelectAccountView
{
	public UILabel mobileUsername;
	public UILabel googleplayName;
	public UILabel mobilePower;
	public UILabel googleplayPower;
	public UILabel mobileKingdom;
	public UILabel googleplayKingdom;
}

public class UIGooglePlayModal : MonoBehaviour
{
	public UnityEngine.GameObject container;
	public GPConfirmView gpConfirmView;
	public GPSelectAccountView gpSelectAccountView;
	public UIGooglePlayConnectModalView views;
	private bool isMobileAccount;
	/// <summary>
	/// Response of the link request; its googleplay entry feeds the select and confirm views.
	/// </summary>
	private JSONNode selectedAccounts;

	public void OnEnable()
	{
		this.selectedAccounts = null;
		this.isMobileAccount = false;
		NGUITools.SetActiveChildren(this.container, false);
		NGUITools.SetActive(this.views.introView, true);
	}

	private void OnDisable()
	{
		// Success is read from GameManager, not from a field of this modal, so closing shows a
		// failure notice whenever that flag is still false.
		if (!GameManager.Instance.isSocialAuthenticated)
		{
			GameManager.Instance.uiScripts.uiMoreWindows.windows.connectivity.GetComponent<UIConnectivityOptions>().RefreshGooglePlayOptions();
			UINotification.Instance.Show(ScriptLocalization.FailedConnectedGooglePlay, ScriptLocalization.GooglePlayFailToConnectfulInfo1, "error_icon");
		}
	}

	public void AuthenticateSucces(string id, string token)
	{
		// Failure callback first, success callback second.
		GameManager.Instance.GooglePlayLinkAccount(id, token, this.ShowFailedConnectWindow, this.ShowConnectWindow);
	}

	public void SelectMobileAccountOnClick()
	{
		this.ShowConfirmWindow(true);
	}

	public void SelectGooglePlayAccountOnClick()
	{
		this.ShowConfirmWindow(false);
	}

	public void ConfirmOnClick()
	{
		GameManager.Instance.BlockUI();
		// Sends which account to keep; the response returns to the same callbacks as the first
		// link request.
		GameManager.Instance.StartCoroutine(GameManager.Instance.IChooseGooglePlayLinkAccount(this.isMobileAccount ? "mobile" : "googleplay", this.ShowFailedConnectWindow, this.ShowConnectWindow));
	}

	private void ShowFailedConnectWindow()
	{
		GameManager.Instance.UnBlockUI();
		NGUITools.SetActiveChildren(this.container, false);
		NGUITools.SetActive(this.views.failedConnectView, true);
		UINotification.Instance.Show(ScriptLocalization.FailedConnectedGooglePlay, ScriptLocalization.GooglePlayFailToConnectfulInfo1, "error_icon");
		UIWindow.ShowClean(null, true);
	}

	private void ShowConfirmWindow(bool isMobile)
	{
		this.isMobileAccount = isMobile;
		NGUITools.SetActiveChildren(this.container, false);
		NGUITools.SetActive(this.views.confirmView, true);
		// The mobile texts are written on every call, then written again or replaced by the branch
		// below.
		this.gpConfirmView.sourceIcon.spriteName = "mobile_round_icon";
		this.gpConfirmView.title.text = ScriptLocalization.SelectAccountMobileConfirm;
		this.gpConfirmView.sourceName.text = Game.Instance.User.Name;
		this.gpConfirmView.info1.text = ScriptLocalization.SelectAccountMobileInfo1;
		this.gpConfirmView.info2.text = ScriptLocalization.SelectAccountMobileInfo2;
		if (isMobile)
		{
			this.gpConfirmView.sourceIcon.spriteName = "mobile_round_icon";
			this.gpConfirmView.title.text = ScriptLocalization.SelectAccountMobileConfirm;
			this.gpConfirmView.sourceName.text = Game.Instance.User.Name;
			this.gpConfirmView.info1.text = ScriptLocalization.SelectAccountMobileInfo1;
			this.gpConfirmView.info2.text = ScriptLocalization.SelectAccountMobileInfo2;
		}
		else
		{
			this.gpConfirmView.sourceIcon.spriteName = "google_play_icon";
			string accountName = string.Empty;
			object value;
			// Needs selectedAccounts from a ShowConnectWindow response with a googleplay entry; a
			// missing name leaves the label empty.
			if (this.selectedAccounts["googleplay"].TryGetValue("name", out value))
			{
				accountName = ConvertJson.ToString(value);
			}
			this.gpConfirmView.title.text = ScriptLocalization.SelectAccountFacebookConfirm;
			this.gpConfirmView.sourceName.text = accountName;
			this.gpConfirmView.info1.text = ScriptLocalization.SelectAccountFacebookInfo1;
			this.gpConfirmView.info2.text = ScriptLocalization.SelectAccountFacebookInfo2;
		}
	}

	private void ShowConnectWindow(JSONNode json, bool reloadScene = false)
	{
		this.selectedAccounts = json;
		object account;
		// No googleplay entry means the link finished with nothing to choose; otherwise the server
		// returned an existing Google Play account to pick against.
		if (json == null || !json.TryGetValue("googleplay", out account))
		{
			NGUITools.SetActiveChildren(this.container, false);
			NGUITools.SetActive(this.views.succesfulConnectView, true);
			GameManager.Instance.uiScripts.uiMoreWindows.windows.connectivity.GetComponent<UIConnectivityOptions>().RefreshGooglePlayOptions();
			// With reloadScene the game is reinitialized and the UI is not unblocked here.
			if (reloadScene)
			{
				GameManager.Instance.InitGame(null, true);
			}
			else
			{
				GameManager.Instance.uiScripts.uiMoreWindows.windows.connectivity.GetComponent<UIConnectivityOptions>().RefreshGooglePlayOptions();
				GameManager.Instance.UnBlockUI();
			}
			UINotification.Instance.Show(ScriptLocalization.SuccesfulConnectedFacebook, ScriptLocalization.FacebookConnectedSuccesfulInfo1, "google_play_icon");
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
			if (this.selectedAccounts["googleplay"].TryGetValue("name", out value))
			{
				accountName = ConvertJson.ToString(value);
			}
			if (this.selectedAccounts["googleplay"].TryGetValue("power", out value))
			{
				accountPower = Utils.FormatNumber(ConvertJson.ToInt32(value));
			}
			// k is parsed as an int kingdom id and shown by its display name; a missing or null k
			// leaves the kingdom label empty.
			if (this.selectedAccounts["googleplay"].TryGetValue("k", out value) && value != null)
			{
				accountKingdom = ConvertJson.ToString(value);
			}
			accountKingdom = (accountKingdom != string.Empty) ? Game.Instance.Kingdoms.GetDisplayKingdomName(ConvertJson.ToInt32(accountKingdom)) : string.Empty;
			string mobileKingdom = Game.Instance.User.DisplayKingdomId.ToString();
			this.gpSelectAccountView.mobileUsername.text = Game.Instance.User.Name;
			this.gpSelectAccountView.googleplayName.text = accountName;
			this.gpSelectAccountView.mobilePower.text = Utils.FormatNumber(Game.Instance.User.Power);
			this.gpSelectAccountView.googleplayPower.text = accountPower;
			this.gpSelectAccountView.mobileKingdom.text = mobileKingdom;
			this.gpSelectAccountView.googleplayKingdom.text = accountKingdom;
		}
	}
}
