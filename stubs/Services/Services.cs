// Stand-ins for the game's outside services: video ads (VideoAdHandler: an ad is ready when the
// stand-in data says so; showing one logs it), analytics (MobileAppTrackerHandler,
// MetricsManagerHandler: they log each event) and asset-bundle download (BundleManager: ready at
// once; a bundle named in the stand-in data loads on a later frame, another never loads).
using System.Collections.Generic;
using System.Linq;
using SimpleJson;
using UnityEngine;

public static class VideoAdHandler
{
	public static bool CanShowVideoAd()
	{
		JSONNode ads = StandInData.Current["ads"];
		return ads != null && Equals(ads.GetValue("ready"), true);
	}

	public static void ShowSpeedUpVideoAd(QueueTimer timer)
	{
		Debug.Log("ads> showing the speed-up video for a timer with " + timer.TimeLeft + " s left");
	}
}

public static class MobileAppTrackerHandler
{
	public static void TrackCurrencyCode(string currencyCode)
	{
		Debug.Log("tracker> currency code " + currencyCode);
	}

	public static void TrackOnboardingCompleted(string step)
	{
		Debug.Log("tracker> onboarding completed " + step);
	}
}

public static class MetricsManagerHandler
{
	public static void Log_ActionCityView(string[] action)
	{
		Debug.Log("metrics> city view: " + string.Join(", ", action));
	}
}

public class BundleManager
{
	readonly Dictionary<string, int> requested = new Dictionary<string, int>();

	public static BundleManager Instance
	{
		get { return StandInData.Instance<BundleManager>(); }
	}

	public bool isReady
	{
		get { return true; }
	}

	public void LoadBundle(string bundleName)
	{
		if (!requested.ContainsKey(bundleName))
			requested.Add(bundleName, Time.frameCount);
	}

	public bool IsBundleLoaded(string bundleName)
	{
		JSONArray served = (JSONArray)StandInData.Current.GetValue("bundles");
		return requested.ContainsKey(bundleName) && Time.frameCount > requested[bundleName] && served != null && served.Contains(bundleName);
	}
}
