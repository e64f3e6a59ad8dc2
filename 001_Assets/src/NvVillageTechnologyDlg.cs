/*
 * Shows a guild's village technologies as a wrapping carousel of tab buttons, with one detail
 * panel and an experience bar. Opening the dialog requests main data through the shared technology
 * controller, and the success callback fills a type-keyed dictionary and moves the carousel to the
 * first entry. Tab clicks and swipes set m_NextChoosedTab, redraw the panel and tween the buttons
 * one step. Half a second later the button slots are rotated to match and m_CurChoosedTab is
 * committed. An enabled collider serves as an input lock, held across each request and each tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvVillageTechnologyDlg : NvVillageBaseDlg
{
	/// <summary>
	/// Carousel slots, one more than MAX. The shift methods keep one slot empty, and slot 2 is the
	/// one drawn highlighted.
	/// </summary>
	public TabBtnItem[] 		m_TabBtnItem = new TabBtnItem[(int)TechnologyType.MAX + 1]; 
	public GameObject 			m_DonateDlg;
	public GameObject 			m_LevelNumberForOne;
	public GameObject 			m_LevelNumberForTwo;
	/// <summary>
	/// Indexed by (int)TechnologyType and filled as main data arrives.
	/// </summary>
	public UILabel[]  			m_LevelLabels = new UILabel[4];
	public Camera               m_CurrentCamera;
	/// <summary>
	/// Corners of the swipe area. Their screen positions are computed once in Awake and never
	/// refreshed.
	/// </summary>
	public Transform			m_SwapLeftTopCorner;
	public Transform			m_SwapRightBottomCorner;
	public TechnologyItem 		m_TehchnologyItem;
	public UISlider				m_ExperienceProgressBar;
	public UILabel				m_ExperienceProgressBarLabel;
	public UILabel 				m_CurrentLevelDiscLabel;
	public UILabel 				m_NextLevelDiscLabel;

	private const int			FORWARD = 1;
	private const int			BACKWARD = -1;
	private NvLocalizationManager   m_LocalMgr;
	private NvPlayerManager			m_PlayerMgr;
	private NvPlayer				m_Player;	
	private NvVillageMainDlg		m_MainDlg;
	/// <summary>
	/// MAX means no data has been shown yet. While a tween runs, m_CurChoosedTab is still the old
	/// tab and m_NextChoosedTab is the target.
	/// </summary>
	private TechnologyType 		m_CurChoosedTab = TechnologyType.MAX;
	private TechnologyType 		m_NextChoosedTab = TechnologyType.MAX;
	/// <summary>
	/// Rebuilt from each main-data reply; when a type appears twice, the first entry wins.
	/// </summary>
	private Dictionary<TechnologyType, TechnologyListItem> m_TechnologyDict = new Dictionary<TechnologyType, TechnologyListItem>();
	private Vector3				m_ScreenLeftTopCorner = Vector3.zero;
	private Vector3				m_ScreenRightBottomCorner = Vector3.zero;
	
	/// <summary>
	/// Registers the network callbacks on the controller fetched from Singlton and on the static
	/// FingerGestures swipe event. OnDestroy removes the same handlers so a destroyed dialog is not
	/// called back. m_CurrentCamera and both corner transforms must be assigned here.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_VillageCtr = Singlton.getInstance("NvUnionVillageTechnologyController") as NvUnionVillageTechnologyController;
		m_VillageCtr.m_Dlg = this;
		(m_VillageCtr as NvUnionVillageTechnologyController).m_MainDataNetworkCallBackOK += OnNetworkOk;
		(m_VillageCtr as NvUnionVillageTechnologyController).m_MainDataNetworkCallBackFail += OnNetworkError;
		m_LocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		m_PlayerMgr = NvPlayerManager.getInstance();
		m_Player = m_PlayerMgr.CurrentPlayer;		
		m_MainDlg = (Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController).m_Dlg as NvVillageMainDlg;
		m_ScreenLeftTopCorner = m_CurrentCamera.WorldToScreenPoint(m_SwapLeftTopCorner.position);
		m_ScreenRightBottomCorner = m_CurrentCamera.WorldToScreenPoint(m_SwapRightBottomCorner.position);
		FingerGestures.OnSwipe += HandleFingerGesturesSwipe;
	}
	
	protected override void Start()
	{
		base.Start();
		DefaultUI();
		// Data is re-requested each time the open animation begins, and the main village dialog
		// refreshes when this one starts closing.
		SetCallBack(AnimEvtType.OpenBegin, RequestData);
		
		if (m_MainDlg != null)
		{
			SetCallBack(AnimEvtType.CloseBegin, m_MainDlg.UpdateVillageData);
		}
	}

	public bool IsLocked()
	{ 
		// The lock state is read from whether the base collider is enabled.
		return m_Collider.enabled;
	}

	/// <summary>
	/// Takes the lock before deciding, so a swipe during a tween or request is ignored. Every path
	/// that starts no tween releases the lock again.
	/// </summary>
	private void HandleFingerGesturesSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		if (IsLocked())
		{
			return;
		}
		
		Lock();
		m_SoundCtr.PlaySe("se_click", false);
		// Only swipes starting inside the rectangle between the two corners count. Screen y grows
		// upward, so the top-left corner holds the larger y.
		if (startPos.x > m_ScreenLeftTopCorner.x && startPos.x < m_ScreenRightBottomCorner.x
			&& startPos.y > m_ScreenRightBottomCorner.y && startPos.y < m_ScreenLeftTopCorner.y)
		{	
			if (direction == FingerGestures.SwipeDirection.Left)
			{
				// Swiping left steps forward through the enum and wraps from PVE_RECOVERY to
				// MONEY_PROMOTION; swiping right mirrors this.
				m_NextChoosedTab = m_CurChoosedTab == TechnologyType.PVE_RECOVERY ? TechnologyType.MONEY_PROMOTION : m_CurChoosedTab + 1;
				ChangeUI();		
				PlayTween(GetDirection());
			}
			else if (direction == FingerGestures.SwipeDirection.Right)
			{
				m_NextChoosedTab = m_CurChoosedTab == TechnologyType.MONEY_PROMOTION ? TechnologyType.PVE_RECOVERY : m_CurChoosedTab - 1;
				ChangeUI();		
				PlayTween(GetDirection());			
			}
			else
			{
				Lock(false);
			}
		}
		else
		{
			Lock(false);
		}
	}
	
	/// <summary>
	/// Clears the panel and bar and redraws every slot unhighlighted, except slot 2.
	/// </summary>
	private void DefaultUI()
	{
		m_ExperienceProgressBar.sliderValue = 0;
		m_ExperienceProgressBarLabel.text = "0/0";
		m_CurrentLevelDiscLabel.text = string.Empty;
		m_NextLevelDiscLabel.text = string.Empty;
		for (int i = 0; i < m_TabBtnItem.Length; ++i)
		{
			m_TabBtnItem[i].ResetBackground();
		}
		m_TabBtnItem[2].ResetBackground(true);
	}
	
	private void RequestData()
	{
		// Locks until OnNetworkOk or OnNetworkError answers, and blanks the panel so stale values
		// are not shown meanwhile.
		Lock();
		DefaultUI();
		(m_VillageCtr as NvUnionVillageTechnologyController).RequestTechnologyMainData(m_Player.guild_id);	
	}
	
	private void OnNetworkOk(uint msgId)
	{
		Lock(false);
		// Both handlers unlock first, and only the main-data reply is processed here.
		switch((NetworkUtils.ENetworkCmd)msgId)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_MAINDATA:
			OnReceiveTechnologyMainData();
			break;
		}	
	}
	
	private void OnNetworkError(uint msgId)
	{
		Lock(false);
	}
	
	private void OnReceiveTechnologyMainData()
	{
		// Both description fields take item_disc, and ChangeUI reads only m_CurrentLevelDisc.
		m_TechnologyDict.Clear();
		TechnologyListData mainData = (m_VillageCtr as NvUnionVillageTechnologyController).m_MainData;
		foreach(TechnologyItemData item in mainData.science_list)
		{
			TechnologyListItem newItem = new TechnologyListItem();
			TechnologyType type = NvGlobalFunc.ConvertScienceIdToTechnologyType(item.science_id);
			newItem.m_ScienceId = item.science_id;
			newItem.m_Level = item.science_lv;
			newItem.m_IsMaxLevel = item.is_max_lv;
			newItem.m_SmLevel = mainData.sm_lv;
			newItem.m_RequireLevel = item.next_lv_need;
			newItem.m_CurrentExp = item.science_exp;
			newItem.m_MinExp = item.min_exp;
			newItem.m_MaxExp = item.max_exp;
			newItem.m_CurrentLevelDisc = item.item_disc;
			newItem.m_NextLevelDisc = item.item_disc;
			newItem.m_Buff = item.buff;
			newItem.m_NextBuff = item.next_buff;
			// A duplicate type keeps the first entry and its level label.
			if (!m_TechnologyDict.ContainsKey(type))
			{
				m_TechnologyDict.Add(type, newItem);
				m_LevelLabels[(int)type].text = "LV." + newItem.m_Level;
			}
		}
		
		// On the first reply the default layout is taken as MATURITY_PROMOTION, so SetCurrentTab's
		// shift count is measured from it, and an empty list leaves the panel blank. Later replies
		// keep the current tab and just redraw it.
		if (m_CurChoosedTab == TechnologyType.MAX)
		{
			m_CurChoosedTab = TechnologyType.MATURITY_PROMOTION;
			if (mainData.science_list.Count > 0)
			{
				TechnologyType scienceType = NvGlobalFunc.ConvertScienceIdToTechnologyType(mainData.science_list[0].science_id);
				SetCurrentTab(scienceType);
			}
		}
		else
		{
			SetCurrentTab(m_CurChoosedTab);
		}
		SetTitleLevel(mainData.sm_lv);
	}

	private void SetTitleLevel(int level)
	{
		// Levels above 9 use the two-digit widget and others the one-digit one; for example, 12
		// shows the two-digit widget and hides the other.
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
	}
	
	private void SetCurrentTab(TechnologyType curType)
	{
		// Moves without tweening by rotating the slots once per enum step between the old and new
		// tab. For example, a difference of 2 calls ShiftUpTab twice. It then commits both tab
		// fields and redraws.
		int diff = curType - m_CurChoosedTab;
		if (diff > 0)
		{
			for (int i = 0; i < diff; ++i)
			{
				ShiftUpTab();
			}
		}
		else
		{
			for (int i = 0; i < -diff; ++i)
			{
				ShiftDownTab();
			}
		}
		m_CurChoosedTab = curType;
		m_NextChoosedTab = curType;
		ChangeUI();
	}
	
	public void OnDonate()
	{
		// Shows the donate dialog and, when data for the current tab exists, asks it to load that
		// science id.
		if (m_DonateDlg != null)
		{
			m_DonateDlg.SetActive(true);
		}
		if (m_TechnologyDict.ContainsKey(m_CurChoosedTab))
		{
			m_DonateDlg.GetComponent<NvTechnologyDonateDlg>().RequestDonateData(m_TechnologyDict[m_CurChoosedTab].m_ScienceId);
		}
	}
	
	public void OnMaturityPromotion()
	{
		// Clicking the already chosen tab does nothing. Otherwise the same lock, redraw and
		// one-step tween run as for a swipe; the other tab handlers follow this pattern.
		if (m_CurChoosedTab != TechnologyType.MATURITY_PROMOTION)
		{
			Lock();
			m_SoundCtr.PlaySe("se_click", false);
			m_NextChoosedTab = TechnologyType.MATURITY_PROMOTION;
			ChangeUI();
			PlayTween(GetDirection());
		}
	}
	
	public void OnMoneyPromotion()
	{
		if (m_CurChoosedTab != TechnologyType.MONEY_PROMOTION)
		{
			Lock();
			m_SoundCtr.PlaySe("se_click", false);
			m_NextChoosedTab = TechnologyType.MONEY_PROMOTION;
			ChangeUI();
			PlayTween(GetDirection());
		}
	}
	
	public void OnPveRecovery()
	{
		if (m_CurChoosedTab != TechnologyType.PVE_RECOVERY)
		{
			Lock();
			m_SoundCtr.PlaySe("se_click", false);
			m_NextChoosedTab = TechnologyType.PVE_RECOVERY;
			ChangeUI();
			PlayTween(GetDirection());
		}
	}
	
	public void OnPvpRecovery()
	{
		if (m_CurChoosedTab != TechnologyType.PVP_RECOVERY)
		{
			Lock();
			m_SoundCtr.PlaySe("se_click", false);
			m_NextChoosedTab = TechnologyType.PVP_RECOVERY;
			ChangeUI();
			PlayTween(GetDirection());
		}
	}
	
	/// <summary>
	/// Draws the target tab rather than the current one, so the panel updates as the tween starts.
	/// A tab missing from the dictionary leaves the panel unchanged.
	/// </summary>
	private void ChangeUI()
	{
		if (m_TechnologyDict.ContainsKey(m_NextChoosedTab))
		{
			TechnologyListItem currentItem = m_TechnologyDict[m_NextChoosedTab];
			m_TehchnologyItem.SetTechnologyItem(m_NextChoosedTab, currentItem.m_RequireLevel, currentItem.m_SmLevel, currentItem.m_Level, currentItem.m_IsMaxLevel);
			// The bar spans MaxExp - MinExp + 1 points. With min 100, max 199 and current 150, the
			// value is 50/100 = 0.5 and the label reads 50/100.
			float value = (float)(currentItem.m_CurrentExp - currentItem.m_MinExp) / (currentItem.m_MaxExp - currentItem.m_MinExp + 1);
			m_ExperienceProgressBar.sliderValue = value;
			m_ExperienceProgressBarLabel.text = (currentItem.m_CurrentExp - currentItem.m_MinExp) + "/" + (currentItem.m_MaxExp - currentItem.m_MinExp + 1);
			string disc = currentItem.m_CurrentLevelDisc;
			// Recovery buffs are seconds: 90 becomes 1 minute plus 30 seconds, each put into its
			// localised template at %s. A zero part is dropped, so 60 shows minutes only and 0
			// shows nothing.
			if (m_NextChoosedTab == TechnologyType.PVP_RECOVERY
				|| m_NextChoosedTab == TechnologyType.PVE_RECOVERY)
			{
				int minute = 0;
				int second = 0;
				string minuteDisc = m_LocalMgr.GetValue("VillageTechnologyMinuteDisc");
				string secondDisc = m_LocalMgr.GetValue("VillageTechnologySecondDisc");
				string currentValue = string.Empty;
				minute = currentItem.m_Buff / 60;
				second = currentItem.m_Buff % 60;
				if (minute != 0)
				{
					currentValue += minuteDisc.Replace("%s", minute.ToString());
				}
				if (second != 0)
				{
					currentValue += secondDisc.Replace("%s", second.ToString());
				}
				m_CurrentLevelDiscLabel.text = disc.Replace("%s", currentValue);
				currentValue = string.Empty;
				minute = currentItem.m_NextBuff / 60;
				second = currentItem.m_NextBuff % 60;
				if (minute != 0)
				{
					currentValue += minuteDisc.Replace("%s", minute.ToString());
				}
				if (second != 0)
				{
					currentValue += secondDisc.Replace("%s", second.ToString());
				}
				// The next-level value is wrapped in an NGUI colour tag so it is drawn blue.
				m_NextLevelDiscLabel.text = disc.Replace("%s", "[0000FF]" + currentValue + "[-]");
			}
			else
			{
				// Other tabs show the buff as a percentage.
				m_CurrentLevelDiscLabel.text = disc.Replace("%s", (currentItem.m_Buff) + "%");
				m_NextLevelDiscLabel.text = disc.Replace("%s", "[0000FF]" + (currentItem.m_NextBuff) + "%[-]");  
			}
		}
	}
	
	/// <summary>
	/// Treats the tabs as a ring matching the swipe wrap: PVE_RECOVERY to MONEY_PROMOTION is
	/// forward and the reverse is backward. From PVE_RECOVERY any other target counts as backward,
	/// and from MONEY_PROMOTION as forward. Otherwise enum order decides.
	/// </summary>
	private int GetDirection()
	{
		if (m_CurChoosedTab == TechnologyType.PVE_RECOVERY)
		{
			if (m_NextChoosedTab == TechnologyType.MONEY_PROMOTION)
			{
				return FORWARD;
			}
			else
			{
				return BACKWARD;
			}
		}
		else if (m_CurChoosedTab == TechnologyType.MONEY_PROMOTION)
		{
			if (m_NextChoosedTab == TechnologyType.PVE_RECOVERY)
			{
				return BACKWARD;
			}
			else
			{
				return FORWARD;
			}
		}
		else
		{
			if (m_CurChoosedTab < m_NextChoosedTab)
			{
				return FORWARD;
			}
			else
			{
				return BACKWARD;
			}
		}
	}
	
	/// <summary>
	/// Before tweening, the button held at either end is moved to the end it must enter from: the
	/// last slot for forward and slot 0 for backward, with the opposite end emptied. Then every
	/// item tweens in the given direction.
	/// </summary>
	private void PlayTween(int direction)
	{
		GameObject lastGameObj = m_TabBtnItem[0].m_Btn == null ? m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn : m_TabBtnItem[0].m_Btn;
		foreach (TabBtnItem item in m_TabBtnItem)
		{
			item.ResetBackground();
		}
		if (direction > 0)
		{
			m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn = lastGameObj;
			m_TabBtnItem[0].m_Btn = null;
			m_TabBtnItem[m_TabBtnItem.Length - 1].ResetTransform();
			m_TabBtnItem[(int)TechnologyType.PVE_RECOVERY].ResetBackground(true);
		}
		else
		{
			m_TabBtnItem[0].m_Btn = lastGameObj;
			m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn = null;
			m_TabBtnItem[0].ResetTransform();
			m_TabBtnItem[1].ResetBackground(true);
		}
		foreach (TabBtnItem item in m_TabBtnItem)
		{
			item.PlayTween(direction);
		}
		// The lock stays held until the coroutine finishes the step.
		StartCoroutine(ResetAfterTween());
	}

	private IEnumerator ResetAfterTween()
	{
		// Waits out the tween's half second, stops all iTween animations, then rotates the slot
		// contents into the tweened layout. GetDirection runs before m_CurChoosedTab is updated,
		// so it still sees the old and new tab.
		yield return new WaitForSeconds(0.5f);
		iTween.Stop();
		int direction = GetDirection();
		if (direction > 0)
		{
			ShiftUpTab();
		}
		else
		{
			ShiftDownTab();
		}
		m_CurChoosedTab = m_NextChoosedTab;
		Lock(false);
	}

	/// <summary>
	/// Moves the buttons one slot toward index 0 and leaves the empty slot last. With five slots,
	/// [A,B,C,D,empty] becomes [B,C,D,A,empty] and [empty,B,C,D,E] becomes [B,C,D,E,empty]. Each
	/// slot is then redrawn, with slot 2 highlighted, and its transform is reset.
	/// </summary>
	private void ShiftUpTab()
	{
		GameObject lastTabBtn = m_TabBtnItem[0].m_Btn == null ? m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn : m_TabBtnItem[0].m_Btn;
		m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn = lastTabBtn;
		m_TabBtnItem[0].m_Btn = null;
		// temp is always null here, so the final assignment empties the last slot.
		GameObject temp = m_TabBtnItem[0].m_Btn;
		for (int i = 0; i < m_TabBtnItem.Length - 1; ++i)
		{
			m_TabBtnItem[i].m_Btn = m_TabBtnItem[i + 1].m_Btn;
		}

		m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn = temp;
		for (int i = 0; i < m_TabBtnItem.Length; ++i)
		{
			if (i == 2)
			{
				m_TabBtnItem[i].ResetBackground(true);
			}
			else
			{
				m_TabBtnItem[i].ResetBackground();
			}
			m_TabBtnItem[i].ResetTransform();
		}
	}
	
	/// <summary>
	/// Mirror of ShiftUpTab, leaving the empty slot at index 0: [A,B,C,D,empty] becomes
	/// [empty,A,B,C,D] and [empty,B,C,D,E] becomes [empty,E,B,C,D].
	/// </summary>
	private void ShiftDownTab()
	{
		GameObject lastTabBtn = m_TabBtnItem[0].m_Btn == null ? m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn : m_TabBtnItem[0].m_Btn;
		m_TabBtnItem[0].m_Btn = lastTabBtn;
		m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn = null;
		GameObject temp = m_TabBtnItem[m_TabBtnItem.Length - 1].m_Btn;
		for (int i = m_TabBtnItem.Length - 1; i > 0; --i)
		{
			m_TabBtnItem[i].m_Btn = m_TabBtnItem[i - 1].m_Btn;
		}
		
		m_TabBtnItem[0].m_Btn = temp;
		for (int i = 0; i < m_TabBtnItem.Length; ++i)
		{
			if (i == 2)
			{
				m_TabBtnItem[i].ResetBackground(true);
			}
			else
			{
				m_TabBtnItem[i].ResetBackground();
			}
			m_TabBtnItem[i].ResetTransform();
		}
	}
	
	/// <summary>
	/// Removes the handlers added in Awake.
	/// </summary>
	private void OnDestroy()
	{
		(m_VillageCtr as NvUnionVillageTechnologyController).m_MainDataNetworkCallBackOK -= OnNetworkOk;
		(m_VillageCtr as NvUnionVillageTechnologyController).m_MainDataNetworkCallBackFail -= OnNetworkError;
		FingerGestures.OnSwipe -= HandleFingerGesturesSwipe;
	}
}
