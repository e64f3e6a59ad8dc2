/*
 * Drives the client side of a turn-based battle: it hooks five kinds of battle messages to the
 * fight controller, prepares assets before the fight, replays each server action on the scene's
 * characters, and runs the dialogs that frame the fight. Before playback, PreLoadParticesNeed
 * walks every round's actions to gather skill and buff effect ids (plus one level of sub-effects)
 * and starts their loading, and PreLoadMotions builds the set of motion ids each character needs
 * and hands it to the controller. During playback, DoOneAction checks an action, then passes it
 * through skill playback, buff processing and the HUD in a fixed order. Dialogs are created lazily
 * through m_DialogMgr and chained by close-animation events: begin, then fight, then end, then
 * resurrection or reward. InitUIForFight must run before any dialog method, and
 * internal_initialize must have found the model before actions can play.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controller, findModel and the coroutine and object-finding calls used below are inherited
/// members, not declared in this class.
/// </summary>
public class NvFightView : ViewBase
{
    /// <summary>
    /// Set only in internal_initialize. It is read only as a null guard in DoOneAction,
    /// ProcessBattleHudUI and CheckIsRightAction, so while it is null every action is rejected with
    /// an error log.
    /// </summary>
    private NvFightModel m_FtModel;
    /// <summary>
    /// Filled by initialize from Controller. Nearly every method dereferences it without a check,
    /// so initialize must have run with an NvFightController before preload, playback or any dialog
    /// callback.
    /// </summary>
    private NvFightController m_FightController;

	// Fight UI
	public NvUIDialogManager m_DialogMgr;           //  UI dialog manager.
	/// <summary>
	/// When one of these dialog fields is null, its open method asks m_DialogMgr.CreateDialog to
	/// build the dialog and stores the instance from the callback. Later calls reuse the stored
	/// instance and only reopen it by name.
	/// </summary>
	public NvUIBattleBegin m_BattleBeginDlg;           // 战报开始显示框
	public NvUIBattleEnd m_BattleEndDlg;            // 战报结束显示框
    public NvUIBattleBossFightEnd m_BattleBossFightEndDlg;     // boss战结束显示框
    public NvUIBattleBossHelperShowDlg m_BattleBossHelperShowDlg;     // boss战被邀请的队友显示
    public NvUIBattleReward m_BattleReward;         // 战报奖励显示
    public NvUIBattleResurrection m_BattleResurrection;    // 复活显示框
    public NvUIHelpAttackDlg m_HelpAttackDlg;			// 助战显示
    public NvUIBattleFirstAttackShow m_BattleFirstAtkShowDlg;		//先后手显示配置框
	public NvUIBattleHudDlg m_BattleHudDlg;			   // 战斗HUD显示框  由上到下的  神宠 和 技能队列
    public NvUIBattlePetShow m_BattlePetShow;  //随机选择神宠出场
    public NvUIBattleSkip m_BattleSkip;			// 跳过助战 直接开始战斗的界面
    /// <summary>
    /// Reassigned by GetShake on every Shake call when a SceneCamera object exists; otherwise the
    /// last found value is returned.
    /// </summary>
    public ShakeCamera m_Shake;
    /// <summary>
    /// Looked up from the singleton registry in initialize, after the controller wiring.
    /// </summary>
    public NvCameraEfxController m_CameraEfxCtr;
    /// <summary>
    /// Turned true by OnLoadEfx when the last pending effect id in m_WaitForPreload reports back.
    /// Nothing in this class sets it back to false.
    /// </summary>
    public bool m_IsPreLoadEfxNeed = false;

    /// <summary>
    /// Becomes true in OnLoadedScene once every scene name queued in m_LevelAdded has reported
    /// loaded. IsLoadUIOK exposes it.
    /// </summary>
    private bool m_IsLoadUISceneOver = false;     // 是否已经记载好UI场景

    /// <summary>
    /// Cached by SetLinkScale so that ResetLinkScale, called from OnDestroy, undoes the scale only
    /// if SetLinkScale ran at least once.
    /// </summary>
    private NvGameUIManager m_gameUIManager = null;
        
	/// <summary>
	/// 存储所有特效ID的字典  key:特效id   value:特效id   就是一个dic<int,int>
	/// </summary>
    public Dictionary<int, int> m_ParticesId = new Dictionary<int, int>();

    /// <summary>
    /// Effect ids whose preload has been requested but not yet reported. Cleared at the start of
    /// each PreLoadParticesNeed; OnLoadEfx removes ids as they arrive.
    /// </summary>
    Dictionary<int, int> m_WaitForPreload = new Dictionary<int, int>();
    /// <summary>
    /// Scene names requested by LoadUIScene that are still loading. OnLoadedScene removes each name
    /// as it reports, and an empty list means the UI scene is ready.
    /// </summary>
    private List<string> m_levelAdded = new List<string>();

    public NvFightView()
    {
    }

    /// <summary>
    /// Resolves the controller and, only when the cast to NvFightController succeeds, looks up the
    /// model and registers the network observers. With a different controller type, both steps are
    /// skipped.
    /// </summary>
    private void initialize()
    {
        m_FightController = Controller as NvFightController;

        if (m_FightController != null)
        {
            // The argument is not read by internal_initialize, which reads Controller again
            // itself.
            internal_initialize(m_FightController);
        }

        // The camera-effect controller is fetched even when the controller cast failed.
        m_CameraEfxCtr = Singlton.getInstance("NvCameraEfxController") as NvCameraEfxController;
    }

    // inner version initialize, can called with param.
    private void internal_initialize(object userObj)
    {
        // Model lookup is by its registered name; a null result makes every later action fail the
        // m_FtModel guards.
        m_FtModel = findModel("NvFightModel") as NvFightModel;

        NvFightController controller = Controller as NvFightController;
        if (controller != null)
        {
            // Each network command id is bound to a handler that casts the payload to its message
            // type and forwards it to the matching Receive method on the controller.
            controller.registerDataObserver( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_FIGHT_ROUND , OnReceiveFightJson );
            controller.registerDataObserver( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_EXPLORE_DUNGEON , OnReceiveDungeonJson );
            controller.registerDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PK_Battle , OnReceivePKJson);
            controller.registerDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_TRAIN_BATTLE, OnReceiveTrainJson);
            controller.registerDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_HUNTBATTLE, OnReceiveHuntJson);
        }
        else
        {
            // Reached only when Controller is not an NvFightController, in which case no battle
            // messages reach this view.
            Utility.DebugLogError("Check it!! ", null, false);
        }
    }


    // Init
    public void LoadUIScene()
    {
        // Loads the fight UI scene through the shared SceneManager, with OnLoadedScene as the
        // completion callback.
        SceneManager m_Scene = Singlton.getInstance("SceneManager") as SceneManager;
        m_Scene.AddScene("Scene_UI_Fight", new SceneLoadItem.delegateCallBack(this.OnLoadedScene), false);
        // The name is queued so that OnLoadedScene can match the callback's scene name and tell
        // when nothing is still pending.
        m_levelAdded.Add("Scene_UI_Fight");
    }

    /// <summary>
    /// Completion callback from SceneManager.AddScene; str is the scene name passed to AddScene.
    /// </summary>
    void OnLoadedScene(string str)
    {
        Utility.DebugLog("Finish Load Scene: " + str, null, false);
        // Removing a name that is not in the list does nothing, and the readiness check still
        // runs.
        m_levelAdded.Remove(str);
        if (m_levelAdded.Count <= 0)
        {
            // Example: LoadUIScene queues "Scene_UI_Fight", the callback removes it, the count
            // drops to 0, and IsLoadUIOK starts returning true.
            m_IsLoadUISceneOver = true;
        }
    }


    // 预加载战斗资源   根据通讯协议里面的技能id  收集并加载特效
    public void PreLoadParticesNeed()
    {
        float time = Time.realtimeSinceStartup;
        // Key is a skill or buff id; value 0 means look it up as a skill, value 1 as a buff. Being
        // a dictionary, an id met in many actions is kept once.
        Dictionary<int, int> tmpAbName2AbId = new Dictionary<int, int>();
        NvSkillController skillctr = Singlton.getInstance("NvSkillController") as NvSkillController;
        NvEfxController efxctr = Singlton.getInstance("NvEfxController") as NvEfxController;
        // Without a round list, the action scan is skipped and only helper skills (below) feed the
        // effect collection.
        if (m_FightController.m_FightRound != null && m_FightController.m_FightRound.round != null && m_FightController.m_FightRound.round.Round != null)
        {
            foreach (FightRoundBase tmprounditem in m_FightController.m_FightRound.round.Round)
            {
                if (tmprounditem != null)
                {
                    foreach (ActionClassBase tmpact in tmprounditem.action)
                    {
                        int skillid = tmpact.action_id;
                        // Replaces the raw action id: "attack" becomes chara_id*10, while "craft"
                        // and "buff" keep action_id (see GetSkillIdByAttackType).
                        skillid = GetSkillIdByAttackType(tmpact.action_type, tmpact.actor.chara_id, tmpact.action_id);

                        // Any action type other than "buff", including "attack" and "craft", is
                        // treated as a skill here.
                        int skilltype = (tmpact.action_type == "buff") ? 1 : 0;
                        if (skilltype == 0)
                        {
                            SkillDesc skilldesc = skillctr.GetSkillById(skillid);
                            if (skilldesc == null)
                            {
                                // Skill ids with no SkillDesc fall back to the job default, e.g.
                                // chara_id 3012 gives (3012/1000)*10000 = 30000.
                                skillid = this.GetDefaultSkillIdByJob(tmpact.actor.chara_id);
                            }
                            // The latest write wins, so an id met first as a buff and later as a
                            // skill ends up looked up as a skill.
                            tmpAbName2AbId[skillid] = 0;
                        }
                        else
                        {
                            tmpAbName2AbId[skillid] = 1;
                        }
                    }
                }
            }
        }

        // Helper attacks from either side are counted only when that side's helper record exists
        // with lv above 0. Their skill id comes from the helper's school.
        if (m_FightController.m_FightRound != null)
        {
            NvBattleManager mgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
            if (m_FightController.m_FightRound.rf_ours != null && m_FightController.m_FightRound.rf_ours.lv > 0)
            {
                int tmpid = mgr.GetHelpAttackSkillIdByJob(m_FightController.m_FightRound.rf_ours.school);
                tmpAbName2AbId[tmpid] = 0;
            }
            if (m_FightController.m_FightRound.rf_theirs != null && m_FightController.m_FightRound.rf_theirs.lv > 0)
            {
                int tmpid = mgr.GetHelpAttackSkillIdByJob(m_FightController.m_FightRound.rf_theirs.school);
                tmpAbName2AbId[tmpid] = 0;
            }
        }

        //收集每个技能的特效及特效里面的子特效
        Dictionary<int, int> tmpEfxList = new Dictionary<int, int>();
        // Turns each collected skill or buff id into its effect ids. Ids whose description is
        // missing contribute nothing.
        foreach (KeyValuePair<int, int> tmpitem in tmpAbName2AbId)
        {
            if (tmpitem.Value == 0)
            {
                SkillDesc tmpdesc = skillctr.GetSkillById(tmpitem.Key);
                if (tmpdesc != null)
                {
                    // Keys and values are both the effect id, so the dictionary works as a set;
                    // repeated effects across skills collapse to one entry.
                    tmpEfxList[tmpdesc.m_PreEfx] = tmpdesc.m_PreEfx;
                    tmpEfxList[tmpdesc.m_GoEfx] = tmpdesc.m_GoEfx;
                    tmpEfxList[tmpdesc.m_HitEfx] = tmpdesc.m_HitEfx;
                }
            }
            else if (tmpitem.Value == 1)
            {
                BuffDesc tmpdesc = skillctr.GetBuffById(tmpitem.Key);
                if (tmpdesc != null)
                {
                    // Buffs add their action and attack effects, the counterparts of a skill's
                    // pre, go and hit effects.
                    tmpEfxList[tmpdesc.m_ActionEfx] = tmpdesc.m_ActionEfx;
                    tmpEfxList[tmpdesc.m_AttackEfx] = tmpdesc.m_AttackEfx;
                }
            }
        }

        //收集所有技能特效的所有子特效
        List<int> tmptmpefxitem = new List<int>();
        // The keys are copied first because the next loop adds sub-effects into tmpEfxList. Adding
        // to a Dictionary while enumerating its Keys throws InvalidOperationException.
        foreach (int tmpid in tmpEfxList.Keys)
        {
            tmptmpefxitem.Add(tmpid);
        }
        // Only the effects gathered so far are expanded, so sub-effects are taken one level deep;
        // sub-effects of sub-effects are not added.
        foreach (int tmpid in tmptmpefxitem)
        {
            EfxDesc tmpdesc = efxctr.GetEfxDesc(tmpid);
            if (tmpdesc != null)
            {
                foreach (NvEfxEvent tmpitem in tmpdesc.m_EventList)
                {
                    if (tmpitem.m_AddEfx != null)
                    {
                        // Each event that adds an effect contributes that effect's id to the set
                        // being preloaded.
                        tmpEfxList[tmpitem.m_AddEfx.m_EfxId] = tmpitem.m_AddEfx.m_EfxId;
                    }
                }
            }
        }

        //把技能的特效及特效的子特效都存储到 m_ParticesId
        m_WaitForPreload.Clear();
        // Every collected id is recorded in m_ParticesId, which keeps growing across calls until
        // ResetFight clears it. Only ids that have an EfxDesc are queued for loading and waited
        // on.
        foreach (int tmpid in tmpEfxList.Keys)
        {
            m_ParticesId[tmpid] = tmpid;
            if (efxctr.GetEfxDesc(tmpid) != null)
            {
                m_WaitForPreload[tmpid] = tmpid;
                // The pending entry is added before PreLoadEfx is called, so a callback that fires
                // right away still finds and removes its id.
                efxctr.PreLoadEfx(tmpid, new NvEfxController.OnEfxResoursesAllRight(this.OnLoadEfx));
            }
        }
    }

	/// <summary>
	/// Prs the load motions.   收集每个角色在战斗中需要的动作id
	/// </summary>
    public void PreLoadMotions()
    {
        // 存储每个角色身上的动作id集
        Dictionary<int, HashSet<int>> tmpMotionDic = new Dictionary<int, HashSet<int>>();
        // Builds a map from character id to the set of motion ids that character needs, and
        // finally stores it on the controller as m_MotionDic. This set records characters that die
        // in some action, so they are not given a victory motion later.
        HashSet<int> ishavedeadmotionset = new HashSet<int>();	// 存储那些角色已经死了
        if (m_FightController.m_FightRound != null 
            && m_FightController.m_FightRound.round != null 
            && m_FightController.m_FightRound.round.Round != null)
        {
            NvSkillController skillctr = Singlton.getInstance("NvSkillController") as NvSkillController;
            int count = 0;
            foreach (FightRoundBase tmprounditem in m_FightController.m_FightRound.round.Round)
            {
                if (tmprounditem != null)
                {
                    int actioncount = 0;
                    foreach (ActionClassBase tmpact in tmprounditem.action)
                    {
                        int skillid = tmpact.action_id;
						// 由动作类型得到技能id
                        skillid = GetSkillIdByAttackType(tmpact.action_type, tmpact.actor.chara_id, tmpact.action_id);

                        // As in the effect preload, every type other than "buff" takes the skill
                        // path.
                        int skilltype = (tmpact.action_type == "buff") ? 1 : 0;
                        if (skilltype == 0)
                        {
							// 技能
                            SkillDesc skilldesc = (Singlton.getInstance("NvSkillController") as NvSkillController).GetSkillById(skillid);
                            // The default-skill fallback mirrors PreLoadParticesNeed, so motions
                            // are collected for the same skill the effects were loaded for.
                            if (skilldesc == null)
                            {
                                skillid = this.GetDefaultSkillIdByJob(tmpact.actor.chara_id);	// 不知道当前职业的技能      就用默认技能
                                skilldesc = (Singlton.getInstance("NvSkillController") as NvSkillController).GetSkillById(skillid);
                            }

                            // When even the default skill has no description, this action adds no
                            // motions at all, including the death motion.
                            if ( skilldesc != null)
                            {
                                // 施法者集合
                                NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, tmpact.actor.chara_id, skilldesc.m_PreMotion);	// 技能id  动作
                                // The caster needs both the preparation and release motions of the
                                // skill.
                                NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, tmpact.actor.chara_id, skilldesc.m_GoMotion);
                                // 死亡
                                if (tmpact.actor.battle_status.ContainsKey("-1") && tmpact.actor.battle_status["-1"] == 1)
                                {
                                    NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, tmpact.actor.chara_id, 1003); // 1003  值死亡动作
                                    // Dead characters are remembered, so the victory motion below
                                    // is withheld from them even though they may appear in other
                                    // actions.
                                    ishavedeadmotionset.Add(tmpact.actor.chara_id);
                                }

                                // 被攻击者集合
                                foreach (DefendersClassBase dbase in tmpact.others)
                                {
                                    // Each defender of a skill gets the skill's hit motion, plus
                                    // the death motion when its status marks it dead.
                                    NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, dbase.chara_id, skilldesc.m_HitMotion);
                                    if (dbase.battle_status.ContainsKey("-1") && dbase.battle_status["-1"] == 1)
                                    {
                                        NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, dbase.chara_id, 1003);
                                        ishavedeadmotionset.Add(dbase.chara_id);
                                    }
                                }
                            }
                        }
                        else
                        {
							// buff
                            BuffDesc skilldesc = (Singlton.getInstance("NvSkillController") as NvSkillController).GetBuffById(tmpact.action_id);
                            // The buff branch looks up tmpact.action_id directly. For "buff"
                            // actions GetSkillIdByAttackType returns action_id unchanged, so this
                            // is the same id.
                            if (skilldesc != null)
                            {
                                // Buffs give the actor their begin motion and each target their
                                // action-hurt motion.
                                NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, tmpact.actor.chara_id, skilldesc.m_BeginMotion);
                                if (tmpact.actor.battle_status.ContainsKey("-1") && tmpact.actor.battle_status["-1"] == 1)
                                {
                                    NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, tmpact.actor.chara_id, 1003);
                                    ishavedeadmotionset.Add(tmpact.actor.chara_id);
                                }

                                if (tmpact.others != null)
                                {
                                    foreach (DefendersClassBase dbase in tmpact.others)
                                    {
                                        NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, dbase.chara_id, skilldesc.m_ActionHurtMotion);
                                        if (dbase.battle_status.ContainsKey("-1") && dbase.battle_status["-1"] == 1)
                                        {
                                            NvGlobalFunc.AddValueToDicList<int, int,HashSet<int>>(ref tmpMotionDic, dbase.chara_id, 1003);
                                            ishavedeadmotionset.Add(dbase.chara_id);
                                        }
                                    }
                                }
                            }
                        }
                        actioncount++;
                    }
                }
                count++;
            }

			// 存储两队   战斗开始所有角色都有的待机动作
            bool isWin = m_FightController.IsWin();
            // Every actor in p1 and p2 gets the passive and idle motions. Only the winning side's
            // actors that never died get the win motion: p1 when IsWin is true, p2 otherwise.
            if (m_FightController.m_FightRound.p1 != null)
            {
                foreach (FightActorBase tmp in m_FightController.m_FightRound.p1.Values)
                {
                    // Motion index values come from NvConst.RoleActionIndex.
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmp.chara_id, (int)NvConst.RoleActionIndex.PassiveActionIndex);
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmp.chara_id, (int)NvConst.RoleActionIndex.IdleIndex);	//待机
                    if (isWin && (!ishavedeadmotionset.Contains(tmp.chara_id)))
                    {
                        NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmp.chara_id, (int)NvConst.RoleActionIndex.WinActionIndex);	// 已方胜利动作
                    }
                }
            }

            if (m_FightController.m_FightRound.p2 != null)
            {
                foreach (FightActorBase tmp in m_FightController.m_FightRound.p2.Values)
                {
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmp.chara_id, (int)NvConst.RoleActionIndex.PassiveActionIndex);
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmp.chara_id, (int)NvConst.RoleActionIndex.IdleIndex);
                    // Mirror of the p1 block with the win test inverted.
                    if ((!isWin) && (!ishavedeadmotionset.Contains(tmp.chara_id)))
                    {
                        NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmp.chara_id, (int)NvConst.RoleActionIndex.WinActionIndex);
                    }
                }
            }

            NvBattleManager mgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
            NvCharacterController chrctr = Singlton.getInstance("NvCharacterController") as NvCharacterController;

            // 两队助战角色的动作集合
            if (m_FightController.m_FightRound.rf_ours != null 
				&& m_FightController.m_FightRound.rf_ours.lv > 0)
            {
                // The helper character id is derived from school and gender, since the helper is
                // not listed in p1 or p2.
                int chaid = chrctr.GetCharaIdByJobAndGender(m_FightController.m_FightRound.rf_ours.school, m_FightController.m_FightRound.rf_ours.gender);
                int tmpskillid = mgr.GetHelpAttackSkillIdByJob(m_FightController.m_FightRound.rf_ours.school);
                SkillDesc skilldesc = skillctr.GetSkillById(tmpskillid);
                if (skilldesc != null)
                {
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, chaid, skilldesc.m_PreMotion);
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, chaid, skilldesc.m_GoMotion);
                    // Every actor in p1 also gets the helper skill's hit motion.
                    foreach(KeyValuePair<string,FightActorBase> tmpactor in m_FightController.m_FightRound.p1)
                    {
                        NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmpactor.Value.chara_id, skilldesc.m_HitMotion);
                    }                    
                }
            }

            // Same as the block above for the other side's helper, whose hit motion goes to every
            // actor in p2.
            if (m_FightController.m_FightRound.rf_theirs != null 
				&& m_FightController.m_FightRound.rf_theirs.lv > 0)
            {
                int chaid = chrctr.GetCharaIdByJobAndGender(m_FightController.m_FightRound.rf_theirs.school, m_FightController.m_FightRound.rf_theirs.gender);

                int tmpskillid = mgr.GetHelpAttackSkillIdByJob(m_FightController.m_FightRound.rf_theirs.school);
                SkillDesc skilldesc = skillctr.GetSkillById(tmpskillid);
                if (skilldesc != null)
                {
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, chaid, skilldesc.m_PreMotion);
                    NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, chaid, skilldesc.m_GoMotion);
                    foreach (KeyValuePair<string, FightActorBase> tmpactor in m_FightController.m_FightRound.p2)
                    {
                        NvGlobalFunc.AddValueToDicList<int, int, HashSet<int>>(ref tmpMotionDic, tmpactor.Value.chara_id, skilldesc.m_HitMotion);
                    }
                }
            }
        }

		//  战斗开始就加载的动作id
        m_FightController.m_MotionDic = tmpMotionDic;
    }



	/// <summary>
	/// Afters the load effect called back. 某个特效加载后执行
	/// </summary>
	public void OnLoadEfx(int id)
	{
		// 如果等待预加载里有id对应的资源
		if (m_WaitForPreload.ContainsKey(id))
		{
			// 清掉这个资源
			m_WaitForPreload.Remove(id);
			// Ids not in the pending set are ignored, for example a callback for an id queued by
			// an earlier call after m_WaitForPreload was cleared.
			if (m_WaitForPreload.Count <= 0)	// 已经所有资源都弄完了
			{
				m_IsPreLoadEfxNeed = true;	//预加载弄完了
			}
		}
	}

	// 职业的默认技能是 (角色id/1000)*10000
	public int GetDefaultSkillIdByJob(int charaid)
	{
		// Integer division drops the last three digits, e.g. charaid 2105 → 2105/1000 = 2 → 20000.
		return ((charaid / 1000) * 10000);
	}

	/// <summary>
	/// Used when a fight is forced to end: it closes the HUD and helper dialogs, and the skip
	/// dialog only when it is open.
	/// </summary>
	public void CloseDlgsWhenForceOverFight()
	{
		if (m_BattleHudDlg != null)
		{
			m_BattleHudDlg.closeDialog();
		}
		if (m_HelpAttackDlg != null)
		{
			m_HelpAttackDlg.closeDialog();
		}
        if(m_BattleSkip != null && m_BattleSkip.isOpened)
        {
            CloseSkipBattle();
        }
	}

    /// <summary>
    /// True once every scene queued by LoadUIScene has finished loading.
    /// </summary>
    public bool IsLoadUIOK()
    {
        return m_IsLoadUISceneOver;
    }

	/// <summary>
	/// Bound to the BattleBegin dialog's close-animation event in BeginFightUI, so the fight starts
	/// when that animation ends.
	/// </summary>
	public void BeginToFight()
	{
        Utility.DebugLogWarning("==>>> BeginToFight", null, false);
        m_FightController.BeginToFight();
    }

    // After End Preview open this dialog.
    public void BeginToDoOneAction()
    {
        // Bound to the first-attack dialog's close-animation event. It sends a "DoOneAction"
        // request to NvFightModel through the controller.
        Utility.DebugLog("==>>> BeginToDoOneAction", null, false);
        m_FightController.requestModel("NvFightModel", "DoOneAction", null);
    }

    public void OnReceiveFightJson(object mobj)
    {
        // An `as` cast gives null when the payload has another type, and that null is passed on to
        // the controller.
        MsgFightRound tmpround = mobj as MsgFightRound;
        m_FightController.ReceiveFightJson(tmpround);

        // In debug builds the payload is saved to one fixed path. All five handlers write the same
        // file, so it holds the latest battle message.
        if (NvConst.kIsDebugBuild)
        {
            Utility.DebugLog("NvGlobalFunc.SaveJson(mFightRound,Assets/TmpJSON/fightjsoncur.txt", null, false);
            NvGlobalFunc.SaveJson(tmpround, "Assets/TmpJSON/fightjsoncur.txt");
        }
    }
    public void OnReceivePKJson(object mobj)
    {
        Utility.DebugLog("=============>OnReceivePKJson!!  ", null, false);
        // PK battle payload; forwarded like the other handlers.
        MsgPKRound tmpround = mobj as MsgPKRound;
        m_FightController.ReceivePKJson(tmpround);

        if (NvConst.kIsDebugBuild)
        {
            Utility.DebugLog("NvGlobalFunc.SaveJson(mFightRound,Assets/TmpJSON/fightjsoncur.txt", null, false);
            NvGlobalFunc.SaveJson(tmpround, "Assets/TmpJSON/fightjsoncur.txt");
        }

    }
    public void OnReceiveDungeonJson(object mobj)
    {
        Utility.DebugLog("=============>OnReceiveDungeonJson!!  ", null, false);
        // Dungeon exploration payload.
        MsgExploreDungeon tmpround = mobj as MsgExploreDungeon;
        m_FightController.ReceiveDungeonJson(tmpround);

        if (NvConst.kIsDebugBuild)
        {
            Utility.DebugLog("NvGlobalFunc.SaveJson(mFightRound,Assets/TmpJSON/fightjsoncur.txt", null, false);
            NvGlobalFunc.SaveJson(tmpround, "Assets/TmpJSON/fightjsoncur.txt");
        }

    }
    public void OnReceiveTrainJson(object mobj)
    {
        Utility.DebugLog("=============>OnReceiveTrainJson!!  ", null, false);
        // Training battles are decoded as MsgExploreDungeon, the same type as dungeon battles, and
        // routed to ReceiveTrainJson.
        MsgExploreDungeon tmpround = mobj as MsgExploreDungeon;
        m_FightController.ReceiveTrainJson(tmpround);

        if (NvConst.kIsDebugBuild)
        {
            Utility.DebugLog("NvGlobalFunc.SaveJson(mFightRound,Assets/TmpJSON/fightjsoncur.txt", null, false);
            NvGlobalFunc.SaveJson(tmpround, "Assets/TmpJSON/fightjsoncur.txt");
        }
    }
    public void OnReceiveHuntJson(object mobj)
    {
        Utility.DebugLog("=============>OnReceiveHuntJson!!  ", null, false);
        // Hunt battle payload, forwarded to ReceiveHuntBattleJson.
        MsgUnionHuntBattle tmpround = mobj as MsgUnionHuntBattle;
        m_FightController.ReceiveHuntBattleJson(tmpround);

        if (NvConst.kIsDebugBuild)
        {
            Utility.DebugLog("NvGlobalFunc.SaveJson(mFightRound,Assets/TmpJSON/fightjsoncur.txt", null, false);
            NvGlobalFunc.SaveJson(tmpround, "Assets/TmpJSON/fightjsoncur.txt");
        }
    }

    // Create fighter by json.
    public void CreateFightPlayerByJson()
    {
        // A fresh creator per call, given both the controller and this view so it can reach the
        // shared fight state.
        NvFightPlayerCreater tmpcreater = new NvFightPlayerCreater(m_FightController, this);
        tmpcreater.CreateFightPlayerByJson();
    }

    /// <summary>
    /// Only "buff" is excluded: "attack", "craft" and any unrecognised type count as skill actions.
    /// </summary>
    public bool IsSkillAction(ActionClassBase tmpact)
    {
        if (tmpact.action_type == "buff")
        {
            return false;
        }
        return true;
    }

    public void HideOursHelpPlayer()
    {
        // Our helper is addressed with 10 and the other side's with -10. This matches
        // DoFriendsHelpAttack, which treats a positive box index as our side and a negative one as
        // theirs.
        m_FightController.SetHelpCharactorVisable(10, false);
    }

    public void HideTheirHelpPlayer()
    {
        m_FightController.SetHelpCharactorVisable(-10, false);
    }

    /// <summary>
    /// Plays a helper's attack. Nothing happens beyond logging when skillid is not positive or has
    /// no SkillDesc; otherwise every object in the attacker's team gets a zero-damage "hit" with
    /// the skill's hit motion.
    /// </summary>
    public void DoFriendsHelpAttack(int boxindex, int skillid)
    {
        Utility.DebugLog("===========> DoFriendsHelpAttack skillid:  " + skillid + "  boxindex:  " + boxindex, null, false);
        if (m_FightController == null)
        {
            Utility.DebugLogError("Check it", null, false);
            return;
        }
        Utility.DebugLog("===========> DoFriendsHelpAttack 1", null, false);
        if (skillid > 0)
        {
            SkillDesc skilldesc = (Singlton.getInstance("NvSkillController") as NvSkillController).GetSkillById(skillid);
            Utility.DebugLog("===========> DoFriendsHelpAttack 2", null, false);
            if (skilldesc == null)
            {
                Utility.DebugLogError("Check it!!  desc == null  skillid: " + skillid, null, false);
                return;
            }

            Utility.DebugLog("===========> DoFriendsHelpAttack 3", null, false);
            List<HurtInstance> hurtlist = new List<HurtInstance>();
            // The attacker is found by box index alone, without a team id; the sign of boxindex
            // decides the side.
            GameObject AttackPlayer = m_FightController.GetObjByBoxIndex(boxindex);
            NvPlayerBattle battle = AttackPlayer.GetComponent<NvPlayerBattle>();
            if (battle == null)
            {
                Utility.DebugLogError("======> battle== null", null, false);
            }
            // skilldesc cannot be null here because of the return above, so hitid is always the
            // skill's hit motion.
            int hitid = skilldesc != null ? skilldesc.m_HitMotion : 0;
            NvCharacterView view = AttackPlayer.GetComponent<NvCharacterView>();
            // The targets are whatever GetPlayerTeam returns for the attacker's own box index,
            // each wrapped with zero hp/mp change and dead flag 0.
            Dictionary<int, GameObject> objTeam = m_FightController.GetPlayerTeam(battle.GetBoxIndex());
            foreach (GameObject tmpobj in objTeam.Values)
            {
                HurtInstance item = new HurtInstance(true, AttackPlayer, tmpobj, 0, 0, 0, "hit", hitid, skilldesc.GetHitSpeed());
                hurtlist.Add(item);
            }
            Utility.DebugLog("===========> DoFriendsHelpAttack 4  AttackPlayer:  " + AttackPlayer.name, null, false);


            if (view != null)
            {
                Utility.DebugLog("===========> DoFriendsHelpAttack 5", null, false);
                // No self hurt instance and no critical flag are passed for a helper attack.
                battle.AddSkills(null, skillid, hurtlist, false);
                NvCamerEfxHandle tmphandle = null;
                // The camera handle's callback hides the helper on that side and resets the camera
                // effect. A box index of exactly 0 gets no handle and only logs an error.
                if (boxindex > 0)
                {
                    tmphandle = new NvCamerEfxHandle(true, this.ResetOursHelpCameraEfx, NvCamerEfxHandle.CameraEfxHandleType.Hit);
                }
                else if(boxindex < 0)
                {
                    tmphandle = new NvCamerEfxHandle(true, this.ResetTheirsHelpCameraEfx, NvCamerEfxHandle.CameraEfxHandleType.Hit);
                }
                if (tmphandle != null)
                {
                    Utility.DebugLogWarning("acttckbattle.AddSkillCameraEfxHandle", null, false);
                    battle.AddSkillCameraEfxHandle(tmphandle.m_CameraEfxHandleType, tmphandle);
                }
                else
                {
                    Utility.DebugLogError("handle==null", null, false);
                }
                // The attack starts only after the skill and camera handle are queued.
                battle.OnBeginOneAttack();
            }
            else
            {
                Utility.DebugLogError(" check it", null, false);
            }

        }
        Utility.DebugLog("===========> DoFriendsHelpAttack 7", null, false);
    }

    /// <summary>
    /// Callback run by the camera handle at hit time: hides our helper, then restores the camera
    /// and player visibility.
    /// </summary>
    public void ResetOursHelpCameraEfx()
    {
        this.HideOursHelpPlayer();
        (Singlton.getInstance("NvCameraEfxController") as NvCameraEfxController).ResetCameraEfxAndVisablePlayer();
    }

    /// <summary>
    /// Same as ResetOursHelpCameraEfx for the other side's helper.
    /// </summary>
    public void ResetTheirsHelpCameraEfx()
    {
        this.HideTheirHelpPlayer();
        (Singlton.getInstance("NvCameraEfxController") as NvCameraEfxController).ResetCameraEfxAndVisablePlayer();
    }

	/// <summary>
	/// Dos the one action. 执行一个动作
	/// </summary>   index:当前动作在本回合里是第几个动作
	public void DoOneAction(int index, ActionClassBase tmpact)
	{
		// These guards stop silently for a finished fight and with an error log for missing setup.
		// ProcessSkill and ProcessBuff check the controller and model again through
		// CheckIsRightAction.
		if (m_FightController == null)
		{
			Utility.DebugLogError("Check it", null, false);
			return;
		}
			
		if (m_FightController.IsOverFight())
		{
			return;
		}

		if (tmpact == null)
		{
			Utility.DebugLogError("Check it", null, false);
			return;
		}
		
		if (m_FtModel == null)
		{
			Utility.DebugLogError("Check it", null, false);
			return;
		}
		
		// The order matters: the actor's next-action flag is cleared before its new skill is
		// queued, and buffs are applied after the skill has been handed to the actor. The HUD is
		// refreshed last, after the skill queue is updated.
		ResetNewAction(tmpact);
		ProcessSkill(tmpact);
		ProcessBuff(tmpact);
		ProcessBattleHudUI(index, tmpact);
    }

	// 让pkbat的skillqueue为当前技能的地方显示对应技能图片
    public void SetCurSkillForSkillQueue(int index ,ActionClassBase tmpact)
    {
        // Buff actions leave the skill queue untouched. For other actions the actor is found by
        // position and side.
        if (tmpact.action_type != "buff")
        {
            if (tmpact.actor == null)
            {
                Utility.DebugLogError(" Check it!! ", null, false);
            }
            GameObject AttackPlayer = m_FightController.GetObjByBoxIndexAndTeamId(tmpact.actor.position, tmpact.actor.side);
            if (AttackPlayer == null)
            {
                Utility.DebugLogError("Check here!", null, false);
            }
            NvPlayerBattle bat = AttackPlayer.GetComponent<NvPlayerBattle>();
            bool isneedinsert = true;
            // A guard action is marked as current without being inserted into the queue; any other
            // action is inserted.
            if (tmpact.action_id == (int)NvSeatType.NVST_Guard)
            {
                isneedinsert = false;
            }
            bat.SetCurSkillForSkillQueue(index, isneedinsert);
        }
    }

    public void SetSkillForSkillQueue(int skillindex, int gid, int skillid)
    {
        // gid is resolved through GetGameObjectByIndex, not by box index and team.
        GameObject obj = m_FightController.GetGameObjectByIndex(gid);
        NvPlayerBattle bat = obj.GetComponent<NvPlayerBattle>();
        string resname = string.Empty;
        // A skill id of 0 clears the slot by giving it an empty resource name; any other id is
        // mapped to its resource name by the controller.
        if (skillid == 0)
        {
            resname = string.Empty;
        }
        else
        {
            resname = m_FightController.GetResNameById(skillid);
        }
        bat.SetSkillForSkillQueue(skillindex, resname);
    }

	// 进入战斗力时右边有个hudui
	private void ProcessBattleHudUI(int index,ActionClassBase tmpact)
	{
		// Only non-buff actions update the HUD. Every lookup is checked, and any missing piece
		// logs an error and leaves the HUD unchanged.
		if (tmpact.action_type != "buff")
		{
			if (m_FtModel == null)
			{
				Utility.DebugLogError(" Check it!   m_FtModel == null", null, false);
				return;
			}
            GameObject AttackPlayer = m_FightController.GetObjByBoxIndexAndTeamId(tmpact.actor.position, tmpact.actor.side);
			if (AttackPlayer == null)
			{
				Utility.DebugLogError("Check it ! AttackerObj==null", null, false);
				return;
			}
            NvPlayerBattle bat = AttackPlayer.GetComponent<NvPlayerBattle>();
			if (bat == null)
			{
					Utility.DebugLogError("Check it ! bat==null", null, false);
					return;
			}
            NvCharacterModule module = AttackPlayer.GetComponent<NvCharacterModule>();
            if (module == null)
            {
                Utility.DebugLogError("Check it ! module==null", null, false);
                return;
            }
            if (module.m_ActorBase == null)
            {
                Utility.DebugLogError("Check it ! module.m_ActorBase==null", null, false);
                return;
            }
			// The current skill is marked first so that GetAllSkillItem and GetCurSkillIndex below
			// reflect this action.
			SetCurSkillForSkillQueue(index, tmpact);
            SkillQueueItem[] list = bat.GetAllSkillItem();
			if (m_BattleHudDlg != null)
			{
				ActionShowItem showitem = new ActionShowItem();
				showitem.Lv = module.m_ActorBase.chara_lv;
				showitem.rank = module.m_ActorBase.rank;
                showitem.name = m_FightController.GetName(bat.m_Character.m_CharId, bat.GetBoxIndex());
                showitem.school = module.m_ActorBase.school;
                // side is shifted to zero-based, e.g. side 1 → 0 and side 2 → 1.
                showitem.sideindex = tmpact.actor.side - 1;
                showitem.m_SkillIndex = bat.GetCurSkillIndex(); 
                showitem.m_SkillQueueItemList = list;
				m_BattleHudDlg.SetValues(showitem);
				// The HUD dialog is reopened for every non-buff action after its values are set.
				m_DialogMgr.OpenDialog("BattleHud", 0, null);

            }
		}
	}
    public void ResetNewAction(ActionClassBase tmpact)
    {
        // Clears the actor's already-did-next-action flag so the coming attack starts from a fresh
        // state.
        GameObject AttackPlayer = m_FightController.GetObjByBoxIndexAndTeamId(tmpact.actor.position, tmpact.actor.side);
        NvPlayerBattle bat = AttackPlayer.GetComponent<NvPlayerBattle>();
        if (bat == null)
        {
            Utility.DebugLogError("Check it!!", null, false);
        }
        bat.m_IsAlreadyDoNextAction = false;
    }

    // 处理每个角色技能
    private void ProcessSkill(ActionClassBase tmpact)
    {
        // 如果不是合法action  return
		if (!CheckIsRightAction(tmpact))
		{
			// Actions with no actor, or with the controller or model missing, are dropped before
			// any skill work.
			return;
		}

        // 不是技能  return
        if (!IsSkillAction(tmpact))
        {
            return;
        }

		// 找到技能id
        int skillid = 0;
		// "attack" becomes chara_id*10 (e.g. 1203 → 12030), "craft" keeps action_id, and any other
		// type gives 0, which reaches the error branch below.
		skillid = GetSkillIdByAttackType(tmpact.action_type, tmpact.actor.chara_id, tmpact.action_id);
        // 技能
        if (skillid > 0)
        {
            SkillDesc skilldesc = (Singlton.getInstance("NvSkillController") as NvSkillController).GetSkillById(skillid);

            int boxindex = tmpact.actor.position;
            GameObject AttackPlayer = m_FightController.GetObjByBoxIndexAndTeamId(boxindex, tmpact.actor.side);
            List<HurtInstance> hurtlist = new List<HurtInstance>();
            NvPlayerBattle battle = AttackPlayer.GetComponent<NvPlayerBattle>();
            if (battle == null)
            {
                Utility.DebugLogError("======> battle== null", null, false);
            }
            // A missing description falls back to the attacker's job default, taken from its
            // NvPlayerBattle component this time rather than from GetDefaultSkillIdByJob in this
            // class.
            if (skilldesc == null)
            {
                int defaultskillid = battle.GetDefaultSkillIdByJob();
                skilldesc = (Singlton.getInstance("NvSkillController") as NvSkillController).GetSkillById(defaultskillid);
            }
            int idleindex = 0;
            // This line yields 0 when even the fallback description is missing.
            int hitid = skilldesc != null ? skilldesc.m_HitMotion : 0;
            bool hascrithurt = false;

            // 处理被攻击者
            if (tmpact.others != null)
            {
                foreach (DefendersClassBase hurt in tmpact.others)
                {
                    GameObject HurtPlayer = m_FightController.GetObjByBoxIndexAndTeamId(hurt.position, hurt.side);
                    if (HurtPlayer == null)
                    {
                        Utility.DebugLog("HurtPlayer==null hurt.position:  " + hurt.position + "  hurt.side:  " + hurt.side, null, false);
                    }

                    // Dead flag: 0 alive, -1 died in this action, 1 died and status key "5" is
                    // also set to 1.
                    int deadflag = 0;
                    if (hurt.battle_status.ContainsKey("-1") && hurt.battle_status["-1"] == 1)
                    {
                        Utility.DebugLogError("Dead!!!", null, false);
                        deadflag = -1;
                        if (hurt.battle_status.ContainsKey("5") && hurt.battle_status["5"] == 1)
                        {
                            Utility.DebugLogError("Resurgence!!!", null, false);
                            deadflag = 1;
                        }
                    }
                    // Each target gets the server's hp and mp deltas and result string, plus the
                    // skill's hit motion and hit speed.
                    HurtInstance item = new HurtInstance(true, AttackPlayer, HurtPlayer, hurt.hp_delta, hurt.mp_delta, deadflag, hurt.result, hitid, skilldesc.GetHitSpeed());
                    hurtlist.Add(item);
                    // One critical result among the targets is enough to mark the whole attack as
                    // critical for AddSkills.
                    if (hurt.result == "critical")
                    {
                        hascrithurt = true;
                    }
                    idleindex++;
                }
            }

            NvCharacterView view = AttackPlayer.GetComponent<NvCharacterView>();

            // 处理自己
            if (view != null)
            {
                // The actor's own hurt instance uses the same dead-flag rule, with its own deltas
                // and a fixed "hit" result.
                int deadflag = 0;
                if (tmpact.actor.battle_status.ContainsKey("-1") && tmpact.actor.battle_status["-1"] == 1)
                {
                    Utility.DebugLogError("Dead!!!", null, false);
                    deadflag = -1;
                    if (tmpact.actor.battle_status.ContainsKey("5") && tmpact.actor.battle_status["5"] == 1)
                    {
                        Utility.DebugLogError("Resurgence!!!", null, false);
                        deadflag = 1;
                    }
                }
                HurtInstance item = new HurtInstance(true, AttackPlayer, AttackPlayer, tmpact.actor.hp_delta, tmpact.actor.mp_delta, deadflag, "hit", hitid, skilldesc.GetHitSpeed());
                // The self instance, the target list and the critical flag are queued together,
                // and then the attack begins.
                battle.AddSkills(item, skillid, hurtlist, hascrithurt);
                battle.OnBeginOneAttack();
            }
            else
            {
                Utility.DebugLogError(" check it", null, false);
            }

        }
        else
        {
            Utility.DebugLogError("check it", null, false);
        }
    }

    /// <summary>
    /// "craft" counts only when the actor or some target carries a non-empty buff_delta; "buff"
    /// always counts; "attack" and other types never do.
    /// </summary>
    private bool IsHaveBuff(ActionClassBase tmpact)
    {
        if (!CheckIsRightAction(tmpact))
        {
            return false;
        }

        if (tmpact.action_type == "craft")  // 技能里面本身自带效果
        {
            if (tmpact.actor.buff_delta != null && tmpact.actor.buff_delta.Count > 0)
            {
                return true;
            }

            if (tmpact.others != null && tmpact.others.Count > 0)
            {
                foreach (DefendersClassBase tmp in tmpact.others)
                {
                    if (tmp.buff_delta != null && tmp.buff_delta.Count > 0)
                    {
                        return true;
                    }
                }
            }
        }
        else if (tmpact.action_type == "buff")  // 自己身上已经带着的效果
        {
            return true;
        }
        return false;
    }

    private void ProcessBuff(ActionClassBase tmpact)
    {
        if (!CheckIsRightAction(tmpact))
        {
            return;
        }

        if (!IsHaveBuff(tmpact))
        {
            return;
        }
        // Both branches call the same method; since action_type can match only one,
        // ProcessBuffDetail runs at most once per action.
        if (tmpact.action_type == "craft")  
        {
            ProcessBuffDetail(tmpact);
        }

        if (tmpact.action_type == "buff")
        {
            ProcessBuffDetail(tmpact);
        }
    }
    private void ProcessBuffDetail(ActionClassBase tmpact)
    {
        // Targets on a buff action are logged as a server data error but are still processed
        // below.
        if (tmpact.action_type == "buff" && tmpact.others != null)
        {
            Utility.DebugLogError("Server data Error! Buff cann't have others!!!", null, false);
        }

        if (tmpact.actor.buff_delta != null && tmpact.actor.buff_delta.Count > 0)
        {
            CreateOrDeleteOrActionBuff(tmpact.actor);
        }

        if (tmpact.others != null && tmpact.others.Count > 0)
        {
            foreach (DefendersClassBase tmp in tmpact.others)
            {
                // A target at the actor's own side and position is skipped, so the actor's
                // buff_delta is not applied twice.
                if (tmp.side != tmpact.actor.side || tmp.position != tmpact.actor.position)
                {
                    if (tmp.buff_delta != null && tmp.buff_delta.Count > 0)
                    {
                        CreateOrDeleteOrActionBuff(tmp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits the character's buff deltas by status into add, action and remove, and applies them
    /// in that order. Deltas with an unknown buff id are logged and dropped, and statuses other
    /// than the three are ignored.
    /// </summary>
    private void CreateOrDeleteOrActionBuff(ActionActorBase actor)
    {
		// 根据位置找到角色
        GameObject gameObj = m_FightController.GetObjByBoxIndexAndTeamId(actor.position, actor.side);
        if (gameObj == null)
        {
            Utility.DebugLogError("Check it !  CreateCharaBuff:  actor.position:  " + actor.position + "  actor.side: " + actor.side, null, false);
        }
        NvPlayerBattle bat = gameObj.GetComponent<NvPlayerBattle>();
        NvSkillController skillctr = Singlton.getInstance("NvSkillController") as NvSkillController;
        List<BuffDeltaItem> addbufflist = new List<BuffDeltaItem>();
        List<BuffDeltaItem> actionbufflist = new List<BuffDeltaItem>();
        List<BuffDeltaItem> removebufflist = new List<BuffDeltaItem>();
        foreach (BuffDeltaItem buffitem in actor.buff_delta)
        {
            BuffDesc tmpbuffdesc = skillctr.GetBuffById(buffitem.buff_id);
            if (tmpbuffdesc != null)
            {
                if (buffitem.status == "add")  // 添加
                {
                    addbufflist.Add(buffitem);
                }
                else if (buffitem.status == "remove") // 结束
                {
                    removebufflist.Add(buffitem);
                }
                else if (buffitem.status == "action")  // 生效
                {
                    actionbufflist.Add(buffitem);
                }
            }
            else
            {
                Utility.DebugLogError("======== buff id:  " + buffitem.buff_id + " is null", null, false);
            }
        }

        foreach (BuffDeltaItem buffitem in addbufflist)
        {
            BuffDesc tmpbuffdesc = skillctr.GetBuffById(buffitem.buff_id);
            // Added buffs are sent in the BF_BEFORE state, keyed by their buff_ins number, with no
            // hurt data.
            BuffInstance buff = new BuffInstance(gameObj, tmpbuffdesc, BuffState.BF_BEFORE, null, null);
            bat.ProcessBuff(buffitem.buff_ins, buff, null);
        }

        // Starting at -1 lets any weight of 0 or more win. Ties keep the first buff, e.g. weights
        // 3, 5, 5 select the first weight-5 buff.
        int maxweight = -1;
        BuffInstance maxbuff = null;

        Dictionary<BuffInstance, int> idxlist = new Dictionary<BuffInstance, int>();
        bool hasHaveAniHurt = false;

        foreach (BuffDeltaItem buffitem in actionbufflist)
        {
            BuffDesc tmpbuffdesc = skillctr.GetBuffById(buffitem.buff_id);
			// 如果states里有-1 表示死亡
            int deadflag = 0;
            // The dead flag is read from the character's status, not per buff, so every acting
            // buff in one delta carries the same flag.
            if (actor.battle_status.ContainsKey("-1") && actor.battle_status["-1"] == 1)
            {
                Utility.DebugLogError("Dead!!!" + buffitem.buff_id, null, false);
                deadflag = -1;
				// 如果states里有5 表示复活
                if (actor.battle_status.ContainsKey("5") && actor.battle_status["5"] == 1)
                {
                    Utility.DebugLogError("Resurgence!!!" + buffitem.buff_id, null, false);
                    deadflag = 1;
                }
            }
            int anihit = tmpbuffdesc.m_ActionHurtMotion;    // debuff动作
            // Each acting buff gets a hurt instance with the character's full hp_delta and
            // mp_delta and the buff's hurt motion.
            HurtInstance hurtitem = new HurtInstance(false, gameObj, gameObj, actor.hp_delta, actor.mp_delta, deadflag, "buffhit", anihit, tmpbuffdesc.GetHitSpeed()); // 伤害
            List<HurtInstance> hurtlist = new List<HurtInstance>();
            BuffInstance buff = new BuffInstance(gameObj, tmpbuffdesc, BuffState.BF_ACTION, hurtitem, hurtlist);
            // Each BuffInstance is created fresh for its entry, and its buff_ins number is kept
            // alongside it for ProcessBuff.
            idxlist[buff] = buffitem.buff_ins; // 序号
            if (tmpbuffdesc.m_BuffWeight > maxweight)
            {
                maxweight = tmpbuffdesc.m_BuffWeight;
                maxbuff = buff;
            }
        }

        // Every acting buff is processed with the highest-weight buff passed along, so the battle
        // component can single out that one.
        foreach(KeyValuePair<BuffInstance,int> buff  in idxlist)
        {
            // 处理buff
            // key:buff的实例化 BuffInstance    value:buff序号
            bat.ProcessBuff(buff.Value, buff.Key, maxbuff);
            
        }

        foreach (BuffDeltaItem buffitem in removebufflist)
        {
            BuffDesc tmpbuffdesc = skillctr.GetBuffById(buffitem.buff_id);
            // Removed buffs are sent last, in the BF_OVER state, after additions and actions in
            // the same delta have been handled.
            BuffInstance buff = new BuffInstance(gameObj, tmpbuffdesc, BuffState.BF_OVER, null, null);
            bat.ProcessBuff(buffitem.buff_ins, buff, null);
        }
    }

    /// <summary>
    /// Shared precondition for skill and buff processing: the controller, the model, the action and
    /// its actor must all be present.
    /// </summary>
    private bool CheckIsRightAction(ActionClassBase tmpact)
    {
        if (m_FightController == null)
        {
			Utility.DebugLogError("Check it", null, false);
			return false;
        }
        if (m_FtModel == null)
        {
			Utility.DebugLogError("Check it", null, false);
			return false;
        }

        if (tmpact == null)
        {
            Utility.DebugLogError("Check it", null, false);
            return false;
        }

        if (tmpact.actor == null)
        {
            Utility.DebugLogError("Check  tmpact.actor == null", null, false);
            return false;
        }

        return true;
    }

	/// <summary>
	/// Gets the skill index by attack type.    skillid
	/// </summary>
	/// <returns>The skill index by attack type.</returns>
	/// <param name="name">动作类型：attack craft buff.</param>
	private int GetSkillIdByAttackType(string name,int charid,int skillid)
	{
		// The motion offset is always 0 here, so an "attack" id is simply chara_id*10.
		// Unrecognised names leave skillindex at 0.
		int motid = 0;
		int skillindex = 0;
		if (name == "attack")
		{
			motid = 0;
			skillindex = charid * 10 + motid;
		}
		else if (name == "craft")
		{
			skillindex = skillid;   
		}
		else if (name == "buff")
		{
			skillindex = skillid;   
		}
		return skillindex;
	}

    void OnDlgClose(System.Object sender)
    {
        // Only an NvMessageBox closed with Okay triggers the scene change; any other sender or
        // result is ignored.
        if (sender is NvMessageBox )
        {
            NvMessageBox tmpdlg = sender as NvMessageBox;
            if (tmpdlg.result == NvMessageBox.EResult.eResult_Okay)
            {
                SceneManager m_Scene = Singlton.getInstance("SceneManager") as SceneManager;
                m_Scene.ChangeScene("Scene - ConstructionSite", null, false);
            }
        }
    }

    void OnGUI()
    {
    }

    public void InitUIForFight()
    {
        // Requires an active object named FightUIRoot carrying NvUIDialogManager. Every dialog
        // method uses m_DialogMgr, so this must run first.
        GameObject tmpobj = GameObject.Find("FightUIRoot");
        m_DialogMgr = tmpobj.GetComponent(typeof(NvUIDialogManager)) as NvUIDialogManager;

        OpenFightHudUI();
    }

    public void OpenFightHudUI()
    {
        // Without round data the HUD is not created.
        if (m_FightController.m_FightRound == null)
        {
            Utility.DebugLogError("Check it! m_FightRound==null", null, false);
            return;
        }
        if (m_BattleHudDlg == null)
        {
            // CreateDialog hands the instance back through the callback, and the HUD is stored and
            // reset with null values there.
            m_DialogMgr.CreateDialog("BattleHud", delegate(NvUIDialogBase dlg)
            {
                m_BattleHudDlg = dlg as NvUIBattleHudDlg;
                m_BattleHudDlg.SetValues(null);
            });
        }
        else
        {
            m_BattleHudDlg.SetValues(null);
        }
    }


    public void CloseBattleHud()
    {
        if (m_BattleHudDlg != null)
        {
            m_BattleHudDlg.closeDialog();
        }
    }
    /// <summary>
    /// Shows who attacks first; when its close animation ends, BeginToDoOneAction runs the first
    /// action.
    /// </summary>
    private void ShowFirstAttachUI()
    {
        Utility.DebugLog("=============>ShowFirstAttachUI", null, false);
        if (m_BattleFirstAtkShowDlg == null)
        {
            m_DialogMgr.CreateDialog("BattleFirstAttackShow", delegate(NvUIDialogBase dlg)
            {
                m_BattleFirstAtkShowDlg = dlg as NvUIBattleFirstAttackShow;
                // Removing the handler before adding it keeps a single subscription even if this
                // callback runs more than once. The reuse branch relies on the handler added here.
                m_BattleFirstAtkShowDlg.EventOnCloseAnimEnd -= this.BeginToDoOneAction;
                m_BattleFirstAtkShowDlg.EventOnCloseAnimEnd += this.BeginToDoOneAction;
                bool ismyfirst = m_FightController.IsMyFirstAttack();
                m_BattleFirstAtkShowDlg.SetIsMyFirst(ismyfirst);
                m_DialogMgr.OpenDialog("BattleFirstAttackShow", 0, null);
            });
        }
        else
        {
            bool ismyfirst = m_FightController.IsMyFirstAttack();
            m_BattleFirstAtkShowDlg.SetIsMyFirst(ismyfirst);
            m_DialogMgr.OpenDialog("BattleFirstAttackShow", 0, null);
        }
    }

    /// <summary>
    /// Opens the skip dialog, creating it on first use.
    /// </summary>
    public void BeginSkipBattle()
    {
        Utility.DebugLog("=============>BeginSkipBattle", null, false);
        if (m_BattleSkip == null)
        {
            m_DialogMgr.CreateDialog("BattleSkip", delegate(NvUIDialogBase dlg)
            {
                m_BattleSkip = dlg as NvUIBattleSkip;
                m_DialogMgr.OpenDialog("BattleSkip", 0, null);
            });
        }
        else
        {
            m_DialogMgr.OpenDialog("BattleSkip", 0, null);
        }
    }

    /// <summary>
    /// Closes the skip dialog only when it exists; CloseDlgsWhenForceOverFight also checks isOpened
    /// first.
    /// </summary>
    public void CloseSkipBattle()
    {
        Utility.DebugLog("=============>CloseSkipBattle", null, false);
        if (m_BattleSkip != null)
        {
            m_BattleSkip.closeDialog();
        }
    }

    /// <summary>
    /// First dialog in the chain: when BattleBegin finishes its close animation, BeginToFight
    /// starts the fight.
    /// </summary>
    public void BeginFightUI()
    {
        Utility.DebugLog("=============>BeginFightUI", null, false);
        if (m_BattleBeginDlg == null)
        {
            m_DialogMgr.CreateDialog("BattleBegin", delegate(NvUIDialogBase dlg)
            {
                m_BattleBeginDlg = dlg as NvUIBattleBegin;
                m_BattleBeginDlg.EventOnCloseAnimEnd -= this.BeginToFight;
                m_BattleBeginDlg.EventOnCloseAnimEnd += this.BeginToFight;
                WaitForBeginFightUI();
            });
        }
        else
        {
            WaitForBeginFightUI();
        }
    }

    /// <summary>
    /// Step counts are shown only in dungeon battles; every other mode shows 0 of 0.
    /// </summary>
    private void WaitForBeginFightUI()
    {
        int curnum = 0;
        int maxnum = 0;
        BattleMode bmod = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
        if (bmod == BattleMode.DungeonBattle)
        {
            curnum = m_FightController.GetCurBattleStep();
            maxnum = m_FightController.GetMaxBattleStep();
        }
        m_BattleBeginDlg.SetBattleStep(curnum, maxnum);
        m_DialogMgr.OpenDialog("BattleBegin", 0, null);
    }


    /// <summary>
    /// On reuse the lists are refreshed and the dialog opened before DlgInit is called. On first
    /// creation DlgInit is not called here.
    /// </summary>
    public void ShowPet()
    {
        if (m_BattlePetShow == null)
        {
            m_DialogMgr.CreateDialog("BattlePetShow", delegate(NvUIDialogBase dlg)
            {
                m_BattlePetShow = dlg as NvUIBattlePetShow;
                WaitForShowPet();
            });
        }
        else
        {
            WaitForShowPet();
            m_BattlePetShow.DlgInit();
        }
      
    }

    private void WaitForShowPet()
    {
        BattleMode battleMode = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
        m_BattlePetShow.SetFightController(m_FightController);
        // Each battle mode fetches its own pet and character lists. Only the PK-like modes pass
        // the other side's pets and true as the third argument.
        if (battleMode == BattleMode.DungeonBattle || battleMode == BattleMode.TrainBattle) {
            m_BattlePetShow.SetPetList(m_FightController.GetOurPetListDungeon(), null, false);
            m_BattlePetShow.SetCharaList(m_FightController.GetCharaListDungeon(true), m_FightController.GetCharaListDungeon(false));
        } else if (battleMode == BattleMode.HuntBattle) {
            m_BattlePetShow.SetPetList(m_FightController.GetOurPetListHunt(), null, false);
            m_BattlePetShow.SetCharaList(m_FightController.GetCharaListHunt(true), m_FightController.GetCharaListHunt(false));
        } else if(battleMode == BattleMode.PkBattle || battleMode == BattleMode.TreasureHunt 
            || battleMode == BattleMode.FriendPk || battleMode == BattleMode.ChanllegeInRaidBoss){
            m_BattlePetShow.SetPetList(m_FightController.GetOurPetListPK(), m_FightController.GetOtherPetListPK(), true);
            m_BattlePetShow.SetCharaList(m_FightController.GetCharaListPK(true), m_FightController.GetCharaListPK(false));
        } else if(battleMode == BattleMode.BossBattle){
            m_BattlePetShow.SetPetList(m_FightController.GetOurPetListBoss(), null, false);
            m_BattlePetShow.SetCharaList(m_FightController.GetCharaListBoss(true), m_FightController.GetCharaListBoss(false));
        }

		// The dialog opens even for modes that match none of the branches, with whatever lists it
		// already holds.
		m_DialogMgr.OpenDialog("BattlePetShow", 0, null);
        
    }

    /// <summary>
    /// Shows the result; when its close animation ends, EndFightUI picks resurrection or reward.
    /// </summary>
    public void OpenFightOverUI()
    {

        if (m_FightController.m_FightRound == null)
        {
            Utility.DebugLogError("Check it! m_FightRound==null", null, false);
            return;
        }
        if (m_BattleEndDlg == null)
        {
            m_DialogMgr.CreateDialog("BattleEnd", delegate(NvUIDialogBase dlg)
            {
                m_BattleEndDlg = dlg as NvUIBattleEnd;
                m_BattleEndDlg.EventOnCloseAnimEnd -= this.EndFightUI;
                m_BattleEndDlg.EventOnCloseAnimEnd += this.EndFightUI;
                WaitForCreateBattleEnd();
            });
        }
        else
        {
            WaitForCreateBattleEnd();
        }
    }
	private void WaitForCreateBattleEnd()
	{
        // Sets the round's result and whether the loss came from running out of time, then ends
        // the pet show before opening.
        m_BattleEndDlg.SetResult(m_FightController.m_FightRound.result, m_FightController.IsFallBecauseTimesOver());
		if (m_BattlePetShow != null)
		{
			m_BattlePetShow.QuitShow();
		}
		m_DialogMgr.OpenDialog("BattleEnd", 0, null);
	}

    public void OpenBossFightEndUI()
    {

        // Boss-fight variant of the end screen, with no close-animation chaining.
        if (m_FightController.m_FightRound == null)
        {
            Utility.DebugLogError("Check it! m_FightRound==null", null, false);
            return;
        }
        if (m_BattleBossFightEndDlg == null)
        {
            m_DialogMgr.CreateDialog("BattleBossFightEnd", delegate(NvUIDialogBase dlg)
            {
                m_BattleBossFightEndDlg = dlg as NvUIBattleBossFightEnd;
                WaitForCreateBattleBossFightEnd();
            });
        }
        else
        {
            WaitForCreateBattleBossFightEnd();
        }
    }
    private void WaitForCreateBattleBossFightEnd()
    {
        MsgBossBattle tmpmsg = m_FightController.GetCurMsg() as MsgBossBattle;
        // Assumes the controller's current message is an MsgBossBattle; run_away 0 gives false and
        // any other value gives true.
        m_BattleBossFightEndDlg.SetResult(m_FightController.m_FightRound.result, (tmpmsg.run_away==0)?false:true);
       
        if (m_BattlePetShow != null)
        {
            m_BattlePetShow.QuitShow();
        }
        m_DialogMgr.OpenDialog("BattleBossFightEnd", 0, null);
    }


    public void OpenBattleBossHelperShowUI(MsgBossFightAskHelper msg)
    {
        if (msg == null)
        {
            Utility.DebugLogError("Check it! OpenBattleBossHelperShowUI msg == null", null, false);
            return;
        }
        // Opening is deferred to a coroutine so the UI link scale can be set before the dialog
        // appears.
        StartCoroutine(WaitforOpenHelpShowDlg(msg));
    }
    private IEnumerator WaitforOpenHelpShowDlg(MsgBossFightAskHelper msg)
    {
        // The scale is set first and the dialog is built after a 0.1 second real wait. The cached
        // manager lets OnDestroy undo the scale.
        this.SetLinkScale();
        yield return new WaitForSeconds(0.1f);
        if (m_BattleBossHelperShowDlg == null)
        {
            m_DialogMgr.CreateDialog("BattleHelperShow", delegate(NvUIDialogBase dlg)
            {
                m_BattleBossHelperShowDlg = dlg as NvUIBattleBossHelperShowDlg;
                m_BattleBossHelperShowDlg.SetHelper(msg.player_list);
                m_DialogMgr.OpenDialog("BattleHelperShow", 0, null);
            });
        }
        else
        {
            m_BattleBossHelperShowDlg.SetHelper(msg.player_list);
            m_DialogMgr.OpenDialog("BattleHelperShow", 0, null);
        }
    }

    /// <summary>
    /// On every call the helper item, finish callback and music name are set before the dialog is
    /// opened.
    /// </summary>
    public void OpenBattleHelpAttackUI(NvHelpAttackItem item, NvUIHelpAttackDlg.CallBackFinishShow callback, string musicname)
    {
        if (m_HelpAttackDlg == null)
        {
            m_DialogMgr.CreateDialog("BattleHelpAttack", delegate(NvUIDialogBase dlg)
            {
                m_HelpAttackDlg = dlg as NvUIHelpAttackDlg;
                m_HelpAttackDlg.SetHelptem(item, callback, musicname);
                m_DialogMgr.OpenDialog("BattleHelpAttack", 0, null);
            });
        }
        else
        {
            m_HelpAttackDlg.SetHelptem(item, callback, musicname);
            m_DialogMgr.OpenDialog("BattleHelpAttack", 0, null);
        }
    }


    /// <summary>
    /// Demo battles go straight back to the scene. A lost dungeon battle offers resurrection. Every
    /// other case opens the reward dialog, including losses outside dungeons.
    /// </summary>
    private void EndFightUI()
    {
        BattleMode battmode = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
        if (battmode != BattleMode.DemoBattle)
        {
            if (!m_FightController.IsWin() && battmode == BattleMode.DungeonBattle)
            {
                OpenResurrection();
            }
            else
            {
                OpenBattleReward();
            }
        }
        else
        {
            m_FightController.ReturnScene();
        }
    }

    private void OpenResurrection()
    {
        if (m_BattleResurrection == null)
        {
            m_DialogMgr.CreateDialog("BattleResurrection", delegate(NvUIDialogBase dlg)
            {
                m_BattleResurrection = dlg as NvUIBattleResurrection;
                // Cancel leaves the fight for the village, and continue re-runs the fight through
                // DoResurrection.
                m_BattleResurrection.EventOnCancel = this.m_FightController.OverFightReturnVilliage;
                m_BattleResurrection.EventOnContinue = this.DoResurrection;

                m_DialogMgr.OpenDialog("BattleResurrection", 0, null);
            });
        }
        else
        {
            m_DialogMgr.OpenDialog("BattleResurrection", 0, null);
        }
    }

    private void OpenBattleReward()
    {
        if (m_BattleReward == null)
        {
            m_DialogMgr.CreateDialog("BattleReward", delegate(NvUIDialogBase dlg)
            {
                m_BattleReward = dlg as NvUIBattleReward;
                waitforCreateBattlereward();
            });
        }
        else
        {
            waitforCreateBattlereward();
        }
    }

    private void waitforCreateBattlereward()
    {
        // The three button callbacks are rebound each time the reward dialog is shown, before its
        // contents are filled.
        m_BattleReward.EventOnContinue = this.DoContinueBattle;
        m_BattleReward.EventOnOk = this.m_FightController.OverFightReturnScene;
        m_BattleReward.EventOnBackToVillage = this.m_FightController.OverFightReturnVilliage;
        SetReward();
        SetEnableQuit();
        SetEnableContinue();
        m_DialogMgr.OpenDialog("BattleReward", 0, null);
    }
    private void SetEnableQuit()
    {
        bool enablequit = m_FightController.GetEnableQuit();
        m_BattleReward.SetEnableQuit(enablequit);
    }
    /// <summary>
    /// Continue is allowed only after a win, with the step below the stored maximum (3 when the
    /// PlayerPrefs key is absent), and outside the listed modes. Example: win at step 2 of 3 →
    /// enabled; at step 3 → disabled.
    /// </summary>
    private void SetEnableContinue()
    {
        int maxbattleid = 3;
        int stepnum = 1;
        NvBattleManager mgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
        stepnum = mgr.GetCurStep();
        if (PlayerPrefs.HasKey("current_maxbattle_id"))
        {
            maxbattleid = PlayerPrefs.GetInt("current_maxbattle_id");
        }
        if (stepnum >= maxbattleid || !m_FightController.IsWin() || mgr.GetBattleType() == BattleMode.PkBattle 
            || mgr.GetBattleType() == BattleMode.FriendPk
            || mgr.GetBattleType() == BattleMode.ChanllegeInRaidBoss
            || mgr.GetBattleType() == BattleMode.TreasureHunt
			|| mgr.GetBattleType() == BattleMode.HuntBattle)
        {
            m_BattleReward.SetEnableContinue(false);
        }
        else
        {
            m_BattleReward.SetEnableContinue(true);
        }
    }
    /// <summary>
    /// The message source is chosen in a fixed order: dungeon, then PK, then hunt. Only PK supplies
    /// a user record, whose portrait name is replaced by the resource file name when one is found.
    /// </summary>
    private void SetReward()
    {
        RewardBase reward = null;
        UserBaseData userbase = null;
        MsgBase baseInfo = null;

        if (m_FightController.m_DungeonMsg != null)
        {
            reward = m_FightController.m_DungeonMsg.reward;
            baseInfo = m_FightController.m_DungeonMsg;
        }
        else if (m_FightController.m_PkMsg != null)
        {
            reward = m_FightController.m_PkMsg.reward;
            userbase = m_FightController.m_PkMsg.rf_ours;
            if (userbase != null)
            {
                CommonRes tmpres = m_FightController.m_PkMsg.GetCommRes(userbase.chara_id.ToString(), "0");
                if (tmpres != null)
                {
                    userbase.portraitName = tmpres.res_filename;
                }
            }

            baseInfo = m_FightController.m_PkMsg;
        }
        else if (m_FightController.m_HuntBatMsg != null)
        {
            reward = m_FightController.m_HuntBatMsg.reward;
            baseInfo = m_FightController.m_HuntBatMsg;
        }

        if (reward != null)
        {
            List<RewardItemBase> rewards = new List<RewardItemBase>();

            if (reward.item_list != null)
            {
                foreach (RewardItemBase item in reward.item_list.Values)
                {
                    // The check runs before each add, so up to six items are shown in total. They
                    // are taken from the item, craft, scroll, equipment and material lists in that
                    // order; once six are in, every later loop stops at once.
                    if (rewards.Count > 5)
                    {
                        break;
                    }
                    rewards.Add(item);
                }
            }
            if (reward.craft_list != null)
            {
                foreach (RewardItemBase item in reward.craft_list.Values)
                {
                    if (rewards.Count > 5)
                    {
                        break;
                    }
                    rewards.Add(item);
                }
            }
            if (reward.scroll_list != null)
            {
                foreach (RewardItemBase item in reward.scroll_list.Values)
                {
                    if (rewards.Count > 5)
                    {
                        break;
                    }
                    rewards.Add(item);
                }
            }
            if (reward.equip_list != null)
            {
                foreach (RewardItemBase item in reward.equip_list.Values)
                {
                    if (rewards.Count > 5)
                    {
                        break;
                    }
                    rewards.Add(item);
                }
            }
            if (reward.material_list != null)
            {
                foreach (RewardItemBase item in reward.material_list.Values)
                {
                    if (rewards.Count > 5)
                    {
                        break;
                    }
                    rewards.Add(item);
                }
            }
            // With no reward in the chosen message, the reward dialog is opened without SetReward
            // being called.
            m_BattleReward.SetReward(baseInfo, reward.exp, reward.gold, reward.mcoin, reward.maturity, rewards, userbase);
        }



    }
 
    /// <summary>
    /// ShakeCamera is searched for anywhere in the scene, but only while an object named
    /// SceneCamera exists.
    /// </summary>
    private ShakeCamera GetShake()
    {
        GameObject tmpobj = GameObject.Find("SceneCamera");
        if (tmpobj != null)
        {
            m_Shake = FindObjectOfType(typeof(ShakeCamera)) as ShakeCamera;
            if (m_Shake == null)
            {
                Utility.DebugLogError("================>>>>>>m_Shake==null", null, false);
            }
        }
        return m_Shake;
    }

    /// <summary>
    /// Next-step fight: clears the re-fight mark, advances the step by one and resets. A step
    /// beyond the maximum is logged but still advanced.
    /// </summary>
    private void DoContinueBattle()
    {
        this.m_FightController.SetIsReFight(0);
        int maxbattleid = 3;
        if (PlayerPrefs.HasKey("current_maxbattle_id"))
        {
            maxbattleid = PlayerPrefs.GetInt("current_maxbattle_id");
        }
        NvBattleManager mgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
        int curstep = mgr.GetCurStep();
        if (curstep > maxbattleid)
        {
            Utility.DebugLogError("Check it!  step+1>MaxBattle: step:  " + curstep + "  MaxBattle: " + maxbattleid, null, false);
        }
        this.m_FightController.SetStep(curstep + 1);

        this.m_FightController.ResetFight();
    }

    /// <summary>
    /// Retry of the same step: marks it as a re-fight and resets without touching the step.
    /// </summary>
    private void DoResurrection()
    {
        this.m_FightController.SetIsReFight(1);
        this.m_FightController.ResetFight();
    }

    public void OpenHurtCriticalUI()
    {
        m_DialogMgr.OpenDialog("BattleCraftUI", 0, null);
    }

	public void Shake(Vector3 dir, float time,bool IsShakePhone)
    {
        ShakeCamera tmpshake = GetShake();
        if (tmpshake != null)
        {
            // Only the x and y of the direction are used; z is dropped.
            Vector2 tmpdir = new Vector2(dir.x, dir.y);
            tmpshake.Shake(tmpdir, time, IsShakePhone);
        }
	}

    public void Shake()
    {
        ShakeCamera tmpshake = GetShake();
        if (tmpshake != null)
        {
            tmpshake.Shake();
        }
    }

    /// <summary>
    /// Resets the fight camera and HUD and forgets the recorded effect ids, so the next preload
    /// starts a fresh set.
    /// </summary>
    public void ResetFight()
    {
        FightCamAnimCtr tmpctr = FindObjectOfType(typeof(FightCamAnimCtr)) as FightCamAnimCtr;
        if (tmpctr != null)
        {
            tmpctr.ResetCameraCompletely();
        }

	    if(m_BattleHudDlg != null)
        {
		    m_BattleHudDlg.ClearUI();
	    }

        m_ParticesId.Clear();
    }

    public void SetLinkScale()
    {
        // Always replaces the cached manager with the current singleton before setting a 1:1:1
        // scale.
        m_gameUIManager = Singlton.getInstance("NvGameUIManager") as NvGameUIManager;
        m_gameUIManager.setGameUILayoutCameraLinkScale(new Vector3(1.0f, 1.0f, 1.0f));
    }

    public void ResetLinkScale()
    {
        if(m_gameUIManager != null)
        {
            m_gameUIManager.resetGameUILayoutCameraLinkScale();
        }
    }

    public void OnMsgError(uint msgId,object _errMsg, object userObj)
    {
        // Only an error on the boss ask-help command unlocks the boss end dialog; any other
        // message id is ignored.
        switch(msgId){
            case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_BOSS_BATTLE_ASK_HELP :
                //保护解锁状态
                if(m_BattleBossFightEndDlg != null){
                    m_BattleBossFightEndDlg.Unlock();
                }                    
                break;
            default :
                break;
        }
    }

    /// <summary>
    /// Undoes the UI link scale only if SetLinkScale ran while this view was alive.
    /// </summary>
    public void OnDestroy()
    {
        ResetLinkScale();
    }
}
