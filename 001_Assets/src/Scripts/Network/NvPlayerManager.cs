/*
 * Keeps the local player and plays the effect scenes for level-ups, finished quests and event
 * score gains. Each frame, Update compares the cached level with the current player's level and
 * either loads the level-up scene or defers it. It also starts queued quest-finish and score-up
 * effects, one of each kind at a time. OnSceneloaded hooks each loaded scene's completion
 * callback, and those handlers clear the busy state so the next queued item can play. Player
 * objects are pooled under a root object created in Awake. Field changes on the current player are
 * sent to weakly referenced listeners registered by field name.
 */
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

public class NvPlayerManager : MonoBehaviour, SceneSwitchListener
{
	public MsgPlayerList mPlayerRoleMsg = null;

	/// <summary>
	/// Signature of the event that ResetScorePlayStatus raises once the last queued score-up has
	/// finished playing.
	/// </summary>
	public delegate void OnEventScorePlayEnd(object Sender, System.EventArgs e);

	public event OnEventScorePlayEnd m_OnEventScorePlayEnd;
	
	/// <summary>
	/// When true, Update holds queued score-ups back, and OnPreSceneSwitch keeps the queue instead
	/// of clearing it.
	/// </summary>
	public bool m_PendingEvnetScore = false;	// Flag switch
	
	/// <summary>
	/// Set by the username/password Login overload after it completes its local login.
	/// </summary>
	private bool m_IsAlreadySendLogin = false;
	
	private int m_dungeonId = 0;

	private GameObject mPlayerRoot = null;
		
	private ChargeSceneController mChargeSceneController = null;

	/// <summary>
	/// Counts score-ups still waiting; the one playing now has already been removed from the queue.
	/// </summary>
	public int EventScoreCount
	{
		get
		{
			return m_EventScoreChain.Count;
		}
	}

    /// <summary>
    /// Score of the item handed to ScoreGotScene. It is stored here because the scene loads
    /// asynchronously and OnSceneloaded reads this field.
    /// </summary>
    public int m_EventUpScore = 0;					// UP 分數
		
	/// <summary>
	/// True from the moment ScoreGotScene is requested until its AutoDestroyAfterAnim reports
	/// finished; while true, no further score-up starts.
	/// </summary>
	private bool m_IsPlayingScoreUp = false;
	
	private class EventScoreContext
	{
		public string mTitle;
		public int mScore;
		
		public EventScoreContext(string title, int score)
		{
			mTitle = title;
			mScore = score;
		}
	}

	public int QuestFinishMsgCount
	{
	    get
	    {
	        return m_QuestFinishMsgChain.Count;
	    }
	}
	
	/// <summary>
	/// Finds the controller lazily. If ChargeUI_Root is not in the scene yet, it starts loading
	/// ChargeScene once and returns null; OnSceneloaded fills the field later, so callers must
	/// handle null on early reads.
	/// </summary>
	public ChargeSceneController ChargeController
	{
		get 
		{
			if (mChargeSceneController == null)
			{
				GameObject controller = GameObject.Find("ChargeUI_Root");
				if (controller != null)
				{
					mChargeSceneController = controller.GetComponent<ChargeSceneController>();
				}
				else
				{
					if (!IsChargeSceneLoading)
					{
						IsChargeSceneLoading = true;
						
						(Singlton.getInstance("SceneManager") as SceneManager).AddScene("ChargeScene", 
						                                                                new SceneLoadItem.delegateCallBack(OnSceneloaded),
						                                                                true);
					}
				}
			}
			return mChargeSceneController; 
		} 
	}

	/// <summary>
	/// Prevents a second ChargeScene load while the first one is pending; OnSceneloaded resets it.
	/// </summary>
	private bool IsChargeSceneLoading = false;

	public bool IsAlreadySendLogin
	{
		get { return m_IsAlreadySendLogin; }
	}

	//是否處於等待升級動畫執行的狀態, 可以是老舊的召喚系統, 或者單純地逼迫升級動畫必須等到條件成熟才能出現
	public bool mPendingLevelup = false;

	//有幾個要等待出現的Level Up
	private int mLevelupEffectStack = 0;

    /// <summary>
    /// Setting this to false releases deferred level-ups. However many have stacked,
    /// PopLevelupEffect with its default argument loads LevelupScene once and empties the stack.
    /// For example, two level-ups while pending give a stack of 2, which shows one scene on
    /// release.
    /// </summary>
    public bool PendingLevelupEffect 
    { 
        get { return mPendingLevelup; }
        set
        {
            if (mPendingLevelup != value)
            {
                mPendingLevelup = value; 
                if (!mPendingLevelup)
                {
                    if (mLevelupEffectStack > 0)
                    {
                        PopLevelupEffect();
                    }

                    mLevelupEffectStack = 0;
                }
            }
        }
    }
	
	public int LevelupEffectStack { get { return mLevelupEffectStack; }}

    /// <summary>
    /// mSlots holds the players in use; mIdlePool holds deactivated players kept for reuse by
    /// CreatePlayer.
    /// </summary>
    private List<NvPlayer> mSlots = new List<NvPlayer>();

    private List<NvPlayer> mIdlePool = new List<NvPlayer>();
		
    private NvPlayer mCurrentPlayer = null;

	/// <summary>
	/// Reading this property creates and caches a player if none exists, so even Update's level
	/// check can create one.
	/// </summary>
	public NvPlayer CurrentPlayer
	{
		get 
		{ 
			if (mCurrentPlayer == null)
			{
				mCurrentPlayer = CreatePlayer();
				mCurrentPlayer.bChangeValueNotify = true;
			}
			return mCurrentPlayer; 
		}
	}

    private string mCurrentArea = string.Empty;

    public string mDownloadUrl = string.Empty;

	/// <summary>
	/// A queue fed by ShowQuestFinishMessage. Update and PopQuestFinishMessage take names from the
	/// front.
	/// </summary>
	public List<string> m_QuestFinishMsgChain = new List<string>();

	public string m_EventTitle = string.Empty;

	/// <summary>
	/// A FIFO queue of score-ups added by ShowEventScoreUp. It is cleared on a scene switch unless
	/// m_PendingEvnetScore is set.
	/// </summary>
	private List<EventScoreContext> m_EventScoreChain = new List<EventScoreContext>();
	//Quest做完
	public bool PendingQuestFinishEffect = false;

	/// <summary>
	/// -1 means the level is not known yet. Update seeds it from the player without playing an
	/// effect, then watches it for changes.
	/// </summary>
	public int mPlayerLv = -1;

	public string current_user_id = string.Empty;
	
	/// <summary>
	/// CreateDefaultPlayer, OnLoginOk and OnLoginFailed parse this with int.Parse, so it must hold
	/// a number when a player is created there.
	/// </summary>
	public string current_player_id = "0";
	
	public string current_world_id = "1";

	//當目前有其他的任務名稱顯示時，先不顯示，存到這裡等待顯示
	public List<string> mPopedQuestFinishMessage = new List<string>();

	public string CurrentQuestName = string.Empty;

	private string m_PlatformUserID;			// 平台 ID
	
	public string PlatformUserID
	{
		get { return m_PlatformUserID; }
		set { m_PlatformUserID = value; }
	}
	
	//還在玩的角色飛行火箭那個event
    public event System.EventHandler eventQuestBegin;

    public event System.EventHandler eventQuestFinish;

    public event System.EventHandler eventLevelupFinish;
		
	// --------------------------------------------------------
	public static NvPlayerManager getInstance()
	{
		return Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
	}

	/// <summary>
	/// Loads LevelupScene once per call and does nothing if the stack is empty. PopAllShowOne true
	/// clears the whole stack; false consumes one entry.
	/// </summary>
	public void PopLevelupEffect(bool PopAllShowOne = true)
	{
		if (mLevelupEffectStack > 0)
		{
			if (PopAllShowOne)
            {
                mLevelupEffectStack = 0;
			}
			else
			{
				mLevelupEffectStack--;
			}
			
			(Singlton.getInstance("SceneManager") as SceneManager).AddScene("LevelupScene",
			                                                                new SceneLoadItem.delegateCallBack(OnSceneloaded),
			                                                                false);
		}
	}

    // --------------------------------------------------------
    void Update()
    {
		// A positive cache means it has been seeded, so a mismatch is a real level change. For
		// example, cache 5 and player level 6: the cache becomes 6 and the scene is loaded or
		// stacked.
		if (mPlayerLv > 0)
		{
			if (CurrentPlayer != null && mPlayerLv != CurrentPlayer.level)
			{
				mPlayerLv = CurrentPlayer.level;
                // While level-ups are pending, they are counted rather than shown; releasing
                // PendingLevelupEffect plays them.
                if (!mPendingLevelup)
                {
                    (Singlton.getInstance("SceneManager") as SceneManager).AddScene("LevelupScene",
                                                                                                    new SceneLoadItem.delegateCallBack(OnSceneloaded),
                                                                                                    false);
                }
                else
                {
                    mLevelupEffectStack ++;
                }
				
				// Refreshes the main menu view, if it is open, so it reflects the new level.
				NvGameUISceneManager UISceneManagement = Singlton.getInstance("NvGameUISceneManager") as NvGameUISceneManager;
				NvUIDialogManager dialog_MainMenu = UISceneManagement.findUIDialogManager("MainMenuUIRoot");
				if (dialog_MainMenu != null )
				{
					NvMainMenuSceneUIView mainView = dialog_MainMenu.FindDialog("MainMenuSceneView") as NvMainMenuSceneUIView;
					if (mainView != null)
					{
						mainView.ApplyRaidBossState();
						mainView.SetLevelDirty();
					}
				}
			}
		}
		else if (CurrentPlayer != null && CurrentPlayer.level > 0)//為了保險
		{
			// Seeds the cache once the player reports a positive level. No effect plays on this
			// first reading.
			mPlayerLv = CurrentPlayer.level;
		}
		
		//飛行火箭效果
		if (!PendingQuestFinishEffect)
		{
			// An empty CurrentQuestName means no quest-finish effect is playing, so the next
			// queued name can start.
			if (CurrentQuestName == string.Empty && m_QuestFinishMsgChain.Count > 0)
			{
				string questName = m_QuestFinishMsgChain[0];
				m_QuestFinishMsgChain.RemoveAt(0);

				DoQuestFinishMessage(questName);
			}
		}
		else if (CurrentQuestName == string.Empty && mPopedQuestFinishMessage.Count > 0)
		{
			// While PendingQuestFinishEffect is set, only names deferred because another effect
			// was playing are replayed.
			string questName = mPopedQuestFinishMessage[0];
			mPopedQuestFinishMessage.RemoveAt(0);
			
			DoQuestFinishMessage(questName);
		}

		if (!m_PendingEvnetScore)
		{
			if (m_EventScoreChain.Count > 0 && !m_IsPlayingScoreUp)
			{
				EventScoreContext scoreCtx = m_EventScoreChain[0];
				m_EventScoreChain.RemoveAt(0);

				// Copied into fields because OnSceneloaded reads them after the asynchronous load
				// finishes.
				m_EventTitle = scoreCtx.mTitle;
				m_EventUpScore = scoreCtx.mScore;
				
				(Singlton.getInstance("SceneManager") as SceneManager).AddScene("ScoreGotScene",
				                                                                new SceneLoadItem.delegateCallBack(OnSceneloaded),
				                                                                true);
				// Set right after the load request; ResetScorePlayStatus clears it when the
				// animation ends.
				m_IsPlayingScoreUp = true;	
			}
		}
    }

	public void ShowQuestFinishMessage(string QuestName)
	{
		//將其他任務的名稱放入目前要顯示的清單
		m_QuestFinishMsgChain.Add(QuestName);
	}
	
	public void ShowEventScoreUp(string title, int score)
	{
		m_EventScoreChain.Add(new EventScoreContext(title, score));
	}
	
	/// <summary>
	/// Does not check PendingQuestFinishEffect. If an effect is already playing,
	/// DoQuestFinishMessage parks the name in mPopedQuestFinishMessage.
	/// </summary>
	public void PopQuestFinishMessage() 
	{
		if (m_QuestFinishMsgChain.Count > 0)
		{
			string questName = m_QuestFinishMsgChain[0];
			m_QuestFinishMsgChain.RemoveAt(0);
			
			DoQuestFinishMessage(questName);
		}
	}

	/// <summary>
	/// eventQuestBegin fires when the scene load is requested, before the effect has actually
	/// started playing.
	/// </summary>
	private void DoQuestFinishMessage(string QuestName)
	{
		//飛行火箭效果一次只播一個
		//如果目前的CurrentQuestName沒有值則直接顯示效果,並將CurrentQuestName換成QuestName
		//反之則將QuestName塞到mPopedQuestFinishMessage, 在Update()會檢查是其任務名稱還在播放
		if (CurrentQuestName == string.Empty)
		{
			CurrentQuestName = QuestName;
			
			(Singlton.getInstance("SceneManager") as SceneManager).AddScene("QuestFinishScene",
			                                                                new SceneLoadItem.delegateCallBack(OnSceneloaded),
			                                                                true);
			if (eventQuestBegin != null)
			{
				eventQuestBegin(this, System.EventArgs.Empty);
			}
		}
		else
		{
			mPopedQuestFinishMessage.Add(QuestName);
		}
	}

	/// <summary>
	/// Dispatches on the scene name. Each branch finds a fixed object in the loaded scene and hooks
	/// its completion callback, which assumes that object exists.
	/// </summary>
	void OnSceneloaded(string sceneName)
	{
		if (sceneName == "QuestFinishScene")
		{
			GameObject goNode = GameObject.Find("Quest Finish Node");
			
			QuestFinishEffect effect = goNode.GetComponent<QuestFinishEffect>();
			// On completion, OnQuestFinishEffectDone clears CurrentQuestName so Update can start
			// the next quest name.
			effect.eventOnFinished += OnQuestFinishEffectDone;
			effect.questName = CurrentQuestName;
			effect.Play();
		}
		else if (sceneName == "ChargeScene")
		{
			GameObject goNode = GameObject.Find("ChargeUI_Root");
			mChargeSceneController = goNode.GetComponent<ChargeSceneController>();
			
			// Cleared so a later ChargeController read can load the scene again if the controller
			// has gone.
			IsChargeSceneLoading = false;
		}
		else if (sceneName == "LevelupScene")
		{
			GameObject goNode = GameObject.Find("LvNode/levelup/line");
			LevelUpLine lv = goNode.GetComponent<LevelUpLine>();
			lv.mCallBack += OnLevelupEffectDone;
		}
		else if (sceneName.Equals("ScoreGotScene"))
		{
			GameObject goNode = GameObject.Find("ScoreGotRoot");
			EventScoreUpScene eventScorePlayScene = goNode.GetComponent<EventScoreUpScene>();
			eventScorePlayScene.SetUpDetail(m_EventTitle, m_EventUpScore);

			AutoDestroyAfterAnim aa = goNode.GetComponent<AutoDestroyAfterAnim>();
			aa.mOnFinsih += this.ResetScorePlayStatus;
		}
	}

	/// <summary>
	/// Raises m_OnEventScorePlayEnd only when the queue is empty, that is, after the last queued
	/// score-up rather than after each one.
	/// </summary>
	private void ResetScorePlayStatus()
	{
		m_IsPlayingScoreUp = false;
		
		if (m_EventScoreChain.Count <= 0
		    && m_OnEventScorePlayEnd != null)
		{
			m_OnEventScorePlayEnd(this, System.EventArgs.Empty);
		}
	}

	void OnLevelupEffectDone()
	{
		//這時候Scene是載入ok的, Levelup的效果有播完
		if (eventLevelupFinish != null)
		{
			eventLevelupFinish(this, System.EventArgs.Empty);
		}
	}

    //飛行火箭完成
    void OnQuestFinishEffectDone(object sender, System.EventArgs e)
    {
		//CurrentQuestName需要先歸0
		CurrentQuestName = string.Empty;
		
		if (eventQuestFinish != null)
		{
			eventQuestFinish(this, System.EventArgs.Empty);
		}
	}
        
    // --------------------------------------------------------
	//played in new pool or idle pool
    private NvPlayer CreatePlayer()
    {
        // Reuses the front of the idle pool and reactivates it; otherwise builds a new object
        // under mPlayerRoot, which needs Awake to have run first. Either way the player is added
        // to mSlots.
        NvPlayer newPlayer = null;
        if (mIdlePool.Count > 0)
        {
            newPlayer = mIdlePool[0];
            mIdlePool.RemoveAt(0);
            newPlayer.gameObject.SetActiveRecursively(true);
        }
        else
        {
            GameObject playerGo = new GameObject("Player");
            playerGo.transform.parent = mPlayerRoot.transform;
            playerGo.transform.localPosition = Vector3.zero;
            playerGo.transform.localRotation = Quaternion.identity;
            playerGo.transform.localScale = Vector3.one;

            newPlayer = playerGo.AddComponent<NvPlayer>();
        }

        mSlots.Add(newPlayer);
        return newPlayer;
    }

    /// <summary>
    /// Players not in mSlots are ignored, so removing the same player twice has no effect. A
    /// removed player is deactivated, pooled and stripped of NvProxy components, so a reused player
    /// starts with none.
    /// </summary>
    public void RemovePlayer(NvPlayer player)
    {
        if (mSlots.Contains(player))
        {
            player.gameObject.SetActiveRecursively(false);
            mSlots.Remove(player);
            mIdlePool.Add(player);

			//同步清除currentPlayer这个错误的指标
			if (player == mCurrentPlayer) mCurrentPlayer = null;

            var proxyScripts = player.GetComponents<NvProxy>();
            foreach (var proxyScript in proxyScripts)
            {
                Destroy(proxyScript);
            }
        }
    }

	/// <summary>
	/// A null msg is ignored. A missing owner is filled in from current_user_id, which must parse
	/// as an int, with player id 0; that sends the player to SelectCharacter.
	/// </summary>
	public void Login(MsgWorldPlayerLogin msg)
    {
		if(msg == null)
		{
			return;
		}	
		
		if(msg.owner == null)
		{
			msg.owner = new UserBaseData();
			msg.owner.user_id = int.Parse(NvPlayerManager.getInstance().current_user_id);
			msg.owner.player_id = 0;
		}
		
		current_user_id = msg.owner.user_id.ToString();
		current_player_id = msg.owner.player_id.ToString();

		// An existing player is kept as it is; its base data is only set when the player is
		// created here.
		if (mCurrentPlayer == null)
		{
			mCurrentPlayer = CreatePlayer();
			mCurrentPlayer.bChangeValueNotify = true;
			
			//這樣writePlayerStatus才能抓到有效的值
			mCurrentPlayer.player_user_id = msg.owner.user_id.ToString();
			mCurrentPlayer.playerId = msg.owner.player_id;
	
			mCurrentPlayer.SetBaseData(msg.owner);
		}
		
		NvTutorialManager.TUTORIAL_FLAG = true; 

		Utility.DebugLogWarning(">>>>> user_id : " + msg.owner.user_id + " | player_id : " + msg.owner.player_id);
		// Player id 0 goes to character selection. Otherwise the game goes to StoryBoardScene if
		// NV_STORY_END is stored as 0, or else to the construction site.
		if (msg.owner.player_id == 0)
		{
			(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("SelectCharacter", null, true);
		}
		else 
		{
			// update storyboard
			if(PlayerPrefs.HasKey("NV_STORY_END"))
			{
				if(PlayerPrefs.GetInt("NV_STORY_END") == 0) // 劇組動畫沒播完
				{
					(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("StoryBoardScene", null, true);
					return;
				}
			}
			(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("Scene - ConstructionSite", null);
		}
    }

    public delegate void OnLoginOkCB();
    /// <summary>
    /// Because bConnectToServer is set to false, login completes locally: the username becomes
    /// current_player_id and OnLoginOk runs directly with a successful message.
    /// </summary>
    public void Login(string username, string password, OnLoginOkCB cb=null, bool isReg=false)
    {
        bool bConnectToServer = false;
        if (bConnectToServer == false)
        {
			current_player_id = username;
            NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
            // Packed as {cb, isReg} because OnLoginOk reads index 0 as the callback.
            object[] _objs = new object[2] {cb, isReg};
            arg.userObj = _objs;
			
            MsgBase msg = new MsgBase();
            msg.success = 1;
			
            // If no player exists yet, OnLoginOk parses current_player_id, so the username must be
            // numeric in that case.
            OnLoginOk(0, msg, _objs);
			
            m_IsAlreadySendLogin = true;
        }
        else
        {
            mCurrentPlayer = CreatePlayer();
            mCurrentPlayer.bChangeValueNotify = true;
            mCurrentPlayer.playerName = "Offline User";
            
        }
    }
	
	/// <summary>
	/// The parameter shadows the field of the same name; the player id comes from the field
	/// current_player_id.
	/// </summary>
	public void CreateDefaultPlayer(string current_user_id)
	{
		if (mCurrentPlayer == null)
			{
				mCurrentPlayer = CreatePlayer();
				mCurrentPlayer.bChangeValueNotify = true;
				
				//這樣writePlayerStatus才能抓到有效的值
				mCurrentPlayer.player_user_id = current_user_id;
				mCurrentPlayer.playerId = int.Parse(current_player_id);
			}
	}
	
    /// <summary>
    /// Creates the player before invoking the callback, so the callback can rely on CurrentPlayer
    /// being set.
    /// </summary>
    private void OnLoginOk(uint msgId, object obj, object userObj)
    {
        MsgBase msg = obj as MsgBase;
        if (msg.isSuccess)
        {
            //設定PlayerManager的Player資料
            Utility.DebugLog("NvPlayerManager : Set session token");

            object[] _objs = userObj as object[];
            OnLoginOkCB cb = _objs[0] as OnLoginOkCB;
			
			if (mCurrentPlayer == null)
			{
				mCurrentPlayer = CreatePlayer();
				mCurrentPlayer.bChangeValueNotify = true;
				
				//這樣writePlayerStatus才能抓到有效的值
				mCurrentPlayer.player_user_id = current_user_id;
				mCurrentPlayer.playerId = int.Parse(current_player_id);
			}
			
            if (cb != null) cb();
        }
    }

    /// <summary>
    /// Creates a player here as well, then runs the callback only if userObj itself is an
    /// OnLoginOkCB.
    /// </summary>
    private void OnLoginFailed(uint msgId, string errMsg, object userObj)
    {
		if (mCurrentPlayer == null)
		{
			mCurrentPlayer = CreatePlayer();
			mCurrentPlayer.bChangeValueNotify = true;
			
			//這樣writePlayerStatus才能抓到有效的值
			mCurrentPlayer.player_user_id = current_user_id;
			mCurrentPlayer.playerId = int.Parse(current_player_id);
		}

		OnLoginOkCB cb = userObj as OnLoginOkCB;
		if (cb != null)
			cb();
    }

	public void SetDungeonId(int newdungeonid)
	{
		m_dungeonId = newdungeonid;
	}

	public int GetDungeonld()
	{
		return m_dungeonId;
	}

	public void SetCurrentArea(string sArea)
	{
		mCurrentArea = sArea;
	}

	public string GetCurrentArea()
	{
		return mCurrentArea;
	}

	/// <summary>
	/// Resetting the level to -1 makes Update reseed it silently. The dropped player stays in
	/// mSlots; RemovePlayer is what returns a player to the pool.
	/// </summary>
	public void ClearCurrInfo()
	{
		mPlayerLv = -1;
		mCurrentPlayer = null;
	}
	
    // --------------------------------------------------------
    void Awake()
    {
        // The root survives scene loads through DontDestroyOnLoad, so pooled players persist
        // across scene changes.
        mPlayerRoot = new GameObject("PlayerRoot");
        mPlayerRoot.transform.localPosition = Vector3.zero;
        mPlayerRoot.transform.localRotation = Quaternion.identity;
        mPlayerRoot.transform.localScale = Vector3.one;

        DontDestroyOnLoad(mPlayerRoot);
		
    }
	
	/// <summary>
	/// Unregisters the listener added in Start, except while the singletons themselves are being
	/// torn down.
	/// </summary>
	void OnDestroy()
	{
		if(!Singlton.IsDestroying)
			(Singlton.getInstance("SceneManager") as SceneManager).unregisterCallbackListener(this);
	}
	
	void Start()
	{
		(Singlton.getInstance("SceneManager") as SceneManager).registerCallbackListener(this);
	}
	
    /// <summary>
    /// Drops queued score-ups on a scene change unless m_PendingEvnetScore is holding them.
    /// </summary>
    public void OnPreSceneSwitch(string name)
	{
		if (!m_PendingEvnetScore)
		{
			m_EventScoreChain.Clear();
		}
	}
	
	public void OnSceneSwitch(string name)
	{

	}
	
	private bool IsMyPlayer(NvPlayer player)
	{
		if (player == mCurrentPlayer)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Per field name, a set of weak references, so registering a listener does not keep it alive;
	/// dead entries are pruned in ChangePlayerValue.
	/// </summary>
	Dictionary<string, HashSet<System.WeakReference>> listenerList = new Dictionary<string, HashSet<System.WeakReference>>();
	/// <summary>
	/// Only changes on the current player are forwarded. Dead references are collected first and
	/// removed after the loop, because removing from a HashSet while enumerating it throws.
	/// </summary>
	public void ChangePlayerValue(NvPlayer player, string fieldName, object oldValue, object newValue)
	{
		HashSet<System.WeakReference> listener_list;
		if (IsMyPlayer(player) && listenerList.TryGetValue(fieldName, out listener_list))
		{
			List<System.WeakReference> null_target = new List<System.WeakReference>();
			foreach(System.WeakReference listener_target in listener_list)
			{
				IPlayerFieldValueListener listener = listener_target.Target as IPlayerFieldValueListener;
				if (listener != null)
				{
					listener.OnPlayerFieldValueChange(fieldName, oldValue, newValue);
				}
				else
				{
					null_target.Add(listener_target);
				}
			}
			
			if (null_target.Count > 0)
			{
				foreach(var wea in null_target)
				{
					listener_list.Remove(wea);
				}
			}
		}
	}
	
	/// <summary>
	/// Duplicates are found by comparing Target, since each registration wraps the listener in a
	/// new WeakReference that the set would treat as distinct.
	/// </summary>
	public void AddPlayerValueListener(string fieldName, IPlayerFieldValueListener listener)
	{
		HashSet<System.WeakReference> listener_list;
		if (listenerList.TryGetValue(fieldName, out listener_list))
		{
			foreach(System.WeakReference wea in listener_list)
			{
				if (wea.Target == listener)
				{
					return;
				}
			}
			
			listener_list.Add(new System.WeakReference(listener));
		}
		else
		{
			listenerList.Add(fieldName ,new HashSet<System.WeakReference>(){ new System.WeakReference(listener)});
		}
	}
}
