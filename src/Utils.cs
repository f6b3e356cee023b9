using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Utils
{
	/// <summary>
	/// Thousands separated by commas, e.g. 12500 gives "12,500".
	/// </summary>
	public static string FormatNumber(long number)
	{
		return number.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// h:mm:ss, with the days first when over a day, e.g. 90061 s gives "1d 1:01:01".
	/// </summary>
	public static string FormatTime(float seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Math.Round(seconds)));
		string clock = string.Format("{0}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		return time.Days > 0 ? time.Days + "d " + clock : clock;
	}

	/// <summary>
	/// The first descendant with that name, searched depth first.
	/// </summary>
	public static Transform GetTransform(string name, Transform parent)
	{
		foreach (Transform child in parent)
		{
			Transform found = child.name == name ? child : GetTransform(name, child);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// Orders by the number in each name.
	/// </summary>
	public static int SortById(Transform a, Transform b)
	{
		return Number(a.name).CompareTo(Number(b.name));
	}

	static long Number(string name)
	{
		long number;
		long.TryParse(new string(name.Where(char.IsDigit).ToArray()), out number);
		return number;
	}
}
