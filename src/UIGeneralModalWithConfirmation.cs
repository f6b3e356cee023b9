/*
 * Sets up a reusable two-button confirmation modal. SetValues clears both buttons' click handlers,
 * adds the given actions and writes the texts. It also resets the buttons to Ok and Cancel with
 * the icon hidden. The Customize methods restyle the buttons and must run after it, or SetValues
 * overwrites them. OnDisable wipes handlers and texts unless the last SetValues passed
 * showFromSelf.
 */
using I2.Loc;
using UnityEngine;

public class UIGeneralModalWithConfirmation : MonoBehaviour
{
	public UIButton okButton;
	public UIButton cancelButton;
	public UILabel headerLabel;
	public UILabel statementLabel;
	public UILabel okButtonLabel;
	public UILabel cancelButtonLabel;
	public UISprite okButtonIcon;
	/// <summary>
	/// Keeps the next disable from clearing the modal; OnDisable resets it, so it covers one
	/// disable only.
	/// </summary>
	private bool showFromSelf;

	public void SetValues(EventDelegate.Callback okAction, EventDelegate.Callback cancelAction, string headerText, string statementText, string okButtonLabel, string cancelButtonLabel, bool showFromSelf = false)
	{
		// The custom labels are applied after the overload has set Ok and Cancel.
		this.SetValues(okAction, cancelAction, headerText, statementText, showFromSelf).CustomizeButtons(okButtonLabel, cancelButtonLabel);
	}

	public UIGeneralModalWithConfirmation SetValues(EventDelegate.Callback okAction, EventDelegate.Callback cancelAction, string headerText, string statementText, bool showFromSelf = false)
	{
		this.okButton.onClick.Clear();
		this.cancelButton.onClick.Clear();
		this.showFromSelf = showFromSelf;
		// A null action leaves that button with no handler, since its list was already cleared.
		if (okAction != null)
		{
			EventDelegate.Add(this.okButton.onClick, okAction);
		}
		if (cancelAction != null)
		{
			EventDelegate.Add(this.cancelButton.onClick, cancelAction);
		}
		this.headerLabel.text = headerText;
		this.statementLabel.text = statementText;
		this.okButtonLabel.text = ScriptLocalization.Ok;
		this.cancelButtonLabel.text = ScriptLocalization.Cancel;
		this.okButtonIcon.gameObject.SetActive(false);
		return this;
	}

	public void CloseModal()
	{
		UIModal.Instance.Hide(base.gameObject, 0f);
	}

	private void OnDisable()
	{
		if (!this.showFromSelf)
		{
			this.SetValues(null, null, string.Empty, string.Empty, false);
		}
		this.showFromSelf = false;
	}

	public void CustomizeForSpeedUp()
	{
		this.okButtonIcon.gameObject.SetActive(true);
		this.okButtonIcon.spriteName = "speedup_s";
		this.okButtonLabel.text = ScriptLocalization.SpeedUp;
		this.cancelButtonLabel.text = ScriptLocalization.Wait;
	}

	public void CustomizeForAskToBuyGold()
	{
		this.okButtonIcon.gameObject.SetActive(true);
		this.okButtonIcon.spriteName = "gold_s";
		this.okButtonLabel.text = ScriptLocalization.GetItem;
		this.cancelButtonLabel.text = ScriptLocalization.Cancel;
	}

	public void CustomizeButtons(string okLabel, string cancelLabel)
	{
		this.okButtonLabel.text = okLabel;
		this.cancelButtonLabel.text = cancelLabel;
	}
}
