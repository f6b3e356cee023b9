/*
 * On enable, flags the user as kicked and counts secondsLeft down from 10 once a second,
 * cancelling the repeat at zero. TryAgain hides this modal and reinitializes the game from a
 * callback of the master-server connection check.
 */
using UnityEngine;

public class UIKickedFromServer : MonoBehaviour
{
	private int secondsLeft;

	public void OnEnable()
	{
		this.secondsLeft = 10;
		base.InvokeRepeating("UpdateTimer", 1f, 1f);
		GameManager.userHasBeenKicked = true;
	}

	public void TryAgain()
	{
		GameManager.Instance.uiModals.uiKickedFromServer.SetActive(false);
		RequestManager.Instance.CheckConnectionToMasterServer(null, delegate
		{
			GameManager.Instance.InitGame(null, true);
		});
	}

	private void UpdateTimer()
	{
		this.secondsLeft--;
		if (this.secondsLeft <= 0)
		{
			base.CancelInvoke("UpdateTimer");
		}
	}
}
