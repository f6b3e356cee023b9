using System;

/// <summary>
/// The app's billing settings. The key comes from the IAP_ACTIVE_KEY setting and is empty when it is
/// not set.
/// </summary>
public class IAPSettings
{
	public static readonly IAPSettings Instance = new IAPSettings();

	public string IAPActiveKey
	{
		get { return Environment.GetEnvironmentVariable("IAP_ACTIVE_KEY") ?? string.Empty; }
	}
}
