/*
 * Shows the raid reward pop-up that counts up gold, mcoin and experience one after another, and
 * holds the raid dialog base classes. Play takes case_reward_0 from the message stored by SetMsg.
 * ApplyWaitList queues one item per positive amount that has a view slot, and the PlayAnimList
 * coroutine starts only the queue head; the view's animation-end callback pops the head, so the
 * next item starts on a later poll. When the queue is empty the dialog hides, and OnOver raises
 * m_EvtOnOver and closes it. NvRaidDlgBase reports server errors and unregisters from
 * NvRaidBossModel on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class NvRaidCommonRewardDlg : NvRaidRewardBase
{
    public Transform m_MoveNode;
    /// <summary>
    /// Indexed by BaseRewardType, so its length is Exp + 1, giving three slots; ApplyWaitList skips
    /// any reward whose slot is null.
    /// </summary>
    public NvRaidRewardUpView[] m_UpViewList = new NvRaidRewardUpView[(int)BaseRewardType.Exp + 1];

    private RewardBase m_Reward;
    /// <summary>
    /// Queue of pending count-ups; only index 0 is ever started, and OnOneUpAnimEnd removes it when
    /// its animation stops.
    /// </summary>
    private List<BaseRewardItem> m_WaitToUpList = new List<BaseRewardItem>();
	
	/// <summary>
	/// Two transforms that bound where SetRandomPos places m_MoveNode; SetValue replaces this
	/// array.
	/// </summary>
	private Transform[] m_RewardPostionRangeTras = new Transform[2];

    #region dlg base

    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();
    }

    protected override void OnDlgInit()
    {
        base.OnDlgInit();
        // Play reads m_Msg without a null check, so SetMsg must be called before the dialog is
        // initialised.
        Play();
    }

    public override void SetValue(object arg)
    {
        // If arg is not a Transform[], the cast yields null and SetRandomPos then passes null on.
        Transform[] trans = arg as Transform[];
        m_RewardPostionRangeTras = trans;
    }

    #endregion

    #region 播放

    public override void Play()
    {
        base.Play();
        if (m_Msg.case_reward_0 != null)
        {
            m_Reward = m_Msg.case_reward_0;
            ApplyWaitList();
            StartCoroutine(PlayAnimList());
        }
        else
        {
            // With no reward case, the dialog hides and finishes at once, so OnOver listeners
            // still fire.
            this.setVisible(false);
            OnOver();
        }
    }

    void SetRandomPos()
    {
        Vector3 pos = NvGlobalFunc.GetRadomPostion(m_RewardPostionRangeTras, false);
        // Only x and y come from the random position; z is kept from the node's current position.
        m_MoveNode.transform.position = new Vector3(pos.x, pos.y, m_MoveNode.transform.position.z);
    }

    IEnumerator PlayAnimList()
    {
        for (int i = 0; i < m_UpViewList.Length; i++)
        {
            m_UpViewList[i].SetVisable(false);
        }

        // Polls every 0.1 s, and the IsPlaying check stops a running head item from being
        // restarted. Example: gold 100, mcoin 0, exp 50 queues Money then Exp; Exp starts on the
        // first poll after Money's animation ends and its entry is removed.
        while (m_WaitToUpList.Count > 0)
        {
            BaseRewardItem item = m_WaitToUpList[0];
            if (item.m_view != null && !item.m_view.IsPlaying())
            {
                item.m_view.SetVisable(true);
                SetRandomPos();
                Debug.LogError("==begintime: " + Time.realtimeSinceStartup + "  item: " + item.m_view.gameObject.name);
                item.m_view.SetRewardUp(item.m_Num, OnOneUpAnimEnd);
            }
            yield return new WaitForSeconds(0.1f);
        }
        Debug.LogError("==setVisible: " + Time.realtimeSinceStartup);
        this.setVisible(false);
        OnOver();
    }

    void OnOneUpAnimEnd(string animname, GameObject obj)
    {
        Debug.LogError("==>>> OnOneUpAnimEnd animname: " + animname + "  obj: " + obj.name + " Time: " + Time.realtimeSinceStartup);
        // Removing index 0 holds only because the coroutine starts nothing but the head item.
        m_WaitToUpList.RemoveAt(0);
    }

    void ApplyWaitList()
    {
        // Clearing first means a repeated Play does not keep items from an earlier reward.
        m_WaitToUpList.Clear();
        // The checks run in the fixed order Money, Mcoin, Exp, which sets the playback order; zero
        // or negative amounts are not queued.
        if (m_Reward.gold > 0 && m_UpViewList[(int)BaseRewardType.Money] != null)
        {
            AddWait(BaseRewardType.Money, m_Reward.gold);
        }
        if (m_Reward.mcoin > 0 && m_UpViewList[(int)BaseRewardType.Mcoin] != null)
        {
            AddWait(BaseRewardType.Mcoin, m_Reward.mcoin);
        }
        if (m_Reward.exp > 0 && m_UpViewList[(int)BaseRewardType.Exp] != null)
        {
            AddWait(BaseRewardType.Exp, m_Reward.exp);
        }
    }

    void AddWait(BaseRewardType type, int num)
    {
        BaseRewardItem item = new BaseRewardItem();
        item.m_view = m_UpViewList[(int)type];
        item.m_Num = num;
        m_WaitToUpList.Add(item);
    }

    #endregion


    /// <summary>
    /// Toggles every up view as well, so hiding the dialog also hides any count-up still on screen.
    /// </summary>
    public override void setVisible(bool flag)
    {
        base.setVisible(flag);
        for (int i = 0; i < m_UpViewList.Length; i++)
        {
            m_UpViewList[i].SetVisable(flag);
        }
    }
}

public class NvRaidDlgBase : NvUIDialogBase
{
    public virtual void OnMsgError(object userObj)
    {
        // userObj is expected to be a MsgErrorInstance; any other type makes p null.
        NvRaidBossModel.MsgErrorInstance p = userObj as NvRaidBossModel.MsgErrorInstance;
        uint msgid = p.msgid;

        NvRaidBossModel raidBossModel = UnityEngine.Object.FindObjectOfType(typeof(NvRaidBossModel)) as NvRaidBossModel;
        // A message that is not a MsgError is only logged. If there is no message at all, the boss
        // model is sent back to the previous scene.
        if (p.msg != null)
        {
            MsgBase msg = p.msg as MsgBase;
            MsgError error = msg as MsgError;
            if (error != null)
            {
                NvCommonUIManager.MessageDescriptor msgParams = new NvCommonUIManager.MessageDescriptor();
                msgParams.errorBase = error;
                msgParams.title = error.err.message.title;
                msgParams.details = error.err.message.message;
                NvCommonUIManager nvCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                nvCommonUIManager.showMessageBox(msgParams.details, msgParams.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, false, null, null, false);
            }
            else
            {
                Utility.DebugLogError("=====>>>>  errMsg == null", null, false);
            }
        }
        else
        {
            raidBossModel.ReturnLastSceneMsgError();
        }
        // Runs on every path, after the message box or the scene return has been requested.
        Unlock();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        NvRaidBossModel raidBossModel = UnityEngine.Object.FindObjectOfType(typeof(NvRaidBossModel)) as NvRaidBossModel;
        // Unregisters only when a boss model still exists in the scene.
        if (null != raidBossModel)
        {
            raidBossModel.RemoveDlgListen(this);
        }
    }
}

public class NvRaidRewardBase : NvRaidDlgBase
{
    public delegate void DelegateOnOver(NvRaidRewardBase rewardbase);
    /// <summary>
    /// OnOver raises this once, passing this dialog, before it calls closeDialog.
    /// </summary>
    public event DelegateOnOver m_EvtOnOver;

    protected NvSoundController m_SoundCtr;
    protected MsgTrigRaidBoss m_Msg;

    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();
        m_SoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
        // The dialog is created hidden; NvRaidCommonRewardDlg then shows single up views as they
        // play.
        setVisible(false);
    }

    protected override void OnDlgInit()
    {
        base.OnDlgInit();
    }

    #region virtual


    public virtual void Play()
    {
        
    }

    public virtual void SetValue(object arg)
    {

    }

    /// <summary>
    /// Fills portraitName for the met friend and the PvP target from the message's common
    /// resources, looked up by chara_id and "0", then stores the message. A missing resource leaves
    /// portraitName unchanged.
    /// </summary>
    public virtual void SetMsg(MsgTrigRaidBoss msg)
    {
        CommonRes res = null;
        if (null != msg.meet_friend)
        {
            res = msg.GetCommRes(msg.meet_friend.chara_id.ToString(), "0");
            if (res != null)
            {
                msg.meet_friend.portraitName = res.res_filename;
            }
        }
        if (null != msg.pvp_tgt)
        {
            res = msg.GetCommRes(msg.pvp_tgt.chara_id.ToString(), "0");
            if (res != null)
            {
                msg.pvp_tgt.portraitName = res.res_filename;
            }
        }

        m_Msg = msg;
    }

    public override void setVisible(bool flag)
    {
        base.setVisible(flag);
    }

    public virtual void OnOver()
    {
        if (m_EvtOnOver != null)
            m_EvtOnOver(this);

        closeDialog();
    }

    #endregion
}
