/// <summary>
/// Runs a four-tab reward dialog (daily, event, gift and invite friend) that is driven by server
/// replies arriving through IPlayerDataListener. Open(int) loads prefabs, gets two proxies,
/// registers for their replies and requests the reward list. The list reply builds the daily and
/// event frames and calls Open(), which starts the entry animation. Update runs the m_state machine
/// that plays the in and out animations and finally destroys the UI root. A claim sends a request,
/// shows each returned item through the item-use message, and RewardFrameClear then removes the
/// frame and updates the counts, badges, the PlayerPrefs total and the listener.
/// </summary>
public class NvRewardGetDlg : NvUIBase, IPlayerDataListener {
    public UnityEngine.Animation mAnim;
    public UnityEngine.BoxCollider mBGCollider;
    public UnityEngine.BoxCollider mBlock;
    public UISprite mBtnDaily;
    public UISprite mBtnEvent;
    public UISprite mBtnGift;
    public UISprite mBtnInviteFriend;
    public UILabel mMsg;
    public UILabel mNoRewards;
    public UITable mDailyGrid;
    public UITable mEventGrid;
    public UITable mGiftGrid;
    public UITable mInviteGiftGrid;
    public string mRewardFrameUrl;
    public string mInviteGiftUrl;
    public string mItemUseMsgUrl;
    public UnityEngine.GameObject mRewardFramePrefab;
    public UnityEngine.GameObject mInviteGiftPerfab;
    public UnityEngine.GameObject mItemUseMsgPrefab;
    public UISprite mBarLower;
    public UIScrollBar mNormalScroll;
    public UIScrollBar mGiftScroll;
    public UILabel mGiftDoc;
    public UIButton mGiftBtn;
    public UISprite mGiftBtnSprite;
    public UIInput mGiftCodeInput;
    public string mDefaultText;
    public UIDraggablePanel[] mPanelList;
    /// <summary>
    /// Badge holders indexed by tab 0 to 2. SetBtnPopUp indexes this array directly, so only tab
    /// ids 0 to 2 may be passed to it.
    /// </summary>
    public NvRewardBtnPopUp[] mBtnPopList = new NvRewardBtnPopUp[3];
    public UnityEngine.GameObject mInviteFriendPanel;
    public UnityEngine.GameObject mShadingPanel;
    public NvInviteFriendInfo mInviteFriendInfo;
    public WeiboFrame mWeibo;
    /// <summary>
    /// Shows claimed items one at a time. It is created in InitItemUseMsg and destroyed in Close.
    /// </summary>
    private NvItemUseMessage mItemUseMsg;
    /// <summary>
    /// Frame whose claim button was pressed in OnRewardGetClicked. RewardFrameClear destroys it
    /// after its last item has been shown.
    /// </summary>
    private RewardFrame mCurrentRewardFrame;
    /// <summary>
    /// Frame highlighted on the gift tab through OnFrameClick. ButtonChange resets it to null on
    /// every tab switch.
    /// </summary>
    private RewardFrame mCurSelectFrame;
    private NvPlayer mCurrentPlayer;
    private NvRewardProxy mRewardProxy;
    private NvGetRewardProxy mGetRewardProxy;
    private NvCommonUIManager mCommonUIManager;
    /// <summary>
    /// Set when a claim or gift request is sent and cleared when its reply arrives, so further
    /// clicks send nothing while a request is pending.
    /// </summary>
    private bool isUsing;
    /// <summary>
    /// Makes Close do its one-time teardown only once, and stops Update's per-frame refresh after
    /// closing. Open() clears it.
    /// </summary>
    private bool isClosed;
    /// <summary>
    /// Set on a successful reply for one of the two claim commands. RewardFrameClear then skips its
    /// listener status report once, because the reply handler has already sent one.
    /// </summary>
    private bool isDailyRewardGet;
    private NvRewardGetListener mRewardGetListener;
    /// <summary>
    /// Items from the latest claim or code reply. mRewardNum is the index of the item now on
    /// screen.
    /// </summary>
    private System.Collections.Generic.List<NvItemInfo> mRewardList = new System.Collections.Generic.List<NvItemInfo>();
    private System.Collections.Generic.List<DailyRewardDisplayData> mDailyRewardDataList = new System.Collections.Generic.List<DailyRewardDisplayData>();
    private System.Collections.Generic.List<EventRewardDisplayData> mEventRewardDataList = new System.Collections.Generic.List<EventRewardDisplayData>();
    private System.Collections.Generic.List<GiftRewardDisplayData> mGiftRewardDataList = new System.Collections.Generic.List<GiftRewardDisplayData>();
    private System.Collections.Generic.List<InviteGiftData> mInviteGiftDataList = new System.Collections.Generic.List<InviteGiftData>();
    private int mRewardNum = -1;
    /// <summary>
    /// True means RewardFrameClear has nothing pending. OnItemUseOk sets it to false, so the clear
    /// runs once after the last item.
    /// </summary>
    private bool isFrameCleared = true;
    private System.Collections.Generic.List<RewardFrame> mDailyRewardList = new System.Collections.Generic.List<RewardFrame>();
    /// <summary>
    /// A value of -1 means not loaded yet, so isNoneDailyReward stays false until the list arrives.
    /// RewardFrameClear lowers it by one per claimed reward.
    /// </summary>
    private int mDailyRewardListNumber = -1;
    private System.Collections.Generic.List<RewardFrame> mEventRewardList = new System.Collections.Generic.List<RewardFrame>();
    private int mEventRewardListNumber = -1;
    /// <summary>
    /// Gift frames. The list is emptied when an invite code is accepted, so the next visit to the
    /// gift tab requests the list again.
    /// </summary>
    private System.Collections.Generic.List<RewardFrame> mGiftRewardList = new System.Collections.Generic.List<RewardFrame>();
    private int mGiftRewardListNumber = -1;
    /// <summary>
    /// Count of fetchable gifts taken from the proxy. It drives the gift badge and the PlayerPrefs
    /// total, and is clamped at zero when it is lowered.
    /// </summary>
    private int mGiftFetchableNumber = -1;
    /// <summary>
    /// Current tab: 0 daily, 1 event, 2 gift, 3 invite, and -1 before any tab is chosen. These are
    /// the same values as ENUM_TAB_ID.
    /// </summary>
    private int mTabID = -1;
    /// <summary>
    /// State read by Update: -4 not yet opened, 1 start the entry animation, -1 entry playing, 0
    /// shown, 2 start the exit animation, -2 exit playing, 4 done and to be destroyed.
    /// </summary>
    private int m_state = -4;
    /// <summary>
    /// Unix timestamp of the last tab visit. mIntervalTime holds the gap since the previous visit,
    /// which is passed to each frame's ResetTime.
    /// </summary>
    private double mCurrentTime = -1d;
    private double mIntervalTime = -1d;
    /// <summary>
    /// A value of -1 lets Update write the invite notice, and 0 stops it from repeating. Both
    /// statuses are reset by Open() and when the invite frames are destroyed.
    /// </summary>
    private int mBeenInvitedGottenStatus = -1;
    private int mBeenInvitedOutofDateStatus = -1;
    public NvRewardGetDlg() {
    }
    /// <summary>
    /// Resolves the listener singleton early. Update, OnApplicationPause, TryToDestroy and
    /// RewardFrameClear call it without null checks.
    /// </summary>
    protected override void AwakeImpl() {
        base.AwakeImpl();
        mRewardGetListener = Singlton.getInstance("NvRewardGetListener") as NvRewardGetListener;
    }
    /// <summary>
    /// True in states 0, 1 and 2. False while an animation plays, before the first open, and after
    /// closing.
    /// </summary>
    public bool IsOpened {
        get {
            return m_state != 4 && !(m_state < 0);
        }
    }
    /// <summary>
    /// Means "loaded and empty". The initial count of -1 keeps this false before the list reply.
    /// </summary>
    public bool isNoneDailyReward {
        get {
            return mDailyRewardListNumber == 0;
        }
    }
    public bool isNoneEventReward {
        get {
            return mEventRewardListNumber == 0;
        }
    }
    public bool isNoneGiftReward {
        get {
            return mGiftRewardListNumber == 0;
        }
    }
    /// <summary>
    /// Steps the m_state machine first, then applies the background collider rule, then does
    /// per-frame refreshes that stop after Close.
    /// </summary>
    private void Update() {
        switch (m_state) {
        case 0:
            break;
        case 1:
        case 2:
            // States 1 and 2 start an animation and flip to -1 or -2, so the following frames wait
            // for it to end. Without an Animation component the state drops straight to 0.
            string animName = m_state == 1 ? "common_in" : "common_out";
            if (mAnim != null) {
                if (m_state == 1) {
                    // Entry setup: shows the dialog, selects the daily tab, hides the other grids
                    // and the share frame, and sets the three badges.
                    mAnim.gameObject.SetActiveRecursively(true);
                    ButtonChange(0);
                    Utility.enumWidgets(mEventGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
                    Utility.enumWidgets(mGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
                    Utility.enumWidgets(mInviteGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
                    Utility.enumWidgets(mWeibo.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
                    SetBtnPopUp(0, mDailyRewardListNumber);
                    SetBtnPopUp(1, mEventRewardListNumber);
                    SetBtnPopUp(2, mGiftFetchableNumber);
                    // Stores the total of pending rewards. For example, 2 daily, 1 event and 3
                    // fetchable gifts store 6. RewardFrameClear rewrites this after each claim.
                    UnityEngine.PlayerPrefs.SetInt("NV_REWARD_NUM", mDailyRewardListNumber + mEventRewardListNumber + mGiftFetchableNumber);
                    UnityEngine.PlayerPrefs.Save();
                }
                // Anchors are switched off while a clip plays and back on when it ends, so NGUI
                // anchors do not move widgets that the animation is moving.
                Utility.enumWidgets(mAnim.transform, new Utility.widgetCallback(EnableAnchors), (object)false);
                mAnim.Play(animName);
                m_state = -m_state;
            } else {
                m_state = 0;
            }
            break;
        case -2:
        case -1:
            // Negative states wait until the clip stops, then -2 moves to 4 (closed) and -1 moves
            // to 0 (shown).
            string playingAnimName = m_state == -1 ? "common_in" : "common_out";
            if (!mAnim.IsPlaying(playingAnimName)) {
                m_state = m_state == -2 ? 4 : 0;
                Utility.enumWidgets(mAnim.transform, new Utility.widgetCallback(EnableAnchors), (object)true);
                // On close: clears the no-rewards text, hides the dialog and tells the listener.
                // Destruction follows in the same frame below.
                if (m_state == 4) {
                    mNoRewards.text = string.Empty;
                    mAnim.gameObject.SetActiveRecursively(false);
                    mRewardGetListener.OnCallRewardDlgClose();
                }
                // The input lock taken by registerProxy while the list loaded is released only
                // after the entry animation ends.
                if (m_state == 0) {
                    Lock(false);
                }
                // After the entry animation, WaitForGC runs a collection 0.2 s later.
                if (playingAnimName == "common_in") {
                    base.StartCoroutine(WaitForGC());
                }
            }
            break;
        }
        // The background collider is off before the first open (-4) and after closing (4), and on
        // in every other state.
        if (m_state == 4 || m_state == -4) {
            if (mBGCollider != null && mBGCollider.transform.collider.enabled) {
                SetBGCollider(false);
            }
            if (m_state == 4) {
                TryToDestroy();
            }
        } else if (mBGCollider != null && !mBGCollider.transform.collider.enabled) {
            SetBGCollider(true);
        }
        if (isClosed) {
            return;
        }
        // While any message box is up, the item-use message is hidden, any pending frame clear is
        // done and the lock is released.
        if (mCommonUIManager != null && mCommonUIManager.IsMessageBoxOpen) {
            CloseSubUIWhenMsgOpened();
        }
        // On the gift tab the button sprite follows the selected frame: "draw_on" when the frame
        // is valid or is a code gift (type 1), otherwise "draw_off". MakePixelPerfect runs only
        // when the sprite actually changes.
        if (mTabID == 2 && mGiftBtn != null && mGiftBtn.gameObject.active && mCurSelectFrame != null && mGiftBtnSprite != null) {
            if (mCurSelectFrame.IsValid || mCurSelectFrame.mData.mGiftType == 1) {
                if (mGiftBtnSprite.spriteName == "draw_off") {
                    mGiftBtnSprite.spriteName = "draw_on";
                    mGiftBtnSprite.MakePixelPerfect();
                }
            } else if (mGiftBtnSprite.spriteName == "draw_on") {
                mGiftBtnSprite.spriteName = "draw_off";
                mGiftBtnSprite.MakePixelPerfect();
            }
        }
        // Invite tab countdown, run only after invite gift data has arrived. If the player has not
        // been invited, frame time is subtracted from the remaining seconds and shown as
        // hours:minutes.
        if (mTabID == 3 && mRewardProxy.InviteGiftList.Count > 0) {
            if (!mRewardProxy.PlayerBeenInvitedFlag) {
                mInviteFriendInfo.mIntInviteCodeCDTime -= UnityEngine.Time.deltaTime;
                // Example: 36460 s left gives 36460/3600 = 10 hours, and 36460/60 = 607, 607 % 60
                // = 7 minutes, shown as "10:07".
                int hours = (int)mInviteFriendInfo.mIntInviteCodeCDTime / 3600;
                int minutes = (int)mInviteFriendInfo.mIntInviteCodeCDTime / 60 % 60;
                if (mInviteFriendInfo.mIntInviteCodeCDTime > 59f) {
                    mInviteFriendInfo.mLblInviteRequest.text = string.Empty;
                    mInviteFriendInfo.mTrInviteInput.SetActiveRecursively(true);
                    string timeStr = string.Format("{0:00}", hours) + ":" + string.Format("{0:00}", minutes);
                    // The label is rewritten only when the hours:minutes text changes. At 120 s or
                    // less it gets the NGUI red color tag.
                    if (!timeStr.Equals(mInviteFriendInfo.mTimeStr)) {
                        if (mInviteFriendInfo.mIntInviteCodeCDTime <= 120f) {
                            mInviteFriendInfo.mLblInviteCodeCDTime.text = "[ff0000]" + string.Format("{0:00}", hours) + ":" + string.Format("{0:00}", minutes);
                        } else {
                            mInviteFriendInfo.mLblInviteCodeCDTime.text = string.Format("{0:00}", hours) + ":" + string.Format("{0:00}", minutes);
                        }
                        mInviteFriendInfo.mTimeStr = timeStr;
                        mInviteFriendInfo.mImgBeenInvitedGiftStatus.gameObject.SetActiveRecursively(false);
                    }
                } else if (mBeenInvitedOutofDateStatus == -1) {
                    mBeenInvitedGottenStatus = 0;
                    mInviteFriendInfo.mTrInviteInput.SetActiveRecursively(false);
                    mInviteFriendInfo.mLblInviteRequest.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("InviteFriendOutOfdate");
                    mInviteFriendInfo.mImgBeenInvitedGiftStatus.gameObject.SetActiveRecursively(true);
                    mInviteFriendInfo.mImgBeenInvitedGiftStatus.spriteName = "pass";
                    mInviteFriendInfo.mImgBeenInvitedGiftStatus.MakePixelPerfect();
                }
            } else if (mBeenInvitedGottenStatus == -1) {
                mBeenInvitedGottenStatus = 0;
                string nickname = string.Empty;
                if (UnityEngine.PlayerPrefs.HasKey("NV_INVITE_NICKNAME")) {
                    nickname = UnityEngine.PlayerPrefs.GetString("NV_INVITE_NICKNAME");
                } else {
                    nickname = string.Empty;
                }
                SetBeenInvitedNotice(nickname);
            }
        }
    }
    /// <summary>
    /// Waits 0.2 s, then asks NvGlobalFunc to run a collection.
    /// </summary>
    private System.Collections.IEnumerator WaitForGC() {
        yield return new UnityEngine.WaitForSeconds(0.2f);
        NvGlobalFunc.TryToGC();
    }
    /// <summary>
    /// On resume (bPause false) the dialog is shut at once. Close() runs and m_state is forced to
    /// -2; the out clip never started, so the next Update moves straight to 4 and destroys the
    /// dialog.
    /// </summary>
    private void OnApplicationPause(bool bPause) {
        if (!bPause) {
            if ((bool)mWeibo) {
                mWeibo.CloseImme();
            }
            if (mAnim != null) {
                mAnim.gameObject.SetActiveRecursively(false);
                mRewardGetListener.OnCallRewardDlgClose();
                Close();
            }
            m_state = -2;
        }
    }
    /// <summary>
    /// First stage of opening: prepares the prefabs, background, player, manager, timestamp and
    /// item-use message, then InternalInit registers the listeners and requests the list. The
    /// dialog appears only when the list reply calls Open().
    /// </summary>
    public void Open(int i) {
        InitItemPrefab();
        SetBGCollider(true);
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        mCurrentTime = Utility.ConvertToUnixTimestamp(System.DateTime.Now);
        InitItemUseMsg();
        InternalInit();
        isDailyRewardGet = false;
        mInviteGiftDataList.Clear();
    }
    /// <summary>
    /// Creates the item-use message from its prefab, removes its own UIPanel, puts it on the UI
    /// layer under the system UI camera, and hooks its OK button to OnItemUseOk. It starts hidden,
    /// with no request in flight.
    /// </summary>
    private void InitItemUseMsg() {
        if (mItemUseMsgPrefab == null) {
            InitItemPrefab();
        }
        UnityEngine.GameObject msgObj = Utility.Instantiate((UnityEngine.Object)mItemUseMsgPrefab) as UnityEngine.GameObject;
        msgObj.name = mItemUseMsgPrefab.name;
        if (msgObj.GetComponent<UIPanel>() != null) {
            UnityEngine.Object.Destroy(msgObj.GetComponent<UIPanel>());
        }
        NvGlobalFunc.SetLayer(msgObj, "UILayer");
        msgObj.transform.parent = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).SystemUICameraTransform;
        mItemUseMsg = msgObj.GetComponent<NvItemUseMessage>();
        mItemUseMsg.init(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
        mItemUseMsg.mBtnOk.eventOnClick += new OnElementTriggered(OnItemUseOk);
        mItemUseMsg.setVisible(false);
        msgObj = null;
        isUsing = false;
    }
    /// <summary>
    /// Second stage of opening, called by the list reply. State 1 makes Update play the entry
    /// animation, and the invite statuses are reset so the notice can be written again.
    /// </summary>
    public void Open() {
        isClosed = false;
        m_state = 1;
        mBeenInvitedOutofDateStatus = -1;
        mBeenInvitedGottenStatus = -1;
    }
    /// <summary>
    /// Loads each prefab from its path only if the reference is empty. Close clears all three, so a
    /// later open loads them again.
    /// </summary>
    private void InitItemPrefab() {
        if (mRewardFramePrefab == null) {
            mRewardFramePrefab = NvGlobalFunc.ResourceLoad(mRewardFrameUrl, null) as UnityEngine.GameObject;
        }
        if (mInviteGiftPerfab == null) {
            mInviteGiftPerfab = NvGlobalFunc.ResourceLoad(mInviteGiftUrl, null) as UnityEngine.GameObject;
        }
        if (mItemUseMsgPrefab == null) {
            mItemUseMsgPrefab = NvGlobalFunc.ResourceLoad(mItemUseMsgUrl, null) as UnityEngine.GameObject;
        }
    }
    /// <summary>
    /// Prefab references, frames and the background are released even on a repeated call. The rest
    /// runs once: the item-use message is destroyed, the listeners are removed, and state 2 starts
    /// the exit animation.
    /// </summary>
    public void Close() {
        mRewardFramePrefab = null;
        mInviteGiftPerfab = null;
        mItemUseMsgPrefab = null;
        DestroyRewardFrames();
        SetBGCollider(false);
        if (isClosed) {
            return;
        }
        isClosed = true;
        if (mItemUseMsg != null) {
            UnityEngine.Object.Destroy(mItemUseMsg.gameObject);
        }
        unregisterProxy();
        m_state = 2;
    }
    /// <summary>
    /// Tells the listener, destroys the whole root of this dialog's hierarchy, then requests a
    /// collection.
    /// </summary>
    private void TryToDestroy() {
        mRewardGetListener.CloseRewardDlg();
        UnityEngine.Object.Destroy(base.gameObject.transform.root.gameObject);
        NvGlobalFunc.TryToGC();
    }
    /// <summary>
    /// Builds one daily frame per data entry under mDailyGrid and hooks its claim button. It also
    /// sets mTabID to 0, so its no-rewards check always applies.
    /// </summary>
    private void InitDailyRewardFrames() {
        if (mRewardFramePrefab == null) {
            InitItemPrefab();
        }
        mTabID = 0;
        mDailyRewardList.Clear();
        foreach (DailyRewardDisplayData data in mDailyRewardDataList) {
            UnityEngine.GameObject frameObj = Utility.Instantiate((UnityEngine.Object)mRewardFramePrefab) as UnityEngine.GameObject;
            if (frameObj != null) {
                frameObj.name = mRewardFramePrefab.name;
                frameObj.transform.parent = mDailyGrid.transform;
                frameObj.transform.localPosition = UnityEngine.Vector3.zero;
                frameObj.transform.localRotation = UnityEngine.Quaternion.identity;
                frameObj.transform.localScale = UnityEngine.Vector3.one;
                if (frameObj.GetComponent<UIPanel>() != null) {
                    UnityEngine.Object.Destroy(frameObj.GetComponent<UIPanel>());
                }
                RewardFrame frame = frameObj.GetComponent<RewardFrame>();
                RewardData rewardData = new RewardData();
                rewardData.mIconName = data.iconImgName;
                // Adds 60 s to the remaining time. For example, expire 3600 gives 3660.
                rewardData.mRemainTimeNumber = data.expire + 60d;
                rewardData.mRewardTitleTest = data.iconName;
                rewardData.mRewardID = data.drop_id;
                rewardData.mRewardRegData = data.reg_date;
                frame.SetRewardData(rewardData, RewardStyle.STYLE_DAILY);
                frame.mBtnGet.eventOnClick += new OnElementTriggered(OnRewardGetClicked);
                mDailyRewardList.Add(frame);
            }
        }
        // The count comes from the data list, not from the number of frames actually created.
        mDailyRewardListNumber = mDailyRewardDataList.Count;
        mDailyGrid.repositionNow = true;
        mDailyGrid.Reposition();
        if (mDailyRewardListNumber == 0 && mTabID == 0) {
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(true);
        } else {
            mNoRewards.gameObject.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Works like the daily builder but for mEventGrid, and also copies event_id, which
    /// OnRewardGetClicked uses to pick the event claim request. mTabID is left unchanged, so the
    /// no-rewards text is set only if the event tab is current.
    /// </summary>
    private void InitEventRewardFrames() {
        if (mRewardFramePrefab == null) {
            InitItemPrefab();
        }
        mEventRewardList.Clear();
        // The count is zeroed while the frames are rebuilt, then set from the data list below.
        mEventRewardListNumber = mEventRewardList.Count;
        foreach (EventRewardDisplayData data in mEventRewardDataList) {
            UnityEngine.GameObject frameObj = Utility.Instantiate((UnityEngine.Object)mRewardFramePrefab) as UnityEngine.GameObject;
            if (frameObj != null) {
                frameObj.name = mRewardFramePrefab.name;
                frameObj.transform.parent = mEventGrid.transform;
                frameObj.transform.localPosition = UnityEngine.Vector3.zero;
                frameObj.transform.localRotation = UnityEngine.Quaternion.identity;
                frameObj.transform.localScale = UnityEngine.Vector3.one;
                if (frameObj.GetComponent<UIPanel>() != null) {
                    UnityEngine.Object.Destroy(frameObj.GetComponent<UIPanel>());
                }
                RewardFrame frame = frameObj.GetComponent<RewardFrame>();
                RewardData rewardData = new RewardData();
                rewardData.mIconName = data.iconImgName;
                rewardData.mRemainTimeNumber = data.expire + 60d;
                rewardData.mRewardTitleTest = data.iconName;
                rewardData.mRewardID = data.drop_id;
                rewardData.mRewardRegData = data.reg_date;
                rewardData.mRewardEventID = data.event_id;
                frame.SetRewardData(rewardData, RewardStyle.STYLE_EVENT);
                frame.mBtnGet.eventOnClick += new OnElementTriggered(OnRewardGetClicked);
                mEventRewardList.Add(frame);
            }
        }
        mEventRewardListNumber = mEventRewardDataList.Count;
        mEventGrid.repositionNow = true;
        mEventGrid.Reposition();
        if (mEventRewardListNumber == 0 && mTabID == 1) {
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(true);
        } else {
            mNoRewards.gameObject.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Builds gift frames under mGiftGrid in the easy style, with a click handler for selection
    /// instead of a claim button. It returns without building anything if the frame prefab is not
    /// loaded. Each frame name gets an index suffix starting at 0.
    /// </summary>
    private void InitGiftRewardFrames() {
        if (mRewardFramePrefab == null) {
            return;
        }
        int index = 0;
        foreach (GiftRewardDisplayData data in mGiftRewardDataList) {
            UnityEngine.GameObject frameObj = Utility.Instantiate((UnityEngine.Object)mRewardFramePrefab) as UnityEngine.GameObject;
            if (frameObj != null) {
                frameObj.name = mRewardFramePrefab.name + index.ToString();
                index++;
                frameObj.transform.parent = mGiftGrid.transform;
                frameObj.transform.localPosition = UnityEngine.Vector3.zero;
                frameObj.transform.localRotation = UnityEngine.Quaternion.identity;
                frameObj.transform.localScale = UnityEngine.Vector3.one;
                if (frameObj.GetComponent<UIPanel>() != null) {
                    UnityEngine.Object.Destroy(frameObj.GetComponent<UIPanel>());
                }
                RewardFrame frame = frameObj.GetComponent<RewardFrame>();
                RewardData rewardData = new RewardData();
                rewardData.mIconName = data.iconImgName;
                // Remaining time is the gift's span plus 60. For example, start 1000 and end 4600
                // give 3660.
                rewardData.mRemainTimeNumber = data.end_date - data.start_date + 60f;
                rewardData.mRewardTitleTest = data.iconName;
                rewardData.mRewardID = data.gift_id;
                rewardData.mRewardDescribe = data.giftdes;
                rewardData.mGiftType = data.gift_type;
                rewardData.mStartTime = data.start_date;
                rewardData.mEnableFetch = data.enable_fetch;
                frame.Style = FrameStyle.STYLE_EASY;
                frame.SetRewardData(rewardData, RewardStyle.STYLE_GIFT);
                frame.mFrameClickHandle = new RewardFrame.OnFrameClick(OnFrameClick);
                mGiftRewardList.Add(frame);
            }
        }
        // Unlike the daily and event builders, the count comes from the frame list, which is
        // appended to here and not cleared first.
        mGiftRewardListNumber = mGiftRewardList.Count;
        mGiftGrid.repositionNow = true;
        mGiftGrid.Reposition();
        ResetPositions();
        // The no-rewards text is updated whatever tab is current.
        if (mGiftRewardListNumber == 0) {
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(true);
        } else {
            mNoRewards.gameObject.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Builds the invite grid from InviteGiftList starting at index 1; entry 0 is shown separately
    /// as the been-invited gift. Each built entry is also copied to mInviteGiftDataList, which
    /// OnInviteFriendClicked checks. For example, 4 entries give 3 frames with suffixes 1 to 3.
    /// </summary>
    private void InitInviteGiftFrames() {
        if (mInviteGiftPerfab == null) {
            InitItemPrefab();
        }
        mInviteGiftDataList.Clear();
        for (int i = 1; i < mRewardProxy.InviteGiftList.Count; i++) {
            UnityEngine.GameObject giftObj = Utility.Instantiate((UnityEngine.Object)mInviteGiftPerfab) as UnityEngine.GameObject;
            if (giftObj != null) {
                giftObj.name = mInviteGiftPerfab.name + i.ToString();
                giftObj.transform.parent = mInviteGiftGrid.transform;
                giftObj.transform.localPosition = UnityEngine.Vector3.zero;
                giftObj.transform.localRotation = UnityEngine.Quaternion.identity;
                giftObj.transform.localScale = UnityEngine.Vector3.one;
                if (giftObj.GetComponent<UIPanel>() != null) {
                    UnityEngine.Object.Destroy(giftObj.GetComponent<UIPanel>());
                }
                InviteGiftFrame giftFrame = giftObj.GetComponent<InviteGiftFrame>();
                giftFrame.SetInviteGiftData(mRewardProxy.InviteGiftList[i]);
                mInviteGiftDataList.Add(mRewardProxy.InviteGiftList[i]);
            }
        }
        mInviteGiftGrid.repositionNow = true;
        mInviteGiftGrid.Reposition();
        ResetPositions();
    }
    /// <summary>
    /// Selecting null or the frame already selected does nothing. Otherwise the old highlight is
    /// hidden, the new one is shown and the gift details are refreshed.
    /// </summary>
    private void OnFrameClick(RewardFrame frame) {
        if (mCurSelectFrame != null && mCurSelectFrame == frame || frame == null) {
            return;
        }
        if (mCurSelectFrame != null && mCurSelectFrame.mRewardSelectFrame != null) {
            mCurSelectFrame.mRewardSelectFrame.gameObject.SetActiveRecursively(false);
        }
        mCurSelectFrame = frame;
        if (mCurSelectFrame.mRewardSelectFrame != null) {
            mCurSelectFrame.mRewardSelectFrame.gameObject.SetActiveRecursively(true);
        }
        UpdateSelectFrame();
    }
    /// <summary>
    /// Runs only on the gift tab. With no selection, the description, code input and button are
    /// hidden. With a selection, the description is shown, the code input only for gift type 1, and
    /// the button when the gift is fetchable or is a code gift.
    /// </summary>
    private void UpdateSelectFrame() {
        if (mTabID != 2) {
            return;
        }
        if (mCurSelectFrame == null) {
            if (mGiftDoc != null) {
                mGiftDoc.text = string.Empty;
            }
            if (mGiftCodeInput != null) {
                mGiftCodeInput.gameObject.SetActiveRecursively(false);
            }
            if (mGiftBtn != null) {
                mGiftBtn.gameObject.SetActiveRecursively(false);
            }
        } else {
            if (mGiftDoc != null) {
                mGiftDoc.text = mCurSelectFrame.mData.mRewardDescribe;
            }
            if (mGiftCodeInput != null && mCurSelectFrame.mData.mGiftType == 1) {
                mGiftCodeInput.gameObject.SetActiveRecursively(true);
            } else {
                mGiftCodeInput.gameObject.SetActiveRecursively(false);
            }
            if (mGiftBtn != null) {
                mGiftBtn.gameObject.SetActiveRecursively(mCurSelectFrame.mData.mEnableFetch || mCurSelectFrame.mData.mGiftType == 1);
            }
        }
    }
    /// <summary>
    /// Re-enables every grid, destroys every RewardFrame and InviteGiftFrame found in the scene,
    /// and zeros the three frame counts.
    /// </summary>
    private void DestroyRewardFrames() {
        Utility.enumWidgets(mEventGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        Utility.enumWidgets(mDailyGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        Utility.enumWidgets(mGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        Utility.enumWidgets(mInviteGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        RewardFrame[] frames = UnityEngine.Object.FindObjectsOfType(typeof(RewardFrame)) as RewardFrame[];
        if (frames.Length > 0) {
            foreach (RewardFrame frame in frames) {
                UnityEngine.Object.Destroy((frame).gameObject);
            }
        }
        DestroyInviteGiftFrames();
        if (mGiftRewardList != null) {
            mGiftRewardList.Clear();
            mGiftRewardListNumber = 0;
        }
        if (mEventRewardList != null) {
            mEventRewardList.Clear();
            mEventRewardListNumber = 0;
        }
        if (mDailyRewardList != null) {
            mDailyRewardList.Clear();
            mDailyRewardListNumber = 0;
        }
    }
    /// <summary>
    /// Destroys every InviteGiftFrame in the scene and resets both invite statuses so the notice
    /// can be shown again.
    /// </summary>
    private void DestroyInviteGiftFrames() {
        InviteGiftFrame[] frames = UnityEngine.Object.FindObjectsOfType(typeof(InviteGiftFrame)) as InviteGiftFrame[];
        if (frames.Length > 0) {
            foreach (InviteGiftFrame frame in frames) {
                UnityEngine.Object.Destroy((frame).gameObject);
            }
        }
        mBeenInvitedOutofDateStatus = -1;
        mBeenInvitedGottenStatus = -1;
    }
    /// <summary>
    /// Close button: plays the click sound, then calls Close.
    /// </summary>
    private void OnClose() {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        Close();
    }
    /// <summary>
    /// Switches the tab visuals and always drops the gift selection. Tabs 0 to 2 show the shading
    /// panel, hide the invite panel and destroy the invite frames. Tab 3 hides the shading and
    /// shows the invite panel. Only tab 2 uses the gift scrollbar and description.
    /// </summary>
    private void ButtonChange(int index) {
        mCurSelectFrame = null;
        switch (index) {
        case 0:
            mShadingPanel.SetActiveRecursively(true);
            mBtnEvent.spriteName = "activity_off";
            mBtnEvent.MakePixelPerfect();
            mBtnDaily.spriteName = "daily_on";
            mBtnDaily.MakePixelPerfect();
            mBtnGift.spriteName = "libaolingquhei";
            mBtnGift.MakePixelPerfect();
            mBtnInviteFriend.spriteName = "invite_off";
            mBtnInviteFriend.MakePixelPerfect();
            mBarLower.gameObject.SetActiveRecursively(false);
            mNormalScroll.gameObject.SetActiveRecursively(true);
            mGiftScroll.gameObject.SetActiveRecursively(false);
            mGiftDoc.gameObject.SetActiveRecursively(false);
            mGiftBtn.gameObject.SetActiveRecursively(false);
            mGiftCodeInput.gameObject.SetActiveRecursively(false);
            mInviteFriendPanel.SetActiveRecursively(false);
            DestroyInviteGiftFrames();
            break;
        case 1:
            mShadingPanel.SetActiveRecursively(true);
            mBtnEvent.spriteName = "activity_on";
            mBtnEvent.MakePixelPerfect();
            mBtnDaily.spriteName = "daily_off";
            mBtnDaily.MakePixelPerfect();
            mBtnGift.spriteName = "libaolingquhei";
            mBtnGift.MakePixelPerfect();
            mBtnInviteFriend.spriteName = "invite_off";
            mBtnInviteFriend.MakePixelPerfect();
            mBarLower.gameObject.SetActiveRecursively(false);
            mNormalScroll.gameObject.SetActiveRecursively(true);
            mGiftScroll.gameObject.SetActiveRecursively(false);
            mGiftDoc.gameObject.SetActiveRecursively(false);
            mGiftBtn.gameObject.SetActiveRecursively(false);
            mGiftCodeInput.gameObject.SetActiveRecursively(false);
            mInviteFriendPanel.SetActiveRecursively(false);
            DestroyInviteGiftFrames();
            break;
        case 2:
            mShadingPanel.SetActiveRecursively(true);
            mBtnEvent.spriteName = "activity_off";
            mBtnEvent.MakePixelPerfect();
            mBtnDaily.spriteName = "daily_off";
            mBtnDaily.MakePixelPerfect();
            mBtnGift.spriteName = "libaolingqu";
            mBtnGift.MakePixelPerfect();
            mBtnInviteFriend.spriteName = "invite_off";
            mBtnInviteFriend.MakePixelPerfect();
            mBarLower.gameObject.SetActiveRecursively(false);
            mNormalScroll.gameObject.SetActiveRecursively(false);
            mGiftScroll.gameObject.SetActiveRecursively(true);
            mGiftDoc.gameObject.SetActiveRecursively(true);
            mGiftDoc.text = string.Empty;
            mGiftBtn.gameObject.SetActiveRecursively(false);
            mGiftCodeInput.gameObject.SetActiveRecursively(false);
            mInviteFriendPanel.SetActiveRecursively(false);
            DestroyInviteGiftFrames();
            break;
        case 3:
            mShadingPanel.SetActiveRecursively(false);
            mBtnEvent.spriteName = "activity_off";
            mBtnEvent.MakePixelPerfect();
            mBtnDaily.spriteName = "daily_off";
            mBtnDaily.MakePixelPerfect();
            mBtnGift.spriteName = "libaolingquhei";
            mBtnGift.MakePixelPerfect();
            mBtnInviteFriend.spriteName = "invite_on";
            mBtnInviteFriend.MakePixelPerfect();
            mGiftDoc.gameObject.SetActiveRecursively(false);
            mGiftBtn.gameObject.SetActiveRecursively(false);
            mGiftCodeInput.gameObject.SetActiveRecursively(false);
            mInviteFriendPanel.SetActiveRecursively(true);
            break;
        }
    }
    /// <summary>
    /// True blocks input with mBlock, the loading indicator and the baffle; false removes them. If
    /// mBlock is missing, nothing changes.
    /// </summary>
    private void Lock(bool flag) {
        if (mBlock == null) {
            return;
        }
        mBlock.gameObject.SetActiveRecursively(flag);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
    }
    /// <summary>
    /// Handles replies by command. Lock(false) runs after every case, so any reply releases the
    /// lock taken by its request.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj) {
        switch ((NetworkUtils.ENetworkCmd)(int)msgId) {
        // Claim reply for a daily or event reward. On success, the claimed frame's button is
        // disabled and the returned items are copied and shown from index 0; OnItemUseOk steps
        // through the rest.
        case NetworkUtils.ENetworkCmd.eNC_MSG_USE_REWARD:
        case NetworkUtils.ENetworkCmd.eNC_MSG_USE_EVENT_REWARD:
            isUsing = false;
            if (mItemUseMsg == null) {
                InitItemUseMsg();
            }
            if (mGetRewardProxy.isSuccess) {
                // For one of the two commands, matched by its raw id, the listener gets an
                // all-false status now, and isDailyRewardGet stops RewardFrameClear from sending
                // another.
                if (msgId == 70005u) {
                    isDailyRewardGet = true;
                    bool[] status = new bool[3];
                    status[0] = false;
                    mRewardGetListener.OnCallRewardStatus(status);
                }
                NvGlobalFunc.GetAllName(base.gameObject);
                mCurrentRewardFrame.mBtnGet.setEnable(false);
                mRewardList.Clear();
                foreach (NvItemInfo item in mGetRewardProxy.RewardList) {
                    mRewardList.Add(item);
                }
                mRewardNum = 0;
                if (mRewardList.Count > mRewardNum) {
                    mItemUseMsg.Play(mRewardList[mRewardNum]);
                } else {
                    Utility.DebugLogWarning("=====> reward list is empty", null, false);
                }
            }
            break;
        // Gift reply: shows a single item built from the selected frame's icon and title.
        case NetworkUtils.ENetworkCmd.eNC_MSG_USE_GIFT:
            isUsing = false;
            if (mGetRewardProxy.isSuccess && mItemUseMsg != null && mCurSelectFrame != null) {
                NvItemInfo giftItem = new NvItemInfo();
                giftItem.iconName = mCurSelectFrame.mData.mIconName;
                giftItem.itemMaxNum = 1;
                giftItem.itemName = mCurSelectFrame.mData.mRewardTitleTest;
                mItemUseMsg.Play(giftItem);
            }
            break;
        // List reply: copies the daily and event data, rebuilds both grids, takes the fetchable
        // gift count, then calls Open() to show the dialog. The gift list is requested later, from
        // the gift tab.
        case NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_LIST:
            if (mRewardProxy.isGetListSuccess) {
                mDailyRewardDataList.Clear();
                foreach (DailyRewardDisplayData dailyData in mRewardProxy.DailyRewardList) {
                    mDailyRewardDataList.Add(dailyData);
                }
                InitDailyRewardFrames();
                mEventRewardDataList.Clear();
                foreach (EventRewardDisplayData eventData in mRewardProxy.EventRewardList) {
                    mEventRewardDataList.Add(eventData);
                }
                InitEventRewardFrames();
                mGiftFetchableNumber = mRewardProxy.GiftNumber;
                Open();
            }
            break;
        // Gift list reply, requested by OnGiftClicked when the gift grid is empty.
        case NetworkUtils.ENetworkCmd.eNC_MSG_GET_GIFT_LIST:
            if (mRewardProxy.isGetListSuccess) {
                mGiftRewardDataList.Clear();
                foreach (GiftRewardDisplayData giftData in mRewardProxy.GiftRewardList) {
                    mGiftRewardDataList.Add(giftData);
                }
                InitGiftRewardFrames();
            }
            break;
        // Invite info: entry 0 of InviteGiftList fills the been-invited gift icon and name, and
        // the remaining entries become the grid.
        case NetworkUtils.ENetworkCmd.eNC_MSG_INVITE_INFO:
            mInviteFriendInfo.mImgBeenInvitedGiftIcon.spriteName = mRewardProxy.InviteGiftList[0].iconImgName;
            mInviteFriendInfo.mImgBeenInvitedGiftName.text = mRewardProxy.InviteGiftList[0].iconName;
            mInviteFriendInfo.mLblPlayerInviteCode.text = mRewardProxy.PlayerInviteCode.ToString();
            mInviteFriendInfo.mNumPlayerInviteNumber.mNumber = mRewardProxy.PlayerInviteNum;
            // Seconds left to enter an invite code: registration time plus 86400, minus server
            // time, plus 60. For example, reg_date 100000 and server time 150000 give 36460.
            mInviteFriendInfo.mIntInviteCodeCDTime = mCurrentPlayer.reg_date + 86400 - mRewardProxy.RequestServerSystemTime + 60;
            InitInviteGiftFrames();
            break;
        // Accepted invite code: writes the notice and stores the inviter name for later opens. It
        // also marks the player invited and destroys the gift frames so the next gift tab visit
        // reloads the list, and the gift badge shows one more.
        case NetworkUtils.ENetworkCmd.eNC_MSG_ENTER_INVITE_CODE:
            if (mRewardProxy.isEnterInviteCodeSuccess) {
                SetBeenInvitedNotice(mRewardProxy.InvitePlayerNickname);
                UnityEngine.PlayerPrefs.SetString("NV_INVITE_NICKNAME", mRewardProxy.InvitePlayerNickname);
                UnityEngine.PlayerPrefs.Save();
                mRewardProxy.PlayerBeenInvitedFlag = true;
                Utility.enumWidgets(mGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
                RewardFrame[] frames = mGiftRewardList.ToArray();
                if (frames.Length > 0) {
                    foreach (RewardFrame frame in frames) {
                        UnityEngine.Object.Destroy((frame).gameObject);
                    }
                }
                if (mGiftRewardList != null) {
                    mGiftRewardList.Clear();
                    mGiftRewardListNumber = 0;
                }
                SetBtnPopUp(2, mGiftFetchableNumber + 1);
            }
            break;
        // Gift code reply: turns the gift button sprite off and shows the single reward returned.
        case NetworkUtils.ENetworkCmd.eNC_MSG_CODE_GIFT:
            isUsing = false;
            if (mRewardProxy.isEnterGiftCodeSuccess) {
                if (mGiftBtnSprite.spriteName == "draw_on") {
                    mGiftBtnSprite.spriteName = "draw_off";
                    mGiftBtnSprite.MakePixelPerfect();
                }
                mRewardList.Clear();
                mRewardList.Add(mRewardProxy.CodeGiftReward);
                mRewardNum = 0;
                if (mRewardList.Count > mRewardNum) {
                    mItemUseMsg.Play(mRewardList[mRewardNum]);
                } else {
                    Utility.DebugLogWarning("=====> reward list is empty", null, false);
                }
            }
            break;
        }
        Lock(false);
    }
    /// <summary>
    /// A failure only releases the lock.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj) {
        Lock(false);
    }
    /// <summary>
    /// Hides the code entry, puts the nickname in place of %1 in the localized text, and shows the
    /// "get" status image.
    /// </summary>
    private void SetBeenInvitedNotice(string player_nickname) {
        mInviteFriendInfo.mTrInviteInput.SetActiveRecursively(false);
        string notice = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("InviteFriendRequested");
        notice = notice.Replace("%1", player_nickname);
        mInviteFriendInfo.mLblInviteRequest.text = notice;
        mInviteFriendInfo.mImgBeenInvitedGiftStatus.gameObject.SetActiveRecursively(true);
        mInviteFriendInfo.mImgBeenInvitedGiftStatus.spriteName = "get";
        mInviteFriendInfo.mImgBeenInvitedGiftStatus.MakePixelPerfect();
    }
    /// <summary>
    /// Called every frame while a message box is open. RewardFrameClear does nothing unless a clear
    /// is pending.
    /// </summary>
    private void CloseSubUIWhenMsgOpened() {
        if (mItemUseMsg != null) {
            mItemUseMsg.setVisible(false);
        }
        RewardFrameClear();
        Lock(false);
    }
    /// <summary>
    /// Hides the message, advances mRewardNum and shows the next item; after the last item, clears
    /// the frame. For example, 3 items show at indices 0, 1 and 2, and the third OK press reaches
    /// 3, which is not below 3, so the clear runs.
    /// </summary>
    private void OnItemUseOk(object sender, object context) {
        isFrameCleared = false;
        mItemUseMsg.setVisible(false);
        mRewardNum++;
        if (mRewardNum < mRewardList.Count) {
            mItemUseMsg.Play(mRewardList[mRewardNum]);
        } else {
            RewardFrameClear();
        }
    }
    /// <summary>
    /// Finishes a claim once. It destroys the claimed frame, lowers the current tab's count, and
    /// updates the no-rewards text, badge and PlayerPrefs total. It also drops the selection,
    /// repositions the grids and reports each tab's empty status to the listener.
    /// </summary>
    private void RewardFrameClear() {
        if (isFrameCleared) {
            return;
        }
        isFrameCleared = true;
        if (mCurrentRewardFrame != null) {
            UnityEngine.Object.Destroy(mCurrentRewardFrame.gameObject);
        }
        mCurrentRewardFrame = null;
        if (mTabID == 0) {
            mDailyRewardListNumber--;
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(mDailyRewardListNumber == 0);
            SetBtnPopUp(mTabID, mDailyRewardListNumber);
        } else if (mTabID == 1) {
            mEventRewardListNumber--;
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(mEventRewardListNumber == 0);
            SetBtnPopUp(mTabID, mEventRewardListNumber);
        } else if (mTabID == 2) {
            mGiftRewardListNumber--;
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(mGiftRewardListNumber == 0);
            // The fetchable count is lowered too and clamped. For example, 0 - 1 gives -1, which
            // is set back to 0, so the badge hides instead of showing "N".
            mGiftFetchableNumber--;
            if (mGiftFetchableNumber < 0) {
                mGiftFetchableNumber = 0;
            }
            SetBtnPopUp(mTabID, mGiftFetchableNumber);
        }
        UnityEngine.PlayerPrefs.SetInt("NV_REWARD_NUM", mDailyRewardListNumber + mEventRewardListNumber + mGiftFetchableNumber);
        UnityEngine.PlayerPrefs.Save();
        mDailyGrid.repositionNow = true;
        mDailyGrid.Reposition();
        mEventGrid.repositionNow = true;
        mEventGrid.Reposition();
        // A code gift (type 1) keeps its frame and loses only the highlight. Other gifts are
        // removed from the list and destroyed.
        if (mTabID == 2) {
            if (mCurSelectFrame.mData.mGiftType == 1) {
                mCurSelectFrame.mRewardSelectFrame.gameObject.SetActiveRecursively(false);
                mCurSelectFrame = null;
                UpdateSelectFrame();
            } else {
                mGiftRewardList.Remove(mCurSelectFrame);
                if (mCurSelectFrame != null) {
                    UnityEngine.Object.Destroy((mCurSelectFrame).gameObject);
                }
                mCurSelectFrame = null;
                UpdateSelectFrame();
            }
        } else {
            mGiftRewardList.Remove(mCurSelectFrame);
            if (mCurSelectFrame != null) {
                UnityEngine.Object.Destroy((mCurSelectFrame).gameObject);
            }
            mCurSelectFrame = null;
            UpdateSelectFrame();
        }
        mGiftGrid.repositionNow = true;
        mGiftGrid.Reposition();
        mInviteGiftGrid.repositionNow = true;
        mInviteGiftGrid.Reposition();
        ResetPositions();
        // Skipped once after a flagged claim, because that reply handler has already informed the
        // listener.
        if (isDailyRewardGet) {
            isDailyRewardGet = false;
            return;
        }
        bool[] status = new bool[3];
        status[0] = mDailyRewardListNumber == 0;
        status[1] = mEventRewardListNumber == 0;
        status[2] = mGiftRewardListNumber == 0;
        mRewardGetListener.OnCallRewardStatus(status);
    }
    /// <summary>
    /// Claim button. The frame is the parent of the clicked button. A positive event id picks the
    /// event request, otherwise the daily request is sent. Clicks are ignored while a request is
    /// pending.
    /// </summary>
    private void OnRewardGetClicked(object sender, object context) {
        if (sender != null && !isUsing) {
            isUsing = true;
            mCurrentRewardFrame = ((sender as NvUIButton)).transform.parent.GetComponent<RewardFrame>();
            if (mCurrentRewardFrame.mData.mRewardEventID > 0) {
                mGetRewardProxy.RequestGetEventReward(mCurrentRewardFrame.mData.mRewardID, mCurrentRewardFrame.mData.mRewardRegData, mCurrentRewardFrame.mData.mRewardEventID);
            } else {
                mGetRewardProxy.RequestGetReward(mCurrentRewardFrame.mData.mRewardID, mCurrentRewardFrame.mData.mRewardRegData);
            }
            Lock(true);
        }
    }
    /// <summary>
    /// Gift button. A valid selection requests the gift. A code gift (type 1) also needs a
    /// non-empty code that passes InputStringChk; if the first branch already set isUsing, the code
    /// request is not sent.
    /// </summary>
    private void OnGiftRewerdBtnClick() {
        if (mCurSelectFrame != null && mCurSelectFrame.IsValid && !isUsing) {
            isUsing = true;
            mGetRewardProxy.RequestGetGift(mCurSelectFrame.mData.mRewardID);
            Lock(true);
        }
        if (mCurSelectFrame != null && mCurSelectFrame.mData.mGiftType == 1) {
            if (mGiftCodeInput.text == string.Empty || mGiftCodeInput.text == null) {
                string notice = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("GiftFillCodeNotice");
                (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(notice, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, false);
                return;
            }
            if (Utility.InputStringChk(mGiftCodeInput.text)) {
                if (!isUsing) {
                    isUsing = true;
                    mRewardProxy.RequestEnterGiftCode(mGiftCodeInput.text);
                    Lock(true);
                }
            } else {
                string errorNotice = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("GiftCodeInputErrorNotice");
                (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(errorNotice, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, false);
            }
        }
    }
    /// <summary>
    /// Daily tab: shows only the daily grid, then advances frame times by the seconds since the
    /// last tab visit. For example, a last visit at 1000 and now at 1030 give an interval of 30.
    /// </summary>
    private void OnDailyClicked() {
        if (mTabID == 0) {
            return;
        }
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        mTabID = 0;
        ButtonChange(mTabID);
        Utility.enumWidgets(mEventGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mDailyGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        Utility.enumWidgets(mGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mInviteGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        mDailyGrid.repositionNow = true;
        mDailyGrid.Reposition();
        ResetPositions();
        mIntervalTime = Utility.ConvertToUnixTimestamp(System.DateTime.Now) - mCurrentTime;
        mCurrentTime = Utility.ConvertToUnixTimestamp(System.DateTime.Now);
        foreach (RewardFrame frame in mDailyRewardList) {
            frame.ClearStyle();
            // Only frames whose start time is set and already reached are advanced.
            if (frame.mData.mStartTime > 0d && mCurrentTime >= frame.mData.mStartTime) {
                frame.ResetTime(mIntervalTime);
            }
        }
        // A count of -1 (not loaded) matches neither branch, so the text is left unchanged.
        if (mDailyRewardListNumber == 0) {
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(true);
        } else if (mDailyRewardListNumber > 0) {
            mNoRewards.gameObject.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Event tab: the same steps as the daily tab, applied to the event grid.
    /// </summary>
    private void OnEventClicked() {
        if (mTabID == 1) {
            return;
        }
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        mTabID = 1;
        ButtonChange(mTabID);
        Utility.enumWidgets(mEventGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        Utility.enumWidgets(mDailyGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mInviteGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        mEventGrid.repositionNow = true;
        mEventGrid.Reposition();
        ResetPositions();
        mIntervalTime = Utility.ConvertToUnixTimestamp(System.DateTime.Now) - mCurrentTime;
        mCurrentTime = Utility.ConvertToUnixTimestamp(System.DateTime.Now);
        foreach (RewardFrame frame in mEventRewardList) {
            frame.ClearStyle();
            if (frame.mData.mStartTime > 0d && mCurrentTime >= frame.mData.mStartTime) {
                frame.ResetTime(mIntervalTime);
            }
        }
        if (mEventRewardListNumber == 0) {
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(true);
        } else if (mEventRewardListNumber > 0) {
            mNoRewards.gameObject.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Gift tab. With no frames, it requests the gift list and shows the no-rewards text until the
    /// reply builds them. Otherwise it advances times like the other tabs. The timestamp is not
    /// updated on the request path.
    /// </summary>
    private void OnGiftClicked() {
        if (mTabID == 2) {
            return;
        }
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        mTabID = 2;
        ButtonChange(mTabID);
        Utility.enumWidgets(mEventGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mDailyGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        Utility.enumWidgets(mInviteGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        mGiftGrid.repositionNow = true;
        mGiftGrid.Reposition();
        ResetPositions();
        if (mGiftRewardList.Count == 0) {
            mRewardProxy.RequestGiftList();
            mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
            mNoRewards.gameObject.SetActiveRecursively(true);
        } else {
            mIntervalTime = Utility.ConvertToUnixTimestamp(System.DateTime.Now) - mCurrentTime;
            mCurrentTime = Utility.ConvertToUnixTimestamp(System.DateTime.Now);
            foreach (RewardFrame frame in mGiftRewardList) {
                frame.ClearStyle();
                if (frame.mData.mStartTime > 0d && mCurrentTime >= frame.mData.mStartTime) {
                    frame.ResetTime(mIntervalTime);
                }
            }
            if (mGiftRewardListNumber == 0) {
                mNoRewards.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRewards");
                mNoRewards.gameObject.SetActiveRecursively(true);
            } else if (mGiftRewardListNumber > 0) {
                mNoRewards.gameObject.SetActiveRecursively(false);
            }
        }
    }
    /// <summary>
    /// Invite tab. The first visit requests invite info. Later visits rebuild the grid from the
    /// proxy's list without adding to mInviteGiftDataList, since ButtonChange destroys the invite
    /// frames on the other tabs.
    /// </summary>
    private void OnInviteFriendClicked() {
        if (mTabID == 3) {
            return;
        }
        if (mGiftDoc != null) {
            mGiftDoc.text = string.Empty;
        }
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        mTabID = 3;
        ButtonChange(mTabID);
        Utility.enumWidgets(mEventGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mDailyGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)false);
        Utility.enumWidgets(mInviteGiftGrid.transform, new Utility.widgetCallback(setVisibleCallback), (object)true);
        mInviteGiftGrid.repositionNow = true;
        mInviteGiftGrid.Reposition();
        ResetPositions();
        mNoRewards.gameObject.SetActiveRecursively(false);
        if (mInviteGiftDataList.Count == 0) {
            mRewardProxy.RequestInviteInfo();
        } else {
            mInviteFriendInfo.mImgBeenInvitedGiftStatus.gameObject.SetActiveRecursively(false);
            if (mInviteGiftPerfab == null) {
                InitItemPrefab();
            }
            for (int i = 1; i < mRewardProxy.InviteGiftList.Count; i++) {
                UnityEngine.GameObject giftObj = Utility.Instantiate((UnityEngine.Object)mInviteGiftPerfab) as UnityEngine.GameObject;
                if (giftObj != null) {
                    giftObj.name = mInviteGiftPerfab.name + i.ToString();
                    giftObj.transform.parent = mInviteGiftGrid.transform;
                    giftObj.transform.localPosition = UnityEngine.Vector3.zero;
                    giftObj.transform.localRotation = UnityEngine.Quaternion.identity;
                    giftObj.transform.localScale = UnityEngine.Vector3.one;
                    if (giftObj.GetComponent<UIPanel>() != null) {
                        UnityEngine.Object.Destroy(giftObj.GetComponent<UIPanel>());
                    }
                    InviteGiftFrame giftFrame = giftObj.GetComponent<InviteGiftFrame>();
                    giftFrame.SetInviteGiftData(mRewardProxy.InviteGiftList[i]);
                }
            }
            mInviteGiftGrid.repositionNow = true;
            mInviteGiftGrid.Reposition();
            ResetPositions();
        }
    }
    private void OnSubmit() {
    }
    /// <summary>
    /// Checks that the typed invite code is non-empty and passes InputStringChk, then sends it.
    /// Errors are shown in an OK-only message box.
    /// </summary>
    private void OnInviteCodeInputClicked() {
        if (mInviteFriendInfo.mInpInviteCodeInput.text == string.Empty || mInviteFriendInfo.mInpInviteCodeInput.text == null) {
            string notice = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("InviteFriendFillCodeNotice");
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(notice, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, false);
            return;
        }
        if (!Utility.InputStringChk(mInviteFriendInfo.mInpInviteCodeInput.text)) {
            string errorNotice = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("InvideCodeInputErrorNotice");
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(errorNotice, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, false);
            return;
        }
        mRewardProxy.RequestEnterInviteCode(mInviteFriendInfo.mInpInviteCodeInput.text);
    }
    /// <summary>
    /// Opens the share frame with entry 1 of ShareInfo.
    /// </summary>
    private void OnShareInvateCodeClicked() {
        string shareText = "dummy";
        shareText = mRewardProxy.ShareInfo[1];
        mWeibo.OnOpen(shareText);
    }
    /// <summary>
    /// Resets each draggable panel that is active or has children, after the grids change layout.
    /// </summary>
    private void ResetPositions() {
        if (mPanelList.Length <= 0) {
            return;
        }
        for (int i = 0; i < mPanelList.Length; i++) {
            if (mPanelList[i].gameObject.active || mPanelList[i].transform.childCount != 0) {
                mPanelList[i].ResetPosition();
            }
        }
    }
    /// <summary>
    /// Shows or hides a node. If it has NvUIBase, setVisible is called and true is returned;
    /// otherwise its collider and active flag are toggled and false is returned.
    /// </summary>
    private bool setVisibleCallback(UnityEngine.Transform tr, object args) {
        bool visible = (bool)args;
        NvUIBase uiBase = tr.GetComponent<NvUIBase>();
        if (uiBase != null) {
            uiBase.setVisible(visible);
            return true;
        }
        if (tr.collider != null) {
            tr.collider.enabled = visible;
        }
        tr.gameObject.active = visible;
        return false;
    }
    /// <summary>
    /// Same as setVisibleCallback, except that the two named auth nodes are left untouched.
    /// </summary>
    private bool setWeiboVisibleCallback(UnityEngine.Transform tr, object args) {
        bool visible = (bool)args;
        if (tr.gameObject.name == "DEBUGSinaAuth") {
            return true;
        }
        if (tr.gameObject.name == "DEBUGTencentAuth") {
            return true;
        }
        NvUIBase uiBase = tr.GetComponent<NvUIBase>();
        if (uiBase != null) {
            uiBase.setVisible(visible);
            return true;
        }
        if (tr.collider != null) {
            tr.collider.enabled = visible;
        }
        tr.gameObject.active = visible;
        return false;
    }
    /// <summary>
    /// Enables or disables a node's UIAnchor, and always returns false.
    /// </summary>
    private bool EnableAnchors(UnityEngine.Transform tr, object args) {
        UIAnchor anchor = tr.GetComponent<UIAnchor>();
        if (anchor != null) {
            anchor.enabled = (bool)args;
        }
        return false;
    }
    /// <summary>
    /// Gets the two proxies from the current player only once. Without a player, neither is set and
    /// nothing is registered or requested.
    /// </summary>
    private void InternalInit() {
        if (mCurrentPlayer != null && mRewardProxy == null) {
            mRewardProxy = mCurrentPlayer.GetProxy(28) as NvRewardProxy;
        }
        if (mCurrentPlayer != null && mGetRewardProxy == null) {
            mGetRewardProxy = mCurrentPlayer.GetProxy(27) as NvGetRewardProxy;
        }
        registerProxy();
    }
    /// <summary>
    /// Listens for five reply ids on the list proxy and three on the claim proxy; unregisterProxy
    /// must remove the same ids. Then it requests the reward list and locks input until the reply
    /// arrives.
    /// </summary>
    private void registerProxy() {
        if (mRewardProxy != null) {
            mRewardProxy.RegisterPlayerDataListener(70004u, this);
            mRewardProxy.RegisterPlayerDataListener(91002u, this);
            mRewardProxy.RegisterPlayerDataListener(70007u, this);
            mRewardProxy.RegisterPlayerDataListener(70008u, this);
            mRewardProxy.RegisterPlayerDataListener(70009u, this);
            mRewardProxy.RequestRewardList();
            Lock(true);
        }
        if (mGetRewardProxy != null) {
            mGetRewardProxy.RegisterPlayerDataListener(70005u, this);
            mGetRewardProxy.RegisterPlayerDataListener(70006u, this);
            mGetRewardProxy.RegisterPlayerDataListener(91003u, this);
            mGetRewardProxy.LoadLocalMgr(Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager);
        }
    }
    private void unregisterProxy() {
        if (mRewardProxy != null) {
            mRewardProxy.UnregisterPlayerDataListener(70004u, this);
            mRewardProxy.UnregisterPlayerDataListener(91002u, this);
            mRewardProxy.UnregisterPlayerDataListener(70007u, this);
            mRewardProxy.UnregisterPlayerDataListener(70008u, this);
            mRewardProxy.UnregisterPlayerDataListener(70009u, this);
        }
        if (mGetRewardProxy != null) {
            mGetRewardProxy.UnregisterPlayerDataListener(70005u, this);
            mGetRewardProxy.UnregisterPlayerDataListener(70006u, this);
            mGetRewardProxy.UnregisterPlayerDataListener(91003u, this);
        }
    }
    /// <summary>
    /// Badge for a tab id: 1 or more shows the number, 0 hides it, -1 shows "N", and any other
    /// value leaves the badge as it is.
    /// </summary>
    private void SetBtnPopUp(int id, int number) {
        if (number >= 1) {
            mBtnPopList[id].number.gameObject.SetActiveRecursively(true);
            mBtnPopList[id].str.text = number.ToString();
            mBtnPopList[id].str.setVisible(true);
        } else if (number == 0) {
            mBtnPopList[id].number.gameObject.SetActiveRecursively(false);
            mBtnPopList[id].str.setVisible(false);
        } else if (number == -1) {
            mBtnPopList[id].number.gameObject.SetActiveRecursively(true);
            mBtnPopList[id].str.text = "N";
            mBtnPopList[id].str.setVisible(true);
        }
    }
    /// <summary>
    /// Toggles the background collider component, its transform's collider, and its object.
    /// </summary>
    public void SetBGCollider(bool flag) {
        mBGCollider.enabled = flag;
        mBGCollider.transform.collider.enabled = flag;
        mBGCollider.gameObject.active = flag;
        mBGCollider.gameObject.SetActiveRecursively(flag);
    }
    /// <summary>
    /// Names for the mTabID values. The code compares raw integers instead.
    /// </summary>
    private enum ENUM_TAB_ID : int {
        TAB_DAILY = 0,
        TAB_EVENT = 1,
        TAB_GIFT = 2,
        TAB_INVITE_FRIEND = 3,
        _TAB_NUMBER = 4,
    }
}
