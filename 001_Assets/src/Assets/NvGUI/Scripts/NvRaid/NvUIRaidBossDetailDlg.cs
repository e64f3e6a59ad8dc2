/*
 * Shows the details of one raid boss: name and level, a super-boss marker, an HP bar, the
 * remaining time, who found it, how many joined, the player's PVP energy, a list of key players
 * and a card avatar. SetMsg stores the server message, and every Apply step reads it, so SetMsg
 * must run before the BEGIN effect triggers Apply. OnDlgRun then only re-formats the countdown.
 * Each button handler checks the flag that ApplyBtns stored, locks the dialog and sends a request
 * through the raid area model, and the matching OnReceive callback unlocks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class NvUIRaidBossDetailDlg : NvRaidDlgBase
{
    /// <summary>
    /// Each value is an index into mCanDisableBtnList, and Max is the number of slots.
    /// </summary>
    public enum BtnType
    {
        GiveUp,
        CommonFight,
        StrengthFight,
        GetReward,
        Max,
    }

    /// <summary>
    /// Holds the sprite and label of one button, plus the enable flag that the click handlers read.
    /// </summary>
    [Serializable]
    public class BtnArg
    {
        public UISprite m_sprite = null;
        public UILabel m_Lab = null;
        public bool m_IsEnable = true;
    }

    public UISprite m_SupperBoss = null; //是否显示为超级Boss
    public UISprite m_CardBg = null;     //加载Boss形象前的BBCard框底图

    public UILabel m_PvpLab = null;     //拥有的PVP体力
    public UILabel m_FounderNameLab = null;  //发现者名字
    public UILabel m_BattleNumLab = null;    //参战数
    public UILabel m_BossNameLv = null;      //Boss等级以及名字
    public UISprite m_HpSpit = null;         //Hp的框图
    public UILabel m_HpLab = null;           //Hp的解释文字
    public UILabel m_TimeRemainLab = null;   //剩余时间
    public GameObject m_HpNode = null;       //隐藏节点，为了控制FindChild

    public GameObject m_framePrefab = null;
    public UITable mGrid;  //排行榜集合

    public NvAvatarShow mAvatarShow = null; //BBCard形象展示的点

    /// <summary>
    /// Starts with one null slot per BtnType, so indexing by (int)BtnType is in range; ApplyBtns
    /// and SetBtnState log null slots instead of using them.
    /// </summary>
    public List<BtnArg> mCanDisableBtnList = new List<BtnArg>(new BtnArg[(int)BtnType.Max]);

    /// <summary>
    /// These are the keys of the rows that GetPlayerList builds; each key goes to its row's
    /// NvRaidBossDetailItem.
    /// </summary>
    public enum PlayerType
    {
        Meet,
        Mvp,
        Second,
        Beat,
        Max,
    }
    public string m_FrameName = string.Empty;
    /// <summary>
    /// Row instances parented under mGrid, which ApplyList reuses by index; the shown code adds to
    /// this pool but never removes from it.
    /// </summary>
    List<GameObject> m_ItemList = new List<GameObject>();

    /// <summary>
    /// These localized texts are loaded once in OnDlgCreate.
    /// </summary>
    string m_GiveUpShowText = string.Empty;
    string m_BattleNotEnoughShowText = string.Empty;
    string m_RaidBossDefeatAlreadyShowText = string.Empty;
    string m_RaidBossCanotGiveUpShowText = string.Empty;
    string m_RaidBossRunAwayShowText = string.Empty;

    /// <summary>
    /// Resource path for the score prefab; OnReceiveScore loads it only while m_RaidBossScorePrefab
    /// is null.
    /// </summary>
    public string m_RaidBossScoreURL = null;
    public UnityEngine.Object m_RaidBossScorePrefab = null;

    private NvSoundController m_SoundCtr = null;
    private NvPlayerManager m_PlayerMgr = null;
    private NvRaidBossController m_RaidBossCtr = null;
    //PVP体力不够购买的场景
    private ChargeSceneController m_ChargeSceneCtrl = null;    //进入付费界面

    /// <summary>
    /// The last message from SetMsg; Apply, ApplyTime and the energy checks all read it.
    /// </summary>
    private MsgRaidBossDetail m_Msg = null;
    /// <summary>
    /// Taken from mAvatarShow the first time ShowAvatar runs, then kept; OnAvatarLoaded pushes the
    /// boss attributes into it.
    /// </summary>
    NvRaidBossDetailCardConver mCardProtrait = null;
    /// <summary>
    /// The boss id sent with the give-up, battle and score requests.
    /// </summary>
    int m_BossInstanceId = 0;
    /// <summary>
    /// The absolute expiry time, computed only when ApplyTime is called with true; later calls only
    /// re-format it.
    /// </summary>
    DateTime m_RealExpireTime = new DateTime();
    //--------------------------------------------------------

    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();

        // Singletons are looked up by string name, and the cast gives null if the type does not
        // match.
        m_SoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
        var localizationMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        m_GiveUpShowText = localizationMgr.GetValue("RaidBossGiveUpBoxDetail");
        m_BattleNotEnoughShowText = localizationMgr.GetValue("RaidBossBattleNoEnough");
        m_RaidBossDefeatAlreadyShowText = localizationMgr.GetValue("RaidBossDefeatAlreadyShowText");
        m_RaidBossCanotGiveUpShowText = localizationMgr.GetValue("RaidBossCanotGiveUpShowText");
        m_RaidBossRunAwayShowText = localizationMgr.GetValue("RaidBossRunAwayShowText");
        m_PlayerMgr = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
        // The raid controller is found in the scene when the dialog is created; the countdown and
        // every request go through it.
        m_RaidBossCtr = FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController;



        // Hides the info widgets until Apply runs. ApplyTime checks whether the time label is
        // active, so OnDlgRun does nothing until then.
        Show(false);
        SetShowAvatar(false);

        // Registered once here; the callback passed to SetMsg is registered on the same event
        // separately.
        mAvatarShow.eventOnAvatarLoaded += this.OnAvatarLoaded;
    }

    protected override void OnDlgBeginEffect(EDialogEffect effect)
    {
        base.OnDlgBeginEffect(effect);

        if (effect == EDialogEffect.BEGIN)
        {
            // Apply then calls SetShowAvatar(true), so the card frame ends up visible once the
            // BEGIN effect has run.
            SetShowAvatar(false);
            Apply();
        }

    }

    protected override void OnDlgClose()
    {
        base.OnDlgClose();

        // Hides and clears the avatar on close, so the next opening does not show a stale boss.
        if (mAvatarShow != null)
        {
            mAvatarShow.setVisible(false);
            mAvatarShow.Clear(false);
            mAvatarShow.SetAvatarVisible(false);
        }
    }

    protected override void OnDlgInit()
    {
        base.OnDlgInit();
    }

    protected override void OnDlgRun()
    {
        base.OnDlgRun();

        // Passing false reuses m_RealExpireTime, so each run only rebuilds the text against the
        // clock.
        ApplyTime(false);
    }

    //设置收到的消息
    public void SetMsg(MsgRaidBossDetail msg, OnElementTriggered avatarloadover, int bossrealid)
    {
        CommonRes commonRes = null;

        // Sets each player's portraitName from the common resource keyed by chara_id and "0"; a
        // player with no such resource keeps the portraitName it had.
        foreach (BossRaidPlayerInfo player in msg.player_info.Values)
        {
            commonRes = msg.GetCommRes(player.chara_id.ToString(), "0");
            if (commonRes != null)
            {
                player.portraitName = commonRes.res_filename;
            }
        }

        m_Msg = msg;
        m_BossInstanceId = bossrealid;

        // Removing before adding keeps a repeated SetMsg with the same callback from registering
        // it twice.
        mAvatarShow.eventOnAvatarLoaded -= avatarloadover;
        mAvatarShow.eventOnAvatarLoaded += avatarloadover;
    }

    //设置BBCard框图的显示状态，flag 为 true ，显示框图，为 false 隐藏框图，默认时隐藏
    public void SetShowAvatar(bool flag)
    {
        // Switches the avatar and the card-frame background together.
        mAvatarShow.setVisible(flag);
        mAvatarShow.SetAvatarVisible(flag);
        m_CardBg.gameObject.SetActiveRecursively(flag);
    }

    //创建头像展示
    public void CreatAvatarShow()
    {
        // If the avatar show is not built yet, it is created first and the boss is shown in its
        // completion callback; either way the chara_id comes from m_Msg at that moment.
        if (!mAvatarShow.IsCreatOk())
        {
            mAvatarShow.CreateAvatarShow(delegate(UnityEngine.Object obj)
            {
                ShowAvatar(m_Msg.boss_info.chara_id);
            }
            );
        }
        else
        {
            ShowAvatar(m_Msg.boss_info.chara_id);
        }
    }

    //显示Boss收到消息会用到
    public void Show(bool flag)
    {
        // Toggles every info widget and every pooled row; the buttons are left to ApplyBtns.
        m_SupperBoss.gameObject.SetActiveRecursively(flag);
        m_BossNameLv.gameObject.SetActiveRecursively(flag);
        m_BattleNumLab.gameObject.SetActiveRecursively(flag);
        m_FounderNameLab.gameObject.SetActiveRecursively(flag);
        m_HpNode.SetActiveRecursively(flag);
        m_HpLab.gameObject.SetActiveRecursively(flag);
        m_TimeRemainLab.gameObject.SetActiveRecursively(flag);
        m_PvpLab.gameObject.SetActiveRecursively(flag);

        for (int i = 0; i < m_ItemList.Count; ++i)
        {
            m_ItemList[i].gameObject.SetActiveRecursively(flag);
        }
    }

    public void Apply()
    {
        // Show must come before ApplyTime(true), because ApplyTime skips its work while the time
        // label is inactive. The avatar is not created here; ApplyAvatar does that separately.
        Show(true);
        SetShowAvatar(true);
        ApplyBtns();
        ApplyNameLvSupper();
        ApplyOwner();
        ApplyHp();
        ApplyTime(true);
        ApplyBattle();
        ApplyList();
    }
    public void ApplyAvatar() { CreatAvatarShow(); }

    void ApplyNameLvSupper()
    {
        // Any non-zero boss_type shows the super-boss sprite.
        if (m_Msg.boss_info.boss_type == 0)
        {
            m_SupperBoss.gameObject.SetActiveRecursively(false);
        }
        else
        {
            m_SupperBoss.gameObject.SetActiveRecursively(true);
        }

        // The name and level are joined with no space: a boss named X at level 12 gives the colour
        // prefix followed by "XLV12".
        m_BossNameLv.text = NvGlobalFunc.TextColorBlack + m_Msg.GetDictName(m_Msg.boss_info.chara_id) + "LV" + m_Msg.boss_info.boss_lv;
    }

    void ApplyBtns()
    {
        for (int i = 0; i < mCanDisableBtnList.Count; ++i )
        {
            BtnArg item = mCanDisableBtnList[i];
            if (item == null)
            {
                Utility.DebugLogError("===>>>>  mCanDisableBtnList["+ i +"] == null");
                continue;
            }
            // The first pass stores each button's enable flag and check-sprite state; the status
            // block below then decides which button widgets are active at all.
            SetBtnState(i, GetBtnCanEnable(i));
        }

        // For a defeated boss, both fight buttons and their cost labels are hidden and the reward
        // sprite is shown; any other status gives the reverse.
        if (m_Msg.boss_info.boss_status == (int)NvUIRaidBossListDlg.BossTabType.Defeat)
        {
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.CommonFight].m_sprite, false);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.StrengthFight].m_sprite, false);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.CommonFight].m_Lab, false);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.StrengthFight].m_Lab, false);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.GetReward].m_sprite, true);

        }
        else
        {
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.CommonFight].m_sprite, true);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.StrengthFight].m_sprite, true);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.CommonFight].m_Lab, true);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.StrengthFight].m_Lab, true);
            SetWidgetEnable(mCanDisableBtnList[(int)BtnType.GetReward].m_sprite, false);
        }
    }
    void SetWidgetEnable(UIWidget widget, bool enable)
    {
        // Writes active only when it changes.
        if (widget.gameObject.active != enable)
        {
            widget.gameObject.active = enable;
        }
    }

    /// <summary>
    /// Returns true for any index without a case below.
    /// </summary>
    bool GetBtnCanEnable(int _type)
    {
        bool state = true;
        switch (_type)
        {
            case (int)BtnType.GiveUp:
                {
                    // Give-up is refused when the boss has not fled and either requestor_id is 0
                    // or some hurt_acc is recorded. For example, requestor_id 5 with hurt_acc 0
                    // allows it, requestor_id 0 with a live boss refuses it, and a fled boss
                    // always allows it.
                    if ((m_Msg.boss_info.requestor_id == 0 && m_Msg.boss_info.boss_status != (int)NvUIRaidBossListDlg.BossTabType.Flee) ||
                        (m_Msg.boss_info.requestor_id != 0 && m_Msg.boss_info.hurt_acc != 0 && m_Msg.boss_info.boss_status != (int)NvUIRaidBossListDlg.BossTabType.Flee))
                    {
                        state = false;
                    }
                    else
                    {
                        state = true;
                    }
                }
                break;
            // Both fight buttons are enabled unless the boss has fled.
            case (int)BtnType.CommonFight:
                {
                    if (m_Msg.boss_info.boss_status == (int)NvUIRaidBossListDlg.BossTabType.Flee)
                    {
                        state = false;
                    }
                    else
                    {
                        state = true;
                    }
                }
                break;
            case (int)BtnType.StrengthFight:
                {
                    if (m_Msg.boss_info.boss_status == (int)NvUIRaidBossListDlg.BossTabType.Flee)
                    {
                        state = false;
                    }
                    else
                    {
                        state = true;
                    }
                }
                break;
            // The reward is enabled only for a defeated boss.
            case (int)BtnType.GetReward:
                {
                    if (m_Msg.boss_info.boss_status == (int)NvUIRaidBossListDlg.BossTabType.Defeat)
                    {
                        state = true;
                    }
                    else
                    {
                        state = false;
                    }
                }
                break;
        }

        return state;
    }

    void SetBtnState(int type, bool state)
    {
        // Stores the flag that the On* handlers check and mirrors it on the sprite's checked
        // state.
        BtnArg item = mCanDisableBtnList[type] as BtnArg;
        if (item != null)
        {
            if (state == false)
            {
                item.m_IsEnable = false;
                NvGlobalFunc.SetCheckSprite(item.m_sprite, false);
            }
            else
            {
                item.m_IsEnable = true;
                NvGlobalFunc.SetCheckSprite(item.m_sprite, true);
            }
        }
        else
        {
            Utility.DebugLogError("===>>>>  mCanDisableBtnList[(int)" + type + "] == null");
        }
    }

    void ApplyOwner()
    {
        // Each cost is shown white when affordable and red otherwise. With energy 10, normal cost
        // 8 and strengthen cost 20, the result is a white "8" and a red "20".
        m_PvpLab.text = NvGlobalFunc.TextColorWhite + m_PlayerMgr.CurrentPlayer.energy_pvp.ToString();

        int commonPvp = GetCommonNeedEnergy();
        int strengthPvp = GetStrengthNeedEnergy();

        if (IsEnoughCommonNeedEnergy())
        {
            mCanDisableBtnList[(int)BtnType.CommonFight].m_Lab.text = NvGlobalFunc.TextColorWhite + commonPvp.ToString();
        }
        else
        {
            mCanDisableBtnList[(int)BtnType.CommonFight].m_Lab.text = NvGlobalFunc.TextColorRed + commonPvp.ToString();
        }
        if (IsEnoughStrengthNeedEnergy())
        {
            mCanDisableBtnList[(int)BtnType.StrengthFight].m_Lab.text = NvGlobalFunc.TextColorWhite + strengthPvp.ToString();
        }
        else
        {
            mCanDisableBtnList[(int)BtnType.StrengthFight].m_Lab.text = NvGlobalFunc.TextColorRed + strengthPvp.ToString();
        }
    }

    void ApplyHp()
    {
        // The bar's x scale is remain_hp / origin_hp × 200, so 300 of 1200 HP gives 50; y and z
        // are kept.
        float scale = ((float)m_Msg.boss_info.remain_hp / (float)m_Msg.boss_info.origin_hp) * (float)200;
        m_HpSpit.transform.localScale = new Vector3(scale, m_HpSpit.transform.localScale.y, m_HpSpit.transform.localScale.z);

        m_HpLab.text = NvGlobalFunc.TextColorWhite + m_Msg.boss_info.remain_hp.ToString() + "/" + m_Msg.boss_info.origin_hp.ToString(); 
    }

    void ApplyTime(bool IsInit)
    {
        // Does nothing while the label is hidden or there is no boss_info.
        if (m_TimeRemainLab.gameObject.active && m_Msg.boss_info != null)
        {
            if (IsInit)
            {
                // Turns the server's expire_date and system_time into a local expiry time through
                // the area view.
                m_RealExpireTime = m_RaidBossCtr.m_RaidAreaView.GetRealExpireTime(m_Msg.boss_info.expire_date, m_Msg.system_time);
            }

            string timestring = NvGlobalFunc.TextColorWhite + m_RaidBossCtr.m_RaidAreaView.GetTimeText(m_RealExpireTime, false);
            m_TimeRemainLab.text = timestring;
        }
    }

    void ApplyBattle()
    {
        string str = string.Empty;
        // The founder is looked up in player_info by meet_player_id as a string and shown as
        // "nickname(player_id)"; if the id is missing, the label is empty.
        if (m_Msg.player_info.ContainsKey(m_Msg.boss_info.meet_player_id.ToString()))
        {
            BossRaidPlayerInfo player = m_Msg.player_info[m_Msg.boss_info.meet_player_id.ToString()];
            str = player.nickname + "(" + player.player_id + ")";
        }
        m_FounderNameLab.text = NvGlobalFunc.TextColorBlack + str;
        m_BattleNumLab.text = NvGlobalFunc.TextColorBlack + m_Msg.battle_mem_num.ToString();
    }

    /// <summary>
    /// Each role whose id is found in player_info gets its own entry, even when one player holds
    /// several roles; roles with no match are left out.
    /// </summary>
    Dictionary<PlayerType, BossRaidPlayerInfo> GetPlayerList()
    {
        Dictionary<PlayerType, BossRaidPlayerInfo> playerlist = new Dictionary<PlayerType, BossRaidPlayerInfo>();
        BossRaidPlayerInfo bossplayerinfo = null;
        if (m_Msg.player_info.TryGetValue(m_Msg.boss_info.meet_player_id.ToString(), out bossplayerinfo))
        {
            playerlist[PlayerType.Meet] = bossplayerinfo;
        }
        if (m_Msg.player_info.TryGetValue(m_Msg.boss_info.mvp_player_id.ToString(), out bossplayerinfo))
        {
            playerlist[PlayerType.Mvp] = bossplayerinfo;
        }
        if (m_Msg.player_info.TryGetValue(m_Msg.boss_info.beat_player_id.ToString(), out bossplayerinfo))
        {
            playerlist[PlayerType.Beat] = bossplayerinfo;
        }
        if (m_Msg.player_info.TryGetValue(m_Msg.boss_info.second_player_id.ToString(), out bossplayerinfo))
        {
            playerlist[PlayerType.Second] = bossplayerinfo;
        }

        return playerlist;
    }

    void ApplyList()
    {
        Dictionary<PlayerType, BossRaidPlayerInfo> playerlist = GetPlayerList();

        int i = 0;
        // Every pooled row is hidden first; rows are then reactivated one per entry, and any
        // surplus stays hidden.
        for (int j = 0; j < m_ItemList.Count; ++j)
        {
            m_ItemList[j].SetActiveRecursively(false);
        }

        // If no prefab was assigned, it is loaded once from m_FrameName.
        if (m_framePrefab == null)
        {
            m_framePrefab = NvGlobalFunc.ResourceLoad(m_FrameName) as GameObject;
        }

        // Rows follow the dictionary's enumeration order; if the prefab is still null, no rows are
        // built.
        foreach (var item in playerlist)
        {
            if (m_framePrefab != null)
            {
                GameObject itembase = null;
                if (i < m_ItemList.Count)
                {
                    itembase = m_ItemList[i];
                    itembase.SetActiveRecursively(true);
                }
                else
                {
                    itembase = Utility.Instantiate(m_framePrefab) as GameObject;
                    m_ItemList.Add(itembase);
                }

                itembase.name = m_framePrefab.name + "_" + i.ToString();

                // Each row is reparented to the grid and its transform reset, with the scale taken
                // from the screen ratio.
                itembase.transform.parent = mGrid.transform;
                itembase.transform.localPosition = Vector3.zero;
                itembase.transform.localRotation = Quaternion.identity;
                itembase.transform.localScale = Utility.GetScreenRatio();

                UIPanel panel = itembase.GetComponent<UIPanel>();
                if (panel != null)
                {
                    Destroy(panel);
                }
                NvRaidBossDetailItem raidcirclebase = itembase.GetComponent<NvRaidBossDetailItem>();
                if (raidcirclebase != null)
                {
                    raidcirclebase.SetPlayer(m_Msg, item.Value,item.Key);
                }

                ++i;
            }
        }
        // The grid is repositioned immediately. The draggable panel must sit on mGrid's parent,
        // and it is reset only when it has children and is active.
        mGrid.repositionNow = true;
        mGrid.Reposition();

        UIDraggablePanel draggablePanel = mGrid.transform.parent.GetComponent<UIDraggablePanel>();
        if (draggablePanel.transform.childCount > 0 && draggablePanel.gameObject.active)
        {
            draggablePanel.ResetPosition();
        }
    }

    /// <summary>
    /// Runs when the avatar load event fires; it does nothing if ShowAvatar has not yet set the
    /// card converter.
    /// </summary>
    void OnAvatarLoaded(object sender, object context)
    {
        Utility.DebugLog(" PetShow Avatar Load Over! ");

        if (mCardProtrait != null)
        {
            mCardProtrait.SetAttr(m_Msg.boss_info);
        }
    }

    //根据 Boss的外观ID 设置Boss 形象
    void ShowAvatar(int bossappid)
    {
        // Hides the frame before the new avatar is created from bossappid.
        SetShowAvatar(false);

        if (mCardProtrait == null)
        {
            mCardProtrait = mAvatarShow.AvatarConverScript as NvRaidBossDetailCardConver;
        }

        mAvatarShow.CreateAvatar(bossappid);
    }

    void RequestGiveUp()
    {
        // Each request locks the dialog, and its OnReceive callback unlocks it.
        m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossGiveUp(this, m_BossInstanceId,  OnReceiveBossGiveUp, true);
        Lock();
    }

    void RequestBattle(int type)
    {
        m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossBattle(this, m_BossInstanceId, type, OnReceiveBossBattle, true);
        Lock();
    }

    void RequestScore()
    {
        m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossScore(this,m_BossInstanceId, OnReceiveScore, true);
        Lock();
    }

    public void OnReceiveBossGiveUp(System.Object msg)
    {
        Unlock();
        var msgBox = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        // Only the OK button exists; BackToList then closes the dialog and refreshes the boss
        // list.
        msgBox.showMessageBox(m_GiveUpShowText, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
            BackToList, false, true, null, null, false);
    }

    public void OnReceiveBossBattle(System.Object msg)
    {
        Unlock();
        // Unlocks the dialog and hands control to the raid controller to start the battle.
        m_RaidBossCtr.OnBeginToBossBattle();
    }

    public void OnReceiveScore(System.Object msg)
    {
        Unlock();
        MsgRaidBossScore msgscroe = msg as MsgRaidBossScore;

        // The score panel is kept on the area view. The first time, it is instantiated
        // asynchronously from the prefab and opened in the callback; later it is reused.
        if (m_RaidBossCtr.m_RaidAreaView.m_RaidBossScore == null)
        {
            if (m_RaidBossScorePrefab == null)
            {
                m_RaidBossScorePrefab = NvGlobalFunc.ResourceLoad(m_RaidBossScoreURL) as GameObject;
            }
            Utility.InstantiateAsyn(m_RaidBossScorePrefab, delegate(UnityEngine.Object realobj)
            {
                GameObject objs = realobj as GameObject;
                m_RaidBossCtr.m_RaidAreaView.m_RaidBossScore= objs.GetComponentInChildren<NvUIRaidBossScore>();
                NvUIRaidBossScore raidBossScore = m_RaidBossCtr.m_RaidAreaView.m_RaidBossScore;
                raidBossScore.Open(msgscroe,ShowScoreOver);
            }
            );
        }
        else
        {
            NvUIRaidBossScore raidBossScore = m_RaidBossCtr.m_RaidAreaView.m_RaidBossScore;
            raidBossScore.Open(msgscroe,ShowScoreOver);
        }
    }

    void ShowScoreOver()
    {
        // Closes the dialog and asks the boss list to request fresh data, so the defeated boss's
        // state is updated there.
        closeDialog();
        m_RaidBossCtr.m_RaidAreaView.GetBossList().RequestBossList();
    }

    void BackToList(int result, object userContext)
    {
        // Any result other than OK leaves the dialog open.
        if (result == (int)NvMessageBox.Result.eButton_OK)
        {
            closeDialog();
            m_RaidBossCtr.m_RaidAreaView.GetBossList().RequestBossList();
        }
    }

    void OnGiveUp()
    {
        // Uses the flag stored by ApplyBtns; when giving up is disabled, an explanatory box is
        // shown instead of a request.
        if (mCanDisableBtnList[(int)BtnType.GiveUp].m_IsEnable)
        {
            RequestGiveUp();
        }
        else
        {
            var msgBox = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            msgBox.showMessageBox(m_RaidBossCanotGiveUpShowText, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
                 null
                 , false, true, null, null, false);
        }
    }

    void OnCommonBattle()
    {
        // A disabled fight button (boss fled) shows the run-away text instead of fighting.
        if (mCanDisableBtnList[(int)BtnType.CommonFight].m_IsEnable)
        {
            RealDoCommonBattle();
        }
        else
        {
            var msgBox = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            msgBox.showMessageBox(m_RaidBossRunAwayShowText, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
                null, false, true, null, null, false);
        }
    }

    void RealDoCommonBattle()
    {
        // Too little energy opens the PVP energy purchase; otherwise a normal battle request is
        // sent.
        if (!IsEnoughCommonNeedEnergy())
        {
            //弹出体力不足提示框
            NvEnergyItemBuyControler.Inst.Open(NvEnergeItemBuy.EnergyType.PVP_ENERGE);

        }
        else
        {
            RequestBattle((int)NvRaidEntry.BattleType.PVP_NORMAL);
        }
    }

    void OnStrenghBattle()
    {
        if (mCanDisableBtnList[(int)BtnType.StrengthFight].m_IsEnable)
        {
            RealDoStrenBat();
        }
        else
        {
            var msgBox = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            msgBox.showMessageBox(m_RaidBossRunAwayShowText, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
                null, false, true, null, null, false);
        }
    }

    void RealDoStrenBat()
    {
        // Same energy check as RealDoCommonBattle, but using the strengthen cost and battle type.
        if (!IsEnoughStrengthNeedEnergy())
        {

            //弹出体力不足提示框
            NvEnergyItemBuyControler.Inst.Open(NvEnergeItemBuy.EnergyType.PVP_ENERGE);

        }
        else
        {
            RequestBattle((int)NvRaidEntry.BattleType.PVP_STRENGTH);
        }
    }

    void OnGetReward()
    {
        Utility.DebugLog("==========>>>>>>> OnGetReward ");
        // For any status other than Defeat, the click only logs.
        if (m_Msg.boss_info.boss_status == (int)NvUIRaidBossListDlg.BossTabType.Defeat)
        {
            RequestScore();
        }
    }

    void OnBtnAddPvpEnergyClicked()
    {
        Utility.DebugLog("==========>>>>>>> PVP OnBtnAddPvpEnergyClicked ");
        SceneManager sm = Singlton.getInstance("SceneManager") as SceneManager;

        ChargeSceneController ChargeSceneCtrl = UnityEngine.Object.FindObjectOfType(typeof(ChargeSceneController)) as ChargeSceneController;
        // The dialog is locked while ChargeScene loads, and the load callback unlocks it; if the
        // scene already exists, the callback is called directly with an empty name.
        if (ChargeSceneCtrl == null)
        {
            Lock();
            sm.AddScene("ChargeScene", onLoadChargeSceneForPvP, true);
        }
        else
        {
            onLoadChargeSceneForPvP(string.Empty);
        }

    }

    void onLoadChargeSceneForPvP(string scenename)
    {
        Unlock();
        m_ChargeSceneCtrl = FindObjectOfType(typeof(ChargeSceneController)) as ChargeSceneController;
        // ApplyOwner is the purchase-finished callback, so the energy label and cost colours
        // refresh after buying.
        m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, new ChargeSceneModel.ReqFinishCb(ApplyOwner));
    }

    void OnPressQuit()
    {
        closeDialog();
    }

    //判断玩家是否有足够的PVP体力去挑战和转移挑战
    bool IsEnoughCommonNeedEnergy()
    {
        // Equal counts as enough: a cost of 5 with 5 energy returns true.
        return m_Msg.pvp_normal > m_PlayerMgr.CurrentPlayer.energy_pvp ? false : true;
    }

    bool IsEnoughStrengthNeedEnergy()
    {
        return m_Msg.pvp_strengthen > m_PlayerMgr.CurrentPlayer.energy_pvp ? false : true;
    }

    //获取参战和转移所需要的体力值
    int GetCommonNeedEnergy()
    {
        return m_Msg.pvp_normal;
    }

    int GetStrengthNeedEnergy()
    {

        return m_Msg.pvp_strengthen;
    }

    void ChooseOkayCancel(int result, object userContext)
    {
        // Only OK continues into the charge-scene flow.
        if (result == (int)NvMessageBox.Result.eButton_OK)
        {
            OnBtnAddPvpEnergyClicked();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

}
