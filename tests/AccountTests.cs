using System.Text.Json.Nodes;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class AccountTests
{
	const string Fb = "UIRoot/Modals/FacebookModal";
	const string Gp = "UIRoot/Modals/GooglePlayModal";

	/// <summary>
	/// The HUD button must be tapped first so that the Connectivity window is open when its account
	/// button is tapped.
	/// </summary>
	static void Open(string button)
	{
		TestGame.Tap("UIRoot/HUD/ConnectivityButton");
		TestGame.Tap("UIRoot/Windows/Connectivity/" + button);
	}

	/// <summary>
	/// activeInHierarchy is false when the object or any ancestor is inactive, so a view inside a
	/// hidden modal counts as not shown.
	/// </summary>
	static bool Shown(string path)
	{
		return TestGame.Find(path).activeInHierarchy;
	}

	/// <summary>
	/// Gives null while the banner is hidden, so an expected title can't match label text left over
	/// from an earlier banner.
	/// </summary>
	static string Banner()
	{
		return Shown("UIRoot/Notification/banner") ? TestGame.Text("UIRoot/Notification/banner/titleLabel") : null;
	}

	/// <summary>
	/// With the Facebook user id set to fb-99999, the connect tap goes straight to the success view
	/// instead of the account selection that the default data leads to in the next test.
	/// </summary>
	[Fact]
	public void FacebookWithNoOtherAccountLinksAndEndsInSuccess()
	{
		TestGame.Start(data => data["facebook"]["userId"] = "fb-99999");
		Open("facebookButton");
		TestGame.Tap(Fb + "/container/introView/connectButton");
		Assert.True(Shown(Fb + "/container/succesfulConnectView"));
		Assert.True(AccountManager.IsFbAuthentificated);
		Assert.Equal("Brianna", AccountManager.FacebookUserName);
		Assert.Equal("Connected", Banner());
		Assert.False(Shown("UIRoot/Windows/Connectivity"));
		Assert.False(Shown("UIRoot/InputBlocker"));
		Assert.False(Shown("UIRoot/HUD/ConnectivityButton"));
	}

	/// <summary>
	/// With default data the select view lists the device account (Aldric, 12,500 power) beside the
	/// Facebook one (Brianna, 48,000, #3 Northreach); keeping the device account stores link
	/// fb-20002 → 1001 and leaves the user as Aldric.
	/// </summary>
	[Fact]
	public void FacebookLinkedElsewhereOffersBothAccountsAndKeepingThisOne()
	{
		TestGame.Start();
		Open("facebookButton");
		TestGame.Tap(Fb + "/container/introView/connectButton");
		const string Select = Fb + "/container/selectAccountView";
		Assert.True(Shown(Select));
		Assert.Equal("Aldric", TestGame.Text(Select + "/mobileUsername"));
		Assert.Equal("Brianna", TestGame.Text(Select + "/facebookName"));
		Assert.Equal("12,500", TestGame.Text(Select + "/mobilePower"));
		Assert.Equal("48,000", TestGame.Text(Select + "/facebookPower"));
		Assert.Equal("#3 Northreach", TestGame.Text(Select + "/facebookKingdom"));
		TestGame.Tap(Select + "/mobileButton");
		Assert.Equal("Aldric", TestGame.Text(Fb + "/container/confirmView/sourceName"));
		TestGame.Tap(Fb + "/container/confirmView/confirmButton");
		Assert.True(Shown(Fb + "/container/succesfulConnectView"));
		Assert.Equal("1001", StandInData.Current["server"]["facebookLinks"].GetValue("fb-20002"));
		Assert.Equal("Aldric", Game.Instance.User.Name);
	}

	[Fact]
	public void ChoosingTheFacebookAccountReloadsTheGameAsIt()
	{
		TestGame.Start();
		Open("facebookButton");
		TestGame.Tap(Fb + "/container/introView/connectButton");
		TestGame.Tap(Fb + "/container/selectAccountView/socialButton");
		Assert.Equal("Brianna", TestGame.Text(Fb + "/container/confirmView/sourceName"));
		TestGame.Tap(Fb + "/container/confirmView/confirmButton", 10);
		Assert.Equal("Brianna", Game.Instance.User.Name);
		// After reloading as the Facebook account the build queue panel holds no entries.
		Assert.Equal(0, TestGame.Find("UIRoot/HUD/QueuePanel/Queue").transform.childCount);
		TestGame.Tap(Fb + "/closeButton");
		Assert.False(Shown("UIRoot/HUD/ConnectivityButton"));
	}

	/// <summary>
	/// Replacing the Facebook data with an empty object makes the login fail: the failed view
	/// shows, FB reports logged out and the banner reads Connection failed.
	/// </summary>
	[Fact]
	public void FailedFacebookLoginShowsTheFailedViewAndLogsOut()
	{
		TestGame.Start(data => data["facebook"] = new JsonObject());
		Open("facebookButton");
		TestGame.Tap(Fb + "/container/introView/connectButton");
		Assert.True(Shown(Fb + "/container/failedConnectView"));
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("Connection failed", Banner());
	}

	[Fact]
	public void ClosingTheFacebookModalBeforeLinkingClearsTheConnection()
	{
		TestGame.Start();
		// The flag is set by hand so the test can check that closing the modal before any link
		// clears it again.
		AccountManager.IsFbAuthentificated = true;
		Open("facebookButton");
		TestGame.Tap(Fb + "/closeButton");
		Assert.False(Shown(Fb));
		Assert.False(AccountManager.IsFbAuthentificated);
		Assert.Equal("Connection failed", Banner());
	}

	/// <summary>
	/// Google Play signs in as soon as its button opens the modal, with no connect tap; the default
	/// user links as gp-30003 to account 1001 and the Connectivity window marks Google Play as
	/// connected.
	/// </summary>
	[Fact]
	public void GooglePlaySignInLinksAndEndsInSuccess()
	{
		TestGame.Start();
		Open("googlePlayButton");
		Assert.True(Shown(Gp + "/container/succesfulConnectView"));
		Assert.True(GameManager.Instance.isSocialAuthenticated);
		Assert.True(TestGame.Find("UIRoot/Windows/Connectivity/googlePlayConnected").activeSelf);
		Assert.Equal("1001", StandInData.Current["server"]["googleplayLinks"].GetValue("gp-30003"));
	}

	[Fact]
	public void GooglePlayLinkedElsewhereReloadsAsTheChosenAccount()
	{
		// Setting the Google Play id to gp-20002 brings up the select view naming Brianna;
		// choosing her and confirming reloads the game as that user.
		TestGame.Start(data => data["googlePlay"]["userId"] = "gp-20002");
		Open("googlePlayButton");
		Assert.Equal("Brianna", TestGame.Text(Gp + "/container/selectAccountView/googleplayName"));
		TestGame.Tap(Gp + "/container/selectAccountView/socialButton");
		TestGame.Tap(Gp + "/container/confirmView/confirmButton", 10);
		Assert.Equal("Brianna", Game.Instance.User.Name);
	}

	/// <summary>
	/// The failure banner is checked only after the close tap, while the intro view stayed shown
	/// from the failed sign-in.
	/// </summary>
	[Fact]
	public void FailedGooglePlaySignInShowsTheFailureWhenClosed()
	{
		TestGame.Start(data => data["googlePlay"] = new JsonObject());
		Open("googlePlayButton");
		Assert.True(Shown(Gp + "/container/introView"));
		TestGame.Tap(Gp + "/closeButton");
		Assert.False(GameManager.Instance.isSocialAuthenticated);
		Assert.Equal("Google Play connection failed", Banner());
	}

	[Fact]
	public void ServerDownAtStartShowsTheKickedWindowAndTryAgainStartsOnceItIsBack()
	{
		// With the server unreachable the kicked modal appears and store products stay unloaded;
		// SetReachable(true) must come before the try-again tap for the start to succeed.
		TestGame.Start(data => data["server"]["reachable"] = false);
		Assert.True(Shown("UIRoot/Modals/KickedFromServer"));
		Assert.False(IAPStoreManager.Instance.ProductsLoadedFromStore);
		TestGame.SetReachable(true);
		TestGame.Tap("UIRoot/Modals/KickedFromServer/tryAgainButton");
		Assert.False(Shown("UIRoot/Modals/KickedFromServer"));
		Assert.True(IAPStoreManager.Instance.ProductsLoadedFromStore);
	}
}
