/*
 * Tab page that shows the player's repute ranking for either today or yesterday, with all data
 * read from the repute ranking proxy. OnDlgInit looks up the player, proxy, sound and tutorial,
 * then registers for the ranking reply, sends the request and locks the page. It then blanks every
 * widget through InitData. The reply comes back through OnPlayerDataOk, which redraws through
 * UpdateData and unlocks. The two day buttons flip mIsToday, swap the button and title sprites and
 * redraw from the proxy data already held, without a new request. Closing the dialog removes the
 * listener.
 */
using IxdalorWrapper.Response;

public class NvArenaRankingUISceneView : NvUIDialogTabPage, IPlayerDataListener
{
    public UIDraggablePanel DraggablePanel;
    public NvRankCharaItemController CharaItemController;
    public NvRankBonusController BonusController;
    public NvRankNumView RankNum;
    public NvNumber WinNum;
    public UISprite TodayBtnBg;
    public UISprite YesterdayBtnBg;
    public UISprite RankTitle;
    public UISprite RankRewardTitle;
    public UILabel RankLable;
    public UILabel DiscLable;

    /// <summary>
    /// Selects which day's fields UpdateData and GetRankNum read. InitData resets it to true to
    /// match the "today_on" sprites.
    /// </summary>
    private bool mIsToday = true;
    private NvPlayer mCurrentPlayer;
    private NvReputeRankingProxy mReputeRankingProxy;
    private NvSoundController mSoundController;
    private NvTutorial mTutorial;

    public override void Lock()
    {
        base.Lock();
    }

    public override void Unlock()
    {
        base.Unlock();
    }

    protected override void OnDlgInit()
    {
        base.OnDlgInit();

        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        // The proxy is looked up only once and reused on later inits. With no current player it
        // stays null, so no request is sent, the page never locks and the blank state from
        // InitData remains.
        if (mCurrentPlayer != null && mReputeRankingProxy == null)
            mReputeRankingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_ReputeRanking) as NvReputeRankingProxy;

        if (mSoundController == null)
            mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;

        // InitData runs after the request is sent. It sets the blank state, and UpdateData
        // overwrites that when OnPlayerDataOk runs.
        registerProxy();
        InitData();
        // mTutorial is cached in OnDlgCreate and is null when there is no current tutorial, so the
        // check is skipped.
        if (mTutorial != null)
        {
            mTutorial.TutorialChkActive("DailyChallenge");
        }
    }
    /// <summary>
    /// Puts every widget in its empty state. A null list hides all ranking rows, rank 0 shows
    /// RankNum's image with no digits, and WinNum shows a single "0". BonusController returns at
    /// once on a null list, so the bonus views keep whatever they last showed.
    /// </summary>
    private void InitData()
    {
        if (CharaItemController != null)
            CharaItemController.UpdateCharaItemList(null);

        if (BonusController != null)
            BonusController.UpdateBonusView(0, null);

        if (RankNum != null)
            RankNum.SetRankNum(0);

        if (WinNum != null)
            WinNum.setNumber(0);

        mIsToday = true;

        if (TodayBtnBg != null)
            TodayBtnBg.spriteName = "today_on";

        if (YesterdayBtnBg != null)
            YesterdayBtnBg.spriteName = "yesterday_off";

        if (RankTitle != null)
            RankTitle.spriteName = "myranking";

        if (RankRewardTitle != null)
            RankRewardTitle.spriteName = "today";

        if (RankLable != null)
            RankLable.text = string.Empty;

        if (DiscLable != null)
            DiscLable.text = string.Empty;
    }
    /// <summary>
    /// Each widget reads the Today or Yesterday field chosen by mIsToday. BonusList and ReputeDec
    /// are shared by both days, so only the repute count given to the bonus controller changes
    /// between them.
    /// </summary>
    private void UpdateData()
    {
        if (mReputeRankingProxy == null)
            return;

        if (CharaItemController != null)
        {
            if (mIsToday)
                CharaItemController.UpdateCharaItemList(mReputeRankingProxy.TodayRankList);
            else
                CharaItemController.UpdateCharaItemList(mReputeRankingProxy.YesterdayRankList);
        }

        if (BonusController != null)
        {
            if (mIsToday)
                BonusController.UpdateBonusView(mReputeRankingProxy.TodayReputeNum, mReputeRankingProxy.BonusList);
            else
                BonusController.UpdateBonusView(mReputeRankingProxy.YesterdayReputeNum, mReputeRankingProxy.BonusList);
        }

        if (RankNum != null)
            RankNum.SetRankNum(GetRankNum());

        if (WinNum != null)
        {
            if (mIsToday)
                WinNum.setNumber(mReputeRankingProxy.TodayWinNum);
            else
                WinNum.setNumber(mReputeRankingProxy.YesterdayWinNum);
        }
        
        if (RankLable != null)
        {
            if (mIsToday)
                RankLable.text = mReputeRankingProxy.TodayReputeNum.ToString();
            else
                RankLable.text = mReputeRankingProxy.YesterdayReputeNum.ToString();
        }

        if (DiscLable != null)
            DiscLable.text = mReputeRankingProxy.ReputeDec;
    }
    /// <summary>
    /// Returns 0 without a proxy. RankNumView treats 0 and any value above 10 as unranked.
    /// </summary>
    private int GetRankNum()
    {
        if (mReputeRankingProxy == null)
            return 0;

        if (mIsToday)
            return mReputeRankingProxy.TodayRank;
        else
            return mReputeRankingProxy.YesterdayRank;
    }
    /// <summary>
    /// The listener is registered before the request so the reply reaches OnPlayerDataOk. Lock is
    /// paired with the Unlock in both callbacks and happens only when a request was actually sent.
    /// </summary>
    void registerProxy()
    {
        if (mReputeRankingProxy != null)
        {
            mReputeRankingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_REPUTE_RANKING,this);
            mReputeRankingProxy.RequestReputeRanking();
            Lock();
        }
    }
    void unregisterProxy()
    {
        if (mReputeRankingProxy != null)
        {
            mReputeRankingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_REPUTE_RANKING, this);
        }
    }

    /// <summary>
    /// Unlock runs for every message id, not only the ranking reply, so any reply to this listener
    /// releases the lock.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        
        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_REPUTE_RANKING:
                UpdateData();
                break;
            default:
                break;
        }
        Unlock();
    }

    /// <summary>
    /// A failed request only unlocks, so the page keeps the blank values from InitData.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        Unlock();
    }

    protected override void lazyUpdateImpl()
    {
        base.lazyUpdateImpl();
    }

    protected override void OnCloseClicked()
    {
        base.OnCloseClicked();
    }

    protected override void OnDlgBeginEffect(NvUIDialogBase.EDialogEffect effect)
    {
        base.OnDlgBeginEffect(effect);
    }

    protected override void OnDlgClose()
    {
        base.OnDlgClose();
        // After this the proxy stops delivering ranking replies to this page. A reopened page
        // registers again in OnDlgInit.
        unregisterProxy();
    }

    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();

        // The tutorial is cached here for OnDlgInit. If init happens before create, mTutorial is
        // still null and the tutorial check is skipped.
        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
    }

    protected override void OnDlgDestroy()
    {
        base.OnDlgDestroy();
    }

    protected override void OnDlgEndEffect(NvUIDialogBase.EDialogEffect effect)
    {
        base.OnDlgEndEffect(effect);
    }

    protected override void OnDlgRun()
    {
        base.OnDlgRun();
    }
    /// <summary>
    /// Does nothing if yesterday is already selected, so a repeated click plays no sound and does
    /// not redraw. The scroll panel is reset only when it is active and has rows; the sprites are
    /// then set to the yesterday variants and the cached data is redrawn.
    /// </summary>
    void OnClickYesterdayBtn()
    {
        if (mIsToday == false)
            return;
        if (mSoundController != null)
            mSoundController.PlaySe("se_click", false);
        mIsToday = false;
        if (DraggablePanel != null && DraggablePanel.gameObject.active == true
            && DraggablePanel.transform.childCount > 0)
            DraggablePanel.ResetPosition();

        if (TodayBtnBg != null)
            TodayBtnBg.spriteName = "today_off";
        if (YesterdayBtnBg != null)
            YesterdayBtnBg.spriteName = "yesterday_on";
        if (RankTitle != null)
            RankTitle.spriteName = "yesterdayranking";
        if (RankRewardTitle != null)
            RankRewardTitle.spriteName = "yesterday";

        UpdateData();
    }
    /// <summary>
    /// Mirror of the yesterday handler. It restores the same sprite names that InitData sets and
    /// redraws from the cached proxy data.
    /// </summary>
    void OnClickTadayBtn()
    {
        if (mIsToday == true)
            return;
        if (mSoundController != null)
            mSoundController.PlaySe("se_click", false);
        mIsToday = true;
        if (DraggablePanel != null && DraggablePanel.gameObject.active == true
            && DraggablePanel.transform.childCount > 0)
            DraggablePanel.ResetPosition();

        if (TodayBtnBg != null)
            TodayBtnBg.spriteName = "today_on";
        if (YesterdayBtnBg != null)
            YesterdayBtnBg.spriteName = "yesterday_off";
        if (RankTitle != null)
            RankTitle.spriteName = "myranking";
        if (RankRewardTitle != null)
            RankRewardTitle.spriteName = "today";

        UpdateData();
    }
}
