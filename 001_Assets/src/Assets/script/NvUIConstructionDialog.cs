/*
 * Runs a building dialog as a small state machine. Opening it registers for building network
 * replies and then does one of two things: it requests the building's details when m_BuildingLoc
 * is not -1, or it goes straight to building the quest view. lazyUpdateImpl acts on Status on each
 * pass. Its one-shot setup steps (init, initCons, initDestroy, initUpgrade, initGather) show one
 * frame, hide the others and move Status on. Button handlers either change Status or send requests
 * through NvPlayerBuildingProxy, and OnPlayerDataOk handles the replies. Accepting or finishing a
 * quest fades the chosen label out and sends the request only when that tween ends. On close,
 * m_isEnterOtherScene decides whether the building id opens another scene or view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvUIConstructionDialog : NvUIDialogBase, IPlayerDataListener
{
	/// <summary>
	/// Duration in seconds given to every TweenAlphas in this dialog: the quest label fade-in on
	/// open, and the fade-out before an accept or finish request.
	/// </summary>
	private static float m_QuestRefreshTime = 0.2f;
	
    /// <summary>
    /// States dispatched by lazyUpdateImpl. Each *_INIT state runs its setup once and switches to
    /// its resting partner: CONS_INIT and CONS_DETAIL go to CONS, DESTROY_INIT to DESTROY,
    /// UPGRADE_INIT to UPGRADE and GATHER_INIT to GATHER. STAT_INIT is the exception: it stays put
    /// until the detail reply sets STAT_CONS_INIT.
    /// </summary>
    public enum CD_STAT
    {
        STAT_NULL               = 0,
        STAT_INIT               = 1,
        STAT_CONS_INIT          = 2,
        /// <summary>
        /// Set while quest labels fade in. lazyUpdateImpl has no case for it, so nothing runs until
        /// CreateFadeEnd sees the last tween end and sets STAT_CONS.
        /// </summary>
        STAT_QUEST_FADING       = 3,
        STAT_CONS               = 4,
        STAT_CONS_DETAIL        = 5,
        STAT_DESTROY_INIT       = 6,
        STAT_DESTROY            = 7,
        STAT_UPGRADE_INIT       = 8,
        STAT_UPGRADE            = 9,
        STAT_GATHER_INIT        = 10,
        STAT_GATHER             = 11,
		/// <summary>
		/// Parking state after accept or finish. OnAcceptQuest and OnFinishQuest act only in
		/// STAT_CONS, so repeated presses do nothing until Status is set again, for example by
		/// Apply.
		/// </summary>
		STAT_WAITING			= 12
    }

    /// <summary>
    /// Current dialog state. Changing it does no work at once; the new state takes effect on the
    /// next lazyUpdateImpl pass.
    /// </summary>
    CD_STAT m_Stat = CD_STAT.STAT_NULL;
    public CD_STAT Status
    {
        get { return m_Stat; }
        set
        {
            if (m_Stat != value)
            {
                m_Stat = value;
            }
        }
    }
    // coming from which building
    public int m_BuildingId;
    /// <summary>
    /// A value of -1 means the dialog was opened for a building id with no placed location, as
    /// OpenSpecConsturctionDialog does. In that case there are no proxies, no listeners and no
    /// detail request, and the gather, upgrade and destroy buttons are hidden. Otherwise this value
    /// is sent with m_BuildingId in the detail request.
    /// </summary>
    public int m_BuildingLoc;

    public bool      m_isConstructionMode = true;    // construction? or peak?
    public NvConstructionView    m_ConstructionView;
    
    /// <summary>
    /// Building contents used by every placed-building path: names, level, removable flag, rewards,
    /// resources, and the id and location sent in upgrade, sell and harvest requests. The
    /// BLDG_DETAIL reply replaces the whole object and the BLDG_HARVEST reply replaces its building
    /// part.
    /// </summary>
    public MsgConstructionContents m_OfflineTestData;

    /// <summary>
    /// Set by OnEnterNextScene and cleared by QuitWithoutSE. OnDlgEndEffect reads it after the
    /// close effect to decide whether to open the building's target.
    /// </summary>
    public bool                     m_isEnterOtherScene;
    /// <summary>
    /// Quest group fetched from m_ConstructionView in every initCons. m_CurrentQuestNo indexes both
    /// its m_CurrentQuests and m_QuestList, in the range 0 to 2.
    /// </summary>
    private NvConstructionQuestGroup m_CurrentQuest;
    private int             m_CurrentQuestNo;
    /// <summary>
    /// Fade-in tweens started in STAT_CONS_INIT that have not finished yet; CreateFadeEnd removes
    /// each one as it completes.
    /// </summary>
    private List<UITweener>  m_FadeList = new List<UITweener>();
    /// <summary>
    /// init() runs on every pass while Status stays STAT_INIT, so this flag limits the detail
    /// request to one per opening. OnDlgBeginEffect resets it.
    /// </summary>
    private bool            m_RequestDone;
    public NvUIConstructionSceneManager m_UIConstructionController;
	
	/// <summary>
	/// Charge controller cached for the harvest speed-up panel. initGather clears it, and
	/// ShowBuyHarvestCD or its coroutine fills it.
	/// </summary>
	private ChargeSceneController			m_ChargeScenCtrl;
	
    /// <summary>
    /// The proxies are set only in OnDlgBeginEffect and only when m_BuildingLoc is not -1. The
    /// paths that use them are reachable only for placed buildings, because m_CanGather and
    /// m_CanUpgrade are false otherwise.
    /// </summary>
    private NvPlayer												m_Player;
    private NvPlayerBuildingProxy 			m_ReqProxy;
    private NvPlayerDataXChange 			m_DataChangeProxy;
	// portrait
	public CommonUITexture m_Portrait;
	// dialog content
	public UILabel m_DialogContents;
	public UILabel m_ConstructionName;
	// quest panel
	public bool m_CanGather;
	public bool m_CanUpgrade;
	// quest buttons
	public GameObject m_FinishQuestBtn;
	public GameObject m_QuestConfirmBtn;
	
	// upgrade details
	public GameObject m_UpgradeFrame;
	
	public UISprite m_GoldSprite;
	public UILabel m_GoldTxtLbl;
	public UILabel m_GoldValue;
	public UILabel m_LevelTextLbl;
	public UILabel m_LevelValue;
	public UISprite m_MaturitySprite;
	public UILabel m_MaturityTextLbl;
	public UILabel m_MaturityValue;
	public UILabel m_NextLevelValue;
	public UILabel m_OtherBldgTextLbl;
	public UILabel m_OtherBdlgValue;
	public UILabel m_ReqMetTextLbl;
	public UISprite m_ReqMetSprite1;
	public UILabel m_ReqMet1;
	public UISprite m_ReqMetSprite2;
	public UILabel m_ReqMet2;

	public GameObject m_UpgradeConfirmBtn;
	public GameObject m_UpgradeCancelBtn;
	
	// destroy details
	public GameObject m_DestroyFrame;
	public UILabel m_DestroyConsName;
	public GameObject m_DestroyConfirmBtn;
	public GameObject m_DestroyCancelBtn;
	
	// gather recourses
	public GameObject m_GatherFrame;
	/// <summary>
	/// Created with four null entries so indices 0 to 3 exist. initGather writes exp, gold, mcoin
	/// and maturity to them in that order.
	/// </summary>
	public List<UILabel> m_GatherLabel = new List<UILabel>(new UILabel[4]);
	/// <summary>
	/// Material slots with two null entries at creation. initGather fills them in the enumeration
	/// order of the reward material list and hides every slot after the last one filled.
	/// </summary>
	public List<UIImageButton> m_GatherMets = new List<UIImageButton>(new UIImageButton[2]);
	
	/// <summary>
	/// Gather button latch. Once ChgGatherBtn has set the sprite and handler, this flag makes later
	/// calls leave the button alone until something resets it.
	/// </summary>
	public bool m_BtnChged = false;
	/// <summary>
	/// While true in STAT_CONS with gathering allowed, lazyUpdateImpl keeps calling
	/// ChgGatherBtnStatus so the countdown text refreshes. Switching the button to gather-now
	/// clears it, which stops the polling.
	/// </summary>
	public bool m_CanChg = false;

	/// <summary>
	/// Resource table from the last BLDG_HARVEST reply, keyed by material id and then a sub-key.
	/// initGather uses the res_filename of the "0" entry as the sprite name.
	/// </summary>
	public Dictionary<string, Dictionary<string, CommonRes> > m_GatherRes;
	public GameObject m_QuestFrame;
	public GameObject m_ConsBtns;
	public GameObject m_QuestBtns;
	public GameObject m_FinishQuestBtns;
	/// <summary>
	/// Three quest rows. Quest i is always shown in row i, and createQuest hides the rows past the
	/// group's quest count.
	/// </summary>
	public List<GameObject> m_QuestList = new List<GameObject>(new GameObject[3]);
	public UILabel m_GatherCntDwn;
	
	/// <summary>
	/// When true, STAT_CONS_INIT selects quest 0 and fades the labels in. When false, the building
	/// view opens with the labels still at the alpha 0 createQuest gave them, until a
	/// STAT_CONS_DETAIL pass sets them to 1.
	/// </summary>
	private bool m_InitIsShowQuest = true;
	
	public GameObject m_DestroyBtn;
	public GameObject m_UpgradeBtn;
	public GameObject m_GatherBtn;
	public GameObject m_EnterBtn;
	public UIImageButton m_ConsNameBtn;
	public UISprite m_SelectedBg;
	/// <summary>
	/// Recomputed in each initCons from the building id and the tutorial's QUEST button flag.
	/// </summary>
	public bool m_CanEnter;
	public QuestRewardFrame m_FlyingFrame;
	public QuestRewardFrame m_QuestRewardFrame;
	public NvLocalizationManager m_Localization;
	
	// Tutorial
	private NvTutorial mTutorial;
    // 按鍵位置
    public List<Transform> BtnTrs = new List<Transform>(new Transform[4]);
	
	/// <summary>
	/// Hidden on open and played by OnFinishQuest together with m_FlyingFrame.
	/// </summary>
	public FlyObjEft m_FlyObj;
		
    /// <summary>
    /// Only the open effect is handled. It hides every frame and button group, plays the building's
    /// opening sound and chooses the first state.
    /// </summary>
    protected override void OnDlgBeginEffect(NvUIDialogBase.EDialogEffect effect)
    {
        if (effect == EDialogEffect.eDE_OpenEffect)
        {
            PlayOpenSe();
            // Fetched on each open. Nearly every text set later goes through it, and a missing
            // manager is only logged here.
            m_Localization = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            if(m_Localization == null)
            {
                Utility.DebugLogError("Can Not Find Localization File!!");
            }
            
            // init display
            m_QuestFrame.SetActiveRecursively(false);
		    m_QuestBtns.SetActiveRecursively(false);
            m_DestroyFrame.SetActiveRecursively(false);
            m_UpgradeFrame.SetActiveRecursively(false);
            m_GatherFrame.SetActiveRecursively(false);
		    m_FlyObj.gameObject.SetActiveRecursively(false);
            // For a placed building, the listeners must be registered before STAT_INIT sends the
            // detail request, or its reply would not reach OnPlayerDataOk.
            if (m_BuildingLoc != -1)
            {
                m_Player                            = NvPlayerManager.getInstance().CurrentPlayer;
                m_ReqProxy                      = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy;
                m_DataChangeProxy         = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
                // Each command is registered on its own. OnDlgEndEffect removes listeners with
                // command 0u, and OnDestroy removes each command again by id.
                m_ReqProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_UPGRADE, this);
                m_ReqProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_SELL, this);
                m_ReqProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_HARVEST, this);
                m_ReqProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_DETAIL, this);
                Status = CD_STAT.STAT_INIT;
            }
            else
            {
                Status = CD_STAT.STAT_CONS_INIT;
            }
            // Cleared so that this opening sends its own detail request in init().
            m_RequestDone = false;
            
            // Captured once per opening. Several handlers instead ask the tutorial manager for the
            // current tutorial each time they run.
            mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
        }
    }

    /// <summary>
    /// Only the close effect is handled. It drops the proxy listeners for a placed building and
    /// then, if the close came from OnEnterNextScene, opens the target chosen by m_BuildingId.
    /// Unlisted ids open nothing.
    /// </summary>
    protected override void OnDlgEndEffect(EDialogEffect effect)
    {
        if (effect == EDialogEffect.eDE_CloseEffect)
        {
            if(m_BuildingLoc != -1)
            {
                m_ReqProxy.UnregisterPlayerDataListener(0u, this);
            }
            // 進入其他場景
            if (m_isEnterOtherScene)
            {
                NvUIDialogManager dm = (Singlton.getInstance("NvGameUISceneManager") as NvGameUISceneManager).findUIDialogManager("MainMenuUIRoot");
                // Some targets are level-gated: 600003 needs level 8, 600008 level 3, 600005 level
                // 5 and 600010 level 10. For example, a level 7 player leaving 600003 gets the
                // "CanNotEnterEquip" message box, and the return skips opening the scene.
                switch (m_BuildingId)
                {
                    case 600001:
					NvMainMenuSceneUIView mainmenu = dm.FindDialog("MainMenuSceneView") as NvMainMenuSceneUIView;
                    mainmenu.enterQuestLog();
                    break;
                    
                    case 600003:
                    if (NvPlayerManager.getInstance().CurrentPlayer.level < 8)
                    {
                        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(m_Localization.GetValue("CanNotEnterEquip"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);	
                        return;
                    }
                    (Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Equipment", null, true);
                    break;
                    
                    case 600008:
                    if (NvPlayerManager.getInstance().CurrentPlayer.level < 3)
                    {
                        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(m_Localization.GetValue("CanNotEnterNinjutsu"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);	
                        return;
                    }
                    (Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Ninjutsu", null, true);
                    break;
					
					case 600005:
                    if (NvPlayerManager.getInstance().CurrentPlayer.level < 5)
                    {
                        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(m_Localization.GetValue("CanNotEnterForm"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);	
                        return;
                    }
                    (Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler).Open();
                    break;
					
					case 600009:
                    // The region id and current area are written before Open, so both are already
                    // set when the area controller opens.
                    PlayerPrefs.SetInt("WorldMap_RegionId", 610800);
                    NvPlayerManager.getInstance().SetCurrentArea("Swirl");
                    (Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler).Open();
                    break;
					
					case 600010:
                    if (NvPlayerManager.getInstance().CurrentPlayer.level < 10)
                    {
                        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(m_Localization.GetValue("CanNotEnterArena"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);	
                        return;
                    }
                    (Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("Scene_DailyChallenge", null, true);
                    break;
                    
                    case 600011:
                    (Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_MoneyTree", null, false);
                    break;
                    
                    default:
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Close-button handler. It reports the click to the current tutorial, plays the quit sound and
    /// closes through QuitWithoutSE, so this close does not open another scene.
    /// </summary>
    public void OnPressQuit()
    {
        // Tutorial
        NvTutorial t = NvTutorialManager.getInstance().CurrentTutorial;
        if (t != null)
        {
            t.TutorialClickFinishTask();
        }
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit");
        QuitWithoutSE();
    }
    
    /// <summary>
    /// Shared close path for quit, gather, speed-up, upgrade and sell. It clears the enter flag,
    /// lets the tutorial check the building id and starts the close, whose end effect runs
    /// OnDlgEndEffect.
    /// </summary>
    private void QuitWithoutSE()
    {
        m_isEnterOtherScene = false;
        if (mTutorial != null)
        {
            mTutorial.TutorialChkInsideOnCloseDlg(m_BuildingId);
        }
        closeDialog();
    }
   
    /// <summary>
    /// 探索名、, 及建物說明
    /// </summary>
    public void OnPressConstructionName()
    {
        // White marks the building name as the selected entry. The state change in OnCancelQuest
        // rebuilds the frame with the quest labels fully visible on the next pass.
        m_ConstructionName.color = Color.white;
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        OnCancelQuest();                                            // engine will know you're going to cancel quests
        
        // Tutorial
        NvTutorial t = NvTutorialManager.getInstance().CurrentTutorial;
        if (t != null)
        {
            t.TutorialClickFinishTask();
        }
    }
    
    /// <summary>
    /// Quest-row button handler. It plays the click sound and then does the same work as the silent
    /// version, which STAT_CONS_INIT calls directly.
    /// </summary>
    public void OnPressQuestDetail(GameObject o)
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        OnPressQuestDetailWithoutSE(o);
    }
    
    public void OnPressQuestDetailWithoutSE(GameObject o)
    {
        // Ignored while the construction view reports a dirty state, so nothing is selected and
        // the frame stays as it was.
        if (m_ConstructionView.GetDirtyState() != NvConstructionView.DIRTY_STATE.NOT_DIRTY)
        {
            return;
        }
        m_ConstructionName.color = Color.black;
        
        // The row index comes from the last character of the button object's name: "1", "2" and
        // "3" map to 0, 1 and 2, and any other character falls back to 0. For example, an object
        // named "Quest3" selects index 2.
        string quest_num = string.Empty + o.name[o.name.Length - 1];
        int questno = 0;
        if(quest_num.Equals("1"))
            questno = 0;
        else if(quest_num.Equals("2"))
            questno = 1;
        else if(quest_num.Equals("3"))
            questno = 2;
        
        // Every visible row goes back to black, then the chosen one turns white below.
        for (int i = 0; i < m_CurrentQuest.GetQuestNum(); ++i)
        {
            UILabel lbltemp = m_QuestList[i].GetComponentInChildren<UILabel>();
            lbltemp.color = Color.black;
        }
        
        UILabel lbl = m_QuestList[questno].GetComponentInChildren(typeof(UILabel)) as UILabel;
        lbl.color = Color.white;
        
        // Moves the highlight to the chosen row, 6 units higher, which is the same offset
        // createQuest uses for the name button.
        m_SelectedBg.transform.localPosition = m_QuestList[questno].transform.localPosition + new UnityEngine.Vector3(0, 6, 0);
        
        // Must be stored before either frame is entered, because the reward frame reads it, and so
        // do the accept and finish fade callbacks later.
        m_CurrentQuestNo = questno;
        if (NvConstructionQuestGroup.IsFinishQuest(m_CurrentQuest.m_CurrentQuests[questno]))
        {
            EnterFinishQuestFrame();
            m_DialogContents.text = Utility.GetQuestFinDetail(m_ConstructionView.getQuestDictDesc(m_CurrentQuest.m_CurrentQuests[questno].quest_id));
        }
        else
        {
            EnterAcceptQuestFrame();
            m_DialogContents.text = Utility.GetQuestDetail(m_ConstructionView.getQuestDictDesc(m_CurrentQuest.m_CurrentQuests[questno].quest_id));
        }
        if (mTutorial != null)
        {
            mTutorial.TutorialChkInside("ConstructionDlg");
        }
    }
    
    /// <summary>
    /// Finish-button handler. Past the tutorial notice it works only in STAT_CONS: it fades the
    /// chosen row out, plays the flying reward and parks in STAT_WAITING. FinishFadeEnd sends the
    /// actual request when the fade ends.
    /// </summary>
    private void OnFinishQuest()
    {
         // Tutorial
        NvTutorial t = NvTutorialManager.getInstance().CurrentTutorial;
        if (t != null)
        {
            t.TutorialClickFinishTask();
        }
       
		if (Status == CD_STAT.STAT_CONS)
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_finish");
			
			// The callback is found by name on this object, so renaming FinishFadeEnd would
			// silently stop the finish request.
			TweenAlphas t2 = TweenAlphas.Begin(m_QuestList[m_CurrentQuestNo].gameObject, m_QuestRefreshTime, 1.0f, 0.0f);
			t2.eventReceiver = this.gameObject;
			t2.callWhenFinished = "FinishFadeEnd";
			m_FlyObj.Play();
			m_FlyingFrame.SetRewardDetail(m_ConstructionView, m_CurrentQuest, m_CurrentQuestNo);
			Status = CD_STAT.STAT_WAITING;
		}
    }
	
	/// <summary>
	/// Destroys the finished tween component, then asks the view to finish whichever quest
	/// m_CurrentQuestNo points at when the fade ends.
	/// </summary>
	private void FinishFadeEnd(UITweener uit)
	{
		Destroy(uit);
        m_ConstructionView.RequestFinisQuest(m_CurrentQuest.m_CurrentQuests[m_CurrentQuestNo].quest_id, m_CurrentQuest.m_CurrentQuests[m_CurrentQuestNo]);
	}
    
    /// <summary>
    /// Shows only the accept buttons and moves the confirm button into the first BtnTrs slot.
    /// </summary>
    private void EnterAcceptQuestFrame()
    {   
        m_QuestBtns.SetActiveRecursively(true);
        m_ConsBtns.SetActiveRecursively(false);
        m_FinishQuestBtns.SetActiveRecursively(false);
        RepositionAcceptQuestBtns();
    }
    
    /// <summary>
    /// Shows only the finish buttons and fills the reward frame for the selected quest. The
    /// tutorial is told first.
    /// </summary>
    private void EnterFinishQuestFrame()
    {
        // Tutorial
        NvTutorial t = NvTutorialManager.getInstance().CurrentTutorial;
        if (t != null)
        {
            t.TutorialFinishTaskBt();
        }
        
        m_FinishQuestBtns.SetActiveRecursively(true);
        // Debug output of the view, the quest group and the selected index.
        Utility.DebugLog("XXXXXXXXXXXX=" + m_ConstructionView + "   XXXXXXXX = " + m_CurrentQuest + " XXXXXXXXXX=" + m_CurrentQuestNo);
        m_QuestRewardFrame.SetRewardDetail(m_ConstructionView, m_CurrentQuest, m_CurrentQuestNo);
        m_QuestBtns.SetActiveRecursively(false);
        m_ConsBtns.SetActiveRecursively(false);
        RepositionFinishQuestBtns();
    }

    /// <summary>
    /// Picks a portrait name from the building id; unlisted ids get the empty name. It then sets
    /// the title and body text.
    /// </summary>
    private void createNPC(int id)
    {
        string portrait_name = string.Empty;
        switch (id)
        {
            case 600008:             portrait_name = "man1";            break;
            case 600003:           portrait_name = "man2";            break;
            case 600010:           portrait_name = "man3";          break;
            case 600002:          portrait_name = "man4";          break;
            case 600001:         portrait_name = "woman1";            break;
            case 600009:       portrait_name = "woman2";          break;
            case 600005:          portrait_name = "woman3";                   break;
            case 600007:       portrait_name = "woman4";                     break;
            case 600006:           portrait_name = "woman5";          break;
            case 600004:          portrait_name = "woman6";          break;
			case 600011:					portrait_name = "yanshazuzhang";			break;
			default:
            break;
        }
        // set portrait
        m_Portrait.ChangePortraitTexture(portrait_name);
        // set name
        if (m_BuildingLoc == -1)
        {
            // no idea, no content
            if (m_BuildingId == 600009)
            {
                m_ConstructionName.text = m_Localization.GetValue("Visit") + m_Localization.GetValue("EliteTower");
                m_DialogContents.text = m_Localization.GetValue("TowerNPCContents");
            }
            else if (m_BuildingId == 600010)
            {
                m_ConstructionName.text = m_Localization.GetValue("Visit") + m_Localization.GetValue("Arena");
                m_DialogContents.text = m_Localization.GetValue("ArenaNPCContents");
            }
        }
        else
        {
            m_DialogContents.text = m_OfflineTestData.GetDictDesc(m_OfflineTestData.building.bldg_id);
            m_ConstructionName.text = m_Localization.GetValue("Visit") + m_OfflineTestData.GetDictName(m_OfflineTestData.building.bldg_id) + "(LV." + m_OfflineTestData.building.bldg_lv + ")";
        }
    }
    
    /// <summary>
    /// Builds the quest rows for the current group. With one quest, the first loop runs for i = 3
    /// and i = 2 and hides rows 2 and 1, leaving row 0. Hidden rows are not re-activated anywhere
    /// in initCons.
    /// </summary>
    private void createQuest()
    {
        int num_to_create = m_CurrentQuest.GetQuestNum();

        for (int i = 3; i > num_to_create; --i)
        {
            m_QuestList[i - 1].gameObject.SetActiveRecursively(false);
        }
        
        // The highlight starts on the name button, so a fresh build shows the building as
        // selected.
        m_SelectedBg.transform.localPosition = m_ConsNameBtn.transform.localPosition + new UnityEngine.Vector3(0, 6, 0);
        
        // set text
        for (int i = 0; i < m_CurrentQuest.GetQuestNum(); ++i)
        {
            UILabel lbl = m_QuestList[i].GetComponentInChildren(typeof(UILabel)) as UILabel;
            lbl.color = Color.black;
            
            // 設定任務狀態, lbl.alpha 強制設成0
            lbl.alpha = 0;
    		// Exact type comparison: only items whose runtime type is MsgMyQuestItem get the
    		// "CanFinish" suffix, so a subclass would take the other branch.
    		if (m_CurrentQuest.m_CurrentQuests[i].GetType() == typeof(MsgMyQuestItem))
    		{
                MsgQuestItemBase tmpquest = m_CurrentQuest.m_CurrentQuests[i];
                lbl.text = (tmpquest.quest_type == NvConstant.EQUEST_TYPE.MAIN ? m_Localization.GetValue("MainQuest") : m_Localization.GetValue("SubQuest")) + m_ConstructionView.getQuestDictName(tmpquest.quest_id) + m_Localization.GetValue("CanFinish");
    		}
    		else
    		{
                MsgQuestItemBase tmpquest = m_CurrentQuest.m_CurrentQuests[i];
                lbl.text = (tmpquest.quest_type == NvConstant.EQUEST_TYPE.MAIN ? m_Localization.GetValue("MainQuest") : m_Localization.GetValue("SubQuest")) + m_ConstructionView.getQuestDictName(tmpquest.quest_id);
    		}
        }
    }

    /// <summary>
    /// Re-activates all three quest rows, undoing the hiding done by createQuest.
    /// </summary>
    private void revertOriginalStatus()
    {
        // revert all status
        for (int i = 0; i < 3; ++i)
        {
            m_QuestList[i].gameObject.SetActiveRecursively(true);
        }
    }
    
    /// <summary>
    /// initUpgrade binds this handler only when the requirements check passes. The BLDG_UPGRADE
    /// reply then runs ApplyUpgrade, which closes the dialog.
    /// </summary>
    private void OnConfirmUpdate()
    {
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_levelup");
        m_ReqProxy.RequestConstructUpgrade(m_OfflineTestData.building.bldg_id, m_OfflineTestData.building.location);
    }
    
    /// <summary>
    /// Returns to the building view. STAT_CONS_INIT rebuilds it and, when m_InitIsShowQuest is set
    /// and there are quests, selects quest 0 and replays the fade.
    /// </summary>
    private void OnCancelUpdate()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        Status = CD_STAT.STAT_CONS_INIT;
    }
    
    /// <summary>
    /// Acts only in STAT_DESTROY. Moving to STAT_NULL makes further presses do nothing while the
    /// sell reply is pending, and ApplySell closes the dialog when that reply arrives.
    /// </summary>
    private void OnConfirmDestroy()
    {
        if (Status == CD_STAT.STAT_DESTROY)
        {
            // real sell
            m_ReqProxy.RequestConstructSell(m_OfflineTestData.building.bldg_id, m_OfflineTestData.building.location);
            Status = CD_STAT.STAT_NULL;
        }
    }
    
    private void OnCancelDestroy()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        Status = CD_STAT.STAT_CONS_INIT;
    }
    
    /// <summary>
    /// Leaves the gather frame by rebuilding the building view.
    /// </summary>
    private void OnCloseGather()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        Status = CD_STAT.STAT_CONS_INIT;
    }
    
    private void OnEnterDestroyFrame()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        // initDestroy runs on the next pass.
        Status = CD_STAT.STAT_DESTROY_INIT;
    }
    
    private void OnEnterNextScene()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        // The flag is read after the close effect, where OnDlgEndEffect opens the building's
        // target or shows its level message.
        m_isEnterOtherScene = true;
        closeDialog();
    }
    private void OnConfirmGather()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_gather");
        // do request here 
        m_CanChg = true;
        m_BtnChged = false;
        m_ReqProxy.RequestHarvestBuilding(m_OfflineTestData.building.bldg_id, m_OfflineTestData.building.location);
        QuitWithoutSE();
    }
    
    private void OnEnterUpgradeFrame()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        // initUpgrade runs on the next pass and reads the proxy's upgrade requirements.
        Status = CD_STAT.STAT_UPGRADE_INIT;
    }
    
    private void OnCancelQuest()
    {
        // STAT_CONS_DETAIL rebuilds the frame and sets every quest label to alpha 1, without the
        // fade.
        Status = CD_STAT.STAT_CONS_DETAIL;
    }
    
    /// <summary>
    /// Accept-button handler, active only in STAT_CONS. It fades the chosen row out, parks in
    /// STAT_WAITING and reports the accepted quest id to the tutorial. AcceptFadeEnd sends the
    /// request.
    /// </summary>
    private void OnAcceptQuest()
    {
		if(Status == CD_STAT.STAT_CONS)
		{
	        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_accept");
	        TweenAlphas t = TweenAlphas.Begin(m_QuestList[m_CurrentQuestNo].gameObject, m_QuestRefreshTime, 1.0f, 0.0f);
	        t.eventReceiver = this.gameObject;
	        t.callWhenFinished = "AcceptFadeEnd";
			Status = CD_STAT.STAT_WAITING;

	        // Tutorial
	        if (mTutorial != null)
	        {
	            mTutorial.TutorialChkInside("ConstructionDlg");
	            mTutorial.TutorialAcceptMissionChk(m_CurrentQuest.m_CurrentQuests[m_CurrentQuestNo].quest_id);
	        }
        }
    }
	
	/// <summary>
	/// Destroys the finished tween, then asks the view to accept the quest at m_CurrentQuestNo when
	/// the fade ends.
	/// </summary>
	private void AcceptFadeEnd(UITweener uit)
	{
		Destroy(uit);
		m_ConstructionView.RequestAcceptQuest(m_CurrentQuest.m_CurrentQuests[m_CurrentQuestNo].quest_id);
	}
	
    /// <summary>
    /// Called by the dialog base. Each pass runs the step for the current state, and most setup
    /// steps advance Status, so a state set by a handler takes effect on the following pass.
    /// </summary>
    protected override void lazyUpdateImpl()
    {
        switch (Status)
        {
            case CD_STAT.STAT_INIT:
                init();
                break;
            case CD_STAT.STAT_CONS_INIT:
                initCons();
                // With quests to show, quest 0 is selected first and then every visible label
                // fades in from 0 to 1. m_FadeList is cleared first so CreateFadeEnd counts only
                // this batch.
                if (m_InitIsShowQuest && m_CurrentQuest.GetQuestNum() > 0)
                {
                    m_FadeList.Clear();
                    OnPressQuestDetailWithoutSE(m_QuestList[0].gameObject);
                    for (int i = 0; i < m_CurrentQuest.GetQuestNum(); ++i)
                    {
                        UILabel lbl = m_QuestList[i].GetComponentInChildren<UILabel>();
                        lbl.alpha = 0;
                        TweenAlphas t = TweenAlphas.Begin(m_QuestList[i].gameObject, m_QuestRefreshTime, 0.0f, 1.0f);
                        t.eventReceiver = this.gameObject;
                        t.callWhenFinished = "CreateFadeEnd";
                        m_FadeList.Add(t);
                    }
                    Status = CD_STAT.STAT_QUEST_FADING;
                }
                else
                {
                    Status = CD_STAT.STAT_CONS;
                }
                break;
            case CD_STAT.STAT_CONS_DETAIL:
                initCons();
                if (m_CurrentQuest.GetQuestNum() > 0)
                {
                    // Unlike STAT_CONS_INIT, labels appear at once and no quest is selected.
                    for (int i = 0; i < m_CurrentQuest.GetQuestNum(); ++i)
                    {
                        UILabel lbl = m_QuestList[i].GetComponentInChildren<UILabel>();
                        lbl.alpha = 1;
                    }
                }
                Status = CD_STAT.STAT_CONS;
                break;
            case CD_STAT.STAT_CONS:
                // Keeps refreshing the gather countdown for as long as m_CanChg stays set.
                if (m_CanGather && m_CanChg)
                {
                    ChgGatherBtnStatus();
                }
                break;
            case CD_STAT.STAT_DESTROY_INIT:
                initDestroy();
                break;
            case CD_STAT.STAT_DESTROY:
                break;
            case CD_STAT.STAT_GATHER_INIT:
                initGather();
                break;
            case CD_STAT.STAT_GATHER:
                break;
            case CD_STAT.STAT_UPGRADE_INIT:
                initUpgrade();
                break;
            case CD_STAT.STAT_UPGRADE:
                break;
            case CD_STAT.STAT_NULL:
            default:
                break;
        }
    }
    
    /// <summary>
    /// Sends the detail request once; the state stays STAT_INIT until OnPlayerDataOk handles the
    /// reply.
    /// </summary>
    private void init()
    {
        if (!m_RequestDone)
        {
            m_ReqProxy.RequestBuildingDetails(m_BuildingId, m_BuildingLoc);
            m_RequestDone = true;
        }
    }
    
    /// <summary>
    /// Rebuilds the building view: it shows the quest frame, refetches the quest group, fills the
    /// portrait, text and rows, then decides which of the enter, gather, upgrade and destroy
    /// buttons stay active. Buttons are only ever hidden here, never re-activated.
    /// </summary>
    private void initCons()
    {
        // Clears the latch so ChgGatherBtn applies the gather button state again for this build.
        m_BtnChged = false;
        
        m_ConstructionName.color = Color.white;;
        
        m_QuestFrame.SetActiveRecursively(true);
        m_QuestBtns.SetActiveRecursively(false);
        m_FinishQuestBtns.SetActiveRecursively(false);
        m_DestroyFrame.SetActiveRecursively(false);
        m_UpgradeFrame.SetActiveRecursively(false);
        m_GatherFrame.SetActiveRecursively(false);
        
        m_CurrentQuest = m_ConstructionView.GetConstructionQuestGroup(m_BuildingId);
        createNPC(m_BuildingId);
        createQuest();
        
        if (m_BuildingLoc == -1)
        {
            m_CanGather = false;
            m_CanUpgrade = false;
        }
        else
        {
            // Gathering is offered when the building's reward_id is not 0, and upgrading unless
            // cond.no_data is 1.
            m_CanGather = m_OfflineTestData.building.reward_id == 0 ? false : true;
            m_CanUpgrade = m_OfflineTestData.cond.no_data == 1 ? false : true;
        }
        

        if (m_CanUpgrade)
        {
            UISprite uis = m_UpgradeBtn.GetComponentInChildren(typeof(UISprite)) as UISprite;
            uis.spriteName = "levelup_on";
            UIButtonMessage uibm = m_UpgradeBtn.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage;
            uibm.functionName = "OnEnterUpgradeFrame";
        }
        else
        {
            m_UpgradeBtn.SetActiveRecursively(false);
        }
        
        // Destroy stays visible only for a placed building whose is_removable equals the TRUE
        // constant.
        if(m_BuildingLoc == -1)
        {
            m_DestroyBtn.SetActiveRecursively(false);
        }
        else if(m_OfflineTestData.building.is_removable != (int)NvConstant.ETRUEFALSE.TRUE)
        {
            m_DestroyBtn.SetActiveRecursively(false);
        }
            
        if (m_CanGather)
        {
            m_GatherCntDwn.gameObject.SetActiveRecursively(true);
            if (m_DataChangeProxy.LastSelectedStructure != null)
            {
                // GatherCounter is read as seconds. For example, 3725 gives 3725/3600 = 1 hour,
                // (3725/60)%60 = 62%60 = 2 minutes and 3725%60 = 5 seconds, shown as 01:02:05 with
                // the localized colon between the parts.
                float countdownTime = m_DataChangeProxy.LastSelectedStructure.GatherCounter;
                if( countdownTime <= 0 )
                {
                    ChgGatherBtn(true);
                }
                else
                {
                    ChgGatherBtn(false);
                }
                
                string str = string.Format("{0:00}"+ m_Localization.GetValue("Colon") + "{1:00}"+ m_Localization.GetValue("Colon") + "{2:00}",
                             (int)countdownTime/3600, (int)(countdownTime/60)%60, (int)countdownTime%60);
                m_GatherCntDwn.text = str;
            }
            // Applies the counter right away. At zero or below it hides the countdown and switches
            // the button to gather-now.
            ChgGatherBtnStatus();
        }
        else
        {
            m_GatherCntDwn.gameObject.SetActiveRecursively(false);
            m_GatherBtn.SetActiveRecursively(false);
        }
        
        m_CanEnter = false;
        // Only these seven ids get an enter button; their targets are opened in OnDlgEndEffect.
        if (     m_BuildingId == 600001
			|| 	m_BuildingId == 600003
			|| 	m_BuildingId == 600008
			|| 	m_BuildingId == 600005
			|| 	m_BuildingId == 600009
			|| 	m_BuildingId == 600010
			|| 	m_BuildingId == 600011)
        {
            m_CanEnter = true;
        }
		// controlled by guide
        if (mTutorial != null && !mTutorial.TutorialButtonEnable("QUEST") && m_BuildingId == 600001)
        {
            m_CanEnter = false;
        }

        if (m_CanEnter)
        {
            // set picture
            UISprite uis = m_EnterBtn.GetComponentInChildren(typeof(UISprite)) as UISprite;
            // Fallback sprite. Every id that can reach here has its own case below, which replaces
            // it.
            uis.spriteName = "enter_on";
            switch (m_BuildingId)
            {
                case 600001:        
                uis.spriteName = "task_on";
                break;
				
                case 600003:      
                uis.spriteName = "equipment2_on";
                break;
				
                case 600008:    
                uis.spriteName = "ninjutsu_on";
                break;
				
                case 600005:    
                uis.spriteName = "recruit_on";
                break;
				
                case 600010:
                uis.spriteName = "tournament_on";
                break;
				
                case 600009:
                uis.spriteName = "toughen_on";
                break;
				
				case 600011:
				uis.spriteName = "moneytree";
				break;
                
                default:
                break;
            }
            UIButtonMessage uibm = m_EnterBtn.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage;
            uibm.functionName = "OnEnterNextScene";
        }
        else
        {
            m_EnterBtn.SetActiveRecursively(false);
        }
        
        // Runs after every show or hide decision, because the packing reads which buttons are
        // active.
        RepositionConsInitBtns();
        if (mTutorial != null)
        {
            mTutorial.TutorialChkInside("ConstructionDlg");
        }
    }
    
    /// <summary>
    /// Shows only the destroy frame. The confirm button gets the on sprite and the OnConfirmDestroy
    /// handler only for removable buildings; otherwise its handler name is emptied so presses send
    /// nothing. It then enters STAT_DESTROY, the state OnConfirmDestroy requires.
    /// </summary>
    private void initDestroy()
    {
        m_QuestFrame.SetActiveRecursively(false);
        m_DestroyFrame.SetActiveRecursively(true);
        m_UpgradeFrame.SetActiveRecursively(false);
        m_GatherFrame.SetActiveRecursively(false);
        
        UISprite uis = m_DestroyConfirmBtn.GetComponentInChildren(typeof(UISprite)) as UISprite;
        UIButtonMessage uibm = m_DestroyConfirmBtn.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage;
        if (m_OfflineTestData.building.is_removable != (int)NvConstant.ETRUEFALSE.TRUE)
        {
            uis.spriteName = "confirm_off";
            uibm.functionName = string.Empty;
        }
        else
        {
            uis.spriteName = "confirm_on";
            uibm.functionName = "OnConfirmDestroy";
        }
        
        m_DestroyConsName.text = "* " + m_OfflineTestData.GetDictName(m_BuildingId) + " *";
        RepositionDestroyBtns();
        Status = CD_STAT.STAT_DESTROY;
    }
    
    /// <summary>
    /// Shows only the upgrade frame and fills it from the proxy's BuildingUpgradeRequirements. The
    /// return value of CheckCondition decides whether confirm is enabled, and condBool is read
    /// afterwards as one met or unmet flag per condition category.
    /// </summary>
    private void initUpgrade()
    {
		m_QuestFrame.SetActiveRecursively(false);
        m_DestroyFrame.SetActiveRecursively(false);
        m_UpgradeFrame.SetActiveRecursively(true);
        m_GatherFrame.SetActiveRecursively(false);
        
        NvPlayerBuildingProxy.NvBuildingRequirements req = m_ReqProxy.BuildingUpgradeRequirements;
        bool[] condBool = new bool[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory._Number_];
                
        bool canUpgrade = req.CheckCondition(condBool);
        
        // The next level is the current level plus one; for example, level 4 shows "Lv.5".
        m_NextLevelValue.text = "Lv." + (m_OfflineTestData.building.bldg_lv + 1);
        string[] labelArray = GetLabelStatus(req);
        // attach red label
        for (int i = 0; i < (int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory._Number_; ++i)
        {
            if (condBool[i] == false)
            {
                // An unmet category's text gets the [ff0000] color markup in front, which UILabel
                // renders as a color change.
                labelArray[i] = "[ff0000]" + labelArray[i];
            }
        }
        
		//reqested coins
		m_GoldValue.text = labelArray[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Money];
		// Each requirement row is hidden when its amount is zero or less, or its list is empty,
		// and shown otherwise. Rows must be re-shown explicitly because the frame is reused
		// between openings.
		if(req.requiredPrice <= 0)
        {
			m_GoldTxtLbl.gameObject.SetActiveRecursively(false);
			m_GoldValue.gameObject.SetActiveRecursively(false);
			m_GoldSprite.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_GoldTxtLbl.gameObject.SetActiveRecursively(true);
			m_GoldValue.gameObject.SetActiveRecursively(true);
			m_GoldSprite.gameObject.SetActiveRecursively(true);
		}
		
		m_LevelValue.text = labelArray[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Level];
		
		if(req.requiredLevel <= 0)
        {
			m_LevelTextLbl.gameObject.SetActiveRecursively(false);
			m_LevelValue.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_LevelTextLbl.gameObject.SetActiveRecursively(true);
			m_LevelValue.gameObject.SetActiveRecursively(true);
		}
		
		m_MaturityValue.text = labelArray[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Maturity];
		
		if(req.requiredMaturity <= 0)
        {
			m_MaturitySprite.gameObject.SetActiveRecursively(false);
			m_MaturityTextLbl.gameObject.SetActiveRecursively(false);
			m_MaturityValue.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_MaturitySprite.gameObject.SetActiveRecursively(true);
			m_MaturityTextLbl.gameObject.SetActiveRecursively(true);
			m_MaturityValue.gameObject.SetActiveRecursively(true);
		}
		
		m_OtherBdlgValue.text = labelArray[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Building0];
		
		if(req.requiredBuildingList.Count <= 0)
        {
			m_OtherBldgTextLbl.gameObject.SetActiveRecursively(false);
			m_OtherBdlgValue.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_OtherBldgTextLbl.gameObject.SetActiveRecursively(true);
			m_OtherBdlgValue.gameObject.SetActiveRecursively(true);
		}
		
		//reqested materials
		m_ReqMet1.text = labelArray[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Mat0];
		
		if(req.requiredMaterialList.Count <= 0)
        {
			m_ReqMetSprite1.gameObject.SetActiveRecursively(false);
			m_ReqMetTextLbl.gameObject.SetActiveRecursively(false);
			m_ReqMet1.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_ReqMetSprite1.gameObject.SetActiveRecursively(true);
			m_ReqMetTextLbl.gameObject.SetActiveRecursively(true);
			m_ReqMet1.gameObject.SetActiveRecursively(true);
			
            // The material icon comes from m_OfflineTestData.resource, keyed by material id and
            // then by "0".
            m_ReqMetSprite1.spriteName = m_OfflineTestData.resource[req.requiredMaterialList[0].materialId.ToString()]["0"].res_filename;
		}
		
		m_ReqMet2.text = labelArray[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Mat1];
		
		if(req.requiredMaterialList.Count <= 1)
        {
			m_ReqMetSprite2.gameObject.SetActiveRecursively(false);
			m_ReqMet2.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_ReqMetSprite2.gameObject.SetActiveRecursively(true);
			m_ReqMet2.gameObject.SetActiveRecursively(true);
						
            m_ReqMetSprite2.spriteName = m_OfflineTestData.resource[req.requiredMaterialList[1].materialId.ToString()]["0"].res_filename;
		}
        
        // Without a passing check, confirm shows the off sprite and has an empty handler name, so
        // pressing it sends nothing.
        if (!canUpgrade)
        {
            UISprite uis = m_UpgradeConfirmBtn.GetComponentInChildren(typeof(UISprite)) as UISprite;
            uis.spriteName = "confirm_off";
            UIButtonMessage uibm = m_UpgradeConfirmBtn.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage;
            uibm.functionName = string.Empty;
        }
        else
        {
            UISprite uis = m_UpgradeConfirmBtn.GetComponentInChildren(typeof(UISprite)) as UISprite;
            uis.spriteName = "confirm_on";
            UIButtonMessage uibm = m_UpgradeConfirmBtn.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage;
            uibm.functionName = "OnConfirmUpdate";
        }
        RepositionUpgradeBtns();
        Status = CD_STAT.STAT_UPGRADE;
    }
   
    /// <summary>
    /// Builds one display string per condition category, each defaulting to the localized "None".
    /// Money and maturity are plain numbers and level gets the localized level suffix. Only the
    /// first required building is shown, as name, level and suffix.
    /// </summary>
    private string[] GetLabelStatus(NvPlayerBuildingProxy.NvBuildingRequirements req)
    {
        string[] label = new string[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory._Number_];
        
        for (int i = 0; i < label.Length; ++i)
        {
            label[i] = m_Localization.GetValue("None");
        }
        
		label[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Money] = req.requiredPrice.ToString();
		label[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Maturity] = req.requiredMaturity.ToString();
        label[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Level] = req.requiredLevel.ToString() + m_Localization.GetValue("Simplelevel");
        
        // single other bldg
        if (req.requiredBuildingList.Count > 0)
        {
            // 條件需求形成的限制物的list, 一般遊戲設定前台這裡只有一個，可以直接pick
            NvPlayerBuildingProxy.NvBuildingRequirements.NvBuidlingObj otherBldg = req.requiredBuildingList[0];
			label[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Building0] = otherBldg.buildingName + " " + otherBldg.buildingLevel.ToString() + " " + m_Localization.GetValue("Simplelevel");
        }
        else
        {
            // NO condition
			label[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Building0] = m_Localization.GetValue("None");
        }
        
        // dual materials
        if (req.requiredMaterialList.Count > 0)
        {
            // Materials fill consecutive categories starting at eCC_Mat0. For example, two
            // materials fill eCC_Mat0 and eCC_Mat0 + 1, each as name, "X", amount.
            for (int i = 0; i < req.requiredMaterialList.Count; i++)
            {
                NvPlayerBuildingProxy.NvBuildingRequirements.NvMaterialObj mto = req.requiredMaterialList[i];
				label[(int)NvPlayerBuildingProxy.NvBuildingRequirements.EConditionCatagory.eCC_Mat0 + i] = mto.materialName + "X" + mto.materialAmount;
            }
        }
        
        return label;
    }
    
    /// <summary>
    /// Shows only the gather frame. It fills the four reward labels, then one material slot per
    /// reward material with its amount, and, when m_GatherRes has the key, its sprite (otherwise
    /// the key is logged). It hides unused slots and enters STAT_GATHER.
    /// </summary>
    private void initGather()
    {
		// Clearing the cache makes ShowBuyHarvestCD fetch the charge controller again.
		m_ChargeScenCtrl = null;
        m_QuestFrame.SetActiveRecursively(false);
        m_DestroyFrame.SetActiveRecursively(false);
        m_UpgradeFrame.SetActiveRecursively(false);
        m_GatherFrame.SetActiveRecursively(true);
        
		// gather_num===4
		m_GatherLabel[0].text = m_Localization.GetValue("Exp") + "+" +  m_OfflineTestData.reward.exp;        
        m_GatherLabel[1].text = m_Localization.GetValue("Gold") + "+" +  m_OfflineTestData.reward.gold;        
        m_GatherLabel[2].text = m_Localization.GetValue("MCoin") + "+" +  m_OfflineTestData.reward.mcoin;         
        m_GatherLabel[3].text = m_Localization.GetValue("Maturity") + "+" +  m_OfflineTestData.reward.maturity;
        int cntt = 0;
		if( m_OfflineTestData.reward.material_list != null )
		{
	        foreach (KeyValuePair<string, RewardItemBase> pair in m_OfflineTestData.reward.material_list)
	        {
	            if (m_GatherRes.ContainsKey(pair.Key))
	            {
	                m_GatherMets[cntt].normalSprite = m_GatherRes[pair.Key]["0"].res_filename;
	                UISprite temp = m_GatherMets[cntt].GetComponentInChildren<UISprite>();
	                temp.spriteName = m_GatherRes[pair.Key]["0"].res_filename;
	            }
	            else
	            {
	                Utility.DebugLog("No key here " + pair.Key);
	            }
	            
	            UILabel lbl = m_GatherMets[cntt].gameObject.GetComponentInChildren(typeof(UILabel)) as UILabel;
	            lbl.text = pair.Value.amount.ToString();
	            cntt++;
	            
	        }
		}
        // Starts at the count of filled slots, so with one reward material only slot 1 is hidden.
        for (int i = cntt; i < m_GatherMets.Count; ++i)
        {
            m_GatherMets[i].gameObject.SetActiveRecursively(false);
        }

        Status = CD_STAT.STAT_GATHER;
    }
    
    /// <summary>
    /// Sets the gather button to gather-now (OnConfirmGather) or speed-up (ShowBuyHarvestCD), but
    /// only while the latch is open and the button is active. The speed-up state keeps m_CanChg set
    /// so polling continues; gather-now clears it.
    /// </summary>
    private void ChgGatherBtn(bool canGatherNow)
    {
		if (m_GatherBtn.active == false)
		{
			return;
		}
		
        if (canGatherNow)
        {
            if (!m_BtnChged)
			{
	            UISprite uis = m_GatherBtn.GetComponentInChildren(typeof(UISprite)) as UISprite;
	            uis.spriteName = "gather_on";
	            UIButtonMessage uibm = m_GatherBtn.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage;
	            uibm.functionName = "OnConfirmGather";
				
				m_BtnChged = true;
				m_CanChg = false;
			}
        }
        else
        {
			if (!m_BtnChged)
			{
	            UISprite uis = m_GatherBtn.GetComponentInChildren(typeof(UISprite)) as UISprite;
	            uis.spriteName = "acceleration_on";
	            UIButtonMessage uibm = m_GatherBtn.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage;
	            uibm.functionName = "ShowBuyHarvestCD";
				
				m_BtnChged = true;
				m_CanChg = true;
			}
        }
    }
	
	/// <summary>
	/// Started when no charge controller exists yet. It checks once per frame until the player
	/// manager provides one, then shows the harvest cool-down panel and closes the dialog.
	/// </summary>
	private IEnumerator AsyncShowHarvestBuyCD()
	{
		while(m_ChargeScenCtrl == null)
		{
			yield return null;
			m_ChargeScenCtrl = NvPlayerManager.getInstance().ChargeController;
		}
		// The remaining gather time is truncated to whole seconds. The title is the dictionary
		// name followed by "(LV.n)", as in ShowBuyHarvestCD.
		m_ChargeScenCtrl.ShowHarvestCoolDown( m_OfflineTestData.building, (int)m_DataChangeProxy.LastSelectedStructure.GatherCounter, m_OfflineTestData.GetDictName(m_OfflineTestData.building.bldg_id) + "(LV." + m_OfflineTestData.building.bldg_lv  +")" );
		QuitWithoutSE();
	}
	
	/// <summary>
	/// The speed-up handler that ChgGatherBtn binds while the gather countdown is running. It uses
	/// the cached controller if there is one. Otherwise it notifies the tutorial and fetches the
	/// controller; if it is still missing, the coroutine takes over and the method returns without
	/// closing.
	/// </summary>
	private void ShowBuyHarvestCD()
	{
		if( m_ChargeScenCtrl == null )
		{
			NvTutorial t = NvTutorialManager.getInstance().CurrentTutorial;
			if( t != null )
			{
				t.TutorialCloseAccessBt();
			}
			
			m_ChargeScenCtrl = NvPlayerManager.getInstance().ChargeController;
			if( m_ChargeScenCtrl == null )
			{
				// The coroutine is started by name, so the string must match the method name
				// exactly.
				StartCoroutine("AsyncShowHarvestBuyCD");
				return;
			}
			m_ChargeScenCtrl.ShowHarvestCoolDown( m_OfflineTestData.building, (int)m_DataChangeProxy.LastSelectedStructure.GatherCounter, m_OfflineTestData.GetDictName(m_OfflineTestData.building.bldg_id) + "(LV." + m_OfflineTestData.building.bldg_lv  +")" );
		}
		else
		{
			m_ChargeScenCtrl.ShowHarvestCoolDown( m_OfflineTestData.building,  (int)m_DataChangeProxy.LastSelectedStructure.GatherCounter, m_OfflineTestData.GetDictName(m_OfflineTestData.building.bldg_id) + "(LV." + m_OfflineTestData.building.bldg_lv  +")" );
		}
		QuitWithoutSE();
	}

    #region IPlayerDataListener member
    /// <summary>
    /// Callback for the registered building commands; nothing happens unless isSuccess is set. The
    /// detail reply replaces m_OfflineTestData and sets STAT_CONS_INIT, which is how STAT_INIT
    /// ends. The harvest reply stores resources and the new building state and marks the selected
    /// structure harvested. Upgrade and sell replies update the structure and close the dialog.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        MsgBase a = msgObj as MsgBase;
        if (a.isSuccess)
        {
            switch ((NetworkUtils.ENetworkCmd)msgId)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_HARVEST:
                    MsgBldgHarvest tmpHarvest = msgObj as MsgBldgHarvest;
                    Utility.DebugLog("res is " + tmpHarvest.resource);
            		m_GatherRes = tmpHarvest.resource;
                    m_OfflineTestData.building = tmpHarvest.building;
                    if (m_DataChangeProxy.LastSelectedStructure != null)
                    {
                        m_DataChangeProxy.LastSelectedStructure.Harvest();
                    }
                    break;
                
                case NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_DETAIL:
                    Utility.DebugLog("-------------------->Got data OK!!");
    		        m_OfflineTestData = msgObj as MsgConstructionContents;
                    Status = CD_STAT.STAT_CONS_INIT;
                    break;
                
                case NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_UPGRADE:
                    ApplyUpgrade();
                    break;
                
                case NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_SELL:
                    ApplySell();
                    break;
            }
        }
    }

    /// <summary>
    /// Looks up the building's info by m_BuildingId, hands it to the selected structure's Upgrade,
    /// then closes without a sound.
    /// </summary>
    private void ApplyUpgrade()
    {
        NvPlayerBuildingProxy.NvBuildingInfo bi = m_ReqProxy.FindBuildingInfo(m_BuildingId);
        NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
        NvPlayerDataXChange dataProxy = null;
        if (player != null)
        {
            dataProxy = player.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
        }
        
        if (dataProxy.LastSelectedStructure != null)
        {
            dataProxy.LastSelectedStructure.Upgrade(bi);
        }
        QuitWithoutSE();
    }
    
    /// <summary>
    /// Tells the selected structure it was sold, then closes without a sound.
    /// </summary>
    private void ApplySell()
    {
        NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
        NvPlayerDataXChange dataProxy = null;
        if (player != null)
        {
            dataProxy = player.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
        }
        
        if (dataProxy.LastSelectedStructure != null)
        {
            dataProxy.LastSelectedStructure.Sell();
        }
        QuitWithoutSE();
    }
    
    /// <summary>
    /// Failures are ignored and Status is left unchanged. For example, a failed detail request
    /// leaves the dialog in STAT_INIT with no content.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
    }
    #endregion
    
    /// <summary>
    /// Called from initCons and polled in STAT_CONS. While GatherCounter is above zero, it switches
    /// the button to speed-up once and refreshes the countdown in the same hours:minutes:seconds
    /// layout as initCons. At zero or below it resets the latch, hides the countdown and switches
    /// to gather-now, which ends the polling.
    /// </summary>
    private void ChgGatherBtnStatus()
    {
        if (m_DataChangeProxy.LastSelectedStructure != null)
        {
        if (m_DataChangeProxy.LastSelectedStructure.GatherCounter > 0)
            {
                float countdownTime = m_DataChangeProxy.LastSelectedStructure.GatherCounter;
                if (!m_BtnChged)
                {
                    ChgGatherBtn(false);
                }
                string str = string.Format("{0:00}"+ m_Localization.GetValue("Colon") + "{1:00}"+ m_Localization.GetValue("Colon") + "{2:00}",
                             (int)countdownTime/3600, (int)(countdownTime/60)%60, (int)countdownTime%60);
                m_GatherCntDwn.text = str;
            }
            else
            {
                m_CanChg = true;
                m_BtnChged = false;
                if(m_CanChg && !m_BtnChged){
                    m_GatherCntDwn.gameObject.SetActiveRecursively(false);
                    ChgGatherBtn(true);
                }
            }
        }
    }
    
    /// <summary>
    /// Public entry that rebuilds the building view; setting STAT_CONS_INIT this way also leaves
    /// STAT_WAITING.
    /// </summary>
    public void Apply()
    {

        Status = CD_STAT.STAT_CONS_INIT;
    }
    
    /// <summary>
    /// Packs the active buttons into BtnTrs slots in the fixed order enter, gather, upgrade,
    /// destroy, so hidden buttons leave no gap. For example, with enter hidden, gather takes slot 0
    /// and upgrade slot 1. BtnTrs needs one slot per active button, up to four.
    /// </summary>
    private void RepositionConsInitBtns()
    {
        int cntt = 0;
        if (m_EnterBtn.active)
        {
            m_EnterBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            ++cntt;
        }
        if (m_GatherBtn.active)
        {
            m_GatherBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            // The countdown label follows the gather button and sits 30 units below it.
            m_GatherCntDwn.transform.localPosition = m_GatherBtn.transform.localPosition - new UnityEngine.Vector3(0, 30, 0);
            ++cntt;
        }
        if (m_UpgradeBtn.active)
        {
            m_UpgradeBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            ++cntt;
        }
        if (m_DestroyBtn.active)
        {
            m_DestroyBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
        }
    }
    
    /// <summary>
    /// The finish button always takes slot 0.
    /// </summary>
    private void RepositionFinishQuestBtns()
    {
        int cntt = 0;
        if (m_FinishQuestBtn.active)
        {
            m_FinishQuestBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
        }
    }
    
    /// <summary>
    /// The accept button takes slot 0 when active.
    /// </summary>
    private void RepositionAcceptQuestBtns()
    {
        int cntt = 0;
        if (m_QuestConfirmBtn.active)
        {
            m_QuestConfirmBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            ++cntt;
        }
    }
    
    /// <summary>
    /// Confirm first, then cancel, each taking the next slot only when active.
    /// </summary>
    private void RepositionUpgradeBtns()
    {
        int cntt = 0;
        if(m_UpgradeConfirmBtn.active)
        {
            m_UpgradeConfirmBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            ++cntt;
        }
        if(m_UpgradeCancelBtn.active)
        {
            m_UpgradeCancelBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            ++cntt;
        }
    }
    
    /// <summary>
    /// Same packing as the upgrade buttons, applied to the destroy frame.
    /// </summary>
    private void RepositionDestroyBtns()
    {
        int cntt = 0;
        if(m_DestroyConfirmBtn.active)
        {
            m_DestroyConfirmBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            ++cntt;
        }
        if(m_DestroyCancelBtn.active)
        {
            m_DestroyCancelBtn.transform.localPosition = BtnTrs[cntt].transform.localPosition;
            ++cntt;
        }
    }
	
	/// <summary>
	/// Read on the next STAT_CONS_INIT pass to decide whether quest 0 is selected and faded in.
	/// </summary>
	public void SetIsShowQuest(bool isshowquest)
	{
		m_InitIsShowQuest = isshowquest;
	}
	
	/// <summary>
	/// Opens the dialog for a building id with no placed location. m_BuildingLoc -1 makes the open
	/// effect skip the proxies and the detail request and go straight to STAT_CONS_INIT.
	/// </summary>
	public void OpenSpecConsturctionDialog( int cons_id, bool isshowquest )
	{
		m_BuildingId = cons_id;
		m_BuildingLoc = -1;
		m_InitIsShowQuest = isshowquest;
		openDialog();
	}
    /// <summary>
    /// Works only in STAT_DESTROY. It sends DisableBuildingRelatedBtn to the main menu view with
    /// index 0, 1 or 2 for three building ids. DontRequireReceiver means no error is raised if
    /// nothing handles the message.
    /// </summary>
    private void DisableBuildingBtn()
    {
        if (Status == CD_STAT.STAT_DESTROY)
        {
            NvGameUISceneManager csm = Singlton.getInstance("NvGameUISceneManager") as NvGameUISceneManager;
            NvUIDialogManager dm = csm.findUIDialogManager("MainMenuUIRoot");
            // 關閉選單內的相對應按鈕
            NvMainMenuSceneUIView mainmenu = dm.FindDialog("MainMenuSceneView") as NvMainMenuSceneUIView;
            switch (m_BuildingId)
            {
                case 600003:
                mainmenu.SendMessage("DisableBuildingRelatedBtn", 0, SendMessageOptions.DontRequireReceiver);
                break;
                
                case 600008:
                mainmenu.SendMessage("DisableBuildingRelatedBtn", 1, SendMessageOptions.DontRequireReceiver);
                break;
                
                case 600005:
                mainmenu.SendMessage("DisableBuildingRelatedBtn", 2, SendMessageOptions.DontRequireReceiver);
                break;
                
                default:
                break;
            }
        }
    }
    
    /// <summary>
    /// Plays a building-specific sound on open; unlisted ids play nothing.
    /// </summary>
    private void PlayOpenSe()
    {
        switch (m_BuildingId)
        {
            case 600008:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_skill");
            break;
            
            case 600003:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_forge");
            break;
            
            case 600010:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_challenge");
            break;
            
            case 600002:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_mine");
            break;
            
            case 600001:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_master");
            break;
            
            case 600009:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_elite");
            break;
            
            case 600005:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_tavern");
            break;
            
            case 600007:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_water");
            break;
            
            case 600006:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_shop");
            break;
            
            case 600004:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_paddy");
            break;
			
			case 600011:
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_accept");
            break;
            
            default:
            break;
        }
    }
	
	/// <summary>
	/// Callback for each fade-in tween from STAT_CONS_INIT. When the last one leaves m_FadeList,
	/// the dialog enters STAT_CONS and the accept and finish handlers respond again. The spent
	/// tween component is destroyed afterwards.
	/// </summary>
	private void CreateFadeEnd(UITweener uit)
	{
		m_FadeList.Remove(uit);
		if (m_FadeList.Count <= 0)
		{
			Status = CD_STAT.STAT_CONS;
		}
		Destroy(uit);
	}
	
	/// <summary>
	/// If the proxy was fetched, unregisters each building command and drops the reference, then
	/// clears the scene manager's link to this dialog.
	/// </summary>
	protected void OnDestroy()
	{
		if (m_ReqProxy != null)
        {
			m_ReqProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_UPGRADE, this);
			m_ReqProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_SELL, this);
			m_ReqProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_HARVEST, this);
			m_ReqProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_DETAIL, this);
			m_ReqProxy = null;
		}
        m_UIConstructionController.m_View.ConstructionDialog = null;
	}
	

}
