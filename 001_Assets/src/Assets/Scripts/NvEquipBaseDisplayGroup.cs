/*
 * Holds inspector-serializable bundles of labels and items for material, equipment base and scroll
 * displays. It also holds a cache class with three scroll-attribute lists and two dictionaries
 * keyed by string.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NvMaterialDisplayGroup
{	
	public NvUIMaterialItem mMaterialItem;
	public NvUILabel mMaterialName2;
	public NvUILabel mMaterialDesc;
	
	public int mMaterialID;
	public int mMaterialDungeonID;
	
}

[System.Serializable]
public class NvEquipBaseDisplayGroup
{	
	public NvUILabel mGoldName;
	public NvUILabel mGoldNumber;
	
	public NvUILabel mBuildingBaseLine;
	public NvUILabel mBuildingRequipLv;
	
}

[System.Serializable]
public class NvScrollDisplayGroup
{
	public NvUILabel mScrollName;
	public NvUILabel mScrollDesc;
}

public class NvCharaScrollListDataCache
{
	public List<NvPlayerData.NvScrollAttrData> mCharaEquipScrollList = new List<NvPlayerData.NvScrollAttrData>();
	public List<NvPlayerData.NvScrollAttrData> mCharaCraftScrollList = new List<NvPlayerData.NvScrollAttrData>();
	public List<NvPlayerData.NvScrollAttrData> mCharaFuseScrollList = new List<NvPlayerData.NvScrollAttrData>();
	
	
	public Dictionary<string, DictItem>			mScrollDict = new Dictionary<string, DictItem>();
	/// <summary>
	/// Nested by two string keys, with CommonRes values at the inner level.
	/// </summary>
	public Dictionary<string, Dictionary<string, CommonRes>>	mScrollRes = new Dictionary<string, Dictionary<string, CommonRes>>();
}
