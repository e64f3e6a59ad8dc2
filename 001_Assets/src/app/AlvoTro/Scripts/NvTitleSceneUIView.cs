/*
 * Runs the title screen: it gets a session (or, in the editor and the Windows player, a typed
 * player ID), turns on the start button, keeps track of the chosen world server, and sends the
 * player on to login and the next scene. OnDlgRun drives three separate state machines every
 * frame: meState for session progress, m_BgStatus for the repeating background fade, and
 * m_WorldStatus for handing over a world picked in the server list. Session results come in
 * through NvCreateSession's success and error events. Those handlers set meState, enable the
 * button and pick a world through OnPlayerIDChk. A click on start logs in directly on PC and
 * continues through the tutorial callback EnterNextScene; on mobile it asks for the player list
 * and moves to the player list scene.
 */
using UnityEngine;
using Ballance;
//using Utility = Ballance.Utility;

//================================================================
// Name:    NvTitleSceneUIView
// Date:    2012/9/4
// Purpose: Title Scene首頁
//================================================================
public class NvTitleSceneUIView : NvUIDialogBase {
	/// <summary>
	/// Start button: SetBtnEnable swaps its child sprite and its UIButtonMessage target.
	/// </summary>
	public UIButton m_btnStart ;
    public UISprite m_Bg;
	public UISprite m_Test;
	/// <summary>
	/// Seconds spent in the night background. Only the BG_NIGHT state adds to it, both fade-end
	/// callbacks reset it, and it is compared with m_NormalTime.
	/// </summary>
	private float m_StartNormalTime ;
	/// <summary>
	/// Length in seconds of each iTween fade between the night and morning backgrounds.
	/// </summary>
	private float m_FadeTime = 2.5f ;
	private float m_NormalTime = 5.0f ;
	public UISprite m_StartBtnBg ;
    public Localization m_Localization;
	public UILabel m_InputKey;
	public UnityEngine.GameObject m_InputFrame;
    /// <summary>
    /// Session progress. OnDlgRun moves E_INIT to E_WAITSESSION and starts the session,
    /// OnSessionSuccess sets E_CAN_ENTER, and OnBtnStartClick sets E_ENTERED, so later clicks do
    /// nothing.
    /// </summary>
    public enum E_STATE
    {
        E_INIT = 0 ,
        E_WAITSESSION = 1 ,
        E_CAN_ENTER = 2 ,
        E_ENTERED = 3 ,
    }

    /// <summary>
    /// Background cycle. OnDlgRun acts on BG_MORNING, BG_NIGHT_FADE_IN, BG_NIGHT and
    /// BG_NIGHT_FADE_OUT, and leaves the *_ING states to the iTween completion callbacks.
    /// </summary>
    public enum E_TITLE_BG_STATUS
    {
        BG_MORNING_FADE_IN = 0,
        BG_MORNING_FADE_IN_ING,
        BG_MORNING,
        BG_NIGHT_FADE_IN,
        BG_NIGHT_FADE_IN_ING,
        BG_NIGHT,
        BG_NIGHT_FADE_OUT,
        BG_NIGHT_FADE_OUT_ING
    }
    public E_STATE meState;
    public NvCreateSession mCreateSession; 
    public E_TITLE_BG_STATUS m_BgStatus = E_TITLE_BG_STATUS.BG_MORNING;
    public UIPanel m_ServerEnsurePanel;
    /// <summary>
    /// Resource path that OnDlgInit loads into m_ServerFramePerfab, only while that field is still
    /// null.
    /// </summary>
    public string m_ServerFrameUrl;
    GameObject m_ServerFramePerfab; 
    public NvSelectedServerFrame m_SelectedServer;
    public UIButton m_SelectServerBtn;
    /// <summary>
    /// Set when the session fails and cleared once the cooldown in OnDlgRun has reported the error,
    /// so each failure is reported once.
    /// </summary>
    private bool mHasError = false;
    /// <summary>
    /// Keeps lazyUpdateImpl from posting the status command more than once. It is never reset, so
    /// later edits to the ID field post nothing.
    /// </summary>
    private bool mGetStatus = false;
    /// <summary>
    /// Only E_SELECTED and E_CLEAR are acted on: the server dialog's close callback sets
    /// E_SELECTED, the next frame moves it to E_CLEAR, and the frame after that applies the choice
    /// and settles on E_NORMAL.
    /// </summary>
    [HideInInspector]
    public enum E_WORLD_LIST_STATUS
    {
        E_INIT = 0,
        E_NETWORKING,
        E_NETWORKED,
        E_SELECTING,
        E_SELECTED,
        E_CLEAR,
        E_NORMAL,
        _NUM,
    }
    [HideInInspector]
    public E_WORLD_LIST_STATUS m_WorldStatus;
    /// <summary>
    /// Static world picked in the server list, read in the E_CLEAR step. It is cloned before it
    /// goes to m_SelectedServer.
    /// </summary>
    [HideInInspector]
    public static WorldServerStatus m_SelectedWorldData;
    /// <summary>
    /// Two world IDs that OnBtnStartClick writes to PlayerPrefs as NV_PLAYER_WORLD_ID_1 and
    /// NV_PLAYER_WORLD_ID_2.
    /// </summary>
    [HideInInspector]
    public static int[] m_TempLoginWorldID = new int[2];
    private int m_PlayerLv;
    
    private NvTutorial mTutorial;
    /// <summary>
    /// Starts equal to the 5-second interval, and the cooldown check uses '&gt;'. The first error
    /// is therefore reported on the next frame (5.0 plus deltaTime is more than 5.0); later errors
    /// reset it to 0 and wait the full 5 seconds.
    /// </summary>
    private float mErrorRaisingCDTicks = 5.0f;
    private float mErrorRaisingInterval = 5.0f;
    private bool mErrorRaisingFirstTime = true;

    private NvLocalizationManager m_LocalMgr;

    private NvServerDivideDlgListener m_ServerDivideDlgListener;

	/// <summary>
	/// Sets the night background to alpha 0 so the morning shows first, clears the session token,
	/// and adds and subscribes to the session component. In the editor and the Windows player,
	/// meState jumps to E_CAN_ENTER, so OnDlgRun never reaches E_INIT there and no session is
	/// created.
	/// </summary>
	protected override void OnDlgCreate()
	{
		this.m_Test.enabled = false ;
        m_Bg.alpha = 0;
        NvGame.gSessionToken = string.Empty;
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlayBgm("bgm_title", 0.2f, 0.5f);

        mCreateSession = gameObject.AddComponent<NvCreateSession>();

        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            //for PC Test
           meState = E_STATE.E_CAN_ENTER;            
        }
        
        Utility.SetMenuBarVisible(true);

        mCreateSession.mOnSuccess += OnSessionSuccess;
        mCreateSession.mOnError += OnSessionError;
        m_LocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

    }


    /// <summary>
    /// Success handler for command 40000 posted from lazyUpdateImpl; this is what enables the start
    /// button on PC.
    /// </summary>
    void OnGetStatusOk(uint cmd, object obj1, object obj2)
    {
        SetBtnEnable(true);
    }

    /// <summary>
    /// On failure the button stays disabled, so on PC the player cannot start.
    /// </summary>
    void OnGetStatusFailed(uint cmd, object obj1, object obj2)
    {
    }
    /// <summary>
    /// PC only. The first time the ID field holds text, it checks the ID with InputPlayerIDChk and
    /// replaces a rejected ID with a fixed one. It then creates a default player with that ID,
    /// stores it as the current player ID and posts status command 40000.
    /// </summary>
    protected override void lazyUpdateImpl()
    {
        base.lazyUpdateImpl();
        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (!mGetStatus && !string.IsNullOrEmpty(m_InputKey.text))
            {
                mGetStatus = true;
                //For PC Test Start
                if (!Utility.InputPlayerIDChk(m_InputKey.text))
                {
                    m_InputKey.text = "155009061" ;
                }
                ////For PC Test End
                NvPlayerManager.getInstance().CreateDefaultPlayer(m_InputKey.text);
                Utility.DebugLog("XXXXX id is " + m_InputKey.text);
                NvPlayerManager.getInstance().current_player_id = m_InputKey.text;
                NvNetworkHandler.getInstance().postCommand(40000u, null, OnGetStatusOk, OnGetStatusFailed, true);
            }
        }
    }

    /// <summary>
    /// On Android and iPhone the ID input is hidden, and the button is enabled only if a session
    /// token already exists; otherwise OnSessionSuccess enables it later. Elsewhere the field gets
    /// a default ID and the button waits for OnGetStatusOk.
    /// </summary>
    protected override void OnDlgInit()
    {
        base.OnDlgInit();

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_InputFrame.gameObject.SetActiveRecursively(false);
            if (NvGame.gSessionToken.Length > 0)
            {
                SetBtnEnable(true);
                OnPlayerIDChk(true);
            }
            else
            {
                SetBtnEnable(false);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(m_InputKey.text))
            {
                m_InputKey.text = "2014";
            }

            SetBtnEnable(false);
        }

        // Closes any tutorial UI that is still in the scene.
        mTutorial = GameObject.FindObjectOfType(typeof(NvTutorial)) as NvTutorial;
        if (mTutorial != null)
        {
            mTutorial.CloseAll();
        }
        m_WorldStatus = E_WORLD_LIST_STATUS.E_INIT;
        if (m_ServerFramePerfab == null)
        {
            m_ServerFramePerfab = NvGlobalFunc.ResourceLoad(m_ServerFrameUrl) as GameObject;
        }
        // Starts the pulsing tween on the server select button.
        OnSelectServerBtnAnimationSet();
    }

    /// <summary>
    /// Unsubscribes from the session events so the session component cannot call back into this
    /// destroyed view.
    /// </summary>
    void OnDestroy()
    {
        mCreateSession.mOnSuccess -= OnSessionSuccess;
        mCreateSession.mOnError -= OnSessionError;
    }


    /// <summary>
    /// Enabling shows the "start" sprite, points the button message at OnBtnStartClick, shows the
    /// server panel widgets and may open the world list automatically. Disabling shows
    /// "pleaseWait", clears the message target and hides the panel widgets.
    /// </summary>
    public void SetBtnEnable(bool b) 
    {
        UISprite sc = m_btnStart.GetComponentInChildren<UISprite>();
        UIButtonMessage msg = m_btnStart.GetComponent<UIButtonMessage>();
        if (b)
        {
            sc.spriteName = "start";
            msg.functionName = "OnBtnStartClick";
            Utility.enumWidgets(m_ServerEnsurePanel.transform, setVisibleCallback, true);
            OnAutoPopWorldList();
        }
        else
        {
            sc.spriteName = "pleaseWait";
            msg.functionName = string.Empty ;
            Utility.enumWidgets(m_ServerEnsurePanel.transform, setVisibleCallback, false);
        }
    }

    /// <summary>
    /// Switches to the download scene when the asset bundle loader reports that a preload is
    /// needed. Called after session success and after a PC reconnect.
    /// </summary>
    void CheckDownlaod()
    {
        if ((Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).IsNeedPreload())
        {
            SceneManager tInstance = Singlton.getInstance("SceneManager") as SceneManager;
            tInstance.ChangeScene("Scene - Download", null, true);
        }
    }

    /// <summary>
    /// Works only in E_CAN_ENTER. If a preload is needed it changes scene and returns without
    /// setting E_ENTERED.
    /// </summary>
    void OnBtnStartClick()
    {
        if (meState == E_STATE.E_CAN_ENTER)
        {
            if ((Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).IsNeedPreload())
            {
                SceneManager tInstance = Singlton.getInstance("SceneManager") as SceneManager;
                tInstance.ChangeScene("Scene - Download", null, true);
                return;
            }

            // Saves the two world IDs before any login path starts.
            PlayerPrefs.SetInt("NV_PLAYER_WORLD_ID_1", m_TempLoginWorldID[0]);
            PlayerPrefs.SetInt("NV_PLAYER_WORLD_ID_2", m_TempLoginWorldID[1]);
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_cut", false);

            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                //for PC test
                if (m_InputKey.text.Equals("s"))
                {
                    (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
                    NvPlayerManager.getInstance().Login(2005.ToString(), string.Empty, OnLogInDone, false);
                }
                else
                {
                    PlayerPrefs.SetString("PC_TEST_ID", m_InputKey.text);
                    // A non-numeric ID makes int.Parse throw here, so Login is not reached for
                    // that input.
                    int playeID = int.Parse(m_InputKey.text);
                    (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
                    NvPlayerManager.getInstance().Login(m_InputKey.text, string.Empty, OnLogInDone, false);
                }
            }
            else
            {
                OnCallPlayerList();
            }
            // Set after the login or player list request has started, so a repeated click in the
            // same dialog is ignored.
            meState = E_STATE.E_ENTERED;
            Utility.SetMenuBarVisible(false);
        }

    }

    /// <summary>
    /// Login callback: hides the loading indicator and prepares the tutorial manager with
    /// EnterNextScene as its callback.
    /// </summary>
    public void OnLogInDone()
    {
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

        CreateTutorial(EnterNextScene);
    }

    /// <summary>
    /// Resets the tutorial manager and copies the current player's level into it in the editor, the
    /// Windows player, Android and iPhone. Other platforms keep whatever ResetTutorial leaves. It
    /// then registers cb; when cb runs is up to NvTutorialManager.
    /// </summary>
    private void CreateTutorial(NvTutorialManager.Loadcallback cb = null)
    {
        NvTutorialManager tInstance = Singlton.getInstance("NvTutorialManager") as NvTutorialManager;
        tInstance.ResetTutorial();

        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            //for PC test
            tInstance.mPlayerLevel = NvPlayerManager.getInstance().CurrentPlayer.level;
        }
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            tInstance.mPlayerLevel = NvPlayerManager.getInstance().CurrentPlayer.level;
        }

        tInstance.SetCallback(cb);
    }

    /// <summary>
    /// Chooses the scene after login. ID "s" or 0 goes to SelectCharacter. Any other ID goes to
    /// StoryBoardScene when NV_STORY_END is stored as 0, and otherwise to ConstructionSite.
    /// Example: ID 155009061 with no NV_STORY_END key goes to ConstructionSite.
    /// </summary>
    private void EnterNextScene()
    {
        if (m_InputKey.text.Equals("s"))
        {
            ((SceneManager)(Singlton.getInstance("SceneManager"))).ChangeScene("SelectCharacter", null, true);
            return;
        }

        int playeID = int.Parse(m_InputKey.text);
        // Sets the global tutorial flag whatever the ID is.
        TutorialInitChk(playeID);
        if (playeID == 0)
        {
            ((SceneManager)(Singlton.getInstance("SceneManager"))).ChangeScene("SelectCharacter", null, true);
        }
        else
        {
            if (PlayerPrefs.HasKey("NV_STORY_END") && PlayerPrefs.GetInt("NV_STORY_END") == 0)
            {
                (Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("StoryBoardScene", null, true);
            }
            else
            {
                (Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("Scene - ConstructionSite", null, false);
            }

        }


    }




    /// <summary>
    /// Runs three independent state machines every frame: session, background fade and world list
    /// handover.
    /// </summary>
    protected override void OnDlgRun()
    {

        switch (meState)
        {
            // Reached only on platforms where OnDlgCreate did not skip to E_CAN_ENTER, or after
            // ReconnetGameServer resets the state on mobile.
            case E_STATE.E_INIT:
                meState = E_STATE.E_WAITSESSION;
                mCreateSession.CreateSession();
                break;

            // While an error is pending, the timer grows by deltaTime until it passes
            // mErrorRaisingInterval. The error is then reported once through ForceBackToTitle,
            // with the session's error message if it has one, and that message is cleared so it is
            // not sent again.
            case E_STATE.E_WAITSESSION:
                if (mHasError)
                {
                    //error raising cool down, exclude the first one
                    mErrorRaisingCDTicks += Time.deltaTime;
                    if (mErrorRaisingCDTicks > mErrorRaisingInterval)
                    {
                        mHasError = false;
                        mErrorRaisingCDTicks = 0.0f;
                        NvLocalizationManager mgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
                        string loginTolbl = mgr.GetValue("CreateSessionIxdalorError");
                        if (mCreateSession.mErrorMsg != null)
                        {
                            NvGame.getInstance().ForceBackToTitle(loginTolbl, mCreateSession.m_LastErrorCode, mCreateSession.mErrorMsg);
                            Utility.DebugLogError("Auth Error =======> Auth Error");
                            mCreateSession.mErrorMsg = null;                            
                        }
                        else
                        {
                            NvGame.getInstance().ForceBackToTitle(loginTolbl, mCreateSession.m_LastErrorCode);
                        }
                    }
                }
                else if(!mHasError && mCreateSession.meState == NvCreateSession.E_STATE.E_ERROR)
                {
                    mHasError = true;
                    if (mErrorRaisingFirstTime)
                    {
                        mErrorRaisingFirstTime = false;
                    }
                    else
                    {
                        mErrorRaisingCDTicks = 0.0f;
                    }
                }
                break;


        }


        // Morning holds until m_StartNormalTime passes m_NormalTime. The night image then fades in
        // over m_FadeTime, holds for m_NormalTime seconds and fades out, and NightFadeOutEnd
        // returns the cycle to BG_MORNING.
        switch (m_BgStatus)
        {
            case E_TITLE_BG_STATUS.BG_MORNING:
                {
                    if (m_StartNormalTime > m_NormalTime)
                    {
                        m_BgStatus = E_TITLE_BG_STATUS.BG_NIGHT_FADE_IN;
                    }
                }
                break;

            // Starts the tween once and moves straight to the _ING state so it is not started
            // again next frame. iTween calls SetBgAlpha on every update and NightFadeInEnd when
            // done.
            case E_TITLE_BG_STATUS.BG_NIGHT_FADE_IN:
                iTween.ValueTo(gameObject, iTween.Hash(
                                    "from", 0.01,
                                    "to", 1,
                                    "time", m_FadeTime,
                                    "easetype", iTween.EaseType.linear,
                                    "onupdate", "SetBgAlpha",
                                    "oncompletetarget", this.gameObject,
                                    "oncomplete", "NightFadeInEnd"));
                m_BgStatus = E_TITLE_BG_STATUS.BG_NIGHT_FADE_IN_ING;
                break;

            case E_TITLE_BG_STATUS.BG_NIGHT:
                {
                    m_StartNormalTime += Time.deltaTime ;

                    if (m_StartNormalTime > m_NormalTime)
                    {
                        m_BgStatus = E_TITLE_BG_STATUS.BG_NIGHT_FADE_OUT;
                    }
                }
                break;

            // Mirror of the fade-in: alpha goes from 1 to 0, and NightFadeOutEnd then restarts the
            // morning hold.
            case E_TITLE_BG_STATUS.BG_NIGHT_FADE_OUT:
                iTween.ValueTo(gameObject, iTween.Hash(
                 "from", 1,
                 "to", 0,
                 "time", m_FadeTime,
                 "easetype", iTween.EaseType.linear,
                 "onupdate", "SetBgAlpha",
                 "oncompletetarget", this.gameObject,
                 "oncomplete", "NightFadeOutEnd"));
                m_BgStatus = E_TITLE_BG_STATUS.BG_NIGHT_FADE_OUT_ING;
                break;

            case E_TITLE_BG_STATUS.BG_NIGHT_FADE_OUT_ING:
                break;
        }


        // Applies a server-list choice over two frames: E_SELECTED becomes E_CLEAR, then E_CLEAR
        // shows the widgets again, shows and saves the chosen world, and makes it the current
        // world.
        switch (m_WorldStatus)
        {
            case E_WORLD_LIST_STATUS.E_SELECTED:
                m_WorldStatus = E_WORLD_LIST_STATUS.E_CLEAR;
                break;
            case E_WORLD_LIST_STATUS.E_CLEAR:
                Utility.enumWidgets(m_btnStart.transform, setVisibleCallback, true);
                Utility.enumWidgets(m_ServerEnsurePanel.transform, setVisibleCallback, true);
                // Null until a world has been chosen in the list; in that case the widgets are
                // only shown again.
                if (m_SelectedWorldData != null)
                {
                    m_SelectedServer.SetData(m_SelectedWorldData.Clone(), m_LocalMgr);
                    m_SelectedServer.SaveServerName();
                    m_SelectedServer.Display();
                    NvPlayerManager.getInstance().current_world_id = m_SelectedWorldData.id.ToString();
                }
                m_WorldStatus = E_WORLD_LIST_STATUS.E_NORMAL;
                break;
        }
    }

    /// <summary>
    /// iTween completion callback: clears the hold timer and starts the night hold.
    /// </summary>
    private void NightFadeInEnd()
    {
        m_StartNormalTime = 0.0f;
        m_BgStatus = E_TITLE_BG_STATUS.BG_NIGHT;
    }

    private void SetBgAlpha (float v) 
    {
        m_Bg.alpha = v ;
    }

    /// <summary>
    /// iTween completion callback: clears the timer and returns to the morning state.
    /// </summary>
    private void NightFadeOutEnd()
    {
        m_StartNormalTime = 0.0f;
        m_BgStatus = E_TITLE_BG_STATUS.BG_MORNING;
    }

    /// <summary>
    /// On mobile it resets to E_INIT so OnDlgRun creates a new session. Elsewhere the title becomes
    /// enterable at once and checks for a pending download.
    /// </summary>
    public void ReconnetGameServer()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            meState = E_STATE.E_INIT;
        }
        else
        {
            meState = E_STATE.E_CAN_ENTER;
            SetBtnEnable(true);
            CheckDownlaod();
        }
    }

    /// <summary>
    /// Arms the error cooldown described in OnDlgRun. Only the first error skips the wait; later
    /// ones reset the timer to 0.
    /// </summary>
    void OnSessionError()
    {
        Utility.DebugLog("Create Session Error!!" + mCreateSession.meState + ", code = " + mCreateSession.m_LastErrorCode);
        if (!mHasError)
        {
            mHasError = true;
            if (mErrorRaisingFirstTime)
            {
                mErrorRaisingFirstTime = false;
            }
            else
            {
                mErrorRaisingCDTicks = 0.0f;
            }
        }
    }

    /// <summary>
    /// Order matters: the state must be E_CAN_ENTER before the button works, enabling the button
    /// may open the world list, OnPlayerIDChk picks a world from the new session's list, and the
    /// download check may leave the scene.
    /// </summary>
    void OnSessionSuccess()
    {
        Utility.DebugLog("Create Session Success!!");
        meState = E_STATE.E_CAN_ENTER;
        SetBtnEnable(true);
        OnPlayerIDChk(true);
        CheckDownlaod();
    }

    //===================================================

    void TutorialInitChk(int id) 
    {
        NvTutorialManager.TUTORIAL_FLAG = true;
    }


    /// <summary>
    /// Widget visitor for Utility.enumWidgets. A node with NvUIBase is shown or hidden through
    /// setVisible and returns true. Any other node has its collider and active flag set to args and
    /// returns false.
    /// </summary>
    bool setVisibleCallback(Transform tr, object args)
    {
        bool v = (bool)args;
        NvUIBase ui = tr.GetComponent<NvUIBase>();

        if (ui != null)
        {
            ui.setVisible(v);
            return true;
        }

        if (tr.collider != null)
        {
            tr.collider.enabled = v;
        }

        tr.gameObject.active = v;

        return false;
    }


    /// <summary>
    /// Opens the server divide dialog. When it closes, the world handover in OnDlgRun starts and
    /// the button pulse restarts. This also clears the auto-open flag.
    /// </summary>
    void OnGetWorldListClicked()
    {
        m_ServerDivideDlgListener = Singlton.getInstance("NvServerDivideDlgListener") as NvServerDivideDlgListener;
        m_ServerDivideDlgListener.Open();
        m_ServerDivideDlgListener.m_OnClose = delegate(object sender , System.EventArgs e)
                            {
                                m_WorldStatus = E_WORLD_LIST_STATUS.E_SELECTED;
                                OnSelectServerBtnAnimationSet();
                            };                            
        
        m_AutoPopWorldListFlag = false;
        Utility.DebugLogWarning(">>>>>>   STEP 4: GET WORLD LIST <<<<<<");
    }

    /// <summary>
    /// Returns the highest open world key, with "1" when none is open. Example: keys 1, 3 and 5
    /// with world 5 closed give "3". Every key must parse as an int.
    /// </summary>
    string getMaxIDinWorldList()
    {
        string ID = "-1";

        foreach (string k in mCreateSession.mSession.world_list.Keys)
        {
            if (int.Parse(k) > int.Parse(ID) && mCreateSession.mSession.world_list[k].open_flag == 1)
            {
                ID = k;
            }
        }

        if (int.Parse(ID) == -1)
        {
            ID = "1";
        }
        return ID;
    }

    /// <summary>
    /// With isChk true it picks the world: the saved NV_PLAYER_WORLD_ID if the session lists it,
    /// otherwise the highest open world, then shows and saves it. With false it stores the current
    /// world ID and server name in PlayerPrefs. The chosen ID must be a key of world_list.
    /// </summary>
    void OnPlayerIDChk(bool isChk)
    {

        string maxID = getMaxIDinWorldList();
        Debug.LogError("==>>OnPlayerIDChk 1");
        if (isChk)
        {
            if (PlayerPrefs.HasKey("NV_PLAYER_WORLD_ID"))
            {
                if (mCreateSession.mSession.world_list.ContainsKey(PlayerPrefs.GetInt("NV_PLAYER_WORLD_ID").ToString()))
                {
                    NvPlayerManager.getInstance().current_world_id = PlayerPrefs.GetInt("NV_PLAYER_WORLD_ID").ToString();
                }
                else
                {
                    NvPlayerManager.getInstance().current_world_id = maxID;
                }

                WorldServerStatus wsData = new WorldServerStatus();
                wsData = mCreateSession.mSession.world_list[NvPlayerManager.getInstance().current_world_id.ToString()];
                m_SelectedServer.SetData(wsData, m_LocalMgr);
                m_SelectedServer.Display();
                m_SelectedServer.SaveServerName();
                Debug.LogError("==>>OnPlayerIDChk 2");
            }
            else
            {
                NvPlayerManager.getInstance().current_world_id = maxID;

                WorldServerStatus wsData = new WorldServerStatus();
                wsData = mCreateSession.mSession.world_list[NvPlayerManager.getInstance().current_world_id.ToString()];
                m_SelectedServer.SetData(wsData, m_LocalMgr);
                m_SelectedServer.Display();
                m_SelectedServer.SaveServerName();
                Debug.LogError("==>>OnPlayerIDChk 3");
            }

        }
        else
        {
            PlayerPrefs.SetInt("NV_PLAYER_WORLD_ID", int.Parse(NvPlayerManager.getInstance().current_world_id));

            WorldServerStatus wsData = new WorldServerStatus();
            wsData = mCreateSession.mSession.world_list[NvPlayerManager.getInstance().current_world_id.ToString()];
            PlayerPrefs.SetString("NV_SERVER_NAME", wsData.name);
            Debug.LogError("==>>OnPlayerIDChk 4");
        }
    }

    /// <summary>
    /// Requests the player list for the current world. device_id is "1" on Android, "2" on iPhone
    /// and "0" elsewhere. The dialog stays locked until one of the two handlers unlocks it.
    /// </summary>
    void OnCallPlayerList()
    {
        NvGame.gWorldId = NvPlayerManager.getInstance().current_world_id;
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("world_id", NvPlayerManager.getInstance().current_world_id);
        string deviceId = "0";
        if (Application.platform == RuntimePlatform.Android)
        {
            deviceId = "1";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            deviceId = "2";
        }

        arg.addField("device_id", deviceId);
        NvNetworkHandler.getInstance().postCommandSafe(11010u, arg, OnPlayerListOk, OnPlayerListError, false);
        Lock();
        Utility.DebugLogWarning(">>>>>>   STEP 5: PLAYER GETList <<<<<<");
    }

    /// <summary>
    /// A response of the wrong type is treated as an error. On success it stores the message, saves
    /// the world choice and opens the player list scene; Unlock runs in every case.
    /// </summary>
    void OnPlayerListOk(uint msgId, object obj, object userObj)
    {
        Utility.DebugLog("=====> OnPlayerLoginOk");
        MsgPlayerList playerRoleMsg = obj as MsgPlayerList;
        if (playerRoleMsg == null) { OnPlayerListError(msgId, obj, userObj); return; }
        Utility.DebugLog("#####################################" + playerRoleMsg.player_list.Count);
        if (playerRoleMsg.isSuccess)
        {
            NvPlayerManager.getInstance().mPlayerRoleMsg = playerRoleMsg;
            OnPlayerIDChk(false);
            SceneManager tInstance = Singlton.getInstance("SceneManager") as SceneManager;
            tInstance.ChangeScene("Scene - PlayerList", null, true);
        }
        Unlock();
    }
    void OnPlayerListError(uint msgId, object obj, object userObj)
    {
        Utility.DebugLog("=====> OnPlayerLoginError");
        Unlock();
    }


    /// <summary>
    /// Static flag. When it is set, the next SetBtnEnable(true) opens the world list once and
    /// clears it.
    /// </summary>
    [HideInInspector]
    public static bool m_AutoPopWorldListFlag = false;
    void OnAutoPopWorldList()
    {
        if (m_AutoPopWorldListFlag)
        {
            m_AutoPopWorldListFlag = false;
            OnGetWorldListClicked();
        }
    }

    /// <summary>
    /// Starts a ping-pong scale tween to 1.2 on the server select button; nothing happens if the
    /// button is not assigned.
    /// </summary>
    void OnSelectServerBtnAnimationSet()
    {
        if (m_SelectServerBtn != null)
        {
            var scale = new TweenScale();
            scale = TweenScale.Begin(m_SelectServerBtn.gameObject, 0.8f, new Vector3(1.2f, 1.2f, 1.0f));
            scale.style = UITweener.Style.PingPong;
        }
    }

}
