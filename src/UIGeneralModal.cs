/*
 * Fills a three-label modal. It moves the message label's top anchor to -55 when a subtitle is
 * given and to -40 when not, and empties all labels whenever the modal is disabled.
 */
using UnityEngine;

public class UIGeneralModal : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel subTitleLabel;
	public UILabel messageLabel;

	public void SetValues(string title, string description, string message)
	{
		titleLabel.text = title;
		subTitleLabel.text = description;
		messageLabel.text = message;
		// A null description does not equal string.Empty, so it gets the -55 layout.
		if (description != string.Empty)
		{
			messageLabel.topAnchor.absolute = -55;
		}
		else
		{
			messageLabel.topAnchor.absolute = -40;
		}
		subTitleLabel.ResetAndUpdateAnchors();
	}

	private void Reset()
	{
		titleLabel = Utils.GetTransform("1. Title Label", transform).gameObject.GetComponent<UILabel>();
		subTitleLabel = Utils.GetTransform("2. Description", transform).gameObject.GetComponent<UILabel>();
		messageLabel = Utils.GetTransform("Message Label", transform).gameObject.GetComponent<UILabel>();
	}

	private void OnDisable()
	{
		SetValues(string.Empty, string.Empty, string.Empty);
	}
}
