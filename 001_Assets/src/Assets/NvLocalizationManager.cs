using UnityEngine;

// The game's text table: the texts of the current language, read through NGUI's Localization that NvGame
// instantiates from "TXT/LocalizationFile/Localization" and sets to its language ("cn"). A key the table does
// not have reads as the key itself.
public class NvLocalizationManager : MonoBehaviour
{
	private Localization m_Localization = null;

	// the Localization NvGame made (found when first needed: NvGame creates this manager before it)
	private Localization Loc
	{
		get
		{
			if (m_Localization == null)
			{
				m_Localization = FindObjectOfType(typeof(Localization)) as Localization;
			}
			return m_Localization;
		}
	}

	// the current language ("cn", "jp" ...), empty before the table is loaded
	public string LanguageType
	{
		get
		{
			Localization loc = Loc;
			if (loc == null || loc.currentLanguage == null)
			{
				return string.Empty;
			}
			return loc.currentLanguage;
		}
	}

	public bool IsInit()
	{
		return LanguageType != string.Empty;
	}

	public string GetValue(string key)
	{
		Localization loc = Loc;
		if (loc == null)
		{
			return key;
		}
		return loc.Get(key);
	}
}
