/*
 * Keeps the player's buildings, quest lists and main-menu counters on the client and fills them
 * from server replies. Each Request method posts a network command, and the building id or an {id,
 * location} pair rides along as userObj. OnOk matches the message id to a Process method, which
 * updates the per-type array, the location map, the requirements table or the detail cache, and
 * then reports success to listeners. Every id lookup goes through the static template table, which
 * Awake loads once from a JSON text resource. Cached detail replies are dropped after a harvest,
 * sell or upgrade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NetworkUtils;
using NvLitJson;

public class NvPlayerBuildingProxy : NvProxy
{
	/// <summary>
	/// Static, so the template JSON is read at most once per process across all instances; it is
	/// set before the load, so a missing resource is not retried.
	/// </summary>
	private static bool sBuildingProxyGlobalInited;
	// the main menu buttons that buildings (and the tutorial) unlock, as NvMainMenuSceneUI.EnableBuildingRelatedBtn takes them
	public enum EBuildingProgress { eBuildingProgress_Equip = 0, eBuildingProgress_Technology, eBuildingProgress_Shape, eBuildingProgress_Arena, eBuildingProgress_Item }

	/// <summary>
	/// One entry of the template JSON, keyed by the server building id as a string; buildingId here
	/// is the slot in the per-type buildingInfo array (an EBuildingType value), not the server id.
	/// </summary>
	private class TemplateBuilding
	{
		public int buildingId;
		public bool canBuild;
		public string buildingName = string.Empty;
		public string buildingPrefab = string.Empty;
		public string buildingSpriteName = string.Empty;
		/// <summary>
		/// Stays -1 when the JSON gives no value; copied onto each instance of this type when it is
		/// created or listed.
		/// </summary>
		public int rewardType = -1;
	}

	/// <summary>
	/// One placed building at one location; owner points back to the NvBuildingInfo whose
	/// InstanceTable holds it under the same location.
	/// </summary>
	public class NvBuildingInstance
    {
		public int level;
		public int location;
		public int lastHarvest;  // 最終収穫日時 (timestamp)
        public int harvestCoolDown;  // 次の収穫にはこれだけの時間を要する (sec)
		public int rewardId;
		public NvBuildingInfo owner;

		public int rewardType = -1;
	}

	/// <summary>
	/// Aggregate for one building type: server id, display text from the reply dictionaries, and
	/// every placed instance keyed by location.
	/// </summary>
	public class NvBuildingInfo
    {
        public uint id;
		public string name;
        public string description;
        public string prefabName;
        public string prefabSpriteName;

		public int count;
        public int maxCount;
        public Dictionary<int, NvBuildingInstance> InstanceTable = new Dictionary<int, NvBuildingInstance>();
		/// <summary>
		/// Overwritten only by a construction reply; instances that arrive through the building
		/// list keep this default.
		/// </summary>
		public bool isRemoveable = true;
		public bool hasBuildings
		{
			get
			{
				return InstanceTable.Count > 0;
			}
		}

		/// <summary>
		/// Returns the stored count field, which the Process methods reset to InstanceTable.Count
		/// after each change.
		/// </summary>
		public int InstanceCount
		{
			get
			{
				return count;
			}
		}
    }

	/// <summary>
	/// Conditions from a requirements or detail reply, checked against the owning player's current
	/// level, maturity, money, materials and buildings.
	/// </summary>
	public class NvBuildingRequirements
	{
		private NvPlayer Owner;

		/// <summary>
		/// Each value is an index into the filledStatus array of CheckCondition; _Number_ (6) is
		/// the length that array needs.
		/// </summary>
		public enum EConditionCatagory
		{
			eCC_Level = 0,
			eCC_Maturity,
			eCC_Money,
			eCC_Mat0,
			eCC_Mat1,
			eCC_Building0,
			_Number_
		}

		public class NvMaterialObj
		{
			public int materialId;
			public int materialAmount;
			public string materialName;
			public string materialSpriteName = string.Empty;
		}

		public class NvBuidlingObj
		{
			public int buildingId;
			public int buildingLevel;
			public string buildingName;
		}

		public int requiredPrice;
		public int requiredMaturity;
		public int requiredLevel;
		public int maxCount;
		/// <summary>
		/// The raw reply these requirements were built from, kept for callers that need its other
		/// fields.
		/// </summary>
		public MsgBase msgEntity;

        public List<NvMaterialObj> requiredMaterialList = new List<NvMaterialObj>();
        public List<NvBuidlingObj> requiredBuildingList = new List<NvBuidlingObj>();


		public NvBuildingRequirements(NvPlayer player)
		{
			Owner = player;
		}

		/// <summary>
		/// filledStatus needs at least 6 entries. All are set true, and then each failing condition
		/// sets its own slot false and makes the result false. Only the first two required
		/// materials and the first required building are checked, and any further entries are
		/// skipped. Example: requiredLevel 10 with player level 8 sets filledStatus[0] false and
		/// returns false, while the other slots still report their own checks.
		/// </summary>
		public bool CheckCondition(bool[] filledStatus)
		{
			const bool IGNORE_MATERIAL = true;
			bool status = true;
			NvPlayer p = Owner;
			bool result = true;
			for(int i = 0; i<(int)EConditionCatagory._Number_; i++)
			{
				filledStatus[i] = true;
			}
			result &= p.level >= requiredLevel;
			if(p.level < requiredLevel)
            {
				filledStatus[(int)EConditionCatagory.eCC_Level] = false;
            }
			result &= p.maturity >= requiredMaturity;
			if(p.maturity < requiredMaturity)
            {
				filledStatus[(int)EConditionCatagory.eCC_Maturity] = false;
            }

			result &= p.money >= requiredPrice;
			if(p.money < requiredPrice)
            {
				filledStatus[(int)EConditionCatagory.eCC_Money] = false;
            }

			// A material counts as short when the inventory has none of it or holds fewer than
			// materialAmount in its stack.
			NvInventoryProxy inventoryProxy = p.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
			int matIdx = 0;
			const int MAX_MAT = 2;
			foreach(NvBuildingRequirements.NvMaterialObj mat in requiredMaterialList)
			{
				if(matIdx < MAX_MAT)
				{
					NvInventoryProxy.NvOverlappableItem material = inventoryProxy.FindMaterial(mat.materialId);
					if(material == null || material.overlappedCount < mat.materialAmount)
					{
						result &= !IGNORE_MATERIAL;
						// matIdx 0 maps to eCC_Mat0 and matIdx 1 to eCC_Mat1.
						filledStatus[matIdx + (int)EConditionCatagory.eCC_Mat0] = false;
					}
					else
					{
						result &= status;
					}
				}
				else
				{
					break;
				}

				matIdx++;
			}

			// The building check uses the player's own building proxy, so it sees whatever
			// building state that proxy last received.
			NvPlayerBuildingProxy buildingProxy = p.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy;
			int bldgIdx = 0;
			const int MATX_BUILDING = 1;
			foreach(NvBuildingRequirements.NvBuidlingObj bldg in requiredBuildingList)
			{
				if(bldgIdx < MATX_BUILDING)
				{
					NvBuildingInfo binfo = buildingProxy.FindBuildingInfo(bldg.buildingId);
					// The condition holds when any single instance of the required type has
					// reached the required level; levels are not summed.
					if(binfo != null && binfo.hasBuildings)
                    {
                        if (binfo.hasBuildings)
                        {
                            bool bldgOk = false;
                            foreach (KeyValuePair<int, NvBuildingInstance> kvp in binfo.InstanceTable)
                            {
                                NvBuildingInstance bldgIns = kvp.Value;
                                if (bldgIns.level >= bldg.buildingLevel)
                                {
                                    bldgOk = true;
                                    break;
                                }
                            }
							if (!bldgOk)
                            {
                                result &= !IGNORE_MATERIAL;
                                filledStatus[bldgIdx + (int)EConditionCatagory.eCC_Building0] = false;
                            }
                        }
                    }
					else
                    {
                        result &= !IGNORE_MATERIAL;
                        filledStatus[bldgIdx + (int)EConditionCatagory.eCC_Building0] = false;
                    }
				}
				else
				{
					break;
				}

				bldgIdx++;
			}

			return result;
		}
	}

	/// <summary>
	/// Orders notices by ascending priority value, so a notice with priority 1 sorts before one
	/// with priority 5.
	/// </summary>
	[System.Serializable]
	private class NoticeDataComparer : IComparer<NoticeData>
	{
		public int Compare(NoticeData x, NoticeData y)
		{
			if(x.priority < y.priority) return -1;
			else if(x.priority > y.priority) return 1; else return 0;
		}
	}

	#region properties
	/// <summary>
	/// Returns the internal array itself, indexed by EBuildingType; slots stay null for types no
	/// reply has filled yet.
	/// </summary>
	public NvBuildingInfo[] Buildinglist
	{
		get{ return buildingInfo; }
	}

	public NvBuildingRequirements BuildingUpgradeRequirements
	{
		get{ return m_BuildingUpgradeRequirements; }
	}

	/// <summary>
	/// Lists each template's prefab name in the template dictionary's enumeration order. The
	/// template table must be loaded first.
	/// </summary>
	public string[] BuildingResourceList
	{
		get
		{
			int idx = 0;
			string[] res = new string[sBuildingTemplateTable.Count];
			foreach(KeyValuePair<string, TemplateBuilding> kvp in sBuildingTemplateTable)
			{
				res[idx++] = kvp.Value.buildingPrefab;
			}
			return res;
		}
	}

	/// <summary>
	/// Builds fresh objects on each call: buildingId is the parsed JSON key (the server id) and idx
	/// is the type slot. A key that is not an integer makes Int32.Parse throw.
	/// </summary>
	public NvBuildingTemplate[] buildingTemples
	{
		get
		{
			List<NvBuildingTemplate> rList = new List<NvBuildingTemplate>();
			foreach(KeyValuePair<string, TemplateBuilding> kvp in sBuildingTemplateTable)
			{
				NvBuildingTemplate template = new NvBuildingTemplate();

                template.buildingId = System.Int32.Parse(kvp.Key);
                template.idx = kvp.Value.buildingId;
                template.buildingName = kvp.Value.buildingName;
                template.buildingPrefab = kvp.Value.buildingPrefab;
                template.buildingSpriteName = kvp.Value.buildingSpriteName;
                template.canBuild = kvp.Value.canBuild;

				rList.Add(template);
			}
			return rList.ToArray();
		}
	}
	#endregion
	
	#region private methods
	/// <summary>
	/// If the resource is absent, the cast gives null and the template table stays null, and every
	/// template-based step below then skips or fails.
	/// </summary>
	private void GlobalInit()
	{
		if(!sBuildingProxyGlobalInited)
		{
            sBuildingProxyGlobalInited = true;
			TextAsset txt = UnityEngine.Resources.Load("TXT/ConstructionDetail/BuildingTemplate") as TextAsset;
			if(txt != null)
			{
				sBuildingTemplateTable =  JsonMapper.ToObject<Dictionary<string, TemplateBuilding>>(txt.text);
			}
		}
	}

	/// <summary>
	/// Unity calls this when the component is created, so the templates are in place before any
	/// request is sent from this proxy.
	/// </summary>
	void Awake()
	{
		GlobalInit ();
	}
	
	/// <summary>
	/// Both quest lists are replaced wholesale by each building list reply.
	/// </summary>
	List<MsgQuestItem> avail_quest_list = new List<MsgQuestItem>();
	List<MsgMyQuestItem> current_quest_list = new List<MsgMyQuestItem>();
	/// <summary>
	/// Sized by EBuildingType._Number_ (15); the slot comes from the template's buildingId, not
	/// from the server id.
	/// </summary>
	NvBuildingInfo[] buildingInfo = new NvBuildingInfo[(int)EBuildingType._Number_];
	/// <summary>
	/// Maps each occupied location to the type info whose InstanceTable holds that location; the
	/// Process methods update both together.
	/// </summary>
	Dictionary<int, NvBuildingInfo> BuildingInfoFAtlocation = new Dictionary<int, NvBuildingInfo>();
    /// <summary>
    /// Filled once per building id by the requirements reply; RequestBuildingRequirements skips the
    /// request when an entry exists.
    /// </summary>
    Dictionary<int, NvBuildingRequirements> BuildingRequirementsTable = new Dictionary<int, NvBuildingRequirements>();
	/// <summary>
	/// Detail replies keyed by the location string followed by the id string, so location 3 and
	/// building 12 give "312".
	/// </summary>
	Dictionary<string, object> m_CachedBldgDetail = new Dictionary<string, object>();

	/// <summary>
	/// Keeps the caller's list object itself, so later changes to it show through
	/// GetAvailQuestList.
	/// </summary>
	public void SetAvailQuestList(List<MsgQuestItem> tmplist)
	{
		avail_quest_list = tmplist;
	}

	public void SetCurrentQuestList(List<MsgMyQuestItem> tmplist)
	{
		current_quest_list = tmplist;
	}

	public List<MsgQuestItem> GetAvailQuestList()
	{
		return avail_quest_list;
	}

	public List<MsgMyQuestItem> GetCurrentQuestList()
	{
		return current_quest_list;
	}
	#endregion
	#region public methods
	/// <summary>
	/// offline is a local constant false, so the network branch always runs and the reply reaches
	/// ProcessGetBLDGList through OnOk.
	/// </summary>
	public void RequestBuildinglist()
	{
        bool offline = false;
        if(!offline)
        {
            NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_GET_BLDG_LIST);
            arg.modifyField("tgt_player_id", mPlayer.playerId.ToString());
            NvNetworkHandler.getInstance().postCommand(
            	(uint)ENetworkCmd.eNC_MSG_GET_BLDG_LIST,
            	null,
            	this.OnOk,
            	this.OnFailed,
            	true
            	);
        }
        else
        {
            // This branch reads a bundled JSON reply and calls OnOk directly with a null userObj.
            TextAsset offlinejson = UnityEngine.Resources.Load("TXT/UserData/Offline_Buildinglist") as TextAsset;
            MsgGetBldgList objs = JsonMapper.ToObject<MsgGetBldgList>(offlinejson.text);
            this.OnOk((uint)ENetworkCmd.eNC_MSG_GET_BLDG_LIST, objs, null);
        }
	}
	
	/// <summary>
	/// Returns at once when requirements for this id are already stored, so each id is fetched once
	/// per proxy.
	/// </summary>
	public void RequestBuildingRequirements(int buildingId)
	{
        if(BuildingRequirementsTable.ContainsKey(buildingId))
        {
            return;
        }

        bool offline = false;
		if(!offline)
		{
	        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_GET_BLDG_REQUIREMENTS);
	        arg.modifyField("bldg_id", buildingId.ToString());
	        // OnOk casts this userObj back to int to learn which table entry to fill.
	        arg.userObj = buildingId;
	        NvNetworkHandler.getInstance().postCommand(
	        	(uint)ENetworkCmd.eNC_MSG_GET_BLDG_REQUIREMENTS, 
	        	arg,
	        	this.OnOk,
	        	this.OnFailed,
				false
	        	);
		}
		else
		{
		}
	}

	/// <summary>
	/// The {buildingId, location} pair in userObj is read back as indices 0 and 1 in OnOk.
	/// </summary>
	public void RequestConstructBuilding(int buildingId, int location)
	{
        bool offline = false;
		if(!offline)
		{
	        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_BLDG_CONSTRUCT);
	        arg.modifyField("bldg_id", buildingId.ToString());
	        arg.modifyField("location", location.ToString());
            int[] buildingIndex = {buildingId, location};
            arg.userObj = buildingIndex;
	        NvNetworkHandler.getInstance().postCommand(
	        	(uint)ENetworkCmd.eNC_MSG_BLDG_CONSTRUCT, 
	        	arg, 
	        	this.OnOk,
	        	this.OnFailed,
				false
	        	);
		}
		else
		{
		}
	}


	/// <summary>
	/// The reply updates the instance at location, adds any reward materials to the inventory and
	/// clears the whole detail cache.
	/// </summary>
	public void RequestHarvestBuilding(int buildingId, int location)
	{
        bool offline = false;
		if(!offline)
		{
	        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_BLDG_HARVEST);
	        arg.modifyField("bldg_id", buildingId.ToString());
	        arg.modifyField("location", location.ToString());
            int[] buildingIndex = {buildingId, location};
            arg.userObj = buildingIndex;
	        NvNetworkHandler.getInstance().postCommand(
	        	(uint)ENetworkCmd.eNC_MSG_BLDG_HARVEST, 
	        	arg, 
	        	this.OnOk,
	        	this.OnFailed,
                true
	        	);
		}
		else
		{
		}
	}

	/// <summary>
	/// On success the instance at location is removed from both maps and its cached detail is
	/// dropped.
	/// </summary>
	public void RequestConstructSell(int buildingId, int location)
	{
        bool offline = false;
		if(!offline)
		{
	        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_BLDG_SELL);
	        arg.modifyField("bldg_id", buildingId.ToString());
	        arg.modifyField("location", location.ToString());
            int[] buildingIndex = {buildingId, location};
            arg.userObj = buildingIndex;
	        NvNetworkHandler.getInstance().postCommand(
	        	(uint)ENetworkCmd.eNC_MSG_BLDG_SELL, 
	        	arg, 
	        	this.OnOk,
	        	this.OnFailed,
				false
	        	);
		}
		else
		{
		}
	}
	
	/// <summary>
	/// On success the instance at location gets its new level and harvest fields from the reply.
	/// </summary>
	public void RequestConstructUpgrade(int buildingId, int location)
	{
        bool offline = false;
		if(!offline)
		{
	        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_BLDG_UPGRADE);
	        arg.modifyField("bldg_id", buildingId.ToString());
	        arg.modifyField("location", location.ToString());
            int[] buildingIndex = {buildingId, location};
            arg.userObj = buildingIndex;
	        NvNetworkHandler.getInstance().postCommand(
	        	(uint)ENetworkCmd.eNC_MSG_BLDG_UPGRADE, 
	        	arg,
	        	this.OnOk,
	        	this.OnFailed,
				false
	        	);
		}
		else
		{
		}
	}
	
	/// <summary>
	/// A cached reply is reused only if its dictionary still names the building. It is then passed
	/// straight to OnOk within this call, so listeners are notified before this method returns. Any
	/// other cached entry is dropped and fetched again.
	/// </summary>
	public void RequestBuildingDetails(int buildingId, int location)
	{
        bool offline = false;
		if(!offline)
		{
            // cache key is the location followed by the bldg id
            string cacheKey = location.ToString()+buildingId.ToString();
            Utility.DebugLog("================> Cache Key "+cacheKey);
            if(m_CachedBldgDetail.ContainsKey(cacheKey))
            {
                MsgConstructionContents bldgDetail = m_CachedBldgDetail[cacheKey] as MsgConstructionContents;
                if(!string.IsNullOrEmpty(bldgDetail.GetDictName(bldgDetail.building.bldg_id)))
                {
                    OnOk((uint)ENetworkCmd.eNC_MSG_BLDG_DETAIL, m_CachedBldgDetail[cacheKey], null);
                    return;
                }
                else
                {
                    m_CachedBldgDetail.Remove(cacheKey);
                }
            }

	        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_BLDG_DETAIL);
	        arg.modifyField("bldg_id", buildingId.ToString());
	        arg.modifyField("location", location.ToString());
	        NvNetworkHandler.getInstance().postCommand(
	        	(uint)ENetworkCmd.eNC_MSG_BLDG_DETAIL, 
	        	arg,
	        	this.OnOk,
	        	this.OnFailed,
				false
	        	);

			// From here until the detail reply arrives, BuildingUpgradeRequirements is null;
			// ProcessGetBldgUpgradeRqs builds a new one from the reply.
			m_BuildingUpgradeRequirements = null;
		}
		else
		{
		}
	}

	/// <summary>
	/// Null until a requirements reply for this id has been processed.
	/// </summary>
	public NvBuildingRequirements GetBuildingRequirements(int buildingId)
	{
		if(BuildingRequirementsTable.ContainsKey(buildingId))
        {
            return BuildingRequirementsTable[buildingId];
        }
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Turns the server id into a type slot through the template table; gives null for ids missing
	/// from the templates or for types no reply has filled.
	/// </summary>
	public NvBuildingInfo FindBuildingInfo(int buildingId)
	{
		NvBuildingInfo result = null;
		if(sBuildingTemplateTable.ContainsKey(buildingId.ToString()))
        {
            TemplateBuilding tplBldg = sBuildingTemplateTable[buildingId.ToString()];
            result = buildingInfo[tplBldg.buildingId];
        }
		return result;
	}

	/// <summary>
	/// Null when no known building stands at this location.
	/// </summary>
	public NvBuildingInfo GetBuildingInfoAtLocation(int location)
    {
		NvBuildingInfo result = null;
        if(BuildingInfoFAtlocation.ContainsKey(location))
        {
			result = BuildingInfoFAtlocation[location];
        }
		return result;
    }

	/// <summary>
	/// Null until the first building list reply creates it.
	/// </summary>
	public NvMainMenuStateAndNumInfo GetMainMenuStateAndNum()
	{
		return m_MainMenuInfo;
	}

    /// <summary>
    /// Scans the location map for the first type info with this server id; rList stays null when
    /// none is placed, otherwise it holds every instance of that type.
    /// </summary>
    public void GetAllBuildingInstance(int buildingId, out List<NvBuildingInstance> rList)
    {
        rList = null;
        NvBuildingInfo buildingInfo = null;
        foreach(KeyValuePair<int, NvBuildingInfo> kvp in BuildingInfoFAtlocation)
        {
            if((int)kvp.Value.id == buildingId)
            {
                buildingInfo = kvp.Value;
                break;
            }
        }
        if(buildingInfo != null)
        {
            rList = new List<NvBuildingInstance>();
            foreach(KeyValuePair<int, NvBuildingInstance> kvp in buildingInfo.InstanceTable)
            {
                rList.Add(kvp.Value);
            }
        }
    }
	#endregion
	
	#region callback methods
	/// <summary>
	/// State changes only for replies marked successful, but NotifySuccess runs for every reply
	/// afterwards, so listeners always see state already updated.
	/// </summary>
	void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase receiveMsg = obj as MsgBase;
		if (receiveMsg.isSuccess) 
		{
            switch((ENetworkCmd)msgId)
            {
            case ENetworkCmd.eNC_MSG_BLDG_HARVEST:
                // bldg_id, location
                int[] buildingIndexBH = userObj as int[];
                ProcessHarvest(obj as MsgBldgHarvest, buildingIndexBH[0], buildingIndexBH[1]);
                break;
			case ENetworkCmd.eNC_MSG_GET_BLDG_LIST:
                ProcessGetBLDGList(obj as MsgGetBldgList);
				break;
			case ENetworkCmd.eNC_MSG_GET_BLDG_REQUIREMENTS:
                ProcessGetBLDGRequirements(obj as MsgGetBldgRequirements, (int)userObj);
				break;
			case ENetworkCmd.eNC_MSG_BLDG_CONSTRUCT:
                // bldg_id, location
                int[] buildingIndexBC = userObj as int[];
                ProcessBLDGConstruct(obj as MsgBldgConstruct, buildingIndexBC[0], buildingIndexBC[1]);
				break;
			case ENetworkCmd.eNC_MSG_BLDG_SELL:
                // bldg_id, location
                int[] buildingIndexBS = userObj as int[];
                // Sell and upgrade replies are read as MsgBldgConstruct, like construction,
                // because all three carry the building and its owner.
                ProcessBLDGSell(obj as MsgBldgConstruct, buildingIndexBS[0], buildingIndexBS[1]);
				break;
			case ENetworkCmd.eNC_MSG_BLDG_UPGRADE:
                // bldg_id, location
                int[] buildingIndexBU = userObj as int[];
                ProcessBLDGUpgrade(obj as MsgBldgConstruct, buildingIndexBU[0], buildingIndexBU[1]);
				break;
			case ENetworkCmd.eNC_MSG_BLDG_DETAIL:
				ProcessGetBldgUpgradeRqs(obj as MsgConstructionContents);
				break;
            }
		}

		NotifySuccess(msgId, obj, userObj);
	}

	/// <summary>
	/// A failure changes no state here; it is only passed on to listeners.
	/// </summary>
	void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}

	/// <summary>
	/// The tutorial hook runs before any state change. The instance at location takes the new
	/// harvest time, cooldown and reward id. Each reward material is added to or stacked in the
	/// inventory with its dictionary name, description and icon file.
	/// </summary>
	void ProcessHarvest(MsgBldgHarvest msg, int buildingId, int location)
	{
		NvTutorial t = NvTutorialManager.getInstance().CurrentTutorial;
		if(t != null)
		{
			t.TutorialGatherWarter();
		}

        if(mInventoryProxy == null)
        {
            // Fetched lazily on first need and kept for later replies.
            mInventoryProxy = mPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;  
        }
		NvBuildingInfo buildingInfo = null;
		if(BuildingInfoFAtlocation.TryGetValue(location, out buildingInfo))
		{
			// Indexing is safe here because a location in BuildingInfoFAtlocation is also a key of
			// that info's InstanceTable.
			NvBuildingInstance instance = buildingInfo.InstanceTable[location];
			instance.lastHarvest = msg.building.last_harvest;
			instance.harvestCoolDown = msg.building.harvest_cd;
			instance.rewardId = msg.building.reward_id;
		}

		if(msg.reward != null)
		{
		    foreach(KeyValuePair<string, RewardItemBase> rwd in msg.reward.material_list)
		    {
		        string mname = msg.GetDictName(rwd.Value.item_id);
		        string mdesc = msg.GetDictDesc(rwd.Value.item_id);
		        string micon = string.Empty;
		        CommonRes cres = msg.GetCommRes(rwd.Key, "0");
		        if(cres != null)
		        { 
					micon = cres.res_filename;
		        }
		        MaterialAtom mItem = new MaterialAtom();
                // The reward dictionary key is the material id as a string, and Int32.Parse turns
                // it back into an int.
                mItem.material_id = System.Int32.Parse(rwd.Key);
		        mItem.amount = rwd.Value.amount;
		        mInventoryProxy.AddOrUpdateOverlappedItem(mItem, mname, mdesc, micon);
		    }
		}

		// Clearing every cached detail makes the next detail request go to the server and show the
		// new harvest state.
		SetConsDetailDirty();
		UpdatePlayerData(msg.building.owner);
	}

    /// <summary>
    /// Merges each listed building into its type slot, creating the slot and the instance as
    /// needed. Entries whose id has no template, or whose type lies outside 0 to 14, are skipped.
    /// Instances are only added or updated here, never removed. The rest of the reply updates the
    /// quests, notices, mail and player fields.
    /// </summary>
    void ProcessGetBLDGList(MsgGetBldgList msg)
    {
        if(sBuildingTemplateTable != null)
        {
            foreach(BuildingInfo b in msg.building_list)
            {
				int buildingType = -1;
                TemplateBuilding tplBldg = null;
                bool retval = sBuildingTemplateTable.TryGetValue(b.bldg_id.ToString(), out tplBldg);
				if(retval)
				{
					buildingType = tplBldg.buildingId;
					if(buildingType >= 0 && buildingType < (int)EBuildingType._Number_)
					{
						NvBuildingInfo info = buildingInfo[buildingType];
						if(info == null)
						{
							info = new NvBuildingInfo();
                            info.prefabName = tplBldg.buildingPrefab;
                            info.prefabSpriteName = tplBldg.buildingSpriteName;
                            buildingInfo[buildingType] = info;
						}
						info.id = b.bldg_id;
						info.name = msg.GetDictName((int)b.bldg_id);
						info.description = msg.GetDictDesc((int)b.bldg_id);
						info.prefabName = tplBldg.buildingPrefab;
						info.maxCount = b.max_num;

						NvBuildingInstance instance = null;
						if(info.InstanceTable.ContainsKey(b.location))
						{
							instance = info.InstanceTable[b.location];
						}
						else
						{
							instance = new NvBuildingInstance();
							instance.location = b.location;
							instance.owner = info;
							info.InstanceTable.Add(b.location, instance);
						}
						instance.level = b.bldg_lv;
						instance.lastHarvest = b.last_harvest;
						instance.harvestCoolDown = b.harvest_cd;
						instance.rewardId = b.reward_id;

						instance.rewardType = tplBldg.rewardType;
						
						// count is recomputed after each merge so InstanceCount matches the table.
						info.count = info.InstanceTable.Count;
						
						BuildingInfoFAtlocation[b.location] = info;
					}
				}
            }
        }

		mPlayer.main_quest_id = msg.main_quest_id;
		NvTutorial t = NvTutorialManager.getInstance().CurrentTutorial;
		if(msg.avail_quest_list != null)
		{
			SetAvailQuestList(msg.avail_quest_list);
			// Each quest id is passed to the active tutorial, if one is running, so it can react
			// to missions being offered.
			if(t != null) msg.avail_quest_list.ForEach(q => t.TutorialAvailMissionChk(q.quest_id));
		}
		if(msg.current_quest_list != null)
		{
			SetCurrentQuestList(msg.current_quest_list);
			if(t != null) msg.current_quest_list.ForEach(q => t.TutorialCurrentMissionChk(q.quest_id, q.status));
		}

		if(msg.system_notice != null)
		{
			// Sorted before conversion, so the mailbox receives system notices in ascending
			// priority order.
			msg.system_notice.Sort(new NoticeDataComparer());
		}

		if(m_MainMenuInfo == null)
		{
			m_MainMenuInfo = new NvMainMenuStateAndNumInfo();
		}

		m_MainMenuInfo.m_EventNum = msg.event_num;
		// Any nonzero raidboss value means the raid boss is active.
		m_MainMenuInfo.m_RaidBossState = msg.raidboss == 0 ? false : true;


		NoticeData[] pNtc = msg.player_notice != null ? msg.player_notice.ToArray() : null;
		NoticeData[] sNtc = msg.system_notice != null ? msg.system_notice.ToArray() : null;
		mPlayer.MailBox.ProcessIncomingNotice(pNtc, sNtc);
		// Only the value 1 marks a first login.
		mPlayer.MailBox.IsFirstLogin = msg.first_login == 1;
		mPlayer.guild_id = msg.guild_id;
		mPlayer.exp = msg.exp;
		mPlayer.max_exp = msg.max_exp;
		mPlayer.min_exp = msg.min_exp;
		mPlayer.rank = msg.rank;
		mPlayer.friendRequestNum = msg.friend_request_num;

        mPlayer.chara_id = msg.chara_id;
        // The character portrait resource is looked up by chara_id with variant "0"; the portrait
        // name is left as it was when none exists.
        CommonRes charaPortrait = msg.GetCommRes (msg.chara_id.ToString (), "0");
        if (charaPortrait != null) {
            mPlayer.portraitName = charaPortrait.res_filename;
        }

		mPlayer.CostSettings = msg.const_value.Clone();
    }

	/// <summary>
	/// Drops every cached detail reply; called after a harvest and open to callers that know the
	/// details changed.
	/// </summary>
	public void SetConsDetailDirty()
	{
		m_CachedBldgDetail.Clear();
	}

	/// <summary>
	/// Stores the reply under its location-plus-id key, replacing any older one. It then builds a
	/// new requirements object whose lists start empty, so conditions do not pile up across
	/// replies. maxCount and material sprite names are not set on this path.
	/// </summary>
	void ProcessGetBldgUpgradeRqs(MsgConstructionContents msg)
	{
		string cacheKey = msg.building.location.ToString()+msg.building.bldg_id.ToString();
        if(m_CachedBldgDetail.ContainsKey(cacheKey))
        {
            m_CachedBldgDetail[cacheKey] = msg;
        }
        else
        {
            m_CachedBldgDetail.Add(cacheKey, msg);
        }

		m_BuildingUpgradeRequirements = new NvBuildingRequirements(mPlayer);
		m_BuildingUpgradeRequirements.requiredPrice = msg.cond.price;
		m_BuildingUpgradeRequirements.requiredMaturity = msg.cond.maturity;
		m_BuildingUpgradeRequirements.requiredLevel = msg.cond.req_lv;
		m_BuildingUpgradeRequirements.msgEntity = msg;

		if(msg.cond.req_mList != null)
		{
			foreach(ReqMaterialBase mat in msg.cond.req_mList)
			{
				NvBuildingRequirements.NvMaterialObj material = new NvBuildingRequirements.NvMaterialObj();
				material.materialId = mat.material_id;
				material.materialAmount = mat.amount;
				material.materialName = msg.GetDictName(mat.material_id);
				m_BuildingUpgradeRequirements.requiredMaterialList.Add(material);
			}
		}

		if(msg.cond.req_bList != null)
		{
			foreach(ReqBuildingBase bldg in msg.cond.req_bList)
			{
				NvBuildingRequirements.NvBuidlingObj building = new NvBuildingRequirements.NvBuidlingObj();
				building.buildingId = bldg.bldg_id;
				building.buildingLevel = bldg.bldg_lv;
				building.buildingName = msg.GetDictName(bldg.bldg_id);
				m_BuildingUpgradeRequirements.requiredBuildingList.Add(building);
			}
		}
		if(mInventoryProxy == null)
		{
			mInventoryProxy = mPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
		}
		// The detail reply also refreshes the inventory's material counts, so CheckCondition works
		// on current amounts.
		mInventoryProxy.UpdateMetarialInventoryFromBldgContents(msg);
	}

	/// <summary>
	/// Builds requirements for constructing a new building, including maxCount and each material's
	/// icon, and stores them under the id sent with the request, replacing any earlier entry.
	/// </summary>
	void ProcessGetBLDGRequirements(MsgGetBldgRequirements msg, int buildingId)
	{
		NvBuildingRequirements bldgRqmt = new NvBuildingRequirements(mPlayer);
		bldgRqmt.requiredPrice = msg.cond.price;

		bldgRqmt.requiredMaturity = msg.cond.maturity;
		bldgRqmt.requiredLevel = msg.cond.req_lv;
		bldgRqmt.maxCount = msg.cond.max_num;
		bldgRqmt.msgEntity = msg;
        
		foreach(BldgCondition.MaterialCondObj mat in msg.cond.req_mList)
		{
			NvBuildingRequirements.NvMaterialObj material = new NvBuildingRequirements.NvMaterialObj();
			material.materialId = mat.material_id;
			material.materialAmount = mat.amount;
			material.materialName = msg.GetDictName(mat.material_id);
			CommonRes res = msg.GetCommRes(mat.material_id.ToString(), "0");
			if(res != null)
			{
				material.materialSpriteName = res.res_filename;
			}
			bldgRqmt.requiredMaterialList.Add(material);
		}
        
		foreach(BldgCondition.BuildingCondObj bldg in msg.cond.req_bList)
		{
			NvBuildingRequirements.NvBuidlingObj building = new NvBuildingRequirements.NvBuidlingObj();
			building.buildingId = bldg.bldg_id;
			building.buildingLevel = bldg.bldg_lv;
			building.buildingName = msg.GetDictName(bldg.bldg_id);
			bldgRqmt.requiredBuildingList.Add(building);
		}
        
        BuildingRequirementsTable[buildingId] = bldgRqmt;
	}
	
	/// <summary>
	/// Creates the type slot if needed and then adds the new instance through UpdateBuildingInfo
	/// with opState 0. The instance location comes from the reply, not from the location argument.
	/// </summary>
	void ProcessBLDGConstruct(MsgBldgConstruct msg, int buildingId, int location)
	{
        // Construction successful
        if(sBuildingTemplateTable != null)
        {
            TemplateBuilding tplBldg = null;
			bool retval = sBuildingTemplateTable.TryGetValue(buildingId.ToString(), out tplBldg);
			if(retval)
			{
				NvBuildingInfo info = buildingInfo[tplBldg.buildingId];
				if(info == null)
				{
					info = new NvBuildingInfo();
					info.prefabName = tplBldg.buildingPrefab;
					info.prefabSpriteName = tplBldg.buildingSpriteName;
					buildingInfo[tplBldg.buildingId] = info;
				}
				UpdateBuildingInfo(info, msg, 0, tplBldg);
			}
        }

		UpdatePlayerData(msg.building.owner);
	}
	
	/// <summary>
	/// Cache and map removal happen only when the template table is loaded and knows this id; the
	/// player's base data is updated in every case.
	/// </summary>
	void ProcessBLDGSell(MsgBldgConstruct msg, int buildingId, int location)
	{
        // Remove cache
        if(sBuildingTemplateTable != null)
        {
            string cacheKey = location.ToString()+buildingId.ToString();
            m_CachedBldgDetail.Remove(cacheKey);

            TemplateBuilding tplBldg = null;
			bool retval = sBuildingTemplateTable.TryGetValue(buildingId.ToString(), out tplBldg);
			if(retval)
			{
                NvBuildingInfo curBuilding = buildingInfo[tplBldg.buildingId];
                if(curBuilding != null)
				{
                    BuildingInfoFAtlocation.Remove(location);
                    curBuilding.InstanceTable.Remove(location);
                    curBuilding.count = curBuilding.InstanceTable.Count;
                }
            }
        }
		UpdatePlayerData(msg.building.owner);
	}
	
	/// <summary>
	/// opState 1 updates the existing instance. No template is passed, so its rewardType stays as
	/// it was.
	/// </summary>
	void ProcessBLDGUpgrade(MsgBldgConstruct msg, int buildingId, int location)
	{
        // Remove cache
        string cacheKey = location.ToString()+buildingId.ToString();
        m_CachedBldgDetail.Remove(cacheKey);
        NvBuildingInfo bldgInfo = null;
        if(BuildingInfoFAtlocation.TryGetValue(location, out bldgInfo))
        {
            UpdateBuildingInfo(bldgInfo, msg, 1);
        }
		UpdatePlayerData(msg.building.owner);
	}
	#endregion

	/// <summary>
	/// With no player attached the reply's base data is ignored.
	/// </summary>
	private void UpdatePlayerData(UserBaseData data)
	{
		if(this.mPlayer != null)
		{
			this.mPlayer.SetBaseData(data);
		}
	}

	/// <summary>
	/// opState 0 adds a new instance for a construction, and Dictionary.Add throws if that location
	/// is already in the table. opState 1 updates the instance at the reply's location for an
	/// upgrade. Any other value only refreshes id, name, description and count.
	/// </summary>
	private void UpdateBuildingInfo(NvBuildingInfo info, MsgBldgConstruct msg, int opState, TemplateBuilding tplBuilding = null)
	{
		info.id = (uint)msg.building.bldg_id;
		info.name = msg.GetDictName((int)info.id);
		info.description = msg.building.description;

		// Construction:
		if(opState == 0)
		{
			info.maxCount = msg.building.max_num;
			info.isRemoveable = msg.building.is_removable != 0 ? true : false;

			NvBuildingInstance instance = new NvBuildingInstance();
			instance.owner = info;
			instance.location = msg.building.location;
			instance.level = msg.building.bldg_lv;
			instance.lastHarvest = msg.building.last_harvest;
			instance.harvestCoolDown = msg.building.harvest_cd;
			instance.rewardId = msg.building.reward_id;

			if(tplBuilding != null)
			{
				instance.rewardType = tplBuilding.rewardType;
			}

			info.InstanceTable.Add(instance.location, instance);
			BuildingInfoFAtlocation[instance.location] = info;
		}
		// Upgrade:
		else if(opState == 1)
		{
			// The dictionary indexer throws KeyNotFoundException when the location is not in the
			// table.
			NvBuildingInstance instance = info.InstanceTable[msg.building.location];
			if(instance != null)
			{
				instance.location = msg.building.location;
				instance.level = msg.building.bldg_lv;
				instance.lastHarvest = msg.building.last_harvest;
				instance.harvestCoolDown = msg.building.harvest_cd;
				instance.rewardId = msg.building.reward_id;

				if(tplBuilding != null)
				{
					instance.rewardType = tplBuilding.rewardType;
				}
			}
		}
		// Recomputed on every path so InstanceCount follows the table.
		info.count = info.InstanceTable.Count;
	}

	/// <summary>
	/// Main-menu counters from the building list reply: the event count and whether the raid boss
	/// is active.
	/// </summary>
	public class NvMainMenuStateAndNumInfo
	{
		public int m_EventNum;
		public bool m_RaidBossState;
	}

	/// <summary>
	/// Public copy of a template entry: buildingId is the server id and idx is the type slot.
	/// </summary>
	public class NvBuildingTemplate
	{
		public int buildingId;
		public int idx;
		public string buildingName;
		public string buildingPrefab;
		public string buildingSpriteName;
		public bool canBuild;
	}

	/// <summary>
	/// Slot indexes of the buildingInfo array; _Number_ (15) is its length and the upper bound
	/// checked in ProcessGetBLDGList.
	/// </summary>
	public enum EBuildingType
    {
		eBT_MasterRoom = 0,//二七君の部屋	MasterRoom
		eBT_Farm,		//農園 Farm
		eBT_NinjaRoom,  //忍者の部屋 NinjaRoom
		eBT_Mine,		//Mine
		eBT_Spring,		//Spring
		eBT_Smith,		//Blacksmith
		eBT_Pub,		//Pub
		eBT_Shop,		//Shop
		eBT_SkillCenter,//Skill Shop
		eBT_Hotspring,	//Onsen
		eBT_Warehouse,	//Warehouse
        eBT_NinjaAltar, //Altar of Ninja God
        eBT_NinjaTower, //Gauntlet
        eBT_NinjaArena, //Ninja Arena
        eBT_MoneyTree, //Meso/Coin Tree
        _Number_
    };

	/// <summary>
	/// Fetched from the player on the first harvest or detail reply that needs it.
	/// </summary>
	NvInventoryProxy mInventoryProxy;
	/// <summary>
	/// Rebuilt on each detail reply and cleared when a detail request goes to the server.
	/// </summary>
	NvBuildingRequirements m_BuildingUpgradeRequirements;
	NvMainMenuStateAndNumInfo m_MainMenuInfo;

	/// <summary>
	/// Shared by all instances; null until GlobalInit loads it, and keyed by the server building id
	/// as a string.
	/// </summary>
	static Dictionary<string, TemplateBuilding> sBuildingTemplateTable = null;
}
