using UnityEngine;
using System.Collections.Generic;

// The record of the atlases each UI prefab uses: GetUINeedAtlas(ui) names the atlas textures to load before the
// UI is shown, GetUnLoaderNeedAtlas(ui) those counted for it in AtlasHoldTable and unloaded when it goes away.
// The record is the config table "NewConfig/AtlasRecorder" (JSON: { "<ui>": { "need": [..], "unload": [..] } });
// a UI it does not name needs no atlas (null).
public class NvAtlasRecorder : MonoBehaviour, IConfigStore
{
	public class AtlasRecord
	{
		public string[] need;
		public string[] unload;
	}

	private Dictionary<string, AtlasRecord> m_Records = new Dictionary<string, AtlasRecord>();

	void Awake()
	{
		ReloadConfigData();
	}

	public void ReloadConfigData()
	{
		TextAsset asset = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "NewConfig/AtlasRecorder");
		m_Records.Clear();
		if (asset != null && !string.IsNullOrEmpty(asset.text))
		{
			Dictionary<string, AtlasRecord> records = NvLitJson.JsonMapper.ToObject<Dictionary<string, AtlasRecord>>(asset.text);
			if (records != null)
			{
				m_Records = records;
			}
		}
	}

	public string[] GetUINeedAtlas(string uiName)
	{
		AtlasRecord record;
		if (uiName != null && m_Records.TryGetValue(uiName, out record))
		{
			return record.need;
		}
		return null;
	}

	public string[] GetUnLoaderNeedAtlas(string uiName)
	{
		AtlasRecord record;
		if (uiName != null && m_Records.TryGetValue(uiName, out record))
		{
			return record.unload;
		}
		return null;
	}
}
