/*
 * Runs a weekly daily sign-in dialog as a per-frame state machine. Open, Sign and Resign_immed
 * each set a "Will..." state and a state to resume at. Update then sends the matching network
 * request and steps to the waiting state, and the server callbacks either fill mSignData and jump
 * to the saved state or fall back to Opened. A successful sign or resign first shows the gained
 * items, and only after the player dismisses that message is the sign data fetched again, so the
 * bonus grid, reward slots, buttons and labels can be redrawn. When a weekday dart has newly
 * become signed, a separate effect scene is loaded and its finish callback returns the dialog to
 * Opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvSignDlg : NvUIBase
{
    /// <summary>
    /// Update advances most states with ++mState, so the declaration order matters: each Will state
    /// must be followed directly by its Wait or ...ing state (WillSign then WaitSign, Opening then
    /// Opened, Closing then Closed, WillPlaySignEffect then WaitSignEffect). Inserting a value
    /// between such a pair breaks those transitions.
    /// </summary>
    public enum NvSignDlgState
    {
        Null,
        WillGetData,
        WaitData,
        WillOpen,
        Opening,
        Opened,
        WillClose,
        Closing,
        Closed,
        WillSign,
        WaitSign,
        Signed,
        WillResign,
        WaitResign,
        Resigned,
        WillPlaySignEffect,
        WaitSignEffect,
        SignEffectPlayed
    }

    /// <summary>
    /// These values also serve as indices into mBtn and SignData.can_func, so _update_ui enables
    /// button i from can_func[i]; eBtnMax sizes mBtn and bounds that loop.
    /// </summary>
    public enum NvSignDlgBtn
    {
        eSign,
        eResign,
        eViewReward, 

        eBtnMax,
    }

    public class SignData
    {
        public bool is_last_weekly_sign; 
        /// <summary>
        /// Index 0 is Monday through index 6 Sunday, filled from the reply's mon..sun flags; the
        /// same index selects mDartS and mDartA.
        /// </summary>
        public bool[] daily_sign = new bool[7];
        public int accu_sign;
        /// <summary>
        /// Shown as "n/2" in the weekly label, with a completed "2/2" special case in _update_ui.
        /// </summary>
        public int accu_sign_week;
        /// <summary>
        /// Count of accumulated-sign bonuses already fetched; bonus slot i (0-based) shows as taken
        /// when i &lt; gift_count, so 3 marks the first three.
        /// </summary>
        public int gift_count;
        /// <summary>
        /// Coins one resign costs; Resign compares it with the player's coins and _update_ui
        /// displays it capped at "999".
        /// </summary>
        public int resign_coin;
        public string confirm_gift_name;
        public int confirm_gift_num;

        public string help;
        /// <summary>
        /// [0] can sign and [1] can resign come from the server; [2] is set locally when today's
        /// gift list is non-empty. The order matches NvSignDlgBtn.
        /// </summary>
        public bool[] can_func = new bool[3];

        /// <summary>
        /// Gift name and description for days 1..7 at indices 0..6; each data refresh resets them
        /// to "NOT SET" before applying server entries.
        /// </summary>
        public DictItem[] gift_name_desc = new DictItem[7];
        /// <summary>
        /// After a refresh this may be the very same DictItem as one gift_name_desc element (the
        /// day whose dict id equals current_item_id), not a copy of it.
        /// </summary>
        public DictItem gift_name_desc_today = new DictItem();

        /// <summary>
        /// Rebuilt from each sign-data reply; it fills reward slots 1..5 and decides whether the
        /// view-reward button is enabled.
        /// </summary>
        public List<NvItemInfo> today_sign_gift_list = new List<NvItemInfo>();
        /// <summary>
        /// Rebuilt by each sign or resign reply and shown by _play_giftget_msg.
        /// </summary>
        public List<NvItemInfo> get_sign_gift_list = new List<NvItemInfo>(); //本次シングでもらったアイテム
    }


    /// <summary>
    /// One static and one animated sprite per weekday. After _start_dart_flashlight,
    /// mDartA[i].enabled equals daily_sign[i], which _update_ui uses to spot a day signed since the
    /// last redraw.
    /// </summary>
    public UISprite[] mDartS = new UISprite[7];
    public UISpriteAnimation[] mDartA = new UISpriteAnimation[7];

    public Animation mAnim;
    public GameObject mConfirm;

    /// <summary>
    /// Six anchors; reward item i is parented under mRewardPos[i], which is why CreateRewardItemObj
    /// only creates ids 0..5.
    /// </summary>
    public Transform[] mRewardPos = new Transform[6];
    public GameObject mReward;
    public UISprite mRewardTitle;

    public UIButton[] mBtn = new UIButton[(int)NvSignDlgBtn.eBtnMax];
    public UISprite mSignWeekOK;
    public UILabel mLblSignWeek, mLblResignCoin, mLblHelp;

    private NvSignListener mSignListener;
    /// <summary>
    /// Starts at Closed so that the guard in Open accepts the first call.
    /// </summary>
    private NvSignDlgState mState = NvSignDlgState.Closed;
    /// <summary>
    /// State that _process_signdata jumps to once fresh data arrives: WillOpen after Open, Signed
    /// or Resigned after a sign or resign.
    /// </summary>
    private NvSignDlgState mStateRestore = NvSignDlgState.Null;
    /// <summary>
    /// 0 shows today's reward panel and 1 shows the accumulated bonus grid; ViewReward toggles it
    /// and _update_ui forces 1 when today has no gifts.
    /// </summary>
    private int mModeRewardView = 0;
    /// <summary>
    /// -100 (set by Open) disables new-dart detection, -1 (set by Sign, Resign_immed and after an
    /// effect) asks _update_ui to look for one, and 0..6 is the weekday whose sign effect plays.
    /// </summary>
    private int mEffDart = -100;

    public SignData mSignData = new SignData();

    // sign_bonus
    public GameObject m_GridBonus = null;
    public Object m_SignBonusObj = null;
    /// <summary>
    /// Items created by CreateBonusItemObj; they are found by generated name rather than by
    /// position.
    /// </summary>
    private List<GameObject> m_SignBonusList = new List<GameObject>();
    // reward
    public Object m_SignRewardObj = null;
    /// <summary>
    /// _update_ui indexes this list by position, which relies on _add_item having created ids 0..5
    /// in order.
    /// </summary>
    private List<GameObject> m_SignRewardList = new List<GameObject>();
    // item use message
    private NvItemUseMessage mItemUseMsg = null;
    public Object mItemUseMsgPrefab = null;
    private NvCommonUIManager mCommonUIManager = null;
    private ChargeSceneController mChargeSceneCtrl = null;
    private NvPlayerManager mPlayerMgr;
    private NvPlayer mPlayer;

    /// <summary>
    /// An existing item with the same generated name is returned, so calling _add_item on every
    /// Open reuses objects instead of duplicating them. The id is zero-padded to three digits, so
    /// id 5 gives "sign_bonus_item_005".
    /// </summary>
    private GameObject CreateBonusItemObj(int id)
    {
        string objName = "sign_bonus_item_" + string.Format("{0:D3}", id);
        foreach (GameObject obj in m_SignBonusList)
        {
            if (obj.name == objName)
            {
                return obj;
            }
        }
        GameObject realobj = Utility.Instantiate(m_SignBonusObj) as GameObject;
        if (null == realobj)
        {
            Utility.DebugLogError("SignDlg: CreateBonusItemObj Error!");
            return null;
        }
        realobj.transform.parent = m_GridBonus.transform;
        realobj.transform.rotation = Quaternion.identity;
        realobj.transform.localScale = Vector3.one;
        realobj.name = objName;
        realobj.transform.localPosition = Vector3.zero;
        if (null != realobj.GetComponent<UIPanel>())
        {
            Destroy(realobj.GetComponent<UIPanel>());
        }
        m_SignBonusList.Add(realobj);
        return realobj;
    }

    /// <summary>
    /// Same name lookup as CreateBonusItemObj, but it never creates; it returns null for an id not
    /// yet created.
    /// </summary>
    private GameObject GetBonusItemObj(int id)
    {
        string objName = "sign_bonus_item_" + string.Format("{0:D3}", id);
        foreach (GameObject obj in m_SignBonusList)
        {
            if (obj.name == objName)
            {
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Every listed object is expected to carry a SignBonusItem component; each one is switched to
    /// E_HIDE.
    /// </summary>
    private void ResetAllBonusItemObj()
    {
        foreach (GameObject obj in m_SignBonusList)
        {
            SignBonusItem script = obj.GetComponent<SignBonusItem>();
            script.SetBonusItemState(SIGN_BONUS_ITEM_STATE.E_HIDE);
        }
    }

    /// <summary>
    /// Shows the bonus gift's description as the item name in the shared item-use message, with the
    /// package icon. The OK handler is attached on each click and detaches itself in OnItemUseOk,
    /// so only one handler is attached while messages are dismissed one at a time.
    /// </summary>
    public void OnBonusItemClick(SignBonusInfo info)
    {
        Utility.DebugLog("OnBonusItemClick: " + info.accumulate_count);

        NvItemInfo itemInfo = new NvItemInfo();
        itemInfo.itemName = info.gift_description;
        itemInfo.iconName = "libao";
        itemInfo.itemPrice = 0;
        itemInfo.itemMaxNum = -100;

        mItemUseMsg.mBtnOk.eventOnClick += OnItemUseOk;
        mItemUseMsg.Play(itemInfo);
    }

    private GameObject CreateRewardItemObj(int id)
    {
        string objName = "sign_reward_item_" + string.Format("{0:D3}", id);
        foreach (GameObject obj in m_SignRewardList)
        {
            if (obj.name == objName)
            {
                return obj;
            }
        }
        // The name lookup runs before this range check, so only ids 0..5 are ever created,
        // matching the six mRewardPos anchors; any other id returns null.
        if (id >= 6 || id < 0)
        {
            return null;
        }
        GameObject realobj = Utility.Instantiate(m_SignRewardObj) as GameObject;
        if (null == realobj)
        {
            Utility.DebugLogError("SignDlg: CreateRewardItemObj Error!");
            return null;
        }
        realobj.transform.parent = mRewardPos[id].transform;
        realobj.transform.rotation = Quaternion.identity;
        realobj.transform.localScale = Vector3.one;
        realobj.name = objName;
        realobj.transform.localPosition = Vector3.zero;
        if (null != realobj.GetComponent<UIPanel>())
        {
            Destroy(realobj.GetComponent<UIPanel>());
        }
        m_SignRewardList.Add(realobj);
        return realobj;
    }

    private GameObject GetRewardItemObj(int id)
    {
        string objName = "sign_reward_item_" + string.Format("{0:D3}", id);
        foreach (GameObject obj in m_SignRewardList)
        {
            if (obj.name == objName)
            {
                return obj;
            }
        }
        return null;
    }

    /**
     * Refresh the subobject of grid so that they are aligned.
     */
    private void SortGrid()
    {
        // Called after the bonus values change so the grid lays its children out again.
        UIGrid grid = m_GridBonus.GetComponent<UIGrid>();
        grid.Reposition();
    }

    private void CreateItemUseMessage()
    {
        // The callback runs later, so mItemUseMsg stays null until it completes. The object is
        // parented under the common UI manager's system camera transform rather than this dialog,
        // which is why OnDestroy destroys it explicitly.
        Utility.InstantiateAsyn(mItemUseMsgPrefab, delegate(Object realobj) 
        {
            GameObject ChildObj = realobj as GameObject;
            ChildObj.name = mItemUseMsgPrefab.name;
            NvGlobalFunc.SetLayer(ChildObj, "UILayer");

            if (null != ChildObj.GetComponent<UIPanel>())
            {
                Destroy(ChildObj.GetComponent<UIPanel>());
            }

            // Registers the atlas and tags an NvAtlasUnLoader with the prefab name, adding that
            // component only when the instance lacks one.
            NvGlobalFunc.AddAtlasTexture(mItemUseMsgPrefab.name);
            NvAtlasUnLoader AtUnLoad = ChildObj.GetComponent<NvAtlasUnLoader>();
            if (null == AtUnLoad)
            {
                AtUnLoad = ChildObj.AddComponent<NvAtlasUnLoader>();
            }
            AtUnLoad.m_RecorderName = mItemUseMsgPrefab.name;

            mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            ChildObj.transform.parent = mCommonUIManager.SystemUICameraTransform;
            mItemUseMsg = ChildObj.GetComponent<NvItemUseMessage>();
            mItemUseMsg.init(mCommonUIManager);
            // Starts hidden; it appears only through Play or PlayMulti.
            mItemUseMsg.setVisible(false);
        });
    }

    private void OnItemUseOk(object sender, object context)
    {
        // Detaching here keeps the next OnBonusItemClick subscription from stacking a second
        // handler.
        mItemUseMsg.mBtnOk.eventOnClick -= OnItemUseOk;
        mItemUseMsg.setVisible(false);
    }

    private void OnItemRewardOk(object sender, object context)
    {
        // Both buttons are detached because _play_giftget_msg attached to both.
        mItemUseMsg.mBtnOk.eventOnClick -= OnItemRewardOk;

        mItemUseMsg.mBtnMultiOK.eventOnClick -= OnItemRewardOk;
        mItemUseMsg.setVisible(false);

        // Fetches fresh data after a sign or resign. mStateRestore is still Signed or Resigned, so
        // the reply leads on to the redraw and the optional sign effect.
        mState = NvSignDlg.NvSignDlgState.WillGetData;
    }

    private void OpenConfirm(int type)
    {
        // Resign_immed is passed as the confirm callback, so the resign request starts only after
        // the player confirms.
        if (mConfirm != null)
            mConfirm.GetComponent<SignConfirm>().Open(type, mSignData.resign_coin, Resign_immed, mSignData.confirm_gift_name, mSignData.confirm_gift_num);
    }

    protected override void AwakeImpl()
    {
        base.AwakeImpl();
        mSignListener = Singlton.getInstance("NvSignListener") as NvSignListener;

        if (m_SignBonusObj == null)
        {
            m_SignBonusObj = NvGlobalFunc.ResourceLoad("UI Prefabs/Prefabs/Dialogs/Sign/Sign_BonusItem");
        }

        if (mItemUseMsgPrefab == null)
        {
            mItemUseMsgPrefab = NvGlobalFunc.ResourceLoad("UI Prefabs/Prefabs/Dialogs/ItemUI/ItemUseMessage");
        }
        CreateItemUseMessage();

        // Filling in any missing day descriptors lets _update_ui read their names even before the
        // first server reply.
        for (int i = 0; i < 7; ++i)
        {
            if (mSignData.gift_name_desc[i] == null)
            {
                mSignData.gift_name_desc[i] = new DictItem();
            }
        }

        // The cached player is used by the coin check in Resign; the charge event handler
        // refreshes it.
        mPlayerMgr = NvPlayerManager.getInstance();
        mPlayer = mPlayerMgr.CurrentPlayer;
        mChargeSceneCtrl = mPlayerMgr.ChargeController;
    }

    void Start()
    {
        // Keeps the animated root hidden until WillOpen turns the widgets back on.
        mAnim.gameObject.SetActiveRecursively(false);
    }

    void Update()
    {
        // Each frame makes at most one transition. The request states lock the UI and step to
        // their Wait state, and the network callbacks move on from there.
        switch (mState)
        {
            case NvSignDlgState.WillGetData:
                {
                    _request_sign_data();
                    _lock(true);
                    // Relies on the enum order: WillGetData + 1 is WaitData.
                    ++mState;
                }
                break;
            case NvSignDlgState.WillSign:
                {
                    _request_sign_daily();
                    _lock(true);
                    ++mState;
                }
                break;
            case NvSignDlgState.WillResign:
                {
                    _request_resign();
                    _lock(true);
                    ++mState;
                }
                break;
            case NvSignDlgState.WaitData:
            case NvSignDlgState.WaitSign:
            case NvSignDlgState.WaitResign:
                break;
            case NvSignDlgState.WillOpen:
            case NvSignDlgState.WillClose:
                {
                    // When opening, the widgets are shown and the UI and darts are refreshed
                    // before the intro animation starts; closing only plays the outro. Without
                    // mAnim the state does not advance.
                    if (mAnim != null)
                    {
                        string anim = mState == NvSignDlgState.WillOpen ? "common_in" : "common_out";
                        if (mState == NvSignDlgState.WillOpen)
                        {
                            Utility.enumWidgets(transform, _setSignVisibleCallback, true);
                            _update_ui();
                            _start_dart_flashlight();
                        }
                        mAnim.Play(anim);
                        ++mState;
                    }
                }
                break;
            case NvSignDlgState.Opening:
            case NvSignDlgState.Closing:
                {
                    if (mAnim != null)
                    {
                        string anim = mState == NvSignDlgState.Opening ? "common_in" : "common_out";
                        // Waits for the clip to end. The closing branch then hides the animation,
                        // tells the listener and destroys the dialog's root object; the opening
                        // branch schedules garbage collection.
                        if (!mAnim.IsPlaying( anim ))
                        {
                            if (mState == NvSignDlgState.Closing)
                            {
		                        mAnim.gameObject.SetActiveRecursively(false);
								mSignListener.Close();
								
		                        Destroy(gameObject.transform.root.gameObject);
                            }
                            else
                            {
                                StartCoroutine(WaitForGC());
                            }
                            ++mState;
                        }
                    }
                }
                break;	
            // Reached through _process_signdata after the refresh that follows a sign or resign.
            // _update_ui sets mEffDart to a weekday that newly became signed, so with Tuesday
            // newly signed it becomes 1 and the effect plays; otherwise the darts restart and the
            // dialog returns to Opened.
            case NvSignDlgState.Signed:
            case NvSignDlgState.Resigned:
                {
                    // update dart and reward
                    _update_ui();
                    if (mEffDart >= 0)
                    {
                        mState = NvSignDlgState.WillPlaySignEffect;
                    }
                    else
                    {
                        _start_dart_flashlight();
                        mState = NvSignDlgState.Opened;
                    }
                }
                break;
            case NvSignDlgState.WillPlaySignEffect:
                {
                    // Requests the effect scene; WaitSignEffect then idles until _OnSignAniFinish
                    // sets SignEffectPlayed.
                    _signAni();
                    ++mState;
                }
                break;
            case NvSignDlgState.WaitSignEffect:
                break;
            case NvSignDlgState.SignEffectPlayed:
                {
                    // Resets detection to -1 and restarts the darts, so the newly signed day now
                    // shows its animated dart.
                    if (mEffDart >= 0 && mEffDart <= 6)
                    {
                        mEffDart = -1;
                        _start_dart_flashlight();
                    }
                    mState = NvSignDlgState.Opened;
                }
                break;
        }
    }

    IEnumerator WaitForGC() 
    {
        // Short delay after the intro finishes before NvGlobalFunc.TryToGC runs.
        yield return new WaitForSeconds(0.2f);
        NvGlobalFunc.TryToGC();
    }

    public void Open()
    {
        // Acts only from Closed, so calls while the dialog is opening or open are ignored. Data is
        // fetched first and the dialog resumes at WillOpen; mEffDart -100 keeps the first redraw
        // from treating already-signed days as new.
        if (mState == NvSignDlgState.Closed)
        {
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_enter", false);
            mState = NvSignDlgState.WillGetData;
            mStateRestore = NvSignDlgState.WillOpen;
            mEffDart = -100;
            mModeRewardView = 0;
            // Ensures the seven bonus objects and six reward objects exist before any redraw
            // indexes them.
            _add_item();
        }
    }

    /// <summary>
    /// Leaves mState unchanged; it plays the quit sound and defers to the listener. Close2 is the
    /// path that runs the outro animation.
    /// </summary>
    public void Close()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
        (Singlton.getInstance("NvSignListener") as NvSignListener).Close();
    }
    
    public bool Close2()
    {
        // Returns true only when the dialog was fully open and has now begun closing; in any other
        // state nothing changes.
        if (mState == NvSignDlgState.Opened)
        {
            mState = NvSignDlgState.WillClose;
            return true;
        }
        return false;
    }

    public bool isOpened()
    {
        return mState == NvSignDlgState.Opened;
    }

    public bool isClosed() 
    {
        return mState == NvSignDlgState.Closed;
    }

    public void Resign()
    {
        // Ignored while the resign button is disabled. If the cost exceeds the player's coins (for
        // example resign_coin 50 with 30 coins), charging opens; otherwise the confirmation opens
        // with Resign_immed as its callback.
        if (mBtn[(int)NvSignDlgBtn.eResign].enabled)
        {
            if (mSignData.resign_coin > mPlayer.mCoin)
            {
                Charge();
            }
            else
            {
                OpenConfirm(0);
            }
        }
    }

    public void Sign()
    {
        // Ignored while the button is disabled. The request goes out on the next Update, the
        // refreshed data resumes at Signed, and -1 turns on new-dart detection for that redraw.
        if (mBtn[(int)NvSignDlgBtn.eSign].enabled)
        {
            mState = NvSignDlgState.WillSign;
            mStateRestore = NvSignDlgState.Signed;
            mEffDart = -1;
        }
    }

    public void Resign_immed()
    {
        // The same flow as Sign, but with the resign request; the confirm dialog calls it
        // directly.
        if (mBtn[(int)NvSignDlgBtn.eResign].enabled)
        {
            mState = NvSignDlgState.WillResign;
            mStateRestore = NvSignDlgState.Resigned;
            mEffDart = -1;
        }
    }

    // 本日もらえるreward表示パネル <=> 本Sessionでもらえるreward表示パネル
    public void ViewReward()
    {
        if (mBtn[(int)NvSignDlgBtn.eViewReward].enabled)
        {
            // Alternates between 0 and 1 and redraws only the panel, not the rest of the UI.
            mModeRewardView = (mModeRewardView + 1) % 2;
            _update_ui_reward_panel();
        }
    }

    // Sign/Logic
    void _request_sign_data()
    {
        // The reply goes to _on_signdata_OK or _on_signdata_Failed, and both clear the lock that
        // Update set with the request.
        NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_SIGNDATA, new NetworkUtils.NetworkGenericCallback(_on_signdata_OK),
            new NetworkUtils.NetworkGenericErrorCallback(_on_signdata_Failed));
    }

    void _request_sign_daily()
    {
        NvNetworkHandler.getInstance().postCommand(
                (uint)NetworkUtils.ENetworkCmd.eNC_MSG_SIGNDAILY, new NetworkUtils.NetworkGenericCallback(_on_signdaily_OK),
                new NetworkUtils.NetworkGenericErrorCallback(_on_signdaily_Failed));
    }
    
    void _request_resign()
    {
        NvNetworkHandler.getInstance().postCommand(
                (uint)NetworkUtils.ENetworkCmd.eNC_MSG_SIGNAGAIN, new NetworkUtils.NetworkGenericCallback(_on_signagain_OK),
                new NetworkUtils.NetworkGenericErrorCallback(_on_signagain_Failed));
    }

    void _on_signdata_OK(uint msgId, object obj, object userObj)
    {
        // The lock is cleared first so the UI is released on every path. An unsuccessful reply
        // returns to Opened without touching mSignData; a matching reply reaches
        // _process_signdata, which sets the next state.
        _lock(false);
        MsgBase theRecords = obj as MsgBase;
        if (null == obj || !theRecords.isSuccess)
        {
            mState = NvSignDlgState.Opened;
            return;
        }

        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_SIGNDATA:
                {
                    _process_signdata(theRecords as MsgSignData);
                    break;
                }
            default:
                {
                    Utility.DebugLogWarning("eNC_MSG_SIGNDATA recieve Error Msg ID :" + msgId);
                    break;
                }
        }
    }

    /// <summary>
    /// A failed request returns to Opened, keeping the previous mSignData.
    /// </summary>
    void _on_signdata_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        mState = NvSignDlgState.Opened;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    /// <summary>
    /// On success the granted items replace get_sign_gift_list and are shown. The state stays
    /// WaitSign until the player dismisses the message and OnItemRewardOk requests a refresh.
    /// </summary>
    void _on_signdaily_OK(uint msgId, object obj, object userObj)
    {
        _lock(false);
        MsgBase theRecords = obj as MsgBase;
        if (null == obj || !theRecords.isSuccess)
        {
            mState = NvSignDlgState.Opened;
            return;
        }

        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_SIGNDAILY:
                {
                    MsgSignDaily msg = theRecords as MsgSignDaily;
                    _process_reward(theRecords, msg.reward, mSignData.get_sign_gift_list);
                    _play_giftget_msg();
                    break;
                }
            default:
                {
                    Utility.DebugLogWarning("eNC_MSG_SIGNDAILY recieve Error Msg ID :" + msgId);
                    break;
                }
        }
    }

    void _on_signdaily_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        mState = NvSignDlgState.Opened;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    /// <summary>
    /// Handles resign replies the same way _on_signdaily_OK handles sign replies, with the state
    /// staying WaitResign until the message is dismissed.
    /// </summary>
    void _on_signagain_OK(uint msgId, object obj, object userObj)
    {
        _lock(false);
        MsgBase theRecords = obj as MsgBase;
        if (null == obj || !theRecords.isSuccess)
        {
            mState = NvSignDlgState.Opened;
            return;
        }

        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_SIGNAGAIN:
                {
                    MsgSignAgain msg = theRecords as MsgSignAgain;
                    _process_reward(theRecords, msg.reward, mSignData.get_sign_gift_list);
                    _play_giftget_msg();
                    break;
                }
            default:
                {
                    Utility.DebugLogWarning("eNC_MSG_SIGNAGAIN recieve Error Msg ID :" + msgId);
                    break;
                }
        }

    }

    void _on_signagain_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        mState = NvSignDlgState.Opened;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    /// <summary>
    /// Copies the reply into mSignData and then jumps to mStateRestore. reward_list keys are day
    /// numbers as strings: key "3" writes index 2, and keys outside 1..7 are ignored. When a day's
    /// dict id equals current_item_id, today's descriptor becomes that day's entry.
    /// </summary>
    void _process_signdata(MsgSignData data)
    {
        if (data == null) return;

        mSignData.daily_sign[0] = (data.mon == 1);
        mSignData.daily_sign[1] = (data.tues == 1);
        mSignData.daily_sign[2] = (data.wed == 1);
        mSignData.daily_sign[3] = (data.thur == 1);
        mSignData.daily_sign[4] = (data.fri == 1);
        mSignData.daily_sign[5] = (data.sat == 1);
        mSignData.daily_sign[6] = (data.sun == 1);
        mSignData.accu_sign = data.sign;
        mSignData.accu_sign_week = data.weekly_sign;
        mSignData.gift_count = data.fetched_num;
        mSignData.resign_coin = data.resign_consume;
        mSignData.help = data.sign_desc;

        mSignData.can_func[0] = (data.can_sign == 1);
        mSignData.can_func[1] = (data.can_resign == 1);
        // Resetting first means days the reply leaves out show "NOT SET" instead of stale text.
        for (int i = 0; i < 7; ++i)
        {
            if (mSignData.gift_name_desc[i] == null) 
                mSignData.gift_name_desc[i] = new DictItem();

            mSignData.gift_name_desc[i].name = "NOT SET";
            mSignData.gift_name_desc[i].description = "NOT SET";
        }
        foreach (var item in data.reward_list)
        {
            int day = int.Parse(item.Key);
            int dict_id = item.Value;
            if (day >= 1 && day <= 7)
            {
                mSignData.gift_name_desc[day - 1].name = data.GetDictName(dict_id);
                mSignData.gift_name_desc[day - 1].description = data.GetDictDesc(dict_id);
                if (dict_id == data.current_item_id)
                {
                    mSignData.gift_name_desc_today = mSignData.gift_name_desc[day - 1];
                }
            }
        }

        _process_reward(data, data.reward, mSignData.today_sign_gift_list);
        // retrive can_sign_today from reward list
        mSignData.can_func[2] = mSignData.today_sign_gift_list.Count > 0;

        // mStateRestore is not cleared, so the later refresh from OnItemRewardOk resumes at the
        // same state again.
        mState = mStateRestore;
    }

    /// <summary>
    /// Clears the target list, then adds one entry for each positive currency field in a fixed
    /// order (exp, gold, mcoin, maturity, PvE energy, PvP energy). It then adds one entry per
    /// element of each non-null list, taking the name and icon from the key parsed as a dict id and
    /// putting the amount in itemMaxNum. Gold 500 plus two materials gives three entries, gold
    /// first.
    /// </summary>
    void _process_reward(MsgBase msg, RewardBase mReward, List<NvItemInfo> mRewardList)
    {
        NvLocalizationManager nvLoc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

        // clear before update
        mRewardList.Clear(); 

        NvItemInfo item = new NvItemInfo();
        if (mReward.exp > 0)
        {
            item = new NvItemInfo();
            item.itemName = nvLoc.GetValue("ExpNoComma");
            item.iconName = "exp";
            item.itemMaxNum = mReward.exp;
            mRewardList.Add(item);
        }

        if (mReward.gold > 0)
        {
            item = new NvItemInfo();
            item.itemName = nvLoc.GetValue("GoldNoComma");
            item.iconName = "money";
            item.itemMaxNum = mReward.gold;
            mRewardList.Add(item);
        }

        if (mReward.mcoin > 0)
        {
            item = new NvItemInfo();
            item.itemName = nvLoc.GetValue("MCoin");
            item.iconName = "mcoin";
            item.itemMaxNum = mReward.mcoin;
            mRewardList.Add(item);
        }

        if (mReward.maturity > 0)
        {
            item = new NvItemInfo();
            item.itemName = nvLoc.GetValue("MaturityNoComma");
            item.iconName = "maturity";
            item.itemMaxNum = mReward.maturity;
            mRewardList.Add(item);
        }

        if (mReward.energy_pve > 0)
        {
            item = new NvItemInfo();
            item.itemName = nvLoc.GetValue("PveEnergy");
            item.iconName = "Rice";
            item.itemMaxNum = mReward.energy_pve;
            mRewardList.Add(item);
        }

        if (mReward.energy_pvp > 0)
        {
            item = new NvItemInfo();
            item.itemName = nvLoc.GetValue("PvpEnergy");
            item.iconName = "pvpEnergy";
            item.itemMaxNum = mReward.energy_pvp;
            mRewardList.Add(item);
        }

        if (mReward.material_list != null && mReward.material_list.Count > 0)
        {
            foreach (var entry in mReward.material_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }
        if (mReward.equip_list != null && mReward.equip_list.Count > 0)
        {
            foreach (var entry in mReward.equip_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }
        if (mReward.scroll_list != null && mReward.scroll_list.Count > 0)
        {
            foreach (var entry in mReward.scroll_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }
        if (mReward.craft_list != null && mReward.craft_list.Count > 0)
        {
            foreach (var entry in mReward.craft_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }
        if (mReward.item_list != null && mReward.item_list.Count > 0)
        {
            foreach (var entry in mReward.item_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }
        if (mReward.trap_list != null && mReward.trap_list.Count > 0)
        {
            foreach (var entry in mReward.trap_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }
        // Character and pet entries also carry their dict id in itemPrice.
        if (mReward.chara_list != null && mReward.chara_list.Count > 0)
        {
            foreach (var entry in mReward.chara_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemPrice = int.Parse(entry.Key);
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }
        if (mReward.pet_list != null && mReward.pet_list.Count > 0)
        {
            foreach (var entry in mReward.pet_list)
            {
                item = new NvItemInfo();
                item.itemName = msg.GetDictName(int.Parse(entry.Key));
                item.iconName = msg.GetResIconName(int.Parse(entry.Key));
                item.itemPrice = int.Parse(entry.Key);
                item.itemMaxNum = entry.Value.amount;
                mRewardList.Add(item);
            }
        }

    }

    /// <summary>
    /// Shows or hides the loading indicator and the input baffle together; each request sets it and
    /// each callback clears it.
    /// </summary>
    void _lock(bool flag)
    {
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle( flag );
    }

    void _add_item()
    {
        // The returned objects are not needed; only their creation or reuse matters.
        for (int i = 0; i < 7; ++i)
        {
            GameObject newBonusItem = CreateBonusItemObj(i);
        }

        for (int i = 0; i < 6; ++i)
        {
            GameObject newSignRewardItem = CreateRewardItemObj(i);
        }
    }

    /// <summary>
    /// Redraws everything from mSignData. While mEffDart is -1, the first weekday whose animated
    /// dart is off but which is now signed becomes mEffDart, because _start_dart_flashlight last
    /// set mDartA[i].enabled from the previous data.
    /// </summary>
    void _update_ui()
    {
        // sign_bonus_item
        for (int i = 0; i < 7; ++i)
        {
            GameObject bonusitem_obj = GetBonusItemObj(i);
            if (null != bonusitem_obj)
            {
                SignBonusInfo tdata;
                tdata = new SignBonusInfo();
                tdata.accumulate_count = i + 1;
                // Bonus i+1 is marked as received when i < gift_count.
                tdata.is_get = (i < mSignData.gift_count);
                tdata.gift_name = mSignData.gift_name_desc[i].name;
                tdata.gift_description = mSignData.gift_name_desc[i].description;
                SignBonusItem script = bonusitem_obj.GetComponent<SignBonusItem>();
                script.SetBonusItemValue(mSignData.accu_sign, tdata, OnBonusItemClick);
            }

            if (mEffDart == -1 && !mDartA[i].enabled && mSignData.daily_sign[i])
            {
                mEffDart = i;
            }
        }

        SortGrid();

        // sign_reward_item
        SignRewardInfo info;
        info = new SignRewardInfo();
        info.icon_name = "libao";
        info.reward_name = mSignData.gift_name_desc_today.name;
        info.reward_num = -1;
        // Slot 0 always shows today's package; slots 1..5 are hidden here and shown again below,
        // one per gift.
        for (int i = 0; i < 6; ++i)
        {
            m_SignRewardList[i].GetComponent<SignRewardItem>().SetDisplay(i == 0);
            if (i == 0)
            {
                m_SignRewardList[i].GetComponent<SignRewardItem>().SetRewardItemValue(info);
            }
        }

        // At most five gifts are shown; with seven entries, slots 1..5 take the first five and the
        // last two are not displayed.
        int reward_index = 1;
        foreach (NvItemInfo item in mSignData.today_sign_gift_list)
        {
            if (reward_index > 5)
            {
                break;
            }
            info.icon_name = item.iconName;
            info.reward_name = item.itemName;
            info.reward_num = item.itemMaxNum;
            m_SignRewardList[reward_index].GetComponent<SignRewardItem>().SetRewardItemValue(info);
            m_SignRewardList[reward_index].GetComponent<SignRewardItem>().SetDisplay(true);
            ++reward_index;
        }

        for (int i = 0; i < (int)NvSignDlgBtn.eBtnMax; ++i)
        {
            // Button i follows can_func[i], which relies on the index match between NvSignDlgBtn
            // and can_func.
            mBtn[i].enabled = mSignData.can_func[i];
            mBtn[i].UpdateColor(mBtn[i].enabled, true);
        }

        // With no gifts today the reward panel has nothing to show, so the bonus grid view is
        // forced.
        if (mSignData.today_sign_gift_list.Count <= 0)
        {
            mModeRewardView = 1;
        }
        _update_ui_reward_panel();

        // Shows a completed "2/2" with the OK mark when the last-weekly flag is set, the week
        // counter is 0 and neither signing nor viewing today's rewards is possible. Otherwise it
        // shows the count, so 1 gives "1/2".
        if (mSignData.is_last_weekly_sign & mSignData.accu_sign_week == 0 &&
            !mSignData.can_func[(int)NvSignDlgBtn.eSign] &&
                !mSignData.can_func[(int)NvSignDlgBtn.eViewReward])
        {
            mLblSignWeek.text = "2/2";
            mSignWeekOK.gameObject.SetActive(true);
        }
        else
        {
            mLblSignWeek.text = mSignData.accu_sign_week.ToString() + "/2";
            mSignWeekOK.gameObject.SetActive(false);
        }
        // Caps the displayed cost: 1500 shows as "999", and values up to 999 show as they are.
        mLblResignCoin.text = mSignData.resign_coin >= 1000 ? "999" : mSignData.resign_coin.ToString();
        mLblHelp.text = mSignData.help;
    }

    void _update_ui_reward_panel()
    {
        // A missing Background child leaves objSp null, and the sprite swaps below are then
        // skipped.
        Transform textBG = mBtn[(int)NvSignDlgBtn.eViewReward].transform.FindChild("Background");
        UISprite objSp = (textBG == null) ? null : (textBG.GetComponent<UISprite>());
        bool enable = mSignData.can_func[(int)NvSignDlgBtn.eSign];
        // Mode 1 shows the bonus grid and hides the daily panel; mode 0 does the reverse. The
        // title or button sprite also depends on whether signing is still possible today.
        if (mModeRewardView != 0)
        {
            mReward.gameObject.SetActive(false);
            m_GridBonus.gameObject.SetActive(true);
            mRewardTitle.spriteName = "suoyoujianli";
            if (objSp != null)
            {
                objSp.spriteName = enable ? "chakanjinri" : "chakanxiaci";
            }
        }
        else
        {
            mReward.gameObject.SetActive(true);
            m_GridBonus.gameObject.SetActive(false);
            mRewardTitle.spriteName = enable ? "meirijianli" : "xiacijiangli";
            if (objSp != null)
            {
                objSp.spriteName = "chakan";
            }
        }

    }

    private void _play_giftget_msg()
    {
        // OnItemRewardOk is attached to both OK buttons because either the single or the multi
        // view may be shown. More than one item uses the multi view; otherwise the first entry is
        // shown alone.
        mItemUseMsg.mBtnOk.eventOnClick += OnItemRewardOk;
        mItemUseMsg.mBtnMultiOK.eventOnClick += OnItemRewardOk;
        if (mSignData.get_sign_gift_list.Count > 1)
        {
            mItemUseMsg.PlayMulti(mSignData.get_sign_gift_list);
        }
        else
        {
            mItemUseMsg.Play(mSignData.get_sign_gift_list[0]);
        }
    }
    
    /// <summary>
    /// Used with Utility.enumWidgets during opening. Nodes named "Confirm" or "Grid" are left
    /// untouched and return true; nodes with an NvUIBase get setVisible and return true; any other
    /// node has its collider and active flag set and returns false.
    /// </summary>
    private bool _setSignVisibleCallback(Transform tr, object args)
    {
        bool flag = (bool)args;
        if (tr.gameObject.name == "Confirm" || tr.gameObject.name == "Grid")
            return true;
        NvUIBase ctr = tr.GetComponent<NvUIBase>();
        if (ctr != null)
        {
            ctr.setVisible(flag);
            return true;
        }

        if (tr.collider != null)
            tr.collider.enabled = flag;
        tr.gameObject.active = flag;
        return false;
    }
    
    void _signAni()
    {
        // The effect scene is requested only for a valid weekday index, 0..6.
        if (mEffDart >= 0 && mEffDart <= 6)
        {
            SceneManager scMan = Singlton.getInstance("SceneManager") as SceneManager;
            Debug.LogError("===>>>>> SignEffectScene!! ");
            scMan.AddScene("SignEffectScene", _afterSignAniLoad, false);
        }
    }
    
    void _afterSignAniLoad(string name)
    {
        Debug.LogError("===>>>>> _afterSignAniLoad!! ");
        // The coroutine is started by name, so _set_dart_position runs over the next frames rather
        // than immediately.
        StartCoroutine("_set_dart_position");
    }

    IEnumerator _set_dart_position()
    {
        // Waits for the end of the frame so the loaded scene's objects can be found.
        yield return new WaitForEndOfFrame();
        Debug.LogError("===>>>>> _set_dart_position end frame!! ");

        AutoDestroyAfterAnim ani = FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
        // Removing before adding keeps exactly one finish handler attached if this runs more than
        // once.
        ani.mOnFinsih -= _OnSignAniFinish;
        ani.mOnFinsih += _OnSignAniFinish;
        
        // set the right position for the dart entering to sign
        SignDailyEffect eff = FindObjectOfType(typeof(SignDailyEffect)) as SignDailyEffect;

        if (eff != null)
        {
            // Places the effect at the world position of the newly signed weekday's dart sprite.
            eff.SetDartPositionID(mDartS[mEffDart].gameObject.transform.position);
        }
        ani.mbNeedDestroy = false;
    }

    void _OnSignAniFinish()
    {
        // Ends WaitSignEffect; Update then restarts the darts and returns to Opened.
        mState = NvSignDlgState.SignEffectPlayed;
    }

    void OnDestroy()
    {
        NvGlobalFunc.SetLockLitTime();

        // The item message lives under the system UI camera, not this dialog, so it is destroyed
        // here explicitly.
        if (mItemUseMsg != null)
        {
            GameObject.Destroy(mItemUseMsg.gameObject);
            mItemUseMsg = null;
        }
    }

    void _start_dart_flashlight()
    {
        // Each signed weekday gets a start delay of (n*5)%30 frames, where n counts the signed
        // days before it, which staggers the flashes. With Monday, Wednesday and Thursday signed,
        // the delays are 0, 5 and 10; a seventh signed day wraps back to 0. Unsigned days hide
        // both sprites.
        int delay = 0;
        for (int i = 0; i < 7; i++)
        {
            mDartA[i].enabled = mSignData.daily_sign[i];
            if (mSignData.daily_sign[i])
            {
                object[] arg = new object[3];
                arg[0] = (delay * 5) % 30;
                arg[1] = mDartS[i]; // WaitForDartFlashEffect
                arg[2] = mDartA[i]; // WaitForDartFlashEffect
                delay += 1;
                StartCoroutine("WaitForDartFlashEffect", arg);
            }
            else
            {
                mDartA[i].gameObject.SetActive(false);
                mDartS[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the static sprite, hides and resets the animation, waits `counter` end-of-frame yields
    /// (none when it is 0), then swaps to the animation.
    /// </summary>
    IEnumerator WaitForDartFlashEffect(object args)
    {
        object[] param = (object[])args;
        int counter = (int)param[0];
        UISprite obj1 = param[1] as UISprite;
        UISpriteAnimation obj2 = param[2] as UISpriteAnimation;
        obj1.gameObject.SetActive(true);
        obj2.gameObject.SetActive(false);
        obj2.Reset();
        while (--counter >= 0)
        {
            yield return new WaitForEndOfFrame();
        }

        obj1.gameObject.SetActive(false);
        obj2.gameObject.SetActive(true); 
    }

    void Charge()
    {
        // The charge controller is resolved lazily; if it is still unavailable, ASyncBuy polls for
        // it each frame and finishes the call.
        if (mChargeSceneCtrl == null)
        {
            mChargeSceneCtrl = mPlayerMgr.ChargeController;
            
            if (mChargeSceneCtrl == null)
            {
                StartCoroutine("ASyncBuy", 0);
                return;
            }
        }

        if (( mChargeSceneCtrl != null ) && (mChargeSceneCtrl.m_IxdalorBalanceCtrl != null )) {
			// Unsubscribing before subscribing keeps a single balance handler across repeated
			// charges.
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
        }

        mChargeSceneCtrl.InsuffientNCoin();
    }

    /// <summary>
    /// Polls once per frame until the player manager exposes a charge controller, then subscribes
    /// and calls InsuffientNCoin the same way Charge does.
    /// </summary>
    IEnumerator ASyncBuy(int flag)
    {
        while (mChargeSceneCtrl == null)
        {
            yield return new WaitForEndOfFrame();
            mChargeSceneCtrl = mPlayerMgr.ChargeController;
        }
        
		if (( mChargeSceneCtrl != null ) && (mChargeSceneCtrl.m_IxdalorBalanceCtrl != null )) {
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
    	}
    	mChargeSceneCtrl.InsuffientNCoin();

	}
	
	/// <summary>
	/// Re-fetches the current player so that the coin check in Resign reads the player object
	/// current after the balance event.
	/// </summary>
	private void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK(string message)
	{
		mPlayerMgr = NvPlayerManager.getInstance();
		mPlayer = mPlayerMgr.CurrentPlayer;
	}
}
