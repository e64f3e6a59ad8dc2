/*
 * Daily challenge tab showing PvP energy, up to six opponent cards, the current win count as digit
 * sprites and five bonus slots. Once a current player exists, InternalInit fetches the
 * challenge-init proxy, registers this page as its listener, requests the challenger list and
 * locks the page. The challenge-init reply fills cards, bonuses and the win counter in
 * OnPlayerDataOk, and any reply or failure unlocks. Clicking a card spends energy on the label and
 * switches to the battle scene, while too little energy opens the energy purchase dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvDailyChallengeUISceneView : NvUIDialogTabPage, IPlayerDataListener
{
    public NvUILabel LblEnergyNumber;

    public NvUILabel LblNoneChallengers;

    public NvUIButton BtnAddEnergy;

    /// <summary>
    /// The click handler treats button index 0 as add-energy and maps any other index n to frame
    /// n-1, so the frame buttons are expected to use indices 1 to 6.
    /// </summary>
    public NvChallengeCharaFrame[] mChallengeCharaFrame = new NvChallengeCharaFrame[6];

    public NvUIImage[] mCutTimesImg = new NvUIImage[3];

    public NvDailyChallBonusItem[] mDailyChallItems = new NvDailyChallBonusItem[5];

    /// <summary>
    /// Starts at -1 so the first UpdateEnergyStatus finds a difference and writes the label unless
    /// energy itself reads -1.
    /// </summary>
    private int mCurrentEnergyNum = -1;

    /// <summary>
    /// Fixed denominator of the energy label; for example, 35 energy shows "35/100".
    /// </summary>
    private int mEnergyBaseNum = 100;

    private NvCommonUIManager mCommonUIManager;

    private NvBattleManager mBattleMgr;

    private bool m_inited = false;

    /// <summary>
    /// Guards InitBonusList so win counts are copied from the proxy only on the first
    /// challenge-init reply; later replies reuse the cached values.
    /// </summary>
    private bool m_inited2 = false;

    private NvLocalizationManager mLocalMgr;

    private int mChallengeWinNum;

    private int mMaxChallengeWinNum;

    private NvPlayer mCurrentPlayer;

    private NvChallengeInitProxy mChallengeInitProxy;

    private ChargeSceneController chargeCtrl = null;

    private NvTutorial mTutorial;

    public override void Lock()
    {
        base.Lock();
    }

    public override void Unlock()
    {
        base.Unlock();
    }

    protected override void lazyUpdateImpl()
    {
        base.lazyUpdateImpl();
        // The player may not exist yet when the tab opens. Each lazy update retries until it
        // appears, then runs InternalInit to register and request the list.
        if (mCurrentPlayer == null)
        {
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
            InternalInit();
        }

        if (mCurrentPlayer != null)
        {
            UpdateEnergyStatus();
        }
    }

    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();
        for (int i = 0; i < mChallengeCharaFrame.Length; i++)
        {
            mChallengeCharaFrame[i].BtnChallenge.eventOnClick += OnFuncBtnClicked;
        }
        BtnAddEnergy.eventOnClick += OnFuncBtnClicked;
        mCommonUIManager = Singlton<NvCommonUIManager>.getInstance();
        mBattleMgr = Singlton<NvBattleManager>.getInstance();
        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
    }

    protected override void OnDlgInit()
    {
        base.OnDlgInit();
        if (!m_inited)
        {
            m_inited = true;
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
            mLocalMgr = Singlton<NvLocalizationManager>.getInstance();
            chargeCtrl = NvPlayerManager.getInstance().ChargeController;
        }
        UpdateEnergyStatus();
        // All cards are hidden before the request so cards from an earlier opening do not linger;
        // InitChallengerList shows only those with data.
        foreach (NvChallengeCharaFrame challchara in mChallengeCharaFrame)
        {
            challchara.SetFrameVisible(false);
        }
        LblNoneChallengers.text = mLocalMgr.GetValue("NoneChallengersInfo");
        LblNoneChallengers.setVisible(false);
        // InternalInit locks the page; the lock is released in OnPlayerDataOk or
        // OnPlayerDataFailed.
        InternalInit();

        if (mTutorial != null) 
        	mTutorial.TutorialChkActive("DailyChallenge");
    }

    private void OnDlgOut()
    {
        // Stops challenge-init replies from reaching this page after it closes or leaves for
        // battle.
        unregisterProxy();
    }

    protected override void OnDlgClose()
    {
        OnDlgOut();
    }

    private void InitBonus()
    {
        for (int i = 0; i < mDailyChallItems.Length; i++)
        {
            // Needs BonusList to hold at least as many entries as there are bonus slots, because
            // it is indexed by slot position.
            mDailyChallItems[i].init(mChallengeInitProxy.BonusList[i]);
        }
    }

    private void InitBonusList()
    {
        if (!m_inited2)
        {
            m_inited2 = true;        
            mChallengeWinNum = mChallengeInitProxy.ChallengeNum;
            mMaxChallengeWinNum = mChallengeInitProxy.MaxChallengeNum;
        }

        setCutCollNumber();
        setBonusVisible();
    }

    private void UpdateEnergyStatus()
    {
        // Runs on every lazy update, so the label is rewritten only when the energy value changes.
        int temp = mCurrentPlayer.GetCurrentEnergy(E_ENERGY_TYPE.E_PVP);
        if (mCurrentEnergyNum != temp)
        {
            mCurrentEnergyNum = mCurrentPlayer.GetCurrentEnergy(E_ENERGY_TYPE.E_PVP);
            string curEnergy = string.Empty + mCurrentEnergyNum + "/" + mEnergyBaseNum;
            LblEnergyNumber.text = curEnergy;
        }
    }

    private void OnFuncBtnClicked(object sender, object context)
    {
        NvUIButton btn = sender as NvUIButton;

        switch (btn.index)
        {
            case 0:
                CallBuy();
                break;

            default:
                // The win limit is checked before energy. For example, with cost 10 and energy 35,
                // the label drops to "25/100", the battle target becomes the player on frame
                // index-1, the listener is removed and the arena battle scene loads.
                if (mChallengeWinNum >= mMaxChallengeWinNum)
                {
                    string strMessage = mLocalMgr.GetValue("DailyChallengeWinTimesMaxed");
                    mCommonUIManager.showMessageBox(strMessage, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
                }
                else if (mCurrentPlayer.CostSettings.challenge_cost_energy_pvp <= mCurrentEnergyNum)
                {
                    mCurrentEnergyNum -= mCurrentPlayer.CostSettings.challenge_cost_energy_pvp;
                    string curEnergy = string.Empty + mCurrentEnergyNum + "/" + mEnergyBaseNum;
                    LblEnergyNumber.text = curEnergy;
                    mBattleMgr.SetBattleType(BattleMode.PkBattle, null);
                    int playerId = mChallengeCharaFrame[btn.index - 1].mData.player_id;
                    mBattleMgr.SetPkTargetPlayerId(playerId);
                    OnDlgOut();
                    Singlton<SceneManager>.getInstance().ChangeScene("BattleScene - Arena2", null, false);
                }
                else
                {
                    CallBuy();
                }
                break;
        }
    }

    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
        switch (cmd)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_CHALLENGE_INIT:
                // InitBonus must run before InitBonusList, because init resets every slot to not
                // earned and setBonusVisible then marks the earned ones.
                InitChallengerList();
                InitBonus();
                InitBonusList();
                break;
        }
        // Unlocks for every message id, balancing the Lock taken in registerProxy.
        this.Unlock();
    }

    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        this.Unlock();
    }

    private void InternalInit()
    {
        // The proxy is fetched once and reused; registerProxy still re-registers, re-requests and
        // locks on each call.
        if (mCurrentPlayer != null && mChallengeInitProxy == null)
        {
            mChallengeInitProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_ChallengeInit) as NvChallengeInitProxy;
        }
        this.registerProxy();
    }

    private void registerProxy()
    {
        if (mChallengeInitProxy != null)
        {
            mChallengeInitProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHALLENGE_INIT, this);
            mChallengeInitProxy.RequestChallengePlayerList();
            Lock();
        }
    }

    private void unregisterProxy()
    {
        if (mChallengeInitProxy != null)
        {
            mChallengeInitProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHALLENGE_INIT, this);
        }
    }

    private void InitChallengerList()
    {
        // Fills one card per challenger in list order; cards past the list length stay hidden from
        // OnDlgInit.
        for (int i = 0; i < mChallengeInitProxy.ChallengerList.Count; i++)
        {
            mChallengeCharaFrame[i].SetData(mChallengeInitProxy.ChallengerList[i]);
        }

        if (mChallengeInitProxy.ChallengerList.Count == 0)
        {
            LblNoneChallengers.setVisible(true);
        }
        else
        {
            LblNoneChallengers.setVisible(false);
        }
    }

    /// <summary>
    /// Slot 0 holds the ones digit or "b10", slot 1 holds "b10" or the tens digit, and slot 2 holds
    /// the tens digit. For example, 7 gives "b7"; 14 gives "b4","b10"; 30 gives "b10","b3"; 47
    /// gives "b7","b10","b4". Counts above 99 leave the images unchanged.
    /// </summary>
    private void setCutCollNumber()
    {
        if (mChallengeWinNum <= 10)
        {
            mCutTimesImg[0].setVisible(true);
            mCutTimesImg[1].setVisible(false);
            mCutTimesImg[2].setVisible(false);
            mCutTimesImg[0].spriteName = "b" + mChallengeWinNum;
        }
        else if (mChallengeWinNum < 20)
        {
            mCutTimesImg[0].setVisible(true);
            mCutTimesImg[1].setVisible(true);
            mCutTimesImg[2].setVisible(false);
            int firstDigit = mChallengeWinNum / 10; /*first digit   12/10=1*/ 
            int secondDigit = mChallengeWinNum - firstDigit * 10;
            mCutTimesImg[0].spriteName = "b" + secondDigit;
            mCutTimesImg[1].spriteName = "b10";
        }
        else if (mChallengeWinNum <= 99)
        {
            // Exact multiples of ten drop the ones digit and use two slots instead of three.
            if (mChallengeWinNum == 20 || mChallengeWinNum == 30 || mChallengeWinNum == 40 || mChallengeWinNum == 50 || mChallengeWinNum == 60 
                || mChallengeWinNum == 70 || mChallengeWinNum == 80 || mChallengeWinNum == 90)
            {
                mCutTimesImg[0].setVisible(true);
                mCutTimesImg[1].setVisible(true);
                mCutTimesImg[2].setVisible(false);
                int firstDigit = mChallengeWinNum / 10; /*first digit   12/10=1*/ 
                mCutTimesImg[0].spriteName = "b10";
                mCutTimesImg[1].spriteName = "b" + firstDigit;

            }
            else
            {
                mCutTimesImg[0].setVisible(true);
                mCutTimesImg[1].setVisible(true);
                mCutTimesImg[2].setVisible(true);
                int firstDigit = mChallengeWinNum / 10; /*first digit   12/10=1*/
                int secondDigit = mChallengeWinNum - firstDigit * 10;
                mCutTimesImg[0].spriteName = "b" + secondDigit;
                mCutTimesImg[1].spriteName = "b10";
                mCutTimesImg[2].spriteName = "b" + firstDigit;

            }

        }
    }

    private void setBonusVisible()
    {
        // Only marks slots, never clears them. For example, 4 wins against thresholds 3 and 5
        // marks just the first slot.
        for (int i = 0; i < mDailyChallItems.Length; i++)
        {
            if (mChallengeWinNum >= mChallengeInitProxy.BonusList[i].win_num)
            {
                mDailyChallItems[i].BonusGotten();
            }
        }
    }

    private void CallBuy()
    {

        // The charge controller may not exist yet. It is looked up once more, and if still
        // missing, the AsyncBuy coroutine waits for it.
        if (chargeCtrl == null)
        {
            chargeCtrl = NvPlayerManager.getInstance().ChargeController;
            if (chargeCtrl == null)
            {
                // StartCoroutine by name depends on the string matching the AsyncBuy method name.
                StartCoroutine("AsyncBuy");
                return;
            }
        }
        chargeCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, UpdateEnergyStatus);
    }


    System.Collections.IEnumerator AsyncBuy()
    {
        // Polls once per frame until the controller appears. ShowBuy then gets UpdateEnergyStatus
        // so the label refreshes after buying.
        while (chargeCtrl == null)
        {
            yield return null;
            chargeCtrl = NvPlayerManager.getInstance().ChargeController;
        }
        chargeCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, UpdateEnergyStatus);
    }
}
