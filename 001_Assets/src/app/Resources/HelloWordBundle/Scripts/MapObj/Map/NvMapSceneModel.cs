/*
 * Holds world-map area records loaded from a JSON text resource and keyed by area name, tracks the
 * current area, and handles battle entry. Awake loads the table and takes the current area from
 * the player manager when it reports one. ParseData updates entries whose Id matches region ids in
 * a server message. requestBattleScene registers GotoBattle for message 20001 and sends it. The
 * reply saves the current region id to PlayerPrefs and opens the area scene controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MaleHomeConst;
using NvLitJson;
/// <summary>
/// One area entry read from JSON; ParseData sets Status to 0 for regions the server lists.
/// </summary>
public class WorldMapDTO
{
    public int Id;
    public string Name = string.Empty;
    public string Description = string.Empty;
    public int Status;
};
public class NvMapSceneModel : ModelBase
{
    private const int m_csBaseId = 610100;
    private Dictionary<string, WorldMapDTO> m_WorldMapInfo = new Dictionary<string, WorldMapDTO>();
    /// <summary>
    /// Area name key used until the player manager reports a non-empty area.
    /// </summary>
    public string m_sCurrentArea = "Wood";

	// Use this for initialization
	void Awake () 
    {
        TextAsset txtAsset = Resources.Load("TXT/WorldMap/WorldMap1") as TextAsset;
        if (txtAsset == null)
        {
            Utility.DebugLogError("Can't Read file.");
        }
        Utility.DebugLog(txtAsset.text);
        // Replaces the whole dictionary; its keys are the area names GetMapInfo looks up.
        m_WorldMapInfo = JsonMapper.ToObject<Dictionary<string, WorldMapDTO>>(txtAsset.text);
        if( NvPlayerManager.getInstance().GetCurrentArea() != string.Empty )
            m_sCurrentArea = NvPlayerManager.getInstance().GetCurrentArea();
	}
	/// <summary>
	/// Scans every entry for each region id, so the cost is ids times entries. Entries whose Id is
	/// not listed keep their previous values.
	/// </summary>
	public void ParseData(MsgWorldMap data)
	{
        List<int> mapInfo = data.region_ids;
        foreach (int region_id in mapInfo)
        {
            foreach (WorldMapDTO map in m_WorldMapInfo.Values)
            {
                if (map.Id == region_id)
                {
                    map.Status = 0;
                    map.Description = data.GetDictDesc(region_id);
                    map.Name = data.GetDictName(region_id);
                }
            }
        }
	}
    /// <summary>
    /// Reads Id from the lookup result, so the current area name must be a key in the loaded table.
    /// </summary>
    public int GetCurrentRegionId()
    {
        return GetCurrentMapInfo().Id;
    }
	// Update is called once per frame
	void Update () 
	{
	
	}
    public void requestBattleScene()
    {
        // Pre-test to entry battle scene
        bool isPretest = false;
        // isPretest is fixed to false, so only the network request path runs.
        if (!isPretest)
        {
            // Send request to server for loading battle scene.
            Controller.registerDataObserver(20001u, GotoBattle);
            requestNetworkMessage(20001u, null);
        }
        else
        {
            SceneManager tSceneManager = (SceneManager)(Singlton.getInstance("SceneManager"));
            tSceneManager.ChangeScene("BattleScene - Bridge");

        }
    }
    public WorldMapDTO GetMapInfo(string name)
    {
        // Unknown names return null instead of throwing.
        if (m_WorldMapInfo.ContainsKey(name))
            return m_WorldMapInfo[name];
        return null;
    }
    public WorldMapDTO GetCurrentMapInfo()
    {
        return GetMapInfo(m_sCurrentArea);
    }
    /// <summary>
    /// Returns the live dictionary, so changes made by callers affect the model.
    /// </summary>
    public Dictionary<string, WorldMapDTO> GetMapInfo()
    {
        return m_WorldMapInfo;
    }
    private void GotoBattle(System.Object _obj)
    {
        MsgEnterBattleScene scene = _obj as MsgEnterBattleScene;
        Utility.DebugLog("Next Scene: " + scene.scene.res_filename);
        // The saved region id comes from the current area at the time the reply arrives.
        PlayerPrefs.SetInt("WorldMap_RegionId", GetCurrentRegionId());

        AreaSceneSingltonControler lAreaSceneSingltonControler = Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler;
        lAreaSceneSingltonControler.Open(false);
    }
}
