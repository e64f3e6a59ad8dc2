using System.Collections.Generic;
using UnityEngine;

// The view of the village construction site (NvConstructionController adds it to its view node and sends it
// "initialize"): it owns the site's building slots (the NvStructure of every spawn point), fills them from the
// building proxy's list (10002), keeps the quests of every building (NvConstructionQuestGroup by the quest's
// relate_id) from the building list and the quest list (30006), takes and hands in quests through
// NvConstructionModel, shows the quest marks on the buildings and the task number on the main menu, and opens
// the construction dialog ("ConstructionUI") of a tapped building.
public class NvConstructionView : ViewBase, IPlayerDataListener
{
	// building ids the site code names
	public enum ConstructionType
	{
		GROUND17 = 600001,		// the master house, where the tutorial's quests are handed in
	}

	public enum DIRTY_STATE
	{
		NOT_DIRTY = 0,
		QUEST_DIRTY,			// a quest request is on its way: the quest list is about to change
	}

	// a quest request the model does not answer is given up with the model's own request time
	private const float QUEST_REQUEST_TIMEOUT = 30f;
	// the taps that close a dialog must not reach the buildings behind it
	private const float LOCK_TIME_FOR_CLOSE_DLG = 0.5f;
	// the construction dialog lists at most three quests
	private const int MAX_QUEST_PER_BUILDING = 3;

	// set by the controller once the main menu scene is loaded: the main menu can show the quest number
	public bool m_CanApplyQuestNum = false;

	private NvConstructionController m_Controller;
	private NvConstructionModel m_Model;
	private NvPlayer m_Player;
	private NvPlayerBuildingProxy m_BuildingProxy;
	private NvUIConstructionSceneManager m_UIManager;
	private NvMainMenuSceneUIView m_MainUIView;

	private List<NvStructure> m_Structures = new List<NvStructure>();
	private List<NvStructure> m_QuestMarkPending = new List<NvStructure>();
	private List<NvStructure> m_BillboardSeen = new List<NvStructure>();

	private List<MsgQuestItemBase> m_AvailQuests = new List<MsgQuestItemBase>();
	private List<MsgQuestItemBase> m_CurrentQuests = new List<MsgQuestItemBase>();
	private Dictionary<int, NvConstructionQuestGroup> m_QuestGroups = new Dictionary<int, NvConstructionQuestGroup>();
	// names, descriptions and icons of the quests and their rewards, from every quest reply
	private MsgBase m_QuestInfo = new MsgBase();

	private bool m_Initialized = false;
	private bool m_BuildingListGot = false;
	private bool m_QuestListGot = false;
	private bool m_QuestNumDirty = false;
	private DIRTY_STATE m_DirtyState = DIRTY_STATE.NOT_DIRTY;
	private float m_DirtyTime = 0f;
	private float m_LockTime = 0f;
	private int m_NewMessage = 0;

	// false until the site is set up and its buildings are known, and for a moment after a dialog closes
	public bool HasInitialized
	{
		get { return m_Initialized && m_BuildingListGot && m_LockTime <= 0f; }
	}

	#region controller messages
	void initialize()
	{
		m_Controller = Controller as NvConstructionController;
		m_Model = findModel("NvConstructionModel") as NvConstructionModel;
		m_Player = NvPlayerManager.getInstance().CurrentPlayer;
		m_BuildingProxy = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy;

		m_BuildingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_BLDG_LIST, this);
		if (Controller != null)
		{
			Controller.registerDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_QUEST_AVAILANDCURRENTQUESTLIST, OnQuestList);
			Controller.registerDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_QUEST_ACCEPT, OnQuestChanged);
			Controller.registerDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_QUEST_FINISH, OnQuestChanged);
		}

		CollectStructures();
		m_Initialized = true;

		RequestBuildList();
	}

	void updateData()
	{
		RequestBuildList();
		RequestQuestList();
	}
	#endregion

	void Update()
	{
		if (m_LockTime > 0f)
		{
			m_LockTime -= Time.deltaTime;
		}

		if (m_DirtyState != DIRTY_STATE.NOT_DIRTY)
		{
			m_DirtyTime += Time.deltaTime;
			if (m_DirtyTime > QUEST_REQUEST_TIMEOUT)
			{
				SetDirty(false);
			}
		}

		// a building whose billboard has (again) been made shows its quest mark
		foreach (NvStructure s in m_Structures)
		{
			if (s == null)
			{
				continue;
			}
			if (!s.billboardPrepared)
			{
				m_BillboardSeen.Remove(s);
			}
			else if (!m_BillboardSeen.Contains(s))
			{
				m_BillboardSeen.Add(s);
				if (m_QuestListGot && !m_QuestMarkPending.Contains(s))
				{
					m_QuestMarkPending.Add(s);
				}
			}
		}

		// quest marks of the buildings whose billboard was not ready when the quests changed
		for (int i = m_QuestMarkPending.Count - 1; i >= 0; --i)
		{
			NvStructure s = m_QuestMarkPending[i];
			if (s == null)
			{
				m_QuestMarkPending.RemoveAt(i);
			}
			else if (s.billboardPrepared)
			{
				s.applyQuest();
				m_QuestMarkPending.RemoveAt(i);
			}
		}

		if (m_CanApplyQuestNum && m_QuestNumDirty)
		{
			ApplyQuestNum();
		}
	}

	void OnDestroy()
	{
		if (m_BuildingProxy != null)
		{
			m_BuildingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_BLDG_LIST, this);
		}
		if (Controller != null)
		{
			Controller.unregisterDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_QUEST_AVAILANDCURRENTQUESTLIST, OnQuestList);
			Controller.unregisterDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_QUEST_ACCEPT, OnQuestChanged);
			Controller.unregisterDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_QUEST_FINISH, OnQuestChanged);
		}
	}

	#region buildings
	// the building slots: the structure of every spawn point (its index is its location unless the scene set
	// one) and the other structures of the site
	private void CollectStructures()
	{
		m_Structures.Clear();
		if (m_Controller != null && m_Controller.spawnPoints != null)
		{
			GameObject[] points = m_Controller.spawnPoints;
			for (int i = 0; i < points.Length; ++i)
			{
				if (points[i] == null)
				{
					continue;
				}
				NvStructure s = points[i].GetComponentInChildren<NvStructure>();
				if (s != null && !m_Structures.Contains(s))
				{
					if (s.location < 0)
					{
						s.location = i;
					}
					m_Structures.Add(s);
				}
			}
		}

		// the other structures of the site take the next locations, in the order the scene holds them, unless set
		foreach (Object obj in FindObjectsOfType(typeof(NvStructure)))
		{
			NvStructure s = obj as NvStructure;
			if (s != null && !m_Structures.Contains(s))
			{
				if (s.location < 0)
				{
					s.location = m_Structures.Count;
				}
				m_Structures.Add(s);
			}
		}

		foreach (NvStructure s in m_Structures)
		{
			s.Owner = this;
		}

		// the arena and the ghost tower open their dialog without a location
		if (m_Controller != null)
		{
			HookFunctionedStructure(m_Controller.m_Arena);
			HookFunctionedStructure(m_Controller.m_GhostTower);
		}
	}

	private void HookFunctionedStructure(NvFunctionedStructure fs)
	{
		if (fs != null)
		{
			fs.eventReceiver = gameObject;
			fs.funcName = "OnHit";
		}
	}

	void OnHit(NvFunctionedStructure fs)
	{
		if (!HasInitialized || m_Controller == null)
		{
			return;
		}
		if (fs == m_Controller.m_Arena)
		{
			OpenSpecDialog(600010, true);
		}
		else if (fs == m_Controller.m_GhostTower)
		{
			OpenSpecDialog(600009, true);
		}
	}

	// a building prefab of the site, as the resource manager has it (it loads a prefab once)
	public object GetResAlreadyLoaded(string resName)
	{
		if (string.IsNullOrEmpty(resName))
		{
			return null;
		}
		ResourceHandle rh = ResourceManager.getInstance().loadResourceDirect(ResourceManager.EResourceType.eRT_Building, resName);
		return rh != null ? rh.resourceObj : null;
	}

	public void RequestBuildList()
	{
		if (m_BuildingProxy != null)
		{
			m_BuildingProxy.RequestBuildinglist();
		}
	}

	// every slot shows the building the list has at its location
	private void ApplyBuildingList()
	{
		foreach (NvStructure s in m_Structures)
		{
			if (s == null)
			{
				continue;
			}
			NvPlayerBuildingProxy.NvBuildingInfo info = m_BuildingProxy.GetBuildingInfoAtLocation(s.location);
			if (info != null && info.InstanceTable.ContainsKey(s.location))
			{
				if (s.IsEmpty || s.buildingId != (int)info.id)
				{
					NvStructure.BuildingContext ctx = new NvStructure.BuildingContext();
					ctx.m_buildingId = info.id;
					ctx.m_buildingLocation = s.location;
					ctx.m_buildingName = info.name;
					ctx.m_BuildingInstance = info.InstanceTable[s.location];
					s.Spawn(ctx);
				}
			}
		}
		m_BuildingListGot = true;
	}
	#endregion

	#region quests
	private void RequestQuestList()
	{
		if (m_Model != null)
		{
			SetDirty(true);
			m_Model.requestCurAcceptAndAvailQuest();
		}
	}

	public void RequestAcceptQuest(int questId)
	{
		if (m_Model != null)
		{
			SetDirty(true);
			m_Model.requestAcceptQuest(questId);
		}
	}

	public void RequestFinisQuest(int questId, MsgQuestItemBase questItem)
	{
		if (m_Model != null)
		{
			SetDirty(true);
			m_Model.requestFinishQuest(questId, questItem);
		}
	}

	public bool IsGetQuestList()
	{
		return m_QuestListGot;
	}

	public DIRTY_STATE GetDirtyState()
	{
		return m_DirtyState;
	}

	private void SetDirty(bool dirty)
	{
		m_DirtyState = dirty ? DIRTY_STATE.QUEST_DIRTY : DIRTY_STATE.NOT_DIRTY;
		m_DirtyTime = 0f;
	}

	// the quests of the building (an empty group when it has none)
	public NvConstructionQuestGroup GetConstructionQuestGroup(int buildingId)
	{
		NvConstructionQuestGroup group;
		if (m_QuestGroups.TryGetValue(buildingId, out group))
		{
			return group;
		}
		return new NvConstructionQuestGroup();
	}

	public NvConstructionQuestGroup.QuestShowBBType GetCurrentQuestShowType(int buildingId)
	{
		NvConstructionQuestGroup group;
		if (m_QuestGroups.TryGetValue(buildingId, out group))
		{
			return group.GetCurShowEfxBBQuest();
		}
		return NvConstructionQuestGroup.QuestShowBBType.NOQUEST;
	}

	// true when the building holds one of the tutorial's quests
	public bool QuestTutorialFlag(int buildingId)
	{
		NvConstructionQuestGroup group;
		if (m_QuestGroups.TryGetValue(buildingId, out group))
		{
			return group.NeedTutorial();
		}
		return false;
	}

	public string getQuestDictName(int id)
	{
		return m_QuestInfo.GetDictName(id);
	}

	public string getQuestDictDesc(int id)
	{
		return m_QuestInfo.GetDictDesc(id);
	}

	public string getQuestResName(int id)
	{
		return m_QuestInfo.GetResIconName(id);
	}

	// a quest was taken or handed in (or its reply came back refused): the quest list is asked again
	private void OnQuestChanged(object obj)
	{
		MergeQuestInfo(obj as MsgBase);
		RequestQuestList();
	}

	private void OnQuestList(object obj)
	{
		MsgCurAndAvailQuestList msg = obj as MsgCurAndAvailQuestList;
		if (msg != null)
		{
			MergeQuestInfo(msg);
			SetQuests(msg.avail_quest_list, msg.current_quest_list);
		}
		SetDirty(false);
		RefreshConstructionDialog();
	}

	private void MergeQuestInfo(MsgBase msg)
	{
		if (msg == null)
		{
			return;
		}
		if (msg.dict != null)
		{
			foreach (KeyValuePair<string, DictItem> kvp in msg.dict)
			{
				m_QuestInfo.dict[kvp.Key] = kvp.Value;
			}
		}
		if (msg.resource != null)
		{
			foreach (KeyValuePair<string, Dictionary<string, CommonRes>> kvp in msg.resource)
			{
				m_QuestInfo.resource[kvp.Key] = kvp.Value;
			}
		}
	}

	// The quests by building (relate_id): the taken ones first, then the available ones; a group's main,
	// secondary (or daily) and adventure quest is the first of that type.
	private void SetQuests(IEnumerable<MsgQuestItemBase> avail, IEnumerable<MsgQuestItemBase> current)
	{
		m_AvailQuests.Clear();
		m_CurrentQuests.Clear();
		if (avail != null)
		{
			m_AvailQuests.AddRange(avail);
		}
		if (current != null)
		{
			m_CurrentQuests.AddRange(current);
		}

		m_QuestGroups.Clear();
		AddToGroups(m_CurrentQuests);
		AddToGroups(m_AvailQuests);

		m_QuestListGot = true;
		m_QuestNumDirty = true;

		m_QuestMarkPending.Clear();
		foreach (NvStructure s in m_Structures)
		{
			if (s != null && !s.IsEmpty)
			{
				m_QuestMarkPending.Add(s);
			}
		}
	}

	private void AddToGroups(List<MsgQuestItemBase> quests)
	{
		foreach (MsgQuestItemBase quest in quests)
		{
			if (quest == null)
			{
				continue;
			}
			NvConstructionQuestGroup group;
			if (!m_QuestGroups.TryGetValue(quest.relate_id, out group))
			{
				group = new NvConstructionQuestGroup();
				m_QuestGroups.Add(quest.relate_id, group);
			}
			if (group.m_CurrentQuests.Count >= MAX_QUEST_PER_BUILDING)
			{
				continue;
			}
			group.m_CurrentQuests.Add(quest);

			switch ((MsgQuestItemBase.QuestType)quest.quest_type)
			{
				case MsgQuestItemBase.QuestType.MAIN:
					if (group.mainquest == null)
					{
						group.mainquest = quest;
					}
					break;
				case MsgQuestItemBase.QuestType.SECONDLY:
				case MsgQuestItemBase.QuestType.EVERYDAY:
					if (group.secondaryquest == null)
					{
						group.secondaryquest = quest;
					}
					break;
				case MsgQuestItemBase.QuestType.ADVENTURE:
					if (group.adventurequest == null)
					{
						group.adventurequest = quest;
					}
					break;
			}
		}
	}

	// the main menu's task number: the taken quests that can be handed in; its friend and chat marks
	private void ApplyQuestNum()
	{
		NvMainMenuSceneUIView mainView = GetMainUIView();
		if (mainView == null || !mainView.isInited)
		{
			return;
		}

		int finished = 0;
		foreach (MsgQuestItemBase quest in m_CurrentQuests)
		{
			if (NvConstructionQuestGroup.IsFinishQuest(quest))
			{
				finished++;
			}
		}
		mainView.SetTaskNum(finished);
		if (m_Player != null)
		{
			mainView.SetFriendNum(m_Player.friendRequestNum);
		}
		mainView.SetChatFlag(m_NewMessage);
		m_QuestNumDirty = false;
	}
	#endregion

	#region building proxy
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		MsgGetBldgList msg = msgObj as MsgGetBldgList;
		if (msgId != (uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_BLDG_LIST || msg == null || !msg.isSuccess)
		{
			return;
		}

		m_NewMessage = msg.new_message;
		ApplyBuildingList();
		MergeQuestInfo(msg);
		SetQuests(msg.avail_quest_list, msg.current_quest_list);
	}

	// the network routine takes the player back to the title when the list cannot be had
	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
		Utility.DebugLog("NvConstructionView: building list failed: " + errMessage);
	}

	#endregion

	#region dialogs
	public NvMainMenuSceneUIView GetMainUIView()
	{
		if (m_MainUIView == null)
		{
			NvGameUISceneManager sceneMgr = Singlton.getInstance("NvGameUISceneManager") as NvGameUISceneManager;
			NvUIDialogManager dlgMgr = sceneMgr != null ? sceneMgr.findUIDialogManager("MainMenuUIRoot") : null;
			if (dlgMgr != null)
			{
				m_MainUIView = dlgMgr.FindDialog("MainMenuSceneView") as NvMainMenuSceneUIView;
			}
		}
		return m_MainUIView;
	}

	// a dialog over the site is closing: the buildings ignore taps for a moment
	public void OnLockLitTimeForCloseDlg()
	{
		m_LockTime = LOCK_TIME_FOR_CLOSE_DLG;
	}

	// the construction dialog of the building the player tapped last (NvPlayerDataXChange.LastSelectedStructure)
	public void OpenConstructionDetail()
	{
		if (m_Player == null)
		{
			return;
		}
		NvPlayerDataXChange xchange = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
		NvStructure s = xchange != null ? xchange.LastSelectedStructure : null;
		if (s == null || s.IsEmpty)
		{
			return;
		}

		NvUIConstructionDialog dlg = GetConstructionDialog();
		if (dlg == null || dlg.isOpened)
		{
			return;
		}
		m_UIManager.m_BuildingId = s.buildingId;
		m_UIManager.m_BuildingLoc = s.location;
		dlg.m_BuildingId = s.buildingId;
		dlg.m_BuildingLoc = s.location;
		dlg.SetIsShowQuest(true);
		dlg.openDialog();
	}

	// the construction dialog of a building by its goto number (Goto_Const: 1 village leader 600001, 5 tavern
	// 600005, 9 / 10 the 600009 / 600010 facilities), opened on its quests or not
	public void OpenConstructionDetailInQuestPanel(int gotoId, bool isShowQuest)
	{
		OpenSpecDialog(600000 + gotoId, isShowQuest);
	}

	private void OpenSpecDialog(int buildingId, bool isShowQuest)
	{
		NvUIConstructionDialog dlg = GetConstructionDialog();
		if (dlg == null || dlg.isOpened)
		{
			return;
		}
		m_UIManager.m_BuildingId = buildingId;
		m_UIManager.m_BuildingLoc = -1;
		dlg.OpenSpecConsturctionDialog(buildingId, isShowQuest);
	}

	// the construction dialog of the main menu's UI root, wired to the site
	private NvUIConstructionDialog GetConstructionDialog()
	{
		if (m_UIManager == null)
		{
			m_UIManager = gameObject.GetComponent<NvUIConstructionSceneManager>();
			if (m_UIManager == null)
			{
				m_UIManager = gameObject.AddComponent<NvUIConstructionSceneManager>();
			}
			m_UIManager.m_Model = m_Model;
		}
		if (m_UIManager.m_View == null || m_UIManager.m_View.m_DialogMgr == null)
		{
			m_UIManager.m_View = new NvUIConstructionSceneView(m_UIManager);
			m_UIManager.m_View.m_Model = m_Model;
		}
		if (m_UIManager.m_View.m_DialogMgr == null)
		{
			return null;
		}

		m_UIManager.m_View.CreateConstructionDialog(null);
		NvUIConstructionDialog dlg = m_UIManager.m_View.ConstructionDialog;
		if (dlg != null)
		{
			dlg.m_ConstructionView = this;
			dlg.m_UIConstructionController = m_UIManager;
		}
		return dlg;
	}

	// the open construction dialog shows the new quests
	private void RefreshConstructionDialog()
	{
		if (m_UIManager == null || m_UIManager.m_View == null)
		{
			return;
		}
		NvUIConstructionDialog dlg = m_UIManager.m_View.ConstructionDialog;
		if (dlg != null && dlg.isOpened)
		{
			dlg.Apply();
		}
	}
	#endregion
}
