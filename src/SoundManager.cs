using UnityEngine;

/// <summary>
/// The player's sound settings, kept in PlayerPrefs and on by default.
/// </summary>
public class SoundManager
{
	public static readonly SoundManager Instance = new SoundManager();

	public bool IsGameMusicOn
	{
		get { return PlayerPrefs.GetInt("GameMusic", 1) == 1; }
		set { PlayerPrefs.SetInt("GameMusic", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public bool IsGameSFXOn
	{
		get { return PlayerPrefs.GetInt("GameSFX", 1) == 1; }
		set { PlayerPrefs.SetInt("GameSFX", value ? 1 : 0); PlayerPrefs.Save(); }
	}
}
