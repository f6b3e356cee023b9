/*
 * Shows this object only while the player holds an uncollected subscription, polling once a second
 * after CheckForActiveSubscriptions is called. While it is active, it hides the connectivity
 * button every frame. Once hidden, OnDisable stops the polling and hands the connectivity button
 * back to its own handling.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UISubscriptionIndicator : MonoBehaviour {
	public Subscription CurrentActiveSubscription { get; private set; }

	void LateUpdate()
	{
		//if connectivity button is on top of subscription indicator layering issues arise so let's disable it
		if (GameManager.Instance.uiScripts.uiConnectivityButton.gameObject.activeSelf)
		{
			GameManager.Instance.uiScripts.uiConnectivityButton.DisableButton();
		}
	}

	public void CheckForActiveSubscriptions()
	{
		InvokeRepeating("SetActiveSubscription", 0.0f, 1.0f);

	}

	public void SetActiveSubscription() {
		CurrentActiveSubscription = null;
		
		if(Game.Instance.PlayerSubscriptions == null)
			return;
		
		// The first entry that is neither collected nor expired wins. With none, FirstOrDefault
		// yields the default pair and the property stays null.
		var activeSub = Game.Instance.PlayerSubscriptions.FirstOrDefault(x=>!x.Value.IsCollected && !isSubscriptionExpired(x.Value));
		if(!activeSub.Equals(default(KeyValuePair<int,Subscription>)))
			CurrentActiveSubscription = activeSub.Value;
		
		// Deactivating runs OnDisable, which cancels this repeat, so polling resumes only on
		// another CheckForActiveSubscriptions call.
		if(gameObject.activeSelf != (CurrentActiveSubscription != null))
		NGUITools.SetActive(gameObject, CurrentActiveSubscription != null);
	}

	void OnDisable()
	{
		CancelInvoke("SetActiveSubscription");
		GameManager.Instance.uiScripts.uiConnectivityButton.HandleConnectivity();
	}

	/// <summary>
	/// Reports every subscription as unexpired, so only IsCollected filters the list.
	/// </summary>
	bool isSubscriptionExpired(Subscription s) {
		return false;
	}
}
