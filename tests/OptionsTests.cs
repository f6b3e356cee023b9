/*
 * Tests the options window and two UI pieces checked alongside it: the sound, snow and language
 * settings and whether they last across TestGame.Restart, pinch zoom on the city camera, popups
 * cloned from the scene's template, and the confirmation modal. Taps and OnClick messages drive
 * the UI, and TestGame.Frames advances time for eased or delayed effects.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	const string Options = "UIRoot/Windows/Options";

	static UIToggleButtons Toggle(string name)
	{
		return TestGame.Find(Options + "/" + name).GetComponent<UIToggleButtons>();
	}

	[Fact]
	public void OptionsShowTheSavedSoundStatesAndTheLanguage()
	{
		TestGame.Start();
		// Music is turned off in code before the window opens, so the toggle must read its state
		// from SoundManager rather than start on.
		SoundManager.Instance.IsGameMusicOn = false;
		TestGame.Tap("UIRoot/HUD/OptionsButton");
		Assert.False(Toggle("musicToggle").toggle.value);
		Assert.True(Toggle("musicToggle").offState.activeSelf);
		Assert.False(Toggle("musicToggle").onState.activeSelf);
		Assert.True(Toggle("soundFxToggle").toggle.value);
		Assert.True(Toggle("snowFXToggle").onState.activeSelf && !Toggle("snowFXToggle").offState.activeSelf);
		Assert.Equal("English", TestGame.Find(Options + "/currentLanguage").GetComponent<UILabel>().text);
		Assert.Equal("English", TestGame.Find(Options).GetComponent<UIOptions>().languageNameList["English"]);
	}

	[Fact]
	public void TogglesTurnTheirSettingsOffAndOnAndTheSettingsLastAcrossARestart()
	{
		TestGame.Start();
		TestGame.Tap("UIRoot/HUD/OptionsButton");
		TestGame.Tap(Options + "/musicToggle");
		TestGame.Tap(Options + "/soundFxToggle");
		TestGame.Tap(Options + "/snowFXToggle");
		Assert.False(SoundManager.Instance.IsGameMusicOn);
		Assert.False(SoundManager.Instance.IsGameSFXOn);
		Assert.False(GameManager.IsSnowFXOn);
		Assert.True(Toggle("musicToggle").offState.activeSelf);

		// Restart must keep the three settings turned off above; tapping music again then turns it
		// back on.
		TestGame.Restart();
		TestGame.Tap("UIRoot/HUD/OptionsButton");
		Assert.False(Toggle("musicToggle").toggle.value);
		Assert.False(GameManager.IsSnowFXOn);
		TestGame.Tap(Options + "/musicToggle");
		Assert.True(SoundManager.Instance.IsGameMusicOn);
		Assert.True(Toggle("musicToggle").onState.activeSelf);
	}

	[Fact]
	public void PinchEasesTheCityViewTowardsItsTargetWithinTheScaleLimits()
	{
		TestGame.Start();
		UIPanel panel = TestGame.Find("City/ScrollView").GetComponent<UIPanel>();
		// A pinch of 50 moves the clip width to 1.1–1.2 after one frame and eases to about 1.8
		// over 60 more; deltas of 1000 and -5000 stop at 2 and 1, the scale limits.
		TestGame.Find("City/Camera").SendMessage("OnPinch", new PinchGesture { Delta = 50f });
		TestGame.Frames(1);
		Assert.InRange(panel.clipSize.x, 1.1f, 1.2f);
		TestGame.Frames(60);
		Assert.InRange(panel.clipSize.x, 1.78f, 1.8f);
		TestGame.Find("City/Camera").SendMessage("OnPinch", new PinchGesture { Delta = 1000f });
		TestGame.Frames(120);
		Assert.Equal(2f, panel.clipSize.y, 3);
		TestGame.Find("City/Camera").SendMessage("OnPinch", new PinchGesture { Delta = -5000f });
		TestGame.Frames(120);
		Assert.Equal(1f, panel.clipSize.y, 3);
	}

	/// <summary>
	/// A copy of the scene's popup, shown, reporting its taps into states.
	/// </summary>
	static UIPopUp Popup(List<UIPopupState> states, bool withCancel = true, bool coverCancel = true)
	{
		// The clone goes under the template's parent; without a cancel button or with cover cancel
		// off, the cover behaves differently, as the next test checks.
		GameObject template = TestGame.Find("UIRoot/Modals/PopUp");
		UIPopUp popup = Object.Instantiate(template, template.transform.parent).GetComponent<UIPopUp>();
		if (!withCancel)
			popup.cancelButton = null;
		popup.enableCoverCancel = coverCancel;
		popup.SetClickDelegate(states.Add);
		popup.gameObject.SetActive(true);
		TestGame.Frames(1);
		return popup;
	}

	[Fact]
	public void PopupReportsEachTapAndIsDestroyedAfterItsFade()
	{
		TestGame.Start();
		List<UIPopupState> states = new List<UIPopupState>();
		UIPopUp popup = Popup(states);
		Assert.Equal("ok", popup.submitLabel.text);
		popup.submitButton.SendMessage("OnClick");
		TestGame.Frames(20);
		// The popup still exists 20 frames after the submit tap and counts as null after 40,
		// because the Object stub's == treats a destroyed object as null.
		Assert.True(popup != null);
		TestGame.Frames(20);
		Assert.True(popup == null);
		// These three taps add CANCEL from the cancel button, CANCEL from the cover and SUBMIT
		// from the cover of a popup with no cancel button.
		Popup(states).cancelButton.SendMessage("OnClick");
		Popup(states).coverButton.SendMessage("OnClick");
		Popup(states, false).coverButton.SendMessage("OnClick");
		// With cover cancel off, its cover tap reports nothing and the popup is not destroyed, so
		// states ends with four entries.
		UIPopUp kept = Popup(states, true, false);
		kept.coverButton.SendMessage("OnClick");
		TestGame.Frames(40);
		Assert.Equal(new[] { UIPopupState.SUBMIT, UIPopupState.CANCEL, UIPopupState.CANCEL, UIPopupState.SUBMIT }, states);
		Assert.True(kept != null);
	}

	[Fact]
	public void ConfirmationModalRunsItsActionsAndResetsWhenClosedUnlessShownFromItself()
	{
		TestGame.Start();
		UIGeneralModalWithConfirmation modal = GameManager.Instance.uiModals.confirmationModal;
		List<string> ran = new List<string>();
		// The cancel action closes the modal itself; CustomizeForSpeedUp relabels the buttons
		// Speed Up and Wait and shows the speed-up icon on the ok button.
		modal.SetValues(() => ran.Add("ok"), () => { ran.Add("cancel"); modal.CloseModal(); }, "Header", "Statement").CustomizeForSpeedUp();
		UIModal.Instance.Show(modal.gameObject);
		Assert.Equal("Speed Up", modal.okButtonLabel.text);
		Assert.Equal("Wait", modal.cancelButtonLabel.text);
		Assert.Equal("speedup_s", modal.okButtonIcon.spriteName);
		Assert.True(modal.okButtonIcon.gameObject.activeSelf);
		modal.okButton.SendMessage("OnClick");
		modal.cancelButton.SendMessage("OnClick");
		TestGame.Frames(2);
		Assert.Equal(new[] { "ok", "cancel" }, ran);
		// Closing resets the modal: the header is emptied and the ok button's click handlers are
		// removed.
		Assert.False(modal.gameObject.activeSelf);
		Assert.Equal("", modal.headerLabel.text);
		Assert.Empty(modal.okButton.onClick);

		// With true as the last argument the header stays Kept after CloseModal, unlike the reset
		// above.
		modal.SetValues(null, null, "Kept", "Statement", "Yes", "No", true);
		UIModal.Instance.Show(modal.gameObject);
		Assert.Equal("Yes", modal.okButtonLabel.text);
		Assert.Equal("No", modal.cancelButtonLabel.text);
		modal.CloseModal();
		TestGame.Frames(2);
		Assert.Equal("Kept", modal.headerLabel.text);
	}
}
