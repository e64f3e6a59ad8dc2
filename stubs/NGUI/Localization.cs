// Stand-in for NGUI (2.x): Localization, the key/value table of the current language. Setting currentLanguage
// loads the TextAsset of that name: from `languages`, else Resources.Load(name) as NGUI does, else from the
// folder of the game's localization prefab (TXT/LocalizationFile/<name>), which stands in for the prefab's
// `languages` list. Lines read "key = value" ("//" starts a comment, "\n" in a value is a line break).
// Get returns the key itself when the table has no such key.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	// Where the game keeps its localization prefab (Resources/TXT/LocalizationFile/Localization) and, beside it,
	// the language tables the prefab referenced.
	const string PrefabFolder = "TXT/LocalizationFile/";

	static Localization mInst;

	public string startingLanguage;
	public TextAsset[] languages;

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	public string currentLanguage
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage))
			{
				currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
				if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0 && languages[0] != null)
					currentLanguage = languages[0].name;
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage == value) return;
			startingLanguage = value;
			if (!string.IsNullOrEmpty(value))
			{
				if (languages != null)
				{
					foreach (TextAsset asset in languages)
						if (asset != null && asset.name == value) { Load(asset); return; }
				}
				TextAsset txt = Resources.Load(value, typeof(TextAsset)) as TextAsset;
				if (txt == null) txt = Resources.Load(PrefabFolder + value, typeof(TextAsset)) as TextAsset;
				if (txt != null) { Load(txt); return; }
			}
			mDictionary.Clear();
		}
	}

	void Awake()
	{
		if (mInst == null)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);
			currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
			if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0 && languages[0] != null)
				currentLanguage = languages[0].name;
		}
		else Destroy(gameObject);
	}

	void OnEnable() { if (mInst == null) mInst = this; }

	void OnDestroy() { if (mInst == this) mInst = null; }

	void Load(TextAsset asset)
	{
		mLanguage = asset.name;
		PlayerPrefs.SetString("Language", mLanguage);
		mDictionary = ReadDictionary(asset.text);
	}

	static Dictionary<string, string> ReadDictionary(string text)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = { '=' };
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.StartsWith("//")) continue;
			string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);
			if (split.Length == 2)
			{
				string key = split[0].Trim();
				string val = split[1].Trim().Replace("\\n", "\n");
				dict[key] = val;
			}
		}
		return dict;
	}

	public string Get(string key)
	{
		string val;
		return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
