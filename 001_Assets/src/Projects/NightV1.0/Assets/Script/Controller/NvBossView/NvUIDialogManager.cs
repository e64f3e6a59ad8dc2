using UnityEngine;
using System;
using System.Collections.Generic;

// The dialog manager of a UI root ("MainMenuUIRoot", "FightUIRoot", "RaidBossUIRoot", "FormingUIRoot" …): it creates
// the root's dialogs by name, once each, and opens them. mContextTable (set in the root's scene, or by the scene's
// controller) tells for a name the dialog prefab (a Resources path) and its script; the dialogs the game opens
// by name are also known here (Contexts), as their scenes list them. A created dialog hangs on the game UI's
// layout (NvGameUIManager, "GameUICamera/GameUILayout Camera/Link/<name>") and goes with its manager.
public class NvUIDialogManager : MonoBehaviour
{
	public delegate void CreateDialogCallBack(NvUIDialogBase dlg);

	private const string DIALOG_PREFAB_PATH = "UI Prefabs/Dialogs/";

	[Serializable]
	public class DialogContext
	{
		public string name;				// the name the callers use
		public string prefab;			// Resources path of the dialog prefab
		public string className;		// the dialog's script on the prefab
		public bool openOnStart;		// opened when the UI root starts (the scene's main view)

		public DialogContext()
		{
		}

		public DialogContext(string name, string className)
		{
			this.name = name;
			this.prefab = DIALOG_PREFAB_PATH + name;
			this.className = className;
		}
	}

	// The dialogs the game opens by name, with their scripts (the UI scenes' tables). "RaidReward_<n>" follows
	// NvUIRaidAreaDlg.REWORD_TYPE: 0 base reward, 1 gift, 2 friend, 3 shop, 4 boss, 5 challenge, 6 chief,
	// 7 progress (the gift dialog shows the progress reward).
	private static readonly DialogContext[] Contexts = new DialogContext[]
	{
		new DialogContext("MainMenuSceneView", "NvMainMenuSceneUIView"),
		new DialogContext("ConstructionUI", "NvUIConstructionDialog"),
		new DialogContext("FormingTab", "NvUIForm"),
		new DialogContext("BattleHud", "NvUIBattleHudDlg"),
		new DialogContext("BattleFirstAttackShow", "NvUIBattleFirstAttackShow"),
		new DialogContext("BattleSkip", "NvUIBattleSkip"),
		new DialogContext("BattleBegin", "NvUIBattleBegin"),
		new DialogContext("BattlePetShow", "NvUIBattlePetShow"),
		new DialogContext("BattleEnd", "NvUIBattleEnd"),
		new DialogContext("BattleBossFightEnd", "NvUIBattleBossFightEnd"),
		new DialogContext("BattleHelperShow", "NvUIBattleBossHelperShowDlg"),
		new DialogContext("BattleHelpAttack", "NvUIHelpAttackDlg"),
		new DialogContext("BattleResurrection", "NvUIBattleResurrection"),
		new DialogContext("BattleReward", "NvUIBattleReward"),
		new DialogContext("BattleCraftUI", "NvUIBattleCraftUI"),
		new DialogContext("RaidArea", "NvUIRaidAreaDlg"),
		new DialogContext("RaidBossList", "NvUIRaidBossListDlg"),
		new DialogContext("RaidBossDetail", "NvUIRaidBossDetailDlg"),
		new DialogContext("UnionRankList", "NvRaidBossUnionRank"),
		new DialogContext("RaidReward_0", "NvRaidCommonRewardDlg"),
		new DialogContext("RaidReward_1", "NvRaidBossRewardGiftDlg"),
		new DialogContext("RaidReward_2", "NvRaidBossRewardFriendDlg"),
		new DialogContext("RaidReward_3", "NvRaidBossRewardShopDlg"),
		new DialogContext("RaidReward_4", "NvRaidBossRewardBossDlg"),
		new DialogContext("RaidReward_5", "NvRaidBossRewardPVPDlg"),
		new DialogContext("RaidReward_6", "NvRaidBossRewardChiefDlg"),
		new DialogContext("RaidReward_7", "NvRaidBossRewardGiftDlg"),
		new DialogContext("DailyChallenge", "NvDailyChallengeUISceneView"),
		new DialogContext("ReputeRanking", "NvArenaRankingUISceneView"),
		new DialogContext("TreasureList", "TreasureListTabPage"),
		new DialogContext("TreasureBattleList", "TreasureBattleListTabPage"),
	};

	// the main view each UI root's scene opens when the root starts (the scenes' tables mark it openOnStart)
	private static readonly Dictionary<string, string> MainViews = new Dictionary<string, string>
	{
		{ "MainMenuUIRoot", "MainMenuSceneView" },
	};

	public DialogContext[] mContextTable;

	private Dictionary<string, NvUIDialogBase> m_Dialogs = new Dictionary<string, NvUIDialogBase>();

	void Awake()
	{
		// dialogs the root's scene already holds
		foreach (NvUIDialogBase dlg in GetComponentsInChildren<NvUIDialogBase>(true))
		{
			Register(dlg.name, dlg);
		}
	}

	void Start()
	{
		if (mContextTable == null || mContextTable.Length == 0)
		{
			string mainView;
			if (MainViews.TryGetValue(name, out mainView))
			{
				OpenDialog(mainView);
			}
			return;
		}
		foreach (DialogContext context in mContextTable)
		{
			if (context != null && context.openOnStart && !string.IsNullOrEmpty(context.name))
			{
				OpenDialog(context.name);
			}
		}
	}

	void OnDestroy()
	{
		foreach (NvUIDialogBase dlg in m_Dialogs.Values)
		{
			if (dlg != null)
			{
				Destroy(dlg.gameObject);
			}
		}
		m_Dialogs.Clear();
	}

	// The dialog of that name once it is created, else null.
	public NvUIDialogBase FindDialog(string dlgName)
	{
		NvUIDialogBase dlg;
		if (dlgName != null && m_Dialogs.TryGetValue(dlgName, out dlg))
		{
			if (dlg != null)
			{
				return dlg;
			}
			m_Dialogs.Remove(dlgName);
		}
		return null;
	}

	// Creates the dialog of that name (once; it waits closed) and gives it to the callback.
	public void CreateDialog(string dlgName, CreateDialogCallBack callback)
	{
		NvUIDialogBase dlg = FindDialog(dlgName);
		if (dlg == null)
		{
			dlg = Spawn(dlgName);
		}
		if (callback != null)
		{
			callback(dlg);
		}
	}

	public void OpenDialog(string dlgName)
	{
		OpenDialog(dlgName, 0, null);
	}

	// Opens the dialog of that name (created first if needed) with the parameter, then gives it to the callback.
	public void OpenDialog(string dlgName, int param, CreateDialogCallBack callback)
	{
		CreateDialog(dlgName, delegate(NvUIDialogBase dlg)
		{
			dlg.openDialog(param);
			if (callback != null)
			{
				callback(dlg);
			}
		});
	}

	private NvUIDialogBase Spawn(string dlgName)
	{
		DialogContext context = FindContext(dlgName);
		string path = string.IsNullOrEmpty(context.prefab) ? DIALOG_PREFAB_PATH + dlgName : context.prefab;
		UnityEngine.Object prefab = Resources.Load(path);
		GameObject go = prefab != null ? Instantiate(prefab) as GameObject : null;
		if (go == null)
		{
			go = new GameObject();
		}
		go.name = dlgName;
		go.transform.parent = DialogParent();
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		NvUIDialogBase dlg = null;
		if (!string.IsNullOrEmpty(context.className))
		{
			dlg = go.GetComponent(context.className) as NvUIDialogBase;
			if (dlg == null)
			{
				dlg = go.AddComponent(context.className) as NvUIDialogBase;
			}
		}
		if (dlg == null)
		{
			dlg = go.GetComponent<NvUIDialogBase>();
		}
		if (dlg == null)
		{
			dlg = go.AddComponent<NvUIDialogBase>();
		}
		Register(dlgName, dlg);
		return dlg;
	}

	private void Register(string dlgName, NvUIDialogBase dlg)
	{
		m_Dialogs[dlgName] = dlg;
		dlg.DlgManagerOwner = this;
		dlg.OnCreated();
	}

	// the root's own table first, then the dialogs the game knows; an unknown name is a prefab of that name
	private DialogContext FindContext(string dlgName)
	{
		if (mContextTable != null)
		{
			foreach (DialogContext context in mContextTable)
			{
				if (context != null && context.name == dlgName)
				{
					return context;
				}
			}
		}
		foreach (DialogContext context in Contexts)
		{
			if (context.name == dlgName)
			{
				return context;
			}
		}
		return new DialogContext(dlgName, null);
	}

	// the game UI's layout, or the root itself when there is no game UI
	private Transform DialogParent()
	{
		NvGameUIManager gameUIMgr = Singlton.getInstance("NvGameUIManager") as NvGameUIManager;
		if (gameUIMgr != null && gameUIMgr.GameUILayoutCameraLink != null)
		{
			return gameUIMgr.GameUILayoutCameraLink;
		}
		return transform;
	}
}
