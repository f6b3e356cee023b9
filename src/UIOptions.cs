/*
 * Drives the options panel: sound toggles, a snow effect toggle and the current language label.
 * Awake pairs the localization manager's non-empty languages with display names by position.
 * OnEnable copies the stored music and effects settings into the toggles and shows the localized
 * current language. Start hooks each toggle's onChange to a handler that writes the new state back
 * to SoundManager or GameManager.IsSnowFXOn.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundOptions
{
	public UIToggleButtons musicToggle;
	public UIToggleButtons soundFxToggle;
}

[System.Serializable]
public class LanguageOptions
{
	public UILabel currentLanguage;
}

[System.Serializable]
public class MiscOptions
{
	public UIToggleButtons snowFXToggle;
}

public class UIOptions : MonoBehaviour
{
    public string[] languageNames = new string[] { "English", "Español", "Português",
												   "Ру́сский́","Türkçe","Italiano",
												   "Français","Deutsch", "اللغة العربية الفصحى" };
    public Dictionary<string,string> languageNameList = new Dictionary<string,string>();

	public SoundOptions soundOptions;
	public LanguageOptions languageOptions;
	public MiscOptions miscOptions;

    void Awake()
    {
        // The i-th non-empty language is mapped to languageNames[i], so both lists must stay in
        // the same order; Dictionary.Add throws if a language appears twice.
        List<string> langList = I2.Loc.LocalizationManager.GetAllLanguages().FindAll((x) => x != string.Empty);
        for (int i=0;i<langList.Count;i++)
        {
            languageNameList.Add(langList[i], languageNames[i]);            
        }           
    }

	void Start()
	{
		EventDelegate.Set (soundOptions.musicToggle.toggle.onChange, ToogleMusic);
		EventDelegate.Set (soundOptions.soundFxToggle.toggle.onChange, ToggleSoundFx);
		EventDelegate.Set (miscOptions.snowFXToggle.toggle.onChange, ToggleSnowFX);
	}

	void OnEnable ()
	{
		soundOptions.musicToggle.toggle.value = SoundManager.Instance.IsGameMusicOn;
		soundOptions.musicToggle.CheckState ();

		soundOptions.soundFxToggle.toggle.value = SoundManager.Instance.IsGameSFXOn;
		soundOptions.soundFxToggle.CheckState ();

		languageOptions.currentLanguage.text = I2.Loc.ScriptLocalization.Get(I2.Loc.LocalizationManager.CurrentLanguage);
	}

	public void ToogleMusic ()
	{
		// UIToggle.current is the toggle raising onChange; turning on writes only when the setting
		// is off, so a toggle already matching the stored state leaves it untouched.
		if (UIToggle.current.value) {
			if (!SoundManager.Instance.IsGameMusicOn) {
				SoundManager.Instance.IsGameMusicOn = true;
			}
		} else {
			SoundManager.Instance.IsGameMusicOn = false;
		}
	}

	public void ToggleSoundFx ()
	{
		if (UIToggle.current.value) {
			if (!SoundManager.Instance.IsGameSFXOn) {
				SoundManager.Instance.IsGameSFXOn = true;
			}
		} else {
			SoundManager.Instance.IsGameSFXOn = false;
		}
	}

	public void ToggleSnowFX ()
	{
		if (UIToggle.current.value) {
			if (!GameManager.IsSnowFXOn) {
				GameManager.IsSnowFXOn = true;
			}
		} else {
			GameManager.IsSnowFXOn = false;
		}
	}
	
}
