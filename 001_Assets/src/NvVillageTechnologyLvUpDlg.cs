/*
 * Shows a guild village's current and next level, the technologies each grants, the village points
 * held and the upgrade cost. Opening requests data through the shared level-up controller, and its
 * reply fills the level display and three panels. A confirmed upgrade plays the level-up scene.
 * When that animation ends, the data is requested again so the dialog shows the new level. The
 * input lock is held from each request until the controller answers.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvVillageTechnologyLvUpDlg : NvVillageBaseDlg
{
	public GameObject 		m_LevelNumberForOne;
	public GameObject 		m_LevelNumberForTwo;
	public UILabel 			m_PointLabel;
	public UILabel 			m_DiscLabel;
	public UILabel 			m_CurrentLevelLabel;
	public UILabel 			m_NextLevelLabel;
	public UILabel 			m_NeedVillagePointsLabel;
	public UISprite			m_LevelUpBtn;
	public TechnologyItem[] m_CurrentLevelItems = new TechnologyItem[4];
	public TechnologyItem[] m_NextLevelItems = new TechnologyItem[4];
	
	private NvLocalizationManager   m_LocalMgr;
	private NvPlayerManager			m_PlayerMgr;
	private NvPlayer				m_Player;
	private NvVillageMainDlg		m_MainDlg;

	/// <summary>
	/// Hooks the controller's success and failure callbacks; OnDestroy removes them.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_VillageCtr = Singlton.getInstance("NvUnionVillageTechnologyLvUpController") as NvUnionVillageTechnologyLvUpController;
		m_VillageCtr.m_Dlg = this;
		(m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_NetworkCallBackOK += OnNetworkOk;
		(m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_NetworkCallBackFail += OnNetworkError;	
		m_LocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		m_PlayerMgr = NvPlayerManager.getInstance();
		m_Player = m_PlayerMgr.CurrentPlayer;
		m_MainDlg = (Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController).m_Dlg as NvVillageMainDlg;
	}
	
	protected override void Start()
	{
		base.Start();
		DefaultUI();
		// Data is fetched each time the open animation begins, and closing refreshes the main
		// village dialog.
		SetCallBack(AnimEvtType.OpenBegin, RequestData);
		if (m_MainDlg != null)
		{
			SetCallBack(AnimEvtType.CloseBegin, m_MainDlg.UpdateVillageData);
		}
	}
	
	/// <summary>
	/// Clears the labels, greys the upgrade button and hides every technology item until data
	/// arrives.
	/// </summary>
	private void DefaultUI()
	{
		m_PointLabel.text = string.Empty;
		m_DiscLabel.text = m_LocalMgr.GetValue("VillageTechnologyDisc");
		m_CurrentLevelLabel.text = string.Empty;
		m_NextLevelLabel.text = string.Empty;
		m_NeedVillagePointsLabel.text = string.Empty;
		
		NvGlobalFunc.SetCheckSprite(m_LevelUpBtn, false);
		for (int i = 0; i < m_CurrentLevelItems.Length; ++i)
		{
			m_CurrentLevelItems[i].SetVisable(false);
		}
		for (int i = 0; i < m_NextLevelItems.Length; ++i)
		{
			m_NextLevelItems[i].SetVisable(false);
		}
	}
	
	private void RequestData()
	{
		Lock();
		(m_VillageCtr as NvUnionVillageTechnologyLvUpController).RequestTechnologyLvUpData(m_Player.guild_id);	
	}
	
	private void OnNetworkOk(uint msgId)
	{
		Lock(false);
		// Both answers unlock. The data reply redraws the panels, and the upgrade reply starts the
		// level-up animation.
		switch((NetworkUtils.ENetworkCmd)msgId)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_LVUPDATA:
			OnReceiveTechnologyLvUpData();
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_LEVELUP:
			OnReceiveTechnologyLvUpBack();
			break;
		default:
			break;
		}
	}
	
	private void OnNetworkError(uint msgId)
	{
		Lock(false);
	}
	
	private void OnReceiveTechnologyLvUpData()
	{
		SetLevel();
		SetTopPanel();
		SetLeftPanel();
		SetRightPanel();
		SetMiddlePanel();
	}
	
	/// <summary>
	/// Asks SceneManager to add LevelupScene, with AfterLevelupAniLoad as its load callback.
	/// </summary>
	private void OnReceiveTechnologyLvUpBack()
	{
		(Singlton.getInstance("SceneManager") as SceneManager).AddScene("LevelupScene", AfterLevelupAniLoad, false);
	}
	
	private void AfterLevelupAniLoad(string name)
	{
		// Loads of other scenes are ignored. Removing the handler before adding it keeps a single
		// subscription if the same line object is reused.
		if(name == "LevelupScene")
		{
			GameObject line = GameObject.Find("LvNode/levelup/line");
			LevelUpLine levelUpLine = line.GetComponent<LevelUpLine>();
			levelUpLine.mCallBack -= OnLevelupAniFinish;
			levelUpLine.mCallBack += OnLevelupAniFinish;
			m_SoundCtr.PlaySeAndFadeBgm("se_win");
		}		
	}
	
	private void OnLevelupAniFinish()
	{
		// Re-requesting redraws the dialog with the upgraded level.
		RequestData();
	}
	
	private void SetLevel()
	{
		int level = (m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_Data.sm_lv;
		// Uses the same one- or two-digit switch as the technology dialog. The next-level label is
		// simply level + 1 with the localised suffix.
		if (level > 9)
		{
			m_LevelNumberForOne.SetActive(false);
			m_LevelNumberForTwo.SetActive(true);
			m_LevelNumberForTwo.GetComponent<NvNumber>().setNumber(level);		
		}
		else
		{
			m_LevelNumberForTwo.SetActive(false);
			m_LevelNumberForOne.SetActive(true);
			m_LevelNumberForOne.GetComponent<NvNumber>().setNumber(level);		
		}
		
		m_CurrentLevelLabel.text = level + m_LocalMgr.GetValue("Simplelevel");
		m_NextLevelLabel.text = (level + 1) + m_LocalMgr.GetValue("Simplelevel");
	}
	
	private void SetTopPanel()
	{
		int currentPoints = (m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_Data.village_point;
		m_PointLabel.text = currentPoints.ToString();
	}
	
	/// <summary>
	/// Fills one item per entry of this_lv, up to the number of item slots. Surplus slots are
	/// hidden and surplus entries are not shown.
	/// </summary>
	private void SetLeftPanel()
	{
		List<TechnologyItemData> list = (m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_Data.this_lv;
		for (int i = 0; i < m_CurrentLevelItems.Length; ++i)
		{
			if (i < list.Count)
			{
				m_CurrentLevelItems[i].SetVisable(true);
				m_CurrentLevelItems[i].SetTechnologyItem(NvGlobalFunc.ConvertScienceIdToTechnologyType(list[i].science_id), 
					list[i].next_lv_need, 
					list[i].next_lv_need, 
					list[i].science_lv, false);
			}
			else
			{
				m_CurrentLevelItems[i].SetVisable(false);
			}
		}
	}
	
	private void SetRightPanel()
	{
		List<TechnologyItemData> listCur = (m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_Data.this_lv;
		List<TechnologyItemData> listNext = (m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_Data.next_lv;
		for (int i = 0; i < m_NextLevelItems.Length; ++i)
		{
			if (i < listNext.Count)
			{
				m_NextLevelItems[i].SetVisable(true);
				// An entry counts as new when its science id is absent from this_lv, such as a
				// technology first listed at the next level.
				bool isNew = true;
				for (int j = 0; j < listCur.Count; ++j)
				{
					if(listCur[j].science_id == listNext[i].science_id)
					{
						isNew = false;
					}
				}
				m_NextLevelItems[i].SetTechnologyItem(NvGlobalFunc.ConvertScienceIdToTechnologyType(listNext[i].science_id), 
					listNext[i].next_lv_need, 
					listNext[i].next_lv_need, 
					listNext[i].science_lv, false, isNew);				
			}
			else
			{
				m_NextLevelItems[i].SetVisable(false);
			}
		}		
	}
	
	private void SetMiddlePanel()
	{
		TechnologyLvUpData data = (m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_Data;
		bool canLevelUp = data.can_upgrade;
		int levelUpPoints = data.next_lv_cost;
		int currentPoints = data.village_point;
		// The upgrade button is hidden when can_upgrade is false, and shown unchecked when points
		// fall short of the cost. The cost label is filled either way.
		if (canLevelUp)
		{
			m_LevelUpBtn.gameObject.SetActive(true);
			if (currentPoints < levelUpPoints)
			{
				NvGlobalFunc.SetCheckSprite(m_LevelUpBtn, false);				
			}
			else
			{
				NvGlobalFunc.SetCheckSprite(m_LevelUpBtn, true);
			}
		}
		else
		{
			m_LevelUpBtn.gameObject.SetActive(false);
		}
		string disc = ((Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("VillageTechnologyRequestPoint"));
		m_NeedVillagePointsLabel.text = disc.Replace("%s", levelUpPoints.ToString());
	}

	public void OnLevelUp()
	{
		TechnologyLvUpData data = (m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_Data;
		bool canLevelUp = data.can_upgrade;
		int levelUpPoints = data.next_lv_cost;
		int currentPoints = data.village_point;
		// Checks the same conditions as SetMiddlePanel, so nothing is sent unless the button would
		// show as checked.
		if (canLevelUp && currentPoints >= levelUpPoints)
		{
			// Locks until the level-up reply or failure arrives.
			Lock();
			(m_VillageCtr as NvUnionVillageTechnologyLvUpController).RequestTechnologyLvUp(m_Player.guild_id);
		}
	}
	
	private void OnDestroy()
	{
		(m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_NetworkCallBackOK -= OnNetworkOk;
		(m_VillageCtr as NvUnionVillageTechnologyLvUpController).m_NetworkCallBackFail -= OnNetworkError;
	}
}
