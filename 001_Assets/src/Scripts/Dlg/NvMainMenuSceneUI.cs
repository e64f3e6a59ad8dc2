/*
 * Runs the village main menu HUD: it shows the player's money, coins, two energy pools with refill
 * timers, level and an experience bar, and it routes the function buttons to scenes, dialogs or
 * singleton windows. OnDlgCreate wires every button and records where the popup buttons sit in the
 * layout. OnDlgInit then folds the Help and Option buttons onto the Menu button, hides the badge
 * images and applies the event count and raid boss state. After that, lazyUpdateImpl polls the
 * current player on each call to sync the counters, unlock buttons by level, animate level-ups and
 * refresh the gift badge from PlayerPrefs. Most click handlers first check NvStructure's cooldown,
 * this class's static click cooldown and whether a dialog opened from here is still showing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Besides the polling in lazyUpdateImpl, the player-field listener callback updates the four
/// currency and energy widgets as soon as a field changes.
/// </summary>
public class NvMainMenuSceneUIView : NvUIDialogBase,IPlayerFieldValueListener
{
	/// <summary>
	/// Minimum player level for the raid boss button; ApplyRaidBossState compares it with
	/// m_Player.level.
	/// </summary>
	public static readonly int RAID_BOSS_LEVEL=11;

	/// <summary>
	/// True while the Help/Option popup is open or opening. OnTweenFinished reads it to decide
	/// whether a finished button stays visible and becomes clickable.
	/// </summary>
	private bool m_popupMenuFlag = false;
	/// <summary>
	/// Each value doubles as an index into m_btnFunctionGroup and linkedDialogs, and is compared
	/// against the click context in OnFuncBtnClicked.
	/// </summary>
	enum EFunction
	{
		eFunc_Map,					//マップ
		eFunc_Arena,				//	闘技場
		eFunc_Equipment,			//	装備
		eFunc_Ninjutsu,				//	忍術
		eFunc_Forming,				//	陣形
		eFunc_Item,					//	武将／薬草／修行	
		eFunc_Message,				// チャット
		eFunc_Help,				// ヘルプ
		eFunc_Friend,				//	お友達
		eFunc_Sign,					//	出欠登録
		eFunc_Unite,				//	合体
		eFunc_Shop,					//	サブ通貨
		eFunc_Option,				//オプション
		eFunc_Mission,				// 任務
		eFunc_Event,				// クエスト
		eFunc_Menu,					// メニュー
		eFunc_RankUp,				// 昇級
		eFunc_Gift,					// Gift
		eFunc_Boss,					// ボス
		
		_eFunc_Number_
	}
	
	/// <summary>
	/// Indexed by EFunction, 19 slots. Slots left null in the inspector are skipped in OnDlgCreate
	/// but are still indexed directly elsewhere.
	/// </summary>
	public NvUIButton[] m_btnFunctionGroup = new NvUIButton[(int)EFunction._eFunc_Number_];

	/// <summary>
	/// Indexed by EMenuPos. Holds the layout positions the popup buttons tween to, plus the Menu
	/// button position they collapse onto.
	/// </summary>
	private Vector3[] m_popupMenuPos = new Vector3[(int)EMenuPos._eMenuPos_Number_]; 

	enum EMenuPos
	{
		eMenuPos_Help,
		eMenuPos_Option,
		eMenuPos_Menu,
		_eMenuPos_Number_
	}
	/// <summary>
	/// Buttons that belong to the popup sub-menu. The UIButtonVisible entries line up with this
	/// array by position, not by EFunction value.
	/// </summary>
	private static readonly EFunction[] EFunctionList = new EFunction[]{
		EFunction.eFunc_Help,
		EFunction.eFunc_Option,
	};

	/// <summary>
	/// Seconds each popup open or close tween takes.
	/// </summary>
	private float m_popupMenuDuration = 0.2f;

	/// <summary>
	/// These start at -1 so that the first real value read from the player, including 0, differs
	/// from the cached one and gets drawn.
	/// </summary>
	private int m_CurrentMoney = -1;
	private int m_CurrentMCoin = -1;
	private int m_CurrentEnergy = -1;
	private int m_CurrentPVPEnergry = -1;
	private int m_CurrentExp = -1;
	
	/// <summary>
	/// Static, so the click cooldown is shared by every instance and can be read through
	/// IsInteractCooldown. It is set when a non-Menu function button fires and cleared in
	/// lazyUpdateImpl.
	/// </summary>
	private static bool m_Cooldown = false; 
	private static float m_CooldownTicks = 0.0f; 
	/// <summary>
	/// The cooldown ends once the accumulated Time.deltaTime passes this many seconds, checked once
	/// per lazyUpdateImpl call.
	/// </summary>
	private static float m_CooldownThreshold = 0.1f;  
	
	public static bool IsInteractCooldown
	{
		get{ return m_Cooldown ; }
	}
	
	/// <summary>
	/// Like the setters below, this pushes to the widget only when the value changes, so assigning
	/// the same number again does not restart the widget's display.
	/// </summary>
	public int CurrentMoney
	{
	    get { return m_CurrentMoney; }
	    set
	    {
	        if (m_CurrentMoney != value)
	        {
	            m_CurrentMoney = value;
	            m_Money.Value = value;
	        }
	    }
	}
	public int CurrentMCoin
	{
	    get { return m_CurrentMCoin; }
	    set
	    {
	        if (m_CurrentMCoin != value)
	        {
	            m_CurrentMCoin = value;
	            m_MCoin.Value = value;
	        }
	    }	
	}
	public int CurrentEnergy
	{
	    get { return m_CurrentEnergy; }
	    set
	    {
	        if (m_CurrentEnergy != value)
	        {
	            m_CurrentEnergy = value;
	            m_Energy.Value = value;
	        }
	    }	
	}
	public int CurrentLevel
	{
	    get { return m_CurrentLevel; }
	    set
	    {
	        if (m_CurrentLevel != value)
	        {
	            m_CurrentLevel = value;
	            m_lblLevel.Value = value;
	        }
	    }	
	}
	public int CurrentPVPEnergry
	{
	    get { return m_CurrentPVPEnergry; }
	    set
	    {
	        if (m_CurrentPVPEnergry != value)
	        {
	            m_CurrentPVPEnergry = value;
	            m_PVPEnergry.Value = value;
	        }
	    }	
	}
	public int CurrentExp
	{
	    get { return m_CurrentExp; }
	    set
	    {
	        if (m_CurrentExp != value)
	        {
	            m_CurrentExp = value;
	            m_ExpPB.Value = value;
	        }
	    }	
	}
	
	/// <summary>
	/// Values of 0 or less are ignored, so the bar's maximum never drops to zero. OnDlgCreate sets
	/// it to 100 to match the percent scale from CalcExpPercent.
	/// </summary>
	public int MaxExp
	{
	    get { return m_ExpPB.MaxValue; }
	    set
	    {
	        if(m_ExpPB.MaxValue != value && value>0)
			{
				m_ExpPB.MaxValue=value;
			}
	    }	
	}
	
	public NvActivityMoniter actMoniter
	{
		get { return m_ActMoniter; }
	}
	
	/// <summary>
	/// Starts true so that lazyUpdateImpl does nothing until OnDlgInit clears it.
	/// </summary>
	[HideInInspector]
	public bool mPause = true;
	
	public NvAdvanceNumber m_Money;
	public NvAdvanceNumber m_MCoin;
    public NvAdvanceNumber m_Energy;
    public NvAdvanceNumber m_PVPEnergry;
    public NvUIProgressBar m_ExpPB;
    public NvUILabel m_PVEEnergyCounter;
    public NvUILabel m_PVPEnergyCounter;
    public NvUILabel m_lblNickname;
    public NvAdvanceNumber m_lblLevel;
    public NvUIImage m_Protrait;
	
	/// <summary>
	/// Stays 0 until the first level is read. lazyUpdateImpl treats the change from 0 as initial
	/// setup rather than a level-up.
	/// </summary>
	private int m_CurrentLevel;
	/// <summary>
	/// Last gift count read from the "NV_REWARD_NUM" PlayerPrefs key. It starts at -1 so the first
	/// poll always differs and triggers InitRewardNum.
	/// </summary>
	private int m_RewardNumber=-1;
	
	/// <summary>
	/// Dialog names indexed by EFunction. OnFuncBtnClicked and OpenMainQuestDlg pass them to
	/// DlgManagerOwner.OpenDialog.
	/// </summary>
	public string[] linkedDialogs = new string[(int)EFunction._eFunc_Number_];

	/// <summary>
	/// Badge images, taken from image 1 of each button's Background in OnDlgInit.
	/// </summary>
	private NvUIImage m_ImgTaskNum;
	private NvUIImage m_ImgFriendNum;
	private NvUIImage m_ImgGiftNum;
	private NvUIImage m_ImgRaidBossNum;
	private NvUIImage m_ImgEventNum;

	/// <summary>
	/// Per-entry visibility for the popup buttons in EFunctionList. Both entries are set true in
	/// OnDlgCreate.
	/// </summary>
	private bool[] UIButtonVisible = new bool[2];
	
	/// <summary>
	/// Dialog opened by the Mission button or the fallback branch. While it is not closed, function
	/// clicks and head clicks are ignored.
	/// </summary>
	private NvUIDialogBase m_CurrentDlg = null;
	
	/// <summary>
	/// Static, so the bottom group slides open automatically only for the first dialog instance of
	/// the app run.
	/// </summary>
	static private bool bFirstOpened;
	/// <summary>
	/// Seconds the bottom group stays open before AutoClose may fold it away.
	/// </summary>
	private static readonly float DOWNGROUP_AUTO_TIME = 3f;
	private static readonly float DOWNGROUP_TWEEN_TIME = 0.5f;

	/// <summary>
	/// Cleared to make PlayerLevelChk redo its button unlocking on the next lazyUpdateImpl call.
	/// SetLevelDirty clears it from outside.
	/// </summary>
	private bool isPlayerLevelUpdated = false;
	private NvTutorial mTutorial                       = null;
	private NvActivityMoniter m_ActMoniter             = null;
	private NvPlayerManager mPlayerMgr                 = null;
	private NvPlayer m_Player 						   =null;
	private AtlasHoldTable m_AtlasTable                = null;
	private NvAtlasRecorder m_AtlasRecorder            = null;
	
	/// <summary>
	/// Guards enterQuestLog so only one OpenMainQuestDlg coroutine runs at a time.
	/// </summary>
	private bool m_questDlgTriggered                   = false;
	
	private NvConstructionController m_ConstructionController = null;	
	
	/// <summary>
	/// Popup tweens still running. When it empties, OnTweenFinished clears doTrainsition and the
	/// Menu button can toggle again.
	/// </summary>
	List<TweenPosition> listTween = new List<TweenPosition>();
	/// <summary>
	/// True from a Menu toggle until every popup tween finishes. Menu presses in between are
	/// ignored.
	/// </summary>
	bool doTrainsition = false;
	private ChargeSceneController m_ChargeSceneCtrl=null;
	
	/// <summary>
	/// Records whether a friend count is pending, even when the friend button's object is inactive
	/// and its badge cannot be shown.
	/// </summary>
	private bool m_FriendNumImageVisible=false;
	
	/// <summary>
	/// Current direction of the bottom group. It flips on every OnShiftDownGroupInternal call,
	/// whether or not an animation exists.
	/// </summary>
	private bool bDownGroupOpened = false;
	/// <summary>
	/// Realtime at which the bottom group last finished opening. AutoClose measures against it.
	/// </summary>
	private float lastOpenTime;
	public Animation downGroupAni;
	
	/// <summary>
	/// Takes the singletons and the current player, subscribes to level-up completion and binds
	/// every function button's handlers. It also records the popup layout positions and leaves
	/// Help, Option, Boss, Unite and Shop unclickable.
	/// </summary>
	protected override void OnDlgCreate()
	{
		// BGMの再生
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlayBgm("bgm_vill", 0.2f, 0.5f);
		
		m_AtlasTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
		m_AtlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
		mPlayerMgr = NvPlayerManager.getInstance();
		m_Player = mPlayerMgr.CurrentPlayer;
		// Removing before adding keeps OnLevelUp from being subscribed twice if this dialog is
		// created again while the manager still holds it. OnDlgClose removes it.
		mPlayerMgr.eventLevelupFinish -= OnLevelUp;
		mPlayerMgr.eventLevelupFinish += OnLevelUp;
		
		UIButtonVisible[0] = true;
		UIButtonVisible[1] = true;
		
		// Throws if no object named "Construction Controller" exists in the scene.
		// RequestBuildingList depends on this reference.
		m_ConstructionController = GameObject.Find("Construction Controller").GetComponent<NvConstructionController>();
		
		int i = 0;
		// Each non-null button gets its array index and both click handlers. Popup buttons are
		// also activated, because OnDlgInit later hides them with setVisible instead of
		// deactivating them.
		foreach (NvUIButton uiButton in m_btnFunctionGroup)
		{
			if (uiButton != null)
			{

                uiButton.index = i;

                uiButton.eventOnClick += new OnElementTriggered(OnFuncBtnClicked);
                uiButton.eventOnClickWhileDisabled += new OnElementTriggered(OnFuncBtnClickedWhileDisabled); 
				
                // The lambda reads i while Array.Exists runs, so it sees the current index. For
                // example, i = 7 matches eFunc_Help.
                if (Array.Exists(EFunctionList, x => (int)x == i))
                {
                    uiButton.gameObject.SetActiveRecursively(true);
                }
			}

			i++;
		}

		// Raises the first background sprite of the Menu button to depth 2, presumably so it draws
		// above the popup buttons that collapse onto it.
		NvUIImagelist image = m_btnFunctionGroup[(int)EFunction.eFunc_Menu].Background;

		NvUIImage nugrol = image.getImage(0);

		nugrol.uiSprite.depth = 2;

        MaxExp = 100;

		// These are captured here, from the layout, because OnDlgInit moves the popup buttons onto
		// the Menu position. After that the original spots are only known through this array.
		m_popupMenuPos[(int)EMenuPos.eMenuPos_Option] = m_btnFunctionGroup[(int)EFunction.eFunc_Option].transform.localPosition;
		m_popupMenuPos[(int)EMenuPos.eMenuPos_Help] = m_btnFunctionGroup[(int)EFunction.eFunc_Help].transform.localPosition;

		m_popupMenuPos[(int)EMenuPos.eMenuPos_Menu] = m_btnFunctionGroup[(int)EFunction.eFunc_Menu].transform.localPosition;

		
		m_popupMenuFlag = false;

		// Help and Option stay unclickable until a popup tween finishes with m_popupMenuFlag set.
		m_btnFunctionGroup[(int)EFunction.eFunc_Option].m_enable = false;
		m_btnFunctionGroup[(int)EFunction.eFunc_Help].m_enable = false;
		
	    m_ActMoniter = new NvActivityMoniter();

		// Boss, Unite and Shop start disabled. PlayerLevelChk and ApplyRaidBossState enable them
		// once the level allows.
		m_btnFunctionGroup[(int)EFunction.eFunc_Boss].setEnable(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_Unite].setEnable(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_Shop].setEnable(false);
	}
	
	/// <summary>
	/// Only "energy", "mCoin", "money" and "energy_pvp" are handled, and other field names are
	/// ignored. newValue must be a boxed int, or the cast throws InvalidCastException.
	/// </summary>
	public void OnPlayerFieldValueChange(string fieldName, object oldValue, object newValue)
	{
	    switch (fieldName)
	    {
	        case "energy":
				SetEnergy((int)newValue);
	            break;

	        case "mCoin":
		        SetMCoin((int)newValue);
	            break;			 
				
			case "money":
				SetMoney((int)newValue);
			    break;
				
			case "energy_pvp":
				SetPVPEnergry((int)newValue);
			    break;
	    }
	}
	
	/// <summary>
	/// Opens the equipment scene when the equipment button is enabled, or shows the localized
	/// "CanNotEnterEquip" message otherwise.
	/// </summary>
	private void OnCharaHeadClicked()
	{
		//---施設移動中はクリック不能
		if(NvStructure.IsInteractCooldown)
		{
			return ;
		}	
		
		// クールダウンチェック
		if( m_Cooldown ){

			return ;
		}
		
		// Ignored while a dialog opened from this menu is still open.
		if (m_CurrentDlg != null && !m_CurrentDlg.isClosed) return ;

		if (NvMoneyTreeSceneView.isOpen)
		{
			return;
		}
		
		NvUIButton equipmentBtn = m_btnFunctionGroup[(int)EFunction.eFunc_Equipment];
		
		if(equipmentBtn.enable)
		{
			if (DlgManagerOwner != null)
			{
				(Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Equipment",null,true);
			}
		}
		else
		{
			
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			string content = lm.GetValue("CanNotEnterEquip");
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(content,
			                                                                                         string.Empty,
			                                                                                         NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
			                                                                                         null, 
			                                                                                         false,
			                                                                                         true,null,null,false);
			
		}
	}

	/// <summary>
	/// Shows the PVE energy purchase. If the charge controller does not exist yet, ASyncBuy waits
	/// for it with code 0.
	/// </summary>
	private void OnAddEnergy ()
	{
		//---施設移動中はクリック不能
		if(NvStructure.IsInteractCooldown)
		{
			return ;
		}		
		
		// クールダウンチェック
		if( m_Cooldown ){
			return;
		}
		
		if (NvMoneyTreeSceneView.isOpen)
		{
			return;
		}
		
		// The controller is cached in m_ChargeSceneCtrl after the first successful lookup, so
		// later presses call it directly.
		if(m_ChargeSceneCtrl==null)
		{
			m_ChargeSceneCtrl=mPlayerMgr.ChargeController;
			if(m_ChargeSceneCtrl==null)
			{
				StartCoroutine("ASyncBuy",0);
				return;
			}
		}
		
		m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE);
	}
	
	/// <summary>
	/// Same flow as OnAddEnergy, but for PVP energy, with ASyncBuy code 1.
	/// </summary>
	private void OnPressAddPvpEnergy ()
	{
		//---施設移動中はクリック不能
		if(NvStructure.IsInteractCooldown)
		{
			return ;
		}		
		
		// クールダウンチェック
		if( m_Cooldown )
		{
			return;
		}

		if (NvMoneyTreeSceneView.isOpen)
		{
			return;
		}
		
		if(m_ChargeSceneCtrl==null)
		{
			m_ChargeSceneCtrl=mPlayerMgr.ChargeController;
			if(m_ChargeSceneCtrl==null)
			{
				StartCoroutine("ASyncBuy",1);
				return;
			}
		}
		
		
		m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP);
	}
	
	/// <summary>
	/// Same flow for buying coins, with ASyncBuy code 2.
	/// </summary>
	private void OnPressBuyNCoin()
	{
		//---施設移動中はクリック不能
		if(NvStructure.IsInteractCooldown)
		{
			return ;
		}		
		
		// クールダウンチェック
		if( m_Cooldown ){
			
			return ;
		}
		
		if (NvMoneyTreeSceneView.isOpen)
		{
			return;
		}
		
		if(m_ChargeSceneCtrl==null)
		{
			m_ChargeSceneCtrl=mPlayerMgr.ChargeController;
			if(m_ChargeSceneCtrl==null)
			{
				StartCoroutine("ASyncBuy",2);
				return;
			}
		}
		
		m_ChargeSceneCtrl.BuyNCoin();
	}
	
	
	
	/// <summary>
	/// The code in args picks the action: 0 is the PVE energy purchase, 1 the PVP energy purchase
	/// and 2 BuyNCoin. Other values do nothing.
	/// </summary>
	IEnumerator ASyncBuy (object args)
	{
		int method=(int)args;
		
		// Polls mPlayerMgr.ChargeController once per end of frame with no time limit, so the
		// coroutine runs until the controller appears or this object stops it.
		while (m_ChargeSceneCtrl==null) 
		{
            yield return new WaitForEndOfFrame();
			m_ChargeSceneCtrl=mPlayerMgr.ChargeController; 
		}
		
		switch(method)
		{
			case 0:
				m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE);
				break;
			case 1:
				m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP);
				break;
			case 2:
				m_ChargeSceneCtrl.BuyNCoin();
				break;
		}
		
	}
	
	/// <summary>
	/// Folds the popup buttons onto the Menu button, hides the badges, takes the current tutorial
	/// and applies the event and raid boss info. It then unpauses lazyUpdateImpl and, on the first
	/// dialog of the run, slides the bottom group open.
	/// </summary>
	protected override void OnDlgInit()
	{
		int i = (int)EFunction.eFunc_Message;

		for(int index = 0; index < EFunctionList.Length; index++)
		{
			i = (int)EFunctionList[index];

			NvUIButton button = m_btnFunctionGroup[i];

			if (button != null)
			{
				// Parks each popup button on the Menu button's position, where PopupMenu starts
				// its tweens.
				button.transform.localPosition = m_popupMenuPos[(int)EMenuPos.eMenuPos_Menu];
				button.setVisible(false);
			}
		}	
		
		// Each badge is image 1 of the button's Background image list. This assumes that image
		// exists on the Friend, Mission, Gift, Boss and Event buttons.
		m_ImgFriendNum = m_btnFunctionGroup[(int)EFunction.eFunc_Friend].Background.getImage(1);
        m_ImgTaskNum = m_btnFunctionGroup[(int)EFunction.eFunc_Mission].Background.getImage(1);
        m_ImgGiftNum = m_btnFunctionGroup[(int)EFunction.eFunc_Gift].Background.getImage(1);	
		m_ImgRaidBossNum = m_btnFunctionGroup[(int)EFunction.eFunc_Boss].Background.getImage(1);	
		m_ImgEventNum = m_btnFunctionGroup[(int)EFunction.eFunc_Event].Background.getImage(1);	

		m_ImgFriendNum.setVisible(false);
		m_ImgTaskNum.setVisible(false);
		m_ImgGiftNum.setVisible(false);
		m_ImgEventNum.setVisible(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_Message].Background.getImage(1).setVisible(false);	

		// The double negation uses UnityEngine.Object's bool conversion, which is false for a null
		// or destroyed object.
		if(!!m_ImgRaidBossNum){m_ImgRaidBossNum.setVisible(false);}
		
        // May be null when no tutorial is running. Every later use checks for that.
        mTutorial = (NvTutorialManager.getInstance()).CurrentTutorial;
       
		isPlayerLevelUpdated = false;
        ApplyEventNum();		
		ApplyRaidBossState();
		isInited=true;
		mPause = false;

		// Runs once per app run because bFirstOpened is static. The group then auto-closes through
		// OnDownGroupTweenFinish and AutoClose.
		if(!bFirstOpened)
		{
			bFirstOpened = true;
			OnShiftDownGroupInternal();
		}
	}
	
    /// <summary>
    /// index refers to an entry of UIButtonVisible, so only 0 and 1 are valid. A hidden popup entry
    /// always reports its badge as invisible.
    /// </summary>
    bool GetMenuItemNumImgIsVisible(int index, bool numimgvis)
	{
		if (!UIButtonVisible[index])
		{
			return false;
		}
		return numimgvis;
	}
	
	/// <summary>
	/// Enables the button that matches a building progress id: Equip to Equipment, Technology to
	/// Ninjutsu, Shape to Forming, Arena to Arena and Item to Item. Other ids are ignored.
	/// </summary>
	public void EnableBuildingRelatedBtn(int id)
	{
		switch(id)
		{
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Equip:
				m_btnFunctionGroup[(int)EFunction.eFunc_Equipment].setEnable(true);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Technology:
				m_btnFunctionGroup[(int)EFunction.eFunc_Ninjutsu].setEnable(true);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Shape:
				m_btnFunctionGroup[(int)EFunction.eFunc_Forming].setEnable(true);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Arena:
				m_btnFunctionGroup[(int)EFunction.eFunc_Arena].setEnable(true);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Item:
				m_btnFunctionGroup[(int)EFunction.eFunc_Item].setEnable(true);
			break;			
			default:
			break;	
		}
	}
	
	/// <summary>
	/// Mirrors EnableBuildingRelatedBtn, disabling the same five buttons.
	/// </summary>
	private void DisableBuildingRelatedBtn(int id)
	{
		switch(id)
		{
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Equip:
				m_btnFunctionGroup[(int)EFunction.eFunc_Equipment].setEnable(false);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Technology:
				m_btnFunctionGroup[(int)EFunction.eFunc_Ninjutsu].setEnable(false);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Shape:
				m_btnFunctionGroup[(int)EFunction.eFunc_Forming].setEnable(false);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Arena:
				m_btnFunctionGroup[(int)EFunction.eFunc_Arena].setEnable(false);
			break;
			case (int)NvPlayerBuildingProxy.EBuildingProgress.eBuildingProgress_Item:
				m_btnFunctionGroup[(int)EFunction.eFunc_Item].setEnable(false);
			break;				
			default:
			break;				
		}
	}
	
	/// <summary>
	/// Target of each popup TweenPosition, which calls it by name through callWhenFinished and
	/// eventReceiver. Renaming it breaks the link.
	/// </summary>
	private void OnTweenFinished(UITweener tw)
	{
        NvUIButton uiBtn =tw.gameObject.GetComponent<NvUIButton>();
		// When the menu is opening, the button stays visible and becomes clickable. When it is
		// closing, the button is hidden once it reaches the Menu position.
		uiBtn.setVisible(m_popupMenuFlag);
		if(m_popupMenuFlag==true)uiBtn.m_enable = true;
		
		// Removing the finished tween lets the count reach zero when every button is done, which
		// re-allows Menu toggles.
		listTween.Remove(tw as TweenPosition);
		
		if(uiBtn != null){
			if(uiBtn.Background != null && uiBtn.Background.getImage(1)){uiBtn.Background.getImage(1).setVisible(false);}
        }
		if(listTween.Count <= 0) doTrainsition = false;
		// Removes the tweener component so the next Begin call starts from the button's current
		// position with a fresh callback.
		DestroyObject(tw);
	}
	
    /// <summary>
    /// Explains why a disabled button cannot be used, with one localized message key per button.
    /// Buttons without a key here, such as Item or Mission, show nothing because content stays
    /// empty.
    /// </summary>
    private void OnFuncBtnClickedWhileDisabled(System.Object sender, System.Object context)
    {
		//---施設移動中はクリック不能
		if(NvStructure.IsInteractCooldown)
		{
			return ;
		}
		// クールダウンチェック
		if( m_Cooldown ){
			
			return;
		}
		NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        var Btn = sender as NvUIButton;

        string content=string.Empty;
		
        if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_Forming])
        {
			content=lm.GetValue("CanNotEnterForm");
        }
        else if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_Ninjutsu])
        {
			content=lm.GetValue("CanNotEnterNinjutsu");
        }
		
		else if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_Arena])
        {
			content=lm.GetValue("CanNotEnterArena");
        }
		else if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_Equipment])
        {
			content=lm.GetValue("CanNotEnterEquip");
        }
		else if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_RankUp])
        {
			content=lm.GetValue("CanNotEnterRankUp");
        }
		else if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_Boss])
        {
			content=lm.GetValue("CanNotEnterBoss");
        }	
		else if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_Unite])
        {
			content=lm.GetValue("GuildOpenLevelNotArrive");
        }		
		else if(Btn==m_btnFunctionGroup[(int)EFunction.eFunc_Shop])
        {
			content=lm.GetValue("CanNotEnterShop");
        }

		if(content!=string.Empty){(Singlton.getInstance("NvCommonUIManager")as NvCommonUIManager).showMessageBox(content,
		                                                                                              string.Empty,
		                                                                                              NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
		                                                                                              null, 
		                                                                                              false,
		                                                                                              true,null,null,false);}
    }

	/// <summary>
	/// Marks the menu open, shows each visible popup button and tweens it from the Menu spot to its
	/// layout spot. It also hides the friend badge when there is no friend caption and notifies the
	/// tutorial about "Friend".
	/// </summary>
	private void PopupMenu()
	{
		m_popupMenuFlag=true;

		int total = 0;
		
		for(int index = 0; index < EFunctionList.Length; index++)
		{
			int i = (int)EFunctionList[index];
			NvUIButton button = m_btnFunctionGroup[i];
			
			// UIButtonVisible is indexed by the position in EFunctionList, so entry 0 covers Help
			// and entry 1 covers Option.
			if (button != null && UIButtonVisible[index])
			{
				button.setVisible(true);
				if(button.Background != null && button.Background.getImage(1)){button.Background.getImage(1).setVisible(false);}
				
				// The index simplifies to total, because _eMenuPos_Number_ - 1 -
				// EFunctionList.Length is 3 - 1 - 2 = 0. With both buttons visible, Help gets slot
				// 0 (its own position) and Option gets slot 1. If Help were hidden, Option would
				// take slot 0.
				TweenPosition tp = TweenPosition.Begin(button.gameObject, m_popupMenuDuration, m_popupMenuPos[total+(int)EMenuPos._eMenuPos_Number_-1-EFunctionList.Length]);
				tp.callWhenFinished = "OnTweenFinished";
				tp.eventReceiver = this.gameObject;		
				listTween.Add(tp);
				
				total++;
			}
		}
        // An empty friend caption means SetFriendNum received no positive count.
        if(m_btnFunctionGroup[(int)EFunction.eFunc_Friend].caption.Length <= 0){
        		m_ImgFriendNum.setVisible(false);
        }
		if(mTutorial!=null)
		{
			mTutorial.TutorialChkInside("Friend");
		}
	}

	/// <summary>
	/// Handles every function button except the disabled path. The Menu button toggles the popup,
	/// and any other button starts the click cooldown and then opens its scene, dialog or singleton
	/// window by matching context against EFunction.
	/// </summary>
	private void OnFuncBtnClicked(System.Object sender, System.Object context)
	{	
		//---施設移動中はクリック不能
		if(NvStructure.IsInteractCooldown)
		{
			return ;
		}		
		
		// クールダウンチェック
		if( m_Cooldown ){
			return;
		}	
		
		// The checks run in order: building cooldown, click cooldown, then an open dialog. A
		// blocked click leaves all state unchanged.
		if (m_CurrentDlg != null && !m_CurrentDlg.isClosed) return;
		
        NvUIButton uiBtn = sender as NvUIButton;

        // Menu toggles never start the click cooldown. Only the scene and dialog branches below
        // do.
        if (uiBtn == m_btnFunctionGroup[(int)EFunction.eFunc_Menu])
		{
			Utility.DebugLog("Pop up/down menu items", null, false);
			
			//開いてるTweenPositionがなかったらOPENもMINIMUMも開始しないように！
			if(!doTrainsition)
			{
				doTrainsition = true;
			
				if (!m_popupMenuFlag)
				{
					PopupMenu();
				}
				else if (m_popupMenuFlag)
				{
					// Closing disables each popup button at once and tweens it back onto the Menu
					// spot. OnTweenFinished hides it when it arrives.
					m_popupMenuFlag = false;
			
					for(int index = 0; index < EFunctionList.Length; index++)
					{
						int i = (int)EFunctionList[index];

						NvUIButton button = m_btnFunctionGroup[i];
						
						if (button != null && UIButtonVisible[index])
						{
							button.m_enable = false;
							TweenPosition tp = TweenPosition.Begin(button.gameObject, m_popupMenuDuration, m_popupMenuPos[(int)EMenuPos.eMenuPos_Menu]);
							tp.callWhenFinished = "OnTweenFinished";
							tp.eventReceiver = this.gameObject;	
							listTween.Add(tp);
						}
					}
				}
			}
		}
		//---各シーン移動は押されてからフリーズ時間を設ける
		else
		{
			// Starting the cooldown here blocks every guarded handler for about
			// m_CooldownThreshold seconds after a scene or dialog action.
			NvCommonUIManager m_CommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			
			m_Cooldown = true ;
			m_CooldownTicks = 0.0f ;
			
			bool isChangeSceneOpenForm = NvConst.IsChangeSceneOpenForm;
			
		    // context is read as an EFunction value. A value without its own branch falls through
		    // to the last else, which opens linkedDialogs[(int)context].
		    if ((int)context == (int)EFunction.eFunc_Mission)
		    {
		
		        if (DlgManagerOwner != null)
		        {
		            // The callback stores the opened dialog so that further clicks are ignored
		            // until it closes.
		            DlgManagerOwner.OpenDialog(linkedDialogs[(int)EFunction.eFunc_Mission], 0, delegate(NvUIDialogBase dlg)
		                 {
		                     m_CurrentDlg = dlg;
							 if(mTutorial!=null){mTutorial.TutorialCloseMsg();}
		                 });
		        }
		    }
		    else if ((int)context == (int)EFunction.eFunc_Map)
		    { //---GO TO MAP SCENE
				(Singlton.getInstance("MapSceneSingltonControler") as MapSceneSingltonControler).Open(false,this,RequestBuildingList);
		    }
						
		    else if ((int)context == (int)EFunction.eFunc_Friend)
		    { //---GO TO FRIENDSHIP SCENE
		
				(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("FriendsScene", null, true);
		    }

		    else if ((int)context == (int)EFunction.eFunc_Shop)
		    { //---GO TO SHOP
		
				(Singlton.getInstance("NvShopDlgListener") as NvShopDlgListener).Open();
		    }

		    else if ((int)context == (int)EFunction.eFunc_Option)
		    { //---GO TO OPTION
		
				// The setting dialog's atlases are preloaded first, and the dialog opens only in
				// the completion callback.
				string[] UINeededAtlases = m_AtlasRecorder.GetUINeedAtlas("SettingDlg");
				
				m_AtlasTable.PreLoadAtlasTex(UINeededAtlases, delegate() { 
	
									if (DlgManagerOwner != null)
									{
										DlgManagerOwner.OpenDialog(linkedDialogs[(int)EFunction.eFunc_Option], 0, null);
									}
							});
		    }

		    else if ((int)context == (int)EFunction.eFunc_Arena)
		    { //---GO TO DAILY CHALLENGE
		
				// The loading indicator is shown now and hidden in the scene-load callback. That
				// callback also flags the TreasureHuntTab found in the loaded scene as opened
				// through an added scene.
				m_CommonUIManager.ShowLoadingIndicator(true, true);
		        ((SceneManager)Singlton.getInstance("SceneManager")).AddScene("Scene_DailyChallenge", delegate(string scenename)
		            {
		                //scene load 完了後に呼ばれる
						m_CommonUIManager.ShowLoadingIndicator(false, false);

		                TreasureHuntTab treasureHuntTab = FindObjectOfType(typeof(TreasureHuntTab)) as TreasureHuntTab;
		                treasureHuntTab.m_IsAddSceneOpenType = true;
		
		            }, true);
		    }

		    else if ((int)context == (int)EFunction.eFunc_RankUp)
		    { //---GO TO RANK LIST

				Utility.DebugLog(" i want rankup! ");

		        ((SceneManager)Singlton.getInstance("SceneManager")).AddScene("Scene_Train", delegate(string scenename)
		            {
		                NvTrainController trainController = FindObjectOfType(typeof(NvTrainController)) as NvTrainController;
		                trainController.m_IsAddSceneOpentype = true;
		            }, true);
		    }
		
		    else if ((int)context == (int)EFunction.eFunc_Forming && isChangeSceneOpenForm)
		    { //---GO TO FORMING SCENE
		
		        Utility.DebugLog(" ffffffffffffforming! ");

				// This branch is entered only when isChangeSceneOpenForm is true, so the Forming
				// singleton's Open is the call that runs here.
				if(isChangeSceneOpenForm){
					(Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler).Open(false,this,RequestBuildingList);
				}
				else
				{
					DlgManagerOwner.OpenDialog(linkedDialogs[(int)EFunction.eFunc_Forming], 0, null);
				}

		    }
		
		    else if ((int)context == (int)EFunction.eFunc_Gift)
		    {
				(Singlton.getInstance("NvRewardGetListener") as NvRewardGetListener).Reset();
		    }

		    else if ((int)context == (int)EFunction.eFunc_Event)
		    { //---Open Activities list
                if (m_ActMoniter != null)
                {
                    m_ActMoniter.OpenActsDlg();
                }
		    }

		    else if ((int)context == (int)EFunction.eFunc_Boss)
		    {

		        Utility.DebugLog("  eFunc_Boss! ");
		        ((SceneManager)Singlton.getInstance("SceneManager")).ChangeScene("Scene_RaidBoss",null,true);
		
		    }
			
			else if ((int)context == (int)EFunction.eFunc_Sign)//--- signin
			{
				(Singlton.getInstance("NvSignListener") as NvSignListener).Open();
		    }
			
			else if ((int)context == (int)EFunction.eFunc_Unite)//--- Union
			{
				(Singlton.getInstance("NvUnion") as NvUnion).Open();
			}

		    else if ((int)context == (int)EFunction.eFunc_Help)
		    { //---Open How To Play
				HelpSystem Help = (Singlton.getInstance("HelpSystem") as HelpSystem);
				Help.isHunter = false;
				Help.Open();
		    }
		    else if ((int)context == (int)EFunction.eFunc_Message)
		    { //---Open chat
		        ChatSystem cs = (Singlton.getInstance("ChatSystem") as ChatSystem);
				cs.Open(ChatSystem.CHATTYPE.TYPE_WORLD);
	    	}
			else if ((int)context == (int)EFunction.eFunc_Equipment)
			{ //---GO TO EQUIPMENT SCENE
			
				(Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Equipment", null, true);
			}
			else if ((int)context == (int)EFunction.eFunc_Ninjutsu)
			{ //---GO TO NINJUTU SCENE
			
				(Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Ninjutsu", null, true);
			}
			else if ((int)context == (int)EFunction.eFunc_Item)
			{ //---GO TO ITEM SCENE
			
				(Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Item", null, true);
			}				
			else if (DlgManagerOwner != null)
			{
				// Fallback for buttons without a dedicated branch, such as Sign's neighbours in
				// the enum that have no case. It opens the linked dialog and tracks it like the
				// Mission branch.
				DlgManagerOwner.OpenDialog(linkedDialogs[(int)context], 0, delegate(NvUIDialogBase dlg)
				{
					m_CurrentDlg = dlg;
				});
			}
    	}
	}
	
	///建築物の状態のリクエスト。
	private void RequestBuildingList()
	{
		m_ConstructionController.m_ConstructionView.RequestBuildList();
	}
	
	private void OnNoticeDlgSceneLoaded(string sceneName)
	{
	}

	/// <summary>
	/// Rewinds "message_active" to time 0 and samples it before stopping, so the chat button shows
	/// the clip's first pose instead of freezing mid-animation.
	/// </summary>
	public void StopMessageAnim(){
		
		Animation anim = m_btnFunctionGroup[(int)EFunction.eFunc_Message].gameObject.animation;
		
			if(anim != null)
			{
				anim["message_active"].time = 0.0f;
				anim.Sample();
				anim.Stop();
			}
	}
	
    /// <summary>
    /// Waits for the construction view and its quest list, then opens the mission dialog and closes
    /// the tutorial message. It clears m_questDlgTriggered at the end so enterQuestLog can start it
    /// again.
    /// </summary>
    IEnumerator OpenMainQuestDlg()
    {
		// One counter is shared by both waits, so the two loops together poll at most 500 times at
		// 0.1 s, about 50 seconds in total.
		int Watchdog=0;
        NvConstructionController controller = NvGlobalFunc.GetNvConstructionController();
        if (controller != null)
        {
            Utility.DebugLog("controller != null");

			NvConstructionView m_View = controller.findView("NvConstructionView")as NvConstructionView;
			while(m_View==null && Watchdog<500)
			{
				yield return new WaitForSeconds(0.1f);
				m_View = controller.findView("NvConstructionView")as NvConstructionView;
				Watchdog++;
			}
			Utility.DebugLog("m_View!=null ");
			while(!m_View.IsGetQuestList() && Watchdog<500)
			{
				yield return new WaitForSeconds(0.1f);
				Watchdog++;
			}
			Utility.DebugLog("m_View.GetCurAcceptQuestList()!=null ");
			// Reaching 500 means a wait timed out, and the dialog is not opened.
			if(Watchdog<500)
			{
				if(DlgManagerOwner != null)
				{
					DlgManagerOwner.OpenDialog(linkedDialogs[(int)EFunction.eFunc_Mission],0, null);
				}
			}
			else
			{
				Utility.DebugLog("Check it!!");
			}
			
				if(mTutorial!=null){mTutorial.TutorialCloseMsg();}
        }
        
        m_questDlgTriggered = false;
    }

    /// <summary>
    /// Starts OpenMainQuestDlg unless one is already running. StartCoroutine by name requires the
    /// method name to stay as it is.
    /// </summary>
    public void enterQuestLog()
    {
        if ( !m_questDlgTriggered )
        {
            m_questDlgTriggered = true;
            StartCoroutine("OpenMainQuestDlg");
        }
    }

	/// <summary>
	/// Shows minutes until the next PVP energy point, only while energy is below the maximum, and
	/// hides the label once energy is full.
	/// </summary>
	private void UpdatePVPEnergyCounter()
	{
		if(m_Player.CostSettings==null)
			return;
		// Nothing is shown until CostSettings is loaded.
		if(m_Player.energy_pvp<m_Player.CostSettings.max_energy_pvp)
		{
			if(m_PVPEnergyCounter!=null)
			{
				// 回復時間を表示するフラグ
				m_PVPEnergyCounter.setVisible(m_Player.PvpLeftTime >= 0);
				
				// Treats PvpLeftTime as seconds. For example, 125 gives 2.08 minutes, shown as 3,
				// and 30 gives 0.5, clamped up to 1. The upper clamp is recover_interval_pvp.
				float  tempMin=(float) m_Player.PvpLeftTime /60;
				
				tempMin=Mathf.Clamp(tempMin,1f,(float)m_Player.CostSettings.recover_interval_pvp);
				

				string tempStr = string.Format("{0} {1}",Mathf.CeilToInt(tempMin),(Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Minutes"));
				m_PVPEnergyCounter.text=tempStr;
			}
		}
		else if(m_PVPEnergyCounter!=null && m_PVPEnergyCounter.visible == true)
		{
			m_PVPEnergyCounter.setVisible(false);
		}
	}
	/// <summary>
	/// Same as UpdatePVPEnergyCounter, using the PVE energy, PveLeftTime and the PVE settings.
	/// </summary>
	private void UpdatePVEEnergyCounter()
	{
		if(m_Player.CostSettings==null)
			return;
		if(m_Player.energy<m_Player.CostSettings.max_energy_pve)
		{
			if(m_PVEEnergyCounter!=null)
			{
				// 回復時間を表示するフラグ
				m_PVEEnergyCounter.setVisible(m_Player.PveLeftTime >= 0);
				
				float  tempMin=(float) m_Player.PveLeftTime /60;
				
				tempMin=Mathf.Clamp(tempMin,1f,(float)m_Player.CostSettings.recover_interval_pve);
				

				string tempStr = string.Format("{0} {1}",Mathf.CeilToInt(tempMin),(Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Minutes"));
				m_PVEEnergyCounter.text=tempStr;
			}
		}
		else if(m_PVEEnergyCounter!=null && m_PVEEnergyCounter.visible == true)
		{
			m_PVEEnergyCounter.setVisible(false);
		}
	}	

	/// <summary>
	/// Drives the HUD while the dialog runs. It advances the click cooldown, rechecks level gating,
	/// redraws the refill timers, syncs cached values against the player, starts the level-up bar
	/// animation and refreshes the gift badge from PlayerPrefs.
	/// </summary>
	protected override void lazyUpdateImpl()
	{
		if(mPause)
			return;
		// クールダウンチェック
		if( m_Cooldown ){
			
			// With the 0.1 threshold and about 0.016 s per frame, the flag clears on the seventh
			// call that adds a frame delta.
			m_CooldownTicks+=Time.deltaTime;
			if(m_CooldownTicks>m_CooldownThreshold)
			{
				m_Cooldown=false;
			}
		}		
		if(m_Player!=null)
		{
			PlayerLevelChk();
	        UpdatePVEEnergyCounter();
			UpdatePVPEnergyCounter();
			
			// Each value is redrawn only when it differs from the cached field, which SetEnergy
			// and the others update.
			if(m_CurrentEnergy != m_Player.energy)
			{
				SetEnergy(m_Player.energy);
			}
			if(m_CurrentMCoin != m_Player.mCoin)
			{
				SetMCoin(m_Player.mCoin);				
			}				
			if(m_CurrentMoney != m_Player.money)
			{
				SetMoney(m_Player.money);				
			}			
	        // Level up animation
	        if (!mExpAnimation && m_CurrentLevel != m_Player.level)
	        {
	            // The change from 0 only fills in the level without animating. A real change
	            // resets experience to 0 and plays the bar fill-and-reset animation.
	            bool isLevelUp = m_CurrentLevel != 0;
	            m_CurrentLevel = m_Player.level;
	            m_lblLevel.SetNum(m_CurrentLevel, false);
	            if (isLevelUp)
	            {
	                newExp = 0;
	                m_Player.exp = 0;
	                StartLevelUpExpAnimation();
	            }
	        }
			if(m_CurrentPVPEnergry != m_Player.energy_pvp)
			{
				SetPVPEnergry(m_Player.energy_pvp);				
			}						
			// The bar is not synced while an experience animation runs, so the tween is not
			// overwritten mid-way.
			if (!mExpAnimation && m_CurrentExp!=CalcExpPercent())
			{
			    m_CurrentExp = CalcExpPercent();
			    m_ExpPB.Value = m_CurrentExp;
			}

            // Another part of the game writes the gift count to this key. Polling it here makes
            // the badge follow changes.
            if (PlayerPrefs.GetInt("NV_REWARD_NUM") != m_RewardNumber)
            {
                m_RewardNumber = PlayerPrefs.GetInt("NV_REWARD_NUM");
                InitRewardNum();
            }
		}

	}
	
	/// <summary>
	/// Experience progress through the current level, as a whole percent truncated toward zero. For
	/// example, min_exp 200, max_exp 600 and exp 350 give 150 / 400 * 100 = 37.
	/// </summary>
	int CalcExpPercent()
	{
        return (int)((float)(m_Player.exp - m_Player.min_exp) / (float)(m_Player.max_exp - m_Player.min_exp) * (float)100);
	}
    /// <summary>
    /// True while an iTween experience animation runs. It pauses level and experience syncing in
    /// lazyUpdateImpl.
    /// </summary>
    private bool mExpAnimation = false;
    /// <summary>
    /// Bar value the second level-up step tweens to. lazyUpdateImpl sets it to 0 before starting.
    /// </summary>
    int newExp;
	
    /// <summary>
    /// Step one of the level-up animation fills the bar from its current value to the maximum over
    /// 0.5 s. iTween calls UpdateExp and OnUpdateExpStep1Done by name.
    /// </summary>
    private void StartLevelUpExpAnimation()
    {
		mExpAnimation = true;		
		
        iTween.ValueTo(gameObject,
                      iTween.Hash(
							     	"from",m_CurrentExp ,
							    	"to",m_ExpPB.MaxValue,
							    	"time",0.5f,
								 	"easetype", iTween.EaseType.linear,
							    	"onupdate","UpdateExp",
							    	"oncompletetarget", gameObject,
								 	"oncomplete","OnUpdateExpStep1Done"));
    }
    /// <summary>
    /// Tweens the bar from its displayed value to m_CurrentExp over 0.5 s, ending in
    /// OnUpdateExpStep2Done.
    /// </summary>
    private void StartExpAnimation()
    {
		mExpAnimation = true;		
		
        iTween.ValueTo(gameObject,
                      iTween.Hash(
									"from",m_ExpPB.Value ,
							    	"to",m_CurrentExp,
							    	"time",0.5f,
								 	"easetype", iTween.EaseType.linear,
							    	"onupdate","UpdateExp",
							    	"oncompletetarget", gameObject,
								 	"oncomplete","OnUpdateExpStep2Done"));
	}
    /// <summary>
    /// iTween onupdate target. It receives the tweened float and writes it to the bar.
    /// </summary>
    private void UpdateExp(float val)
    {
        if (m_ExpPB != null)
        {
            m_ExpPB.Value = val;
        }
    }
	/// <summary>
	/// Step two of the level-up animation empties the bar and tweens it from 0 to newExp, then ends
	/// the animation in OnUpdateExpStep2Done.
	/// </summary>
	private void OnUpdateExpStep1Done()
	{
		m_CurrentExp = newExp;
		m_ExpPB.Value = 0;
		iTween.ValueTo(gameObject,
              iTween.Hash(
					     	"from",0 ,
					    	"to",newExp,
					    	"time",0.5f,
						 	"easetype", iTween.EaseType.linear,
					    	"onupdate","UpdateExp",
					    	"oncompletetarget", gameObject,
						 	"oncomplete","OnUpdateExpStep2Done"));
	}	
	/// <summary>
	/// Clears the animation flag so lazyUpdateImpl resumes syncing the level and experience.
	/// </summary>
	private void OnUpdateExpStep2Done()
	{
		mExpAnimation = false;
	}	
	/// <summary>
	/// SetMoney and the setters below update the cached value only when the widget exists.
	/// Otherwise the field keeps its old value, and lazyUpdateImpl tries again on the next call.
	/// </summary>
	private void SetMoney(int money)
	{
        if (m_Money != null)
        {
            m_CurrentMoney = money;
            m_Money.SetNum(money, false);
        }
	}
    private void SetMCoin(int mCoin)
    {
        if (m_MCoin != null)
        {
			m_CurrentMCoin = mCoin;
            m_MCoin.SetNum(mCoin, false);
        }
    }
	private void SetEnergy(int energy)
	{
        if (m_Energy != null)
        {
	   		m_CurrentEnergy = energy;
            m_Energy.SetNum(energy, false);
        }
		
	}
	private void SetPVPEnergry(int energy)
	{
        if (m_PVPEnergry != null)
        {
			m_CurrentPVPEnergry = energy;
            m_PVPEnergry.SetNum(energy, false);
        }
	}

    /// <summary>
    /// Caches the ChargeSceneController once a scene named "ChargeScene" finishes loading.
    /// </summary>
    private void OnSceneLoaded(string name)
    {
        if (name == "ChargeScene")
        {
            m_ChargeSceneCtrl = FindObjectOfType(typeof(ChargeSceneController)) as ChargeSceneController;
        }
    }
	/// <summary>
	/// Maps a string key to its scene, dialog or popup action. Unknown keys do nothing except close
	/// the tutorial message, and nothing runs when DlgManagerOwner is null.
	/// </summary>
	private void PressMenuButton (string BtnName)
	{
		string[] UINeededAtlases = null;
		if (DlgManagerOwner != null){
			switch(BtnName)
			{
			case "item":				
					(Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Item", null, true);
				break;						
			case "equip":				
					(Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Equipment", null, true);

				break;
			case "forming":
				DlgManagerOwner.OpenDialog(linkedDialogs[(int)EFunction.eFunc_Forming], 0, null);
				break;
			case "craft":
				(Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Ninjutsu", null, true);
				break;
			case "arena":
					(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, true);
					((SceneManager)Singlton.getInstance("SceneManager")).AddScene("Scene_DailyChallenge", delegate(string scenename)
					    {
					        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

					        TreasureHuntTab treasureHuntTab =FindObjectOfType(typeof(TreasureHuntTab)) as TreasureHuntTab;
					        treasureHuntTab.m_IsAddSceneOpenType = true;
					    }, true);
				break;
			
			// bottom menu funcs
			
			case "menu":
				(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
				PopupMenu();
				break;
				
			case "friend":
				(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
				(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("FriendsScene", null, true);
				break;
				
			case "world":
				(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
				(Singlton.getInstance("MapSceneSingltonControler") as MapSceneSingltonControler).Open(false, null);
				break;
			}
			
			// Runs after every key, including ones no case matched.
			if(mTutorial!=null){mTutorial.TutorialCloseMsg();}
		}
	}
	
	/// <summary>
	/// Shows the friend count on the Friend button, capped to 1..99, so 150 shows as "99". A count
	/// below 1 clears the caption, and PopupMenu then hides the badge.
	/// </summary>
	public void SetFriendNum (int num)
	{
	    if (num >= 1)
        {
            // The badge is shown only if the button's object is active. m_FriendNumImageVisible
            // records a pending count either way.
            m_btnFunctionGroup[(int)EFunction.eFunc_Friend].caption = Mathf.Clamp(num, 1, 99).ToString();
            if (m_btnFunctionGroup[(int)EFunction.eFunc_Friend].gameObject.active)
            {
                m_ImgFriendNum.setVisible(true);
                m_FriendNumImageVisible=true;
            }
            else
            {
                m_FriendNumImageVisible=true;
            }
        }
		else
		{
            m_btnFunctionGroup[(int)EFunction.eFunc_Friend].caption = string.Empty;
            if (m_btnFunctionGroup[(int)EFunction.eFunc_Friend].gameObject.active)
            {
                m_FriendNumImageVisible = false;
            }
            else
            {
                m_FriendNumImageVisible = false;
            }
        }
	}

	/// <summary>
	/// A count of 1 or more is shown capped at 99 with its badge. 0 or less clears the caption and
	/// hides the badge.
	/// </summary>
	public void SetTaskNum (int num)
	{
		if (num >= 1)
        {
            m_btnFunctionGroup[(int)EFunction.eFunc_Mission].caption = Mathf.Clamp(num, 1, 99).ToString();
            m_ImgTaskNum.setVisible(true);
        }
		else
		{
            m_btnFunctionGroup[(int)EFunction.eFunc_Mission].caption = string.Empty;
            m_ImgTaskNum.setVisible(false);
        }
	}
	/// <summary>
	/// The argument must be a boxed int. A count of 1 or more plays "message_active" on the chat
	/// button, and anything else rewinds and stops it like StopMessageAnim.
	/// </summary>
	public void SetChatFlag(object _num)
	{
		int num = (int)_num;
        if (num >= 1)
        {	
		  GameObject obj = m_btnFunctionGroup[(int)EFunction.eFunc_Message].gameObject;
		  Animation anim = obj.animation;
		
			if(anim != null)
			{
				anim.Play("message_active");
			}
        }
		else
		{
		  GameObject obj = m_btnFunctionGroup[(int)EFunction.eFunc_Message].gameObject;
		  Animation anim = obj.animation;
		
			if(anim != null)
			{
				anim["message_active"].time = 0.0f;
				anim.Sample();
				anim.Stop();
			}
        }
	}

    /// <summary>
    /// Reads the event count from the player's building proxy and shows it on the Event badge,
    /// capped at 99. Any missing link in the chain counts as 0, which hides the badge.
    /// </summary>
    public void ApplyEventNum()
    {
		int tempEventNum = 0 ;
		
		if(m_Player == null) return ;
		
		NvProxy tempFunc = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_Building);
		if(tempFunc != null)
		{
            NvPlayerBuildingProxy tempFuncBuild = tempFunc as NvPlayerBuildingProxy;
			if(tempFuncBuild != null)
			{
				NvPlayerBuildingProxy.NvMainMenuStateAndNumInfo tempInfo = tempFuncBuild.GetMainMenuStateAndNum();
				
				if(tempInfo != null)
				{
					tempEventNum =tempInfo.m_EventNum;
                }
            }
        }	
		
	    if (tempEventNum >= 1)
	    {
	        m_btnFunctionGroup[(int)EFunction.eFunc_Event].caption = Mathf.Clamp(tempEventNum, 1, 99).ToString();
	        m_ImgEventNum.setVisible(true);
	    }
	    else
	    {
	        m_btnFunctionGroup[(int)EFunction.eFunc_Event].caption = string.Empty;
	        m_ImgEventNum.setVisible(false);
	    }
	}

	/// <summary>
	/// Reads the raid boss state from the building proxy, switches the boss button's sprite
	/// animation to match, then sets the button's enabled state from the level limit.
	/// </summary>
	public void ApplyRaidBossState()
	{
		bool tempBossState = false;
		if(m_Player == null){return ;}
		
		NvProxy tempFunc = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_Building);
		if(tempFunc != null){
			NvPlayerBuildingProxy tempFuncBuild = tempFunc as NvPlayerBuildingProxy;
			if(tempFuncBuild != null){
				NvPlayerBuildingProxy.NvMainMenuStateAndNumInfo tempInfo   = tempFuncBuild.GetMainMenuStateAndNum();
				
				if(tempInfo != null){
					tempBossState = tempInfo.m_RaidBossState;
					// The effect is applied only when the state info is available. Otherwise the
					// sprite keeps its current look.
					ActiveBossBtnEffect(tempBossState);
				}
			}
		}
		m_btnFunctionGroup[(int)EFunction.eFunc_Boss].setEnable( (tempBossState==true) && (!(m_Player.level<RAID_BOSS_LEVEL))  );
		m_btnFunctionGroup[(int)EFunction.eFunc_Boss].setEnable(!(m_Player.level<RAID_BOSS_LEVEL) );
	}
	/// <summary>
	/// Active mode animates the boss sprite at 5 frames per second through sprites named with the
	/// prefix "boss_". Inactive mode shows the static "boss" sprite.
	/// </summary>
	private void ActiveBossBtnEffect(bool bActive)
	{
		UISprite spr = m_btnFunctionGroup[(int)EFunction.eFunc_Boss].GetComponentInChildren<UISprite>();
		if(spr != null){
			UISpriteAnimation anim = NvGlobalFunc.GetComponentInst<UISpriteAnimation>(spr.gameObject);
			if(bActive){
				anim.framesPerSecond = 5;
				anim.namePrefix = "boss_";
				anim.enabled = true;
			}
			else{
				spr.spriteName = "boss";
				anim.enabled = false;
			}
		}
	}
	/// <summary>
	/// Reads the stored gift count, or stores the current one if the key is missing, then shows it.
	/// On a first run, lazyUpdateImpl reads the missing key as 0, so this stores 0 and hides the
	/// badge.
	/// </summary>
	private void InitRewardNum()
	{

        if (PlayerPrefs.HasKey("NV_REWARD_NUM"))
        {
            m_RewardNumber = PlayerPrefs.GetInt("NV_REWARD_NUM");
        }
        else
        {
            PlayerPrefs.SetInt("NV_REWARD_NUM", m_RewardNumber);
            PlayerPrefs.Save();
        }
        SetGiftNum(m_RewardNumber);
	}
    /// <summary>
    /// 1 or more shows the count capped at 99. -1 shows "N" with the badge. 0 clears the caption
    /// and hides the badge. Other negative values leave the badge as it was.
    /// </summary>
    public void SetGiftNum(int num)
    {
        if (num >= 1)
        {
            m_btnFunctionGroup[(int)EFunction.eFunc_Gift].caption = Mathf.Clamp(num, 1, 99).ToString();
            m_ImgGiftNum.setVisible(true);
        }
		else if( num==-1)
		{
            m_btnFunctionGroup[(int)EFunction.eFunc_Gift].caption = "N" ;
            m_ImgGiftNum.setVisible(true);		
		}
		else if( num==0)
		{
            m_btnFunctionGroup[(int)EFunction.eFunc_Gift].caption = string.Empty;
            m_ImgGiftNum.setVisible(false);
		}
    }
	
	/// <summary>
	/// Sets the portrait sprite by name. The sprite must exist in the portrait image's atlas.
	/// </summary>
	public void SetProtrait (string portraitName)
	{
		m_Protrait.spriteName = portraitName;
	}
	
	
	/// <summary>
	/// Unsubscribes from level-up completion, balancing the subscription made in OnDlgCreate.
	/// </summary>
	protected override void OnDlgClose()
	{
		base.OnDlgClose();
		
		mPlayerMgr.eventLevelupFinish -= OnLevelUp;
	}
	//チュートリアルボタンを見えるようにする。
	private void OnLevelUp(object Sender,EventArgs e)
	{
		// Fires on the player manager's eventLevelupFinish. It does nothing without an active
		// tutorial.
		if(mTutorial!=null){mTutorial.TutorialEnableBtn();}
	}
	
	/// <summary>
	/// Forces PlayerLevelChk to redo its unlocking on the next lazyUpdateImpl call.
	/// </summary>
	public void SetLevelDirty()
	{
		isPlayerLevelUpdated = false;
	}

	/// <summary>
	/// Runs once per dirty flag after the level is known. During a tutorial below the tutorial end
	/// level it disables every gated button, then re-enables them by level: Item at 2, Ninjutsu at
	/// 3, Forming at 5, Equipment at 8, Arena at 10, Unite and Shop at 11, and RankUp at 15.
	/// </summary>
	private void PlayerLevelChk()
	{
		if(m_Player.level==0){return;}
		if (m_Player.level != 0 &&  !isPlayerLevelUpdated)
		{
			isPlayerLevelUpdated =true;

            // For example, level 6 during a tutorial ends with Item, Ninjutsu and Forming enabled,
            // and Equipment, Arena, Unite, Shop and RankUp disabled.
            if (mTutorial != null && m_Player.level < NvTutorialManager.mTutorialEndLevel)
            {
                m_btnFunctionGroup[(int)EFunction.eFunc_Equipment].setEnable(false);
                m_btnFunctionGroup[(int)EFunction.eFunc_Ninjutsu].setEnable(false);
                m_btnFunctionGroup[(int)EFunction.eFunc_Forming].setEnable(false);
                m_btnFunctionGroup[(int)EFunction.eFunc_Arena].setEnable(false);
                m_btnFunctionGroup[(int)EFunction.eFunc_Item].setEnable(false);		
				m_btnFunctionGroup[(int)EFunction.eFunc_Boss].setEnable(false);//パチ表示吸収用に追加
				m_btnFunctionGroup[(int)EFunction.eFunc_Unite].setEnable(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Shop].setEnable(false);
            }
			// Enabling only when currently disabled avoids calling setEnable again on a button
			// that is already enabled.
			if (m_Player.level >= 8)
			{
				if(!m_btnFunctionGroup[(int)EFunction.eFunc_Equipment].enable)
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Equipment].setEnable(true);					
				}				
			}
			if (m_Player.level >= 3)
			{
				if(!m_btnFunctionGroup[(int)EFunction.eFunc_Ninjutsu].enable)
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Ninjutsu].setEnable(true);					
				}				
			}
			if (m_Player.level >= 5)
			{
				if(!m_btnFunctionGroup[(int)EFunction.eFunc_Forming].enable)
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Forming].setEnable(true);					
				}				
			}
			if (m_Player.level >= 10)
			{
				if(!m_btnFunctionGroup[(int)EFunction.eFunc_Arena].enable)
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Arena].setEnable(true);					
				}				
			}
			if (m_Player.level >= 2)
			{
				if(!m_btnFunctionGroup[(int)EFunction.eFunc_Item].enable)
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Item].setEnable(true);					
				}				
			}
			if (m_Player.level >= 11)
			{
				m_btnFunctionGroup[(int)EFunction.eFunc_Unite].setEnable(true);
				m_btnFunctionGroup[(int)EFunction.eFunc_Shop].setEnable(true);//ショップ開放レベル
			}
			// RankUp is the only button this method actively disables below its level even without
			// a tutorial.
			if(m_Player.level >= 15)
			{
				if(!m_btnFunctionGroup[(int)EFunction.eFunc_RankUp].enable)
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_RankUp].setEnable(true);
				}
			}
			else {
				m_btnFunctionGroup[(int)EFunction.eFunc_RankUp].setEnable(false);
			}
			// Runs last so the boss button reflects the current level after the tutorial's blanket
			// disable.
			ApplyRaidBossState();
		}
	}

	/// <summary>
	/// Click handler for the bottom group toggle. It plays the click sound before toggling.
	/// </summary>
	private void OnShiftDownGroup()
	{
		((NvSoundController)Singlton.getInstance("NvSoundController")).PlaySe("se_click");
		
		OnShiftDownGroupInternal();
	}
	/// <summary>
	/// Toggles the bottom group's animation. Closing plays the clip backwards from its current
	/// time, and opening activates the object and plays forward. OnDownGroupTweenFinish is
	/// scheduled for the remaining playback time.
	/// </summary>
	private void OnShiftDownGroupInternal()
	{
		string clipName;
		if(!!downGroupAni && !!downGroupAni.clip)
		{
			clipName = downGroupAni.clip.name;
			AnimationState state = downGroupAni[clipName];

			if(bDownGroupOpened)
			{
				// ClampForever keeps the state at its edge, so time does not wrap before the
				// finish check reads it.
				state.wrapMode = WrapMode.ClampForever;
				state.time = Mathf.Min(state.time,state.length);
				state.speed = -1f;
				downGroupAni.Play();
				
				// speed is -1, so the delay equals state.time. For example, closing a 0.5 s clip
				// that is fully open schedules the check after 0.5 s.
				Invoke("OnDownGroupTweenFinish",state.speed * state.time *(-1f));
			}
			else
			{
				downGroupAni.gameObject.SetActive(true);
				state.time = Mathf.Max(state.time,0f);
				state.speed = 1f;
				downGroupAni.Play();
				
				// The delay is the part of the clip still to play. For example, a 0.5 s clip at
				// time 0.2 schedules the check after 0.3 s.
				Invoke("OnDownGroupTweenFinish",state.speed * (state.length - state.time));
			}
		}
		// Flips even without an animation or clip, so the flag always reflects the requested
		// direction.
		bDownGroupOpened = !bDownGroupOpened;

	}

	/// <summary>
	/// Checks where the clip ended. Open at 90% or more schedules AutoClose after
	/// DOWNGROUP_AUTO_TIME. Closed below 10% deactivates the group's object.
	/// </summary>
	private void OnDownGroupTweenFinish()
	{
		if(downGroupAni == null || downGroupAni.clip == null){return ;}
		
		float range = downGroupAni[downGroupAni.clip.name].time / downGroupAni[downGroupAni.clip.name].length;
		if(
			bDownGroupOpened &&
			range >= 0.9
		  )
		{
			// Each finished open records its time, so AutoClose calls scheduled by earlier opens
			// can tell they are stale.
			lastOpenTime = Time.realtimeSinceStartup;
			Invoke("AutoClose",DOWNGROUP_AUTO_TIME);
		}

		if(
			!bDownGroupOpened &&
			range < 0.1f
		  )
		{
			downGroupAni.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Closes the group only if more than 2 s have passed since the last open finished. For
	/// example, an open at t = 10 schedules a close at 13, and a reopen finishing at 12 makes the
	/// 13 call do nothing while the 15 call closes.
	/// </summary>
	private void AutoClose()
	{
		if(bDownGroupOpened)
		{
			if(
				Time.realtimeSinceStartup - lastOpenTime > DOWNGROUP_AUTO_TIME - 1f
          	){
				OnShiftDownGroupInternal();
			}
		}
	}

	/// <summary>
	/// Set at the end of OnDlgInit, once the badges and boss state are applied.
	/// </summary>
	public bool isInited = false;
	
	/// <summary>
	/// Unity calls this with false when the app resumes, and any running tutorial then closes all
	/// its windows.
	/// </summary>
	private void OnApplicationPause(bool bPause)
	{
		if(!bPause && mTutorial!=null)
		{
			mTutorial.CloseAll();
		}
	}
}
