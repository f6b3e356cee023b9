/*
 * Shows a popup with submit, cancel and cover buttons and reports the user's choice through one
 * ClickDelegate. Start wires the three listeners and fills the labels from the public strings, and
 * OnDestroy unhooks and drops them. Any handled click first starts a 0.5 second fade of every
 * child widget, then calls the delegate immediately; the popup object is destroyed when the fade
 * time has passed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A simple Hover Press for Pop Up Elements
/// </summary>
[AddComponentMenu("NGUI/Interaction/Ex/Popup")]
public class UIPopUp: MonoBehaviour {
	
	#region delegate 
	private ClickDelegate _popupDelegate;
	#endregion
	public UIEventListener submitButton;
	public UIEventListener cancelButton;
	public UIEventListener coverButton;
	public UILabel mainLabel;
	public UILabel submitLabel;
	public UILabel cancelLabel;
	public string submitText = "ok";
	public string cancelText = "cancel";
	public string mainText;
	public bool enableCoverCancel = true;
	
	
	#region Unity Call backs
	void Start()
	{
		// Each reference is optional; unassigned buttons or labels are skipped instead of
		// throwing.
		if(submitButton) { submitButton.onClick = onSubmitClicked; }
		
		if(cancelButton) { cancelButton.onClick = onCancelClicked; }
		
		if(coverButton) { coverButton.onClick = onCoverClicked; }
		
		if(mainLabel) {mainLabel.text = mainText; }
		
		if(submitLabel) { submitLabel.text = submitText; }
		
		if(cancelLabel) { cancelLabel.text = cancelText; }
	}
	
	void OnDestroy()
	{
		if(submitButton) { submitButton.onClick = null; }
		if(cancelButton) { cancelButton.onClick = null; }
		if(coverButton) { coverButton.onClick = null; }
		
		// get rid 
		submitButton = null;
		cancelButton = null;
		
		coverButton = null;
		mainLabel = null;
		
		submitLabel = null;
		cancelLabel = null;
	}
	#endregion
	
	
	#region public methods
	/// <summary>
	///sets the click delegate.
	/// </summary>
	/// <param name="del">
	/// A <see cref="ClickDelegate"/>
	/// </param>
	public void SetClickDelegate(ClickDelegate del)
	{
		_popupDelegate = del;
	}
	#endregion
	
	
	#region Ui Event listeners
	
	private void onSubmitClicked(GameObject go)
	{
		animateDestroy();
		callDelegte(UIPopupState.SUBMIT);
	}
	
	private void onCancelClicked(GameObject go)
	{
		animateDestroy();
		callDelegte(UIPopupState.CANCEL);
	}
	
	/// <summary>
	/// With enableCoverCancel off, a click outside the popup does nothing; otherwise it reports
	/// CANCEL when a cancel button exists, else SUBMIT, so a popup with only an OK button can still
	/// be dismissed.
	/// </summary>
	private void onCoverClicked(GameObject go)
	{
		if(enableCoverCancel)
		{
			animateDestroy();
			if(cancelButton != null) 
			{
				callDelegte(UIPopupState.CANCEL);	
			} else
			{
				callDelegte(UIPopupState.SUBMIT);
			}
		}
	}
	#endregion
	
	
	#region Helpers  

	/// <summary>
	/// animates the destroy.
	/// </summary>

	void animateDestroy()
	{
		// Every child widget fades to transparent white with ease-out; destruction is timed to the
		// same duration so the fade finishes first.
		UIWidget[] widgets = base.GetComponentsInChildren<UIWidget>();
		Color finalColor = new Color(1f,1f,1f,0);
		float time = 0.5f;
		foreach(UIWidget widget in widgets)
		{
			TweenColor tc = TweenColor.Begin(widget.gameObject,time,finalColor);
			tc.method = UITweener.Method.EaseOut;
			tc.Play(true);
		}
		StartCoroutine(OnAnimateDestroyFinished(time));
	}

	IEnumerator OnAnimateDestroyFinished( float time )
	{
		yield return new WaitForSeconds(time);
		Destroy(gameObject);
	}

	/// <summary>
	/// A simple function to call back
	/// </summary>
	/// <param name="state">
	/// A <see cref="UIPopupState"/>
	/// </param>
	private void callDelegte(UIPopupState state)
	{
		// With no delegate set, the click still closes the popup but reports nothing.
		if(_popupDelegate!=null)
		{
			_popupDelegate(state);
		} else
		{
		}
	}
	#endregion
}
