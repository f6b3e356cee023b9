using System;
using UnityEngine;

/// <summary>
/// One queue bar. Each second it shows its timer's time left and progress, and raises QueueTick.
/// </summary>
public class UIQueueTimer : MonoBehaviour
{
	public UILabel timeLabel;
	public UIProgressBar progressBar;
	public GameObject videoIndicator;

	public event Action<QueueTimer> QueueTick;

	public QueueTimer QueueTimer { get; private set; }

	/// <summary>
	/// A null timer clears the bar.
	/// </summary>
	public void DisplayTimer(QueueTimer timer)
	{
		QueueTimer = timer;
		CancelInvoke("Tick");
		timeLabel.text = string.Empty;
		if (timer != null)
		{
			InvokeRepeating("Tick", 0f, 1f);
		}
	}

	void Tick()
	{
		timeLabel.text = Utils.FormatTime(QueueTimer.TimeLeft);
		progressBar.value = QueueTimer.Duration > 0 ? 1f - (float)QueueTimer.TimeLeft / QueueTimer.Duration : 1f;
		if (QueueTick != null)
		{
			QueueTick(QueueTimer);
		}
	}

	public void SetVideoIndicator(bool isOn)
	{
		NGUITools.SetActive(videoIndicator, isOn);
	}

	/// <summary>
	/// Opens the speed-up window for this bar's timer.
	/// </summary>
	public void SpeedUp()
	{
		UISpeedUpItems.timerPressed = QueueTimer;
		UIWindow.Show(GameManager.Instance.uiWindows.speedUpItems, false);
	}
}
