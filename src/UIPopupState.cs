/// <summary>
/// Which way a popup was closed.
/// </summary>
public enum UIPopupState
{
	SUBMIT,
	CANCEL,
}

public delegate void ClickDelegate(UIPopupState state);
