/*
 * Drives one fighter through a battle action. It keeps an attacker phase (prepare, move, fight,
 * return home, idle) that movement-stop and animation-end callbacks advance, and a separate hurter
 * phase for hit and death animations. An action starts when AddSkills sets m_CurSkill and
 * OnBeginOneAttack runs, sometimes through a camera animation. The fighter plays its pre-motion,
 * walks to a spot chosen from formation box indices, plays the attack, and on the hit event
 * (DoHit) applies HP/MP changes, hit effects and deaths to every target before walking home. Buffs
 * come in through ProcessBuff and are stored per buff id and instance id. The skill and each buff
 * have finish tags, and TryToDoNextAction reports the end of the action to the fight controller
 * once all of them are done.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Each fighter GameObject carries one of these. Other fighters' instances are reached with
/// GetComponent on target objects, and SetHurtOver on a target reads the attacker's private skill
/// and buff map directly.
/// </summary>
public class NvPlayerBattle : NvTimerListener
{
    /// <summary>
    /// Assigned from this GameObject's NvCharacterView in InitValue. Nearly every animation,
    /// movement and particle call goes through it, so InitValue must run before any battle method.
    /// </summary>
    public NvCharacterView m_Character;										    //角色动画
    /// <summary>
    /// Home position of this box index, read once in InitValue. OnReturn and DoReturnForBattle walk
    /// back to it.
    /// </summary>
    private Vector3 m_MySrcPos;
    /// <summary>
    /// The sign of the box index marks the side. Positive and negative indices are opposing teams
    /// (see GetHurtInstanceNotContainsMyTeam and IsMirrorEfx). An absolute value above 9 counts as
    /// outside the formation in GetMyTargetPos.
    /// </summary>
    private int m_BoxIndex;
    /// <summary>
    /// Phase order within one action is prepare, move, fight, returnhome, idle. OnAnimEnd and
    /// IsCanStopCamAnim read it to choose the next step.
    /// </summary>
    private fightstate m_AttackerState;                                             //攻击状态
    /// <summary>
    /// Kept apart from the attacker phase so one fighter can be mid-attack and mid-hit at once.
    /// Hurt and Dead set it to hurt, and OnHurterIdle sets it back to idle.
    /// </summary>
    private fightstate m_HurterState;                                               //受伤状态
    /// <summary>
    /// Set by AddSkills and cleared by PopSkillInstance. OnBeginOneAttack, DoHit and the animation
    /// callbacks read it directly, so it must be set before the action begins.
    /// </summary>
    private SkillInstance m_CurSkill;
    /// <summary>
    /// The hurt this fighter is currently taking. The attacker sets it through SetHurt, and
    /// SetHurtOver uses its m_Attacker to report back before clearing it.
    /// </summary>
    private HurtInstance m_CurHurt;
    /// <summary>
    /// InitMoveSpeed overwrites this only when the skill's speed field is positive, so a skill
    /// without a speed keeps whatever the previous skill set.
    /// </summary>
    public float fightMoveSpeed = 100; //战斗时单体移动速度
    public float m_fighttimeoff = 0.7f;                                              //战斗时刺激伤害时间偏移
    /// <summary>
    /// Distance, along x, at which the attacker stops short of its target (see
    /// GetRealBattleMoveTarget). Like fightMoveSpeed, it keeps the last positive value a skill
    /// supplied.
    /// </summary>
    public float m_fightposoff = 5;

    /// <summary>
    /// Cached in Awake. Several methods still fetch the efx and sound controllers straight from
    /// Singlton instead of using these fields.
    /// </summary>
    NvBattleBoxController m_BattleBoxCtr;
    NvFightPostionController m_FightPostionCtr;
    NvEfxController m_EfxCtr;
    NvCameraEfxController m_CamreaEfxCtr;
    NvFightController m_FightController;
	/// <summary>
	/// Makes sure OnOverOneAttack fires once per action. TryToDoNextAction sets it to true, and
	/// nothing in this class sets it back to false, so the owner must reset it before the next
	/// action can be reported.
	/// </summary>
	public bool m_IsAlreadyDoNextAction=false;

    /// <summary>
    /// The attacker's ProcessSkillOnHit or ProcessBuff sets this from the hurt's m_Stateafterhurt:
    /// true for 1, and false for -1 or 0.
    /// </summary>
    public bool m_IsNeedResurgence; //=> 死亡时需要复活的
	//死掉时了有时候会因为动画要播放一些不该播放的东西
	bool m_IsReturnToDead=false;

    /// <summary>
    /// Display slots for up to three queued skills.
    /// </summary>
    private SkillQueueItem[] m_SkillQueue = new SkillQueueItem[3];
    /// <summary>
    /// Stays -1 until SetCurSkillForSkillQueue picks a slot.
    /// </summary>
    private int m_CurSkillIndex = -1;

    /// <summary>
    /// Runs before InitValue and any battle call, so the cached controllers and the camera-effect
    /// handle group exist before DoHit or TryToDoNextAction use them.
    /// </summary>
    void Awake()
    {
        m_BattleBoxCtr = Singlton.getInstance("NvBattleBoxController") as NvBattleBoxController;
        m_FightPostionCtr = NvGlobalFunc.GetFightPostionController();
        m_EfxCtr = Singlton.getInstance("NvEfxController") as NvEfxController;
        m_CamreaEfxCtr = Singlton.getInstance("NvCameraEfxController") as NvCameraEfxController;
        m_CameraEfxHandle = new NvCamerEfxHandleGroup();
        m_FightController = NvGlobalFunc.GetFightController();
        // Every slot is filled with an empty item, so GetAllSkillItem never hands out null entries
        // and callers can index 0..2 at once.
        for (int i = 0; i < 3; i++)
        {
            m_SkillQueue[i] = new SkillQueueItem(string.Empty, false);
        }
    }

    //////-----------------> Buff Begin <-----------------

    //记录当前生效的Buff
    //第一层buffid  第二层insId
    Dictionary<int, Dictionary<int, BuffInstance>> m_CurBuffEventMap = new Dictionary<int, Dictionary<int, BuffInstance>>();
    /// <summary>
    /// Holds the latest instance per buff id, next to m_CurBuffEventMap (buff id → instance id →
    /// instance). ProcessBuff overwrites the entry on each add. DeleteBuffFromBuffMap removes the
    /// whole id even if other instances of that id are still in m_CurBuffEventMap.
    /// </summary>
    Dictionary<int, BuffInstance> m_CurBuffMap = new Dictionary<int, BuffInstance>();

    /// <summary>
    /// One uuid serves all listeners. Each AddBuffUpdateListener call overwrites it, and every
    /// notification sends the current value.
    /// </summary>
    private string m_uuid=string.Empty;
    private event NvFightController.BuffUpdateEvent m_BuffUpdateCallback;

    /// <summary>
    /// Adding the same delegate twice subscribes it twice, so it is then called twice for each buff
    /// change.
    /// </summary>
    public void AddBuffUpdateListener(string uuid,NvFightController.BuffUpdateEvent eve)
    {
        m_uuid = uuid;
        m_BuffUpdateCallback += eve;
    }
    /// <summary>
    /// A mismatched uuid is only logged; the delegate is removed either way.
    /// </summary>
    public void DeleteBuffUpdateListener (string uuid,NvFightController.BuffUpdateEvent eve)
    {
        if (uuid != m_uuid)
        {
            Utility.DebugLogError("Check it!!! The uuid doesn't match the original uuid.");
        }
        m_BuffUpdateCallback -= eve;
    }
    /// <summary>
    /// Does nothing when no listener is attached. Buff id 0 uses the fixed icon bundle name; any
    /// other id is resolved to a resource name by the fight controller.
    /// </summary>
    private void NotifyBuffUpdateLisner(bool isAdd, BuffInstance Ins, int insid)
    {
        if (m_BuffUpdateCallback != null)
        {
            string iconAssetbundle = "damage_down";
            if (Ins.m_Desc.m_BuffId != 0)
            {
                iconAssetbundle = m_FightController.GetResNameById(Ins.m_Desc.m_BuffId);
            }
            BuffQueueItem item = new BuffQueueItem(Ins.m_Desc.m_BuffId, insid, iconAssetbundle, Ins.m_Desc.m_BuffWeight);
            m_BuffUpdateCallback(m_uuid, isAdd, item);
        }
    }
    /// <summary>
    /// Ends one buff instance. It destroys a kept looping effect and marks every finish tag done so
    /// nothing waits on it. It then removes the instance and always drops the id from m_CurBuffMap
    /// and notifies listeners, even when the instance was not found.
    /// </summary>
    private void DeleteBuffFromBuffMap(BuffInstance Ins,int buffins)
    {
		
        Utility.DebugLogWarning("&&&&&&&&&&&&&&& OverBuff: " + Ins.m_Desc.m_BuffId + " " + buffins+" player: "+gameObject.name);
        BuffInstance ins = FindBuffIns(Ins.m_Desc.m_BuffId, buffins);
        if (ins != null)
        {
            if (ins.m_Efx != null)
            {
                // DestroyImmediate removes the effect object in this same frame, before listeners
                // are told.
                UnityEngine.GameObject.DestroyImmediate(ins.m_Efx.m_Obj);
            }
            Ins.m_FinishTagGroup.SetEfxBingGo();
            Ins.m_FinishTagGroup.SetMoveOver();
            Ins.m_FinishTagGroup.SetAllHurtOver();
            // Only the inner entry goes. The per-id dictionary stays, possibly empty, which the
            // BF_OVER branch of ProcessBuff depends on when it indexes by id.
            m_CurBuffEventMap[Ins.m_Desc.m_BuffId].Remove(buffins);
        }
        m_CurBuffMap.Remove(Ins.m_Desc.m_BuffId);
        //移除Buff的显示
        NotifyBuffUpdateLisner(false, Ins, buffins);
    }

    //////-----------------> Buff End <-----------------

    void Start()
    {
    }

    /// <summary>
    /// Must run once the object is in place. It binds the slot, reads the home position from the
    /// fight position controller and fetches the character view. For example, boxindex -3 makes
    /// this a negative-side fighter whose effects IsMirrorEfx mirrors.
    /// </summary>
    public void InitValue(int boxindex)
    {
        m_BoxIndex = boxindex;
        m_MySrcPos = Vector3.zero;
        m_MySrcPos = NvGlobalFunc.GetFightPostionController().GetPostion(boxindex);
        m_Character = gameObject.GetComponent<NvCharacterView>();
    }
    public HurtInstance GetHurt()
    {
        return m_CurHurt;
    }

    /// <summary>
    /// Created in Awake. Handles come in through AddSkillCameraEfxHandle; DoHit runs the Hit
    /// handlers and TryToDoNextAction runs the Over handlers.
    /// </summary>
    public NvCamerEfxHandleGroup m_CameraEfxHandle = null;

    //////-----------------> Action OnBeginOneAttack Begin <-----------------
    public void OnBeginOneAttack()
    {
        // The pre-effect description is looked up first because the camera branch below needs its
        // 3D flag.
        EfxDesc tempEfxDesc = (Singlton.getInstance("NvEfxController") as NvEfxController).GetEfxDesc(m_CurSkill.m_Desc.m_PreEfx);
        // The camera route is taken only for a critical skill that has a pre-motion and a 3D
        // pre-effect. Every other skill goes through the else branch.
        if (m_CurSkill != null && m_CurSkill.m_Desc != null
            && m_CurSkill.m_Desc.m_PreMotion > 0 && m_CurSkill.m_isCritical
            && tempEfxDesc != null && tempEfxDesc.m_Is3dEfx)
        {
            // The fight controller plays the camera animation and calls BeginRealAttack itself. It
            // uses IsCanStopCamAnim to tell when the animation may stop.
            m_FightController.PlayCameraAnimationInBattle(m_CurSkill.m_Attacker,this, BeginRealAttack,this.IsCanStopCamAnim);
        }
        else
        {
            // On the normal route, a configured camera effect starts before the attack itself.
            if (m_CurSkill != null && m_CurSkill.m_Desc.m_CameraEfx != null)
            {
                m_CamreaEfxCtr.SetCameraEfx(m_CurSkill);
            }
            BeginRealAttack();
        }
    }

    /// <summary>
    /// With a pre-motion, the fighter first plays its preparation animation, and OnAnimEnd moves it
    /// on afterwards. Without one, it starts walking at once.
    /// </summary>
    private void BeginRealAttack()
    {
        if (m_CurSkill != null && m_CurSkill.m_Desc != null && m_CurSkill.m_Desc.m_PreMotion > 0)
        {
            OnAttackPrepareSkill();
        }
        else
        {
            OnAttackMove();
        }
    }
    /// <summary>
    /// Predicate for the camera animation. It turns true once the attacker has reached the move
    /// phase, which happens after the pre-motion ends. The argument is ignored.
    /// </summary>
    private bool IsCanStopCamAnim(object arg)
    {
        if (m_AttackerState == fightstate.move)
        {
            return true;
        }
        return false;
    }
    //////-----------------> Action OnBeginOneAttack End <-----------------

    //////-----------------> Action  Finish Attack Begin <-----------------
    private void OnFinishAttack()
    {
    }

    /// <summary>
    /// Only the assignment to m_HurterState has an effect. OnAttackerIdle, OnHurtEnd and OnAnimEnd
    /// compare against the stored value.
    /// </summary>
    private void ChangeHurterState(fightstate newstate)
    {
        fightstate oldstate = m_HurterState;
        m_HurterState = newstate;
        if (newstate == fightstate.hurt && m_Character.m_Chargid == -1)
        {
        }
        if (m_Character.m_Chargid == -1)
        {
        }
    }
    /// <summary>
    /// Stores the new attacker phase that OnAnimEnd and IsCanStopCamAnim test.
    /// </summary>
    private void ChangeAttackerState(fightstate newstate)
    {
        fightstate oldstate = m_AttackerState;
        m_AttackerState = newstate;
        if (m_Character.m_Chargid == -1)
        {
        }
    }
    public fightstate GetAttackerState()
    {
        return m_AttackerState;
    }
    //////-----------------> Action  Finish Attack End <-----------------
    //////-----------------> OnAttackPrepareSkill Begin <-----------------
    public void OnAttackPrepareSkill()
    {
        Utility.DebugLog("   OnAttackPrepareSkill  ============> m_BoxIndex: " + m_BoxIndex);
        // The prepare phase makes OnAnimEnd call OnAttackMove when the pre-motion ends, whatever
        // that motion's type is.
        ChangeAttackerState(fightstate.prepare);
        SkillDesc desc = m_CurSkill.m_Desc;
        if (desc.m_PreMotion > 0)
        {
            // GetRreSpeed returns a pair. Element 0 scales the animation speed and element 1 the
            // effect speed, as at the CreateEfx call below.
            m_Character.PlayMotion(desc.m_PreMotion, WrapMode.Once, desc.GetRreSpeed()[0]);
            // The effect offset is half the largest bound depth among the attacker and its targets
            // (see GetOffsetOfSkillEfx).
            float len = GetOffsetOfSkillEfx(m_CurSkill);
            NvParticle p = (Singlton.getInstance("NvEfxController") as NvEfxController).CreateEfx(desc.m_PreEfx, NvGlobalFunc.GetResObj(this.gameObject), null, IsMirrorEfx(), len, desc.GetRreSpeed()[1]);
            // The particle is tracked for the camera controller only while it reports
            // m_IsInBattle, stored with its current layer.
            FightCamAnimCtr camanimctr = FindObjectOfType(typeof(FightCamAnimCtr)) as FightCamAnimCtr;
            if (p != null)
            {
                m_Character.AddParticle(p);
                if (camanimctr.m_IsInBattle)
                    camanimctr.m_ParticleList[p] = p.GetLayer();
            }
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe(desc.m_PreAudio);
        }
        else
        {
            // A skill without a pre-motion skips preparation and goes straight to moving.
            Utility.DebugLog("because of skilldesc.m_PreMotion:  " + desc.m_PreMotion);
            OnAttackMove();
        }
    }

    /// <summary>
    /// Sets the return phase, plays looping motion 1000 while walking (the same motion
    /// OnAttackerIdle uses), and walks to m_MySrcPos. OnBattleReturnOver then closes the walk.
    /// </summary>
    public void OnReturn()
    {
        ChangeAttackerState(fightstate.returnhome);
        m_Character.PlayMotion(1000, WrapMode.Loop, 1);
		InitMoveSpeed();
        DoReturnForBattle();
    }

    /// <summary>
    /// The move phase is set before walking so IsCanStopCamAnim can release a running camera
    /// animation.
    /// </summary>
    public void OnAttackMove()
    {
        ChangeAttackerState(fightstate.move);
        InitMoveSpeed();

        DoMoveForBattle();
    }

    /// <summary>
    /// Copies the skill's hit offset when it is positive. It copies GetMoveSpeed() when the desc's
    /// m_FightMoveSpeed field is positive. A zero or negative value keeps the previous settings.
    /// </summary>
    private void InitMoveSpeed()
    {
        if (m_CurSkill != null)
        {
            if (m_CurSkill.m_Desc.GetHitPosOffset() > 0)
            {
                m_fightposoff = m_CurSkill.m_Desc.GetHitPosOffset();
            }
            if (m_CurSkill.m_Desc.m_FightMoveSpeed > 0)
            {
                fightMoveSpeed = m_CurSkill.m_Desc.GetMoveSpeed();
            }
        }
        else
        {
            Utility.DebugLog("  check it");
        }
    }

    /// <summary>
    /// Walks home and subscribes OnBattleReturnOver to the view's stop event. The scene-controller
    /// lookup only logs when the controller is missing.
    /// </summary>
    private void DoReturnForBattle()
    {
        Vector3 srcpos = this.transform.position;
        NvFightSceneController fightscene = FindObjectOfType(typeof(NvFightSceneController)) as NvFightSceneController;
        if (fightscene == null)
        {
            Utility.DebugLog("check it  NvFightSceneController == null");
        }

        Vector3 destpos = m_MySrcPos;
        m_Character.MoveTo(destpos, false);
        // Removing before adding leaves exactly one subscription if this runs again before the
        // stop arrives, so the handler cannot fire twice.
        m_Character.EventOnStop -= this.OnBattleReturnOver;
        m_Character.EventOnStop += this.OnBattleReturnOver;

    }
    /// <summary>
    /// The destination defaults to this fighter's own slot, which means no move. Only skills with
    /// IsNeedAttackMove get a real target from GetRealBattleMoveTarget.
    /// </summary>
    private void DoMoveForBattle()
    {
        Vector3 srcpos = this.transform.position;

        int skillgoefx = m_CurSkill.m_Desc.m_GoEfx;
        Vector3 destpos = NvGlobalFunc.GetFightPostionController().GetPostion(m_BoxIndex);
        // 需要全体技能单体移动   Begin
        if(m_CurSkill.m_Desc.IsNeedAttackMove())
        {
            destpos = GetRealBattleMoveTarget(skillgoefx);
        }
        // 需要全体技能单体移动   End
        m_Character.MoveTo(destpos, false);
        // The same remove-then-add pattern keeps a single OnBattleMoveOver subscription.
        m_Character.EventOnStop -= this.OnBattleMoveOver;
        m_Character.EventOnStop += this.OnBattleMoveOver;

    }

    /// <summary>
    /// The handler unsubscribes itself so later stops, such as the walk home, do not start another
    /// attack. The transform is snapped to the view's target position before the attack begins. gid
    /// is unused.
    /// </summary>
    public void OnBattleMoveOver(int gid)
    {
        m_Character.EventOnStop -= this.OnBattleMoveOver;

        transform.position = m_Character.GetTargetPos();
        OnAttack();
    }
    
    /// <summary>
    /// On arrival home, the fighter goes idle, plays a death deferred by ProcessSkillOnHit if one
    /// is flagged, and then marks the skill's move as finished.
    /// </summary>
    public void OnBattleReturnOver(int gid)
    {
        m_Character.EventOnStop -= this.OnBattleReturnOver;
        transform.position = m_Character.GetTargetPos();
        OnAttackerIdle();

		if (m_IsReturnToDead) 
		{
			m_Character.OnDead();
			m_IsReturnToDead=false;
		} 

        // This is the only place the current skill's move-over tag is set, so the skill's finish
        // check cannot pass until the walk home ends.
        m_CurSkill.m_FinishTagGroup.SetMoveOver();

    }
    /// <summary>
    /// Turns GetMyTargetPos's answer into a stopping point. If it says not to move, or returns this
    /// fighter's own slot, the fighter stays home. Otherwise it stops m_fightposoff short along x.
    /// Example: box 4, target x = -12, offset 5 gives -12 + 5 = -7.
    /// </summary>
    private Vector3 GetRealBattleMoveTarget(int GoEfxId)
    {
        Vector3 destpos = NvGlobalFunc.GetFightPostionController().GetPostion(m_BoxIndex);
        bool ismoveforehand = GetMyTargetPos(GoEfxId, out destpos);
        if (destpos == NvGlobalFunc.GetFightPostionController().GetPostion(m_BoxIndex))
        {
            ismoveforehand = false;
        }
        if (ismoveforehand)
        {
            // A positive or zero box shifts toward +x, and a negative box toward -x.
            destpos.x += (m_BoxIndex < 0 ? -1 : 1) * this.m_fightposoff;
        }
        else
        {
            destpos = NvGlobalFunc.GetFightPostionController().GetPostion(m_BoxIndex);
        }
        return destpos;

    }
    //////-----------------> OnAttackPrepareSkill End <-----------------

    public void OnAttack()
    {
        // The fight phase is set before the go motion starts, so OnAnimEnd turns the end of the
        // ATTACK motion into the walk home.
        ChangeAttackerState(fightstate.fight);
        if (m_CurSkill != null)
        {
            //////-----------------> instanceGo Begin <-----------------
            DoSkillInstance(m_CurSkill);
            //////-----------------> instanceGo End <-----------------
        }
    }


    /// <summary>
    /// Calls PlayAllMotionEvts on the motion listener, then sets the hurter phase to hurt so
    /// OnAnimEnd sends the DEAD motion's end to OnDeadEnd. The hurt argument is not used.
    /// </summary>
    public void Dead(HurtInstance hurtinstance)
    {
        NvMotionListener moveListener = this.gameObject.GetComponent<NvMotionListener>();
        moveListener.PlayAllMotionEvts();
        ChangeHurterState(fightstate.hurt);
        NvCharacterView character = this.gameObject.GetComponent<NvCharacterView>();
        character.OnDead();
    }

    /// <summary>
    /// Plays death without touching the hurter phase, so OnAnimEnd calls OnDeadEnd only if the
    /// phase was already hurt.
    /// </summary>
    public void Dead()
    {
        NvCharacterView character = this.gameObject.GetComponent<NvCharacterView>();
        character.OnDead();
    }


    /// <summary>
    /// Forced end of the action. It drops the skill and every buff record, so both finish checks
    /// pass and OnOverOneAttack fires unless m_IsAlreadyDoNextAction is already true.
    /// </summary>
    public void DoNextActionImmd()
    {
		Utility.DebugLog("DoNextActionImmd");
        if (m_CurSkill != null)
        {
            PopSkillInstance();
        }
        m_CurBuffEventMap.Clear();
        TryToDoNextAction();

    }

    /// <summary>
    /// SendMessage calls OnParry on every component of this GameObject that defines it. By Unity's
    /// default options, it logs an error when no component does.
    /// </summary>
    public void Parry(HurtInstance hurtinstance)
    {
        SendMessage("OnParry", hurtinstance);

    }
    /// <summary>
    /// Same flow as Hurt in Dead: motion events, then the hurt phase so OnAnimEnd sends the HURT
    /// motion's end to OnHurtEnd, then OnHurt is broadcast.
    /// </summary>
    public void Hurt(HurtInstance hurtinstance)
    {
        NvMotionListener moveListener = this.gameObject.GetComponent<NvMotionListener>();

        moveListener.PlayAllMotionEvts();
        ChangeHurterState(fightstate.hurt);

        SendMessage("OnHurt", hurtinstance);
    }
    /// <summary>
    /// The attacker calls this on each target. SetHurtOver later follows m_CurHurt.m_Attacker back
    /// to that attacker, so it must be set before the hurt or death animation ends.
    /// </summary>
    public void SetHurt(HurtInstance hurt)
    {
        m_CurHurt = hurt;
    }
    /// <summary>
    /// The idle loop is skipped while the hurter phase is hurt, so it does not cut off a hit or
    /// death animation.
    /// </summary>
    public void OnAttackerIdle()
    {
        ChangeAttackerState(fightstate.idle);
        if (m_HurterState != fightstate.hurt)
        {
            m_Character.PlayMotion(1000, WrapMode.Loop, 1);
        }
    }

    public void OnHurterIdle()
    {
        ChangeHurterState(fightstate.idle);
        m_Character.PlayMotion(1000, WrapMode.Loop, 1);
    }

    /// <summary>
    /// Decides where the attacker walks and returns whether it should move at all. Fighters outside
    /// the formation use a help-attack position. With no enemy among the targets, it returns its
    /// own slot and false. Otherwise the first enemy target, the go effect's type and, for box
    /// effects, its move type choose the spot. Any path that reaches the end returns true.
    /// </summary>
    private bool GetMyTargetPos(int efxid, out Vector3 tarpos)
    {
        // The first guess is slot -2 for a positive box and 2 otherwise. For example, box 3 gives
        // -2, while box -3 or 0 gives 2.
        Vector3 destpos = m_FightPostionCtr.GetPostion(m_BoxIndex > 0 ? -2 : 2);
        if (m_CurSkill == null)
        {
            Utility.DebugLogWarning("Check it@!");
        }
        if (m_CurSkill != null)
        {
            //敌我排阵之外的地方不移动  回复 加HP action 高手观战排列
            if (Mathf.Abs(m_BoxIndex) > 9)
            {
                tarpos = m_FightPostionCtr.GetHelpAttackTargetPos(m_BoxIndex);
                return true;
            }
            SkillInstance instance = m_CurSkill;
            EfxDesc desc = m_EfxCtr.GetEfxDesc(instance.m_Desc.m_GoEfx);

            // Only targets on the opposite side count, so a heal or self-buff skill returns early
            // here without moving.
            List<HurtInstance> Containslist = GetHurtInstanceNotContainsMyTeam(instance.m_SkillTargets);
			if (Containslist.Count <= 0)
            {
				tarpos = NvGlobalFunc.GetFightPostionController().GetPostion(m_BoxIndex);
				return false;
			}
            //没有配置技能效果  （目标不是自己的时候） 移动到对方的位置 如果是自己不提前移动
            if ((desc == null ) && Containslist.Count > 0)
            {
                if (Containslist.Count > 0)
                {
					destpos = GetPlayerRealPos(Containslist[0].m_Targetobj);
                }
                tarpos = destpos;
                return true;
            }
			else if ((desc != null && Containslist.Count > 0) )
            {
                //动画移动 最后一个目标
                NvPlayerBattle otherbattle = Containslist[0].m_Targetobj.GetComponent<NvPlayerBattle>();
                // With a description, the start is the row-attack slot for the first enemy's box.
                // The switch below may replace it.
                if (otherbattle != null)
                {
                    int firstindex = otherbattle.m_BoxIndex;

                    destpos = NvGlobalFunc.GetFightPostionController().GetPostion(m_BattleBoxCtr.GetRowAttackIndex(firstindex));
                }
            }
            // Types 0 and 1 replace it with the first enemy's slot. Type 2 depends on
            // m_OneBoxMoveType. Any other type keeps the row-attack slot.
            int efxtype = desc.m_EfxType;
            switch (efxtype)
            {
                case 0: // single attack
                case 1: //全体攻击
                    if (Containslist.Count <= 0)
				{
						tarpos = destpos;
						return true;

					}
                    destpos = GetPlayerRealPos(Containslist[0].m_Targetobj);
                    break;
                case 2: // box attack
                    if (Containslist.Count <= 0)
                    {
                        tarpos = destpos;
                        return true;
                    }
                    // Move types 1 and 3 go to the fixed slot -2 or 2, the same slot as the first
                    // guess.
                    if (desc.m_OneBoxMoveType == 1 || desc.m_OneBoxMoveType == 3) //全体移动
                    {
                        destpos = NvGlobalFunc.GetFightPostionController().GetPostion(m_BoxIndex > 0 ? -2 : 2);
                    }
                    else if (desc.m_OneBoxMoveType == 2 && instance.m_SkillTargets.Count == 1) //远程 而且 有一个吃东西
                    {
                        // Move type 2 goes to the target's own slot only when the skill has
                        // exactly one target of any side. With more, the row-attack slot stays.
                        NvPlayerBattle battle = Containslist[0].m_Targetobj.GetComponent<NvPlayerBattle>();
                        if (battle != null)
                        {
                            destpos = NvGlobalFunc.GetFightPostionController().GetPostion(battle.m_BoxIndex);  						
                        }
                        else
                        {
                            Utility.DebugLogError("=======>Check it!! ");
                        }

                    }
                    else if (desc.m_OneBoxMoveType == 0) //全体移动
                    {
                        if (Containslist.Count <= 0)
                        {
                            tarpos = destpos;
                            return true;
                        }
                        // Move type 0 goes to the row-attack slot of the first enemy's box.
                        NvPlayerBattle battle = Containslist[0].m_Targetobj.GetComponent<NvPlayerBattle>();
                        if (battle != null)
                        {
                            destpos = NvGlobalFunc.GetFightPostionController().GetPostion(m_BattleBoxCtr.GetRowAttackIndex(battle.m_BoxIndex));
                        }

                    }
                    break;
                default:
                    tarpos = destpos;
                    return true;
            }
            tarpos = destpos;
            return true;
        }
        tarpos = destpos;
        return true;
    }
    /// <summary>
    /// Returns the formation slot position of obj, not its transform position. It returns
    /// Vector3.zero when obj is null or has no NvPlayerBattle.
    /// </summary>
    private Vector3 GetPlayerRealPos(UnityEngine.GameObject obj)
    {
        Vector3 destpos = Vector3.zero;
        if (obj == null)
        {
            return destpos;
        }
        NvPlayerBattle battle = obj.GetComponent<NvPlayerBattle>();
        if (battle == null)
        {
            return destpos;
        }
        return NvGlobalFunc.GetFightPostionController().GetPostion(battle.m_BoxIndex);
    }
    /// <summary>
    /// Box indices of the targets that have an NvPlayerBattle, in list order. Null target objects
    /// are skipped.
    /// </summary>
    private List<int> GetTargetBoxList(List<HurtInstance> m_Hurtlist)
    {
        List<int> m_boxList = new List<int>();
        foreach (HurtInstance ins in m_Hurtlist)
        {
            GameObject targetplayer = ins.m_Targetobj;
            if (targetplayer != null)
            {
                NvPlayerBattle m_playerBattle = targetplayer.GetComponent<NvPlayerBattle>();
                if (m_playerBattle != null)
                {
                    m_boxList.Add(m_playerBattle.m_BoxIndex);
                }
            }
        }
        return m_boxList;
    }

    /// <summary>
    /// Keeps hurts whose target's box has the opposite sign to this one, because their product is
    /// negative. Example: attacker 2 with targets at -3 and 5 keeps only -3 (2 × -3 = -6). Box 0 on
    /// either side gives 0 and is never kept. Null or empty input yields an empty list.
    /// </summary>
    public List<HurtInstance> GetHurtInstanceNotContainsMyTeam(List<HurtInstance> targetlist)
    {
        List<HurtInstance> containslist = new List<HurtInstance>();
        if(targetlist!= null && targetlist.Count>0)
        {
			foreach(HurtInstance ins in targetlist)
			{
				NvPlayerBattle playerbattle=ins.m_Targetobj.GetComponent<NvPlayerBattle>();
				if(playerbattle.GetBoxIndex()*GetBoxIndex()<0)
				{
					containslist.Add(ins);
				}
			}
        }
        return containslist;
    }
    /// <summary>
    /// Unit x vector by side: +1 for a positive box, -1 for a negative one, and zero for box 0.
    /// </summary>
    private Vector3 GetTargetDir()
    {
        Vector3 dir = Vector3.zero;
        if (m_BoxIndex > 0)
        {
            dir.x = 1;
        }
        else if (m_BoxIndex < 0)
        {
            dir.x = -1;
        }
        return dir;
    }

    void Update()
    {
    }

    /// <summary>
    /// True when the go effect has no description or finishes itself, so the hit animation event
    /// may apply damage directly. False when that effect does not finish itself, or when there is
    /// no skill; OnHit then does nothing.
    /// </summary>
    private bool CheckItIsNeedShowHitImmediately()
    {
        SkillInstance skilltemp = null;
        if (m_CurSkill != null)
        {
            skilltemp = m_CurSkill;
        }
        if (skilltemp != null)
        {
            NvEfxController ctr = Singlton.getInstance("NvEfxController") as NvEfxController;
            EfxDesc tempdesc = ctr.GetEfxDesc(skilltemp.m_Desc.m_GoEfx);
            if (tempdesc != null && tempdesc.IsFinishMySelf() == false)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            Utility.DebugLog("Check it!!");
            return false;
        }
    }


    /// <summary>
    /// Applies the hit. It runs the Hit camera handlers, resolves damage and pending buffs, then
    /// sets the efx tag and checks whether the action is done. SS_BINGO is assigned again after
    /// processing, so it is the state left in place even if processing changed it.
    /// </summary>
    public void DoHit()
    {

        m_CameraEfxHandle.DoHandler(NvCamerEfxHandle.CameraEfxHandleType.Hit);
        SkillInstance instance = m_CurSkill;
        instance.m_SkillState = SkillState.SS_BINGO;
        ProcessSkillOnHit();
        ProcessBuffOnHit();
        instance.m_SkillState = SkillState.SS_BINGO;
        instance.m_FinishTagGroup.SetEfxBingGo();
        TryToDoNextAction();
    }

    /// <summary>
    /// Activates the buffs this hit created, on the attacker and on every skill target, each in
    /// that fighter's own buff map.
    /// </summary>
    private void ProcessBuffOnHit()
    {
        if (m_CurSkill == null)
        {
            Utility.DebugLogError("=================>ProcessBuffOnHit  m_CurSkillList.Count==0");
        }
        OverBuffCreated();
        if (m_CurSkill.m_SkillTargets != null)
        {
            foreach (HurtInstance hintance in m_CurSkill.m_SkillTargets)
            {
                NvPlayerBattle playerobj = hintance.m_Targetobj.GetComponent<NvPlayerBattle>();
                playerobj.OverBuffCreated();
            }
        }
    }

    /// <summary>
    /// Moves each BF_BEFORE buff that has a name to BF_WAIT and marks its move and efx tags done.
    /// Only the heaviest of them shows its attack effect, begin motion and text. The strict
    /// comparison keeps the first one found on a tie, and a weight of -1 or lower is never chosen.
    /// Buffs with a null name stay in BF_BEFORE.
    /// </summary>
    public void OverBuffCreated()
    {
        List<BuffInstance> m_tempbuff = new List<BuffInstance>();
        int maximumbuffweight = -1;
        BuffInstance maxweightins = null;
        foreach (Dictionary<int, BuffInstance> i in m_CurBuffEventMap.Values)
        {
            foreach (BuffInstance buffins in i.Values)
            {
                if (buffins.m_Buffstate == BuffState.BF_BEFORE)
                {
                    if (buffins.m_Desc.m_BuffName != null)
                    {
                        if (buffins.m_Desc.m_BuffWeight > maximumbuffweight)
                        {
                            maximumbuffweight = buffins.m_Desc.m_BuffWeight;
                            maxweightins = buffins;
                        }
                        m_tempbuff.Add(buffins);
                    }
                }
            }
        }

        foreach (BuffInstance buffins in m_tempbuff)
        {
            buffins.m_Buffstate = BuffState.BF_WAIT;
            buffins.m_FinishTagGroup.m_IsMoveReturnOver = buffins.m_FinishTagGroup.m_IsEfxBinGo = true;   // created: no move or hit to wait for
            if (buffins == maxweightins)
            {
	             NvEfxController ctr = Singlton.getInstance("NvEfxController") as NvEfxController;
                if (buffins.m_Desc.m_AttackEfx > 0)
                {
					float offsetleng = GetOffsetOfBuffEfx(buffins);
                    NvParticle bufpar = ctr.CreateEfx(buffins.m_Desc.m_AttackEfx, NvGlobalFunc.GetResObj(this.gameObject), null, IsMirrorEfx(), offsetleng, buffins.m_Desc.GetBeginSpeed());
                    // Only a looping particle is attached and stored on the instance, which lets
                    // DeleteBuffFromBuffMap destroy it when the buff ends. A one-shot effect is
                    // not kept.
                    if (bufpar != null && bufpar.IsLoop())
                    {
                        m_Character.AddParticle(bufpar);
                        buffins.m_Efx = bufpar;
                    }
                }



                if (buffins.m_Desc.m_BeginMotion > 0)
                {
                    m_Character.PlayMotion(buffins.m_Desc.m_BeginMotion, WrapMode.Default, buffins.m_Desc.GetBeginSpeed());
                }

                TellActorsBuffUp(buffins);
            }


        }
    }
    //告诉角色战斗力提升了
    private void TellActorsBuffUp(BuffInstance Ins, string beginword = "", string endword = "")
    {
        // Begin and end words are localization keys. They are translated first and then wrapped
        // around the buff name, which appears over this fighter and over every buff target that
        // has a view.
        NvLocalizationManager mgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        beginword = mgr.GetValue(beginword);
        endword = mgr.GetValue(endword);
        m_Character.OnBuffUp(beginword + Ins.m_Desc.m_BuffName + endword);
        if (Ins.m_BuffTargets != null && Ins.m_BuffTargets.Count > 0)
        {
            foreach (HurtInstance ins in Ins.m_BuffTargets)
            {
                if (ins.m_Targetobj != null)
                {
                    NvCharacterView Mangaer = ins.m_Targetobj.GetComponent<NvCharacterView>();
                    if (Mangaer != null)
                    {
                        Mangaer.OnBuffUp(beginword + Ins.m_Desc.m_BuffName + endword);
                    }
                }
            }
        }

    }


    /// <summary>
    /// Resolves the hit for the attacker and each target. Each target is handled by
    /// m_Stateafterhurt. State 0 with hit, critical or dodge shows damage. State -1 or 1 is a
    /// death, with 1 also flagging resurgence. Any other combination is only logged. Damage to
    /// another fighter goes to the fight controller through TellHurt or TellDead; a self-hit closes
    /// its hurt here.
    /// </summary>
    private void ProcessSkillOnHit()
    {
        if (m_CurSkill != null)
        {
            NvLocalizationManager mgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            // The critical banner opens only when the language type is "jp".
            if (m_CurSkill.m_isCritical && mgr.LanguageType == "jp")
            {
                m_FightController.m_FightView.OpenHurtCriticalUI();
            }
            SkillInstance instance = m_CurSkill;
            float offsetleng = GetOffsetOfSkillEfx(instance);
            if (instance.m_Desc.m_CameraShock != null)
            {
                NvFightView fightview = m_FightController.findView("NvFightView") as NvFightView;
                // The shake time is stored in milliseconds and passed in seconds, so 250 becomes
                // 0.25.
                fightview.Shake(instance.m_Desc.m_CameraShock.m_Dir.ToVector3(), instance.m_Desc.m_CameraShock.m_Time / 1000.0f, instance.m_Desc.m_CameraShock.m_IsPhoneShock);
            }
            // When the attacker is also one of its own targets, its change is applied in the
            // target loop instead, so it is not shown twice.
            if (!IsOtherContainSelf(m_CurSkill))
            {
                NvCharacterModule module = m_Character.gameObject.GetComponent<NvCharacterModule>();
                m_Character.OnHpMpUpdata(instance.m_myHurt.m_DeltaHp, instance.m_myHurt.m_DeltaMp);
                if (instance.m_myHurt.m_DeltaHp != 0)
                {
                    m_Character.BBattackBegin("hit", instance.m_myHurt.m_DeltaHp);
                }
                // If the self-cost leaves the attacker at zero HP, death plays now only if the
                // walk home is already over. Otherwise m_IsReturnToDead is set and
                // OnBattleReturnOver plays the death on arrival, so it does not show mid-walk.
                if (module != null && module.m_CurHp <= 0)
                {
					m_IsReturnToDead=true;
					if(instance.m_FinishTagGroup.m_IsMoveReturnOver)
					{
						m_Character.OnDead();
						m_IsReturnToDead=false;
					}
					else
					{
                    ChangeHurterState(fightstate.hurt);
					}
                }
            }

            //循环处理 对对方的血量影响

            for (int i = 0; i < m_CurSkill.m_SkillTargets.Count; i++)
            {
                GameObject hurtobje = m_CurSkill.m_SkillTargets[i].m_Targetobj;
                if (hurtobje == null)
                {
					Utility.DebugLogError("Check it!  hurtobje == null");
                    continue;
                }
                NvCharacterView hurtovjm_CharaCter = hurtobje.GetComponent<NvCharacterView>();
                NvPlayerBattle targetBattle = hurtobje.GetComponent<NvPlayerBattle>();
                // Results are matched exactly here, unlike the Contains test in ProcessBuff.
                if (m_CurSkill.m_SkillTargets[i].m_Stateafterhurt == 0)
                {
                    if (m_CurSkill.m_SkillTargets[i].m_HurtResult == "hit" ||
                        m_CurSkill.m_SkillTargets[i].m_HurtResult == "critical" ||
                        m_CurSkill.m_SkillTargets[i].m_HurtResult == "dodge")
                    {
                        targetBattle.m_IsNeedResurgence = false;
                        HurtInstance hurt = m_CurSkill.m_SkillTargets[i];
                        targetBattle.SetHurt(hurt);
                        hurtovjm_CharaCter.OnHpMpUpdata(hurt);
						hurtovjm_CharaCter.BBattackBegin(hurt);
						// A dodge gets no sound or effect and ends the target's hurt at once. A
						// real hit either ends it here, when the attacker hit itself, or hands it
						// to the fight controller.
						if (m_CurSkill.m_SkillTargets [i].m_HurtResult != "dodge") {
							if (IsHurterAndAttacker (m_CurSkill.m_SkillTargets [i])) {
								SetHurtOver ();
							} else {
								m_FightController.TellHurt (m_CurSkill.m_SkillTargets [i]);
							}
							string soundkey = GetSkillHitSound (instance.m_Desc.m_SkillType); 
							(Singlton.getInstance ("NvSoundController") as NvSoundController).PlaySe (soundkey);
							if (instance.m_Desc.m_HitEfx > 0) {
								EfxDesc eftest = (Singlton.getInstance ("NvEfxController") as NvEfxController).GetEfxDesc (instance.m_Desc.m_HitEfx);
								if (hurt.m_Attacker != hurt.m_Targetobj && eftest != null && eftest.m_EfxType == 1) {
									Utility.DebugLogError ("Check It!!   it hurt itself but the hurt efx is hunttype!!!  ");
								}

								// The hit effect is mirrored by the target's side, not the
								// attacker's.
								NvParticle hitEfx = (Singlton.getInstance ("NvEfxController") as NvEfxController).CreateEfx (instance.m_Desc.m_HitEfx, NvGlobalFunc.GetResObj (m_CurSkill.m_SkillTargets [i].m_Targetobj), null, targetBattle.IsMirrorEfx (), offsetleng, instance.m_Desc.GetHitSpeed () [1]);
								if (hitEfx != null) {
                                hurtovjm_CharaCter.AddParticle(hitEfx);
								}
							}
						}
						else
						{
									targetBattle.SetHurtOver ();
						}
						continue;
					}
                }
				// Death branch: -1 is a plain death and 1 a death followed by resurgence, as set
				// in m_IsNeedResurgence.
				if (m_CurSkill.m_SkillTargets[i].m_Stateafterhurt == -1 ||  //死亡  or 死亡后的復活回合開始
					m_CurSkill.m_SkillTargets[i].m_Stateafterhurt == 1)
				{
						Utility.DebugLogError("===>>>>>dead: "+m_CurSkill.m_SkillTargets[i].m_Targetobj
						                      +" NeedRescurgence:"+m_CurSkill.m_SkillTargets[i].m_Stateafterhurt);
					targetBattle.m_IsNeedResurgence = m_CurSkill.m_SkillTargets[i].m_Stateafterhurt == 1 ? true : false;
						targetBattle.SetHurt(m_CurSkill.m_SkillTargets[i]);
						hurtovjm_CharaCter.OnHpMpUpdata(m_CurSkill.m_SkillTargets[i]);
						hurtovjm_CharaCter.BBattackBegin(m_CurSkill.m_SkillTargets[i]);
						// On a self-kill, TellDead is not sent. The same deferred-death rule as
						// for the attacker's own cost applies when its HP is at zero.
						if(IsHurterAndAttacker(m_CurSkill.m_SkillTargets[i]))
						{
							NvCharacterModule hurttorchamodule = hurtobje.GetComponent<NvCharacterModule>();
							string soundkey = GetSkillHitSound (instance.m_Desc.m_SkillType); 
							(Singlton.getInstance ("NvSoundController") as NvSoundController).PlaySe(soundkey);
							if (instance.m_Desc.m_HitEfx > 0)
							{
								NvParticle hitEfx = (Singlton.getInstance("NvEfxController") as NvEfxController).CreateEfx(instance.m_Desc.m_HitEfx, NvGlobalFunc.GetResObj(m_CurSkill.m_SkillTargets[i].m_Targetobj), null, targetBattle.IsMirrorEfx(), offsetleng, instance.m_Desc.GetHitSpeed()[1]);
								if (hitEfx != null)
								{
									hurtovjm_CharaCter.AddParticle(hitEfx);
								}
							}
							if (hurttorchamodule != null &&  hurttorchamodule.m_CurHp <= 0)
							{
								m_IsReturnToDead=true;
								if(instance.m_FinishTagGroup.m_IsMoveReturnOver)
								{
									m_Character.OnDead();
									m_IsReturnToDead=false;
								}
								else
								{
									ChangeHurterState(fightstate.hurt);
								}
							}
						}
						else
						{
							// Another fighter died. The fight controller is told first, then sound
							// and hit effect play as for a normal hit.
							m_FightController.TellDead(m_CurSkill.m_SkillTargets[i]);
							string soundkey = GetSkillHitSound (instance.m_Desc.m_SkillType); 
							(Singlton.getInstance ("NvSoundController") as NvSoundController).PlaySe(soundkey );
							if (instance.m_Desc.m_HitEfx > 0)
							{
								NvParticle hitEfx = (Singlton.getInstance("NvEfxController") as NvEfxController).CreateEfx(instance.m_Desc.m_HitEfx, NvGlobalFunc.GetResObj(m_CurSkill.m_SkillTargets[i].m_Targetobj), null, targetBattle.IsMirrorEfx(), offsetleng, instance.m_Desc.GetHitSpeed()[1]);
								if (hitEfx != null)
								{
									hurtovjm_CharaCter.AddParticle(hitEfx);
								}
							}
						}
						continue;
				}
				// Reached only for states other than -1, 0 and 1, or for state 0 with another
				// result string. Such targets get no HP update and no hurt record.
				Utility.DebugLog("Check it !!!!!!!!!!!!!  m_CurSkill.m_SkillTargets[i].m_HurtResult : "+m_CurSkill.m_SkillTargets[i].m_HurtResult+
				                 "  m_CurSkill.m_SkillTargets[i].m_Stateafterhurt:  "+m_CurSkill.m_SkillTargets[i].m_Stateafterhurt);

            }
        }
    }



    /// <summary>
    /// True when the attacker object is one of the skill's targets.
    /// </summary>
    public bool IsOtherContainSelf(SkillInstance skill)
    {
        foreach (HurtInstance ins in skill.m_SkillTargets)
        {
            if (ins.m_Targetobj == skill.m_Attacker)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsHurterAndAttacker(HurtInstance hurt)
    {
        if (hurt.m_Targetobj == hurt.m_Attacker)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps a skill type to a sound key. Types 1–8 give "se_magic0" plus the digit (type 3 gives
    /// "se_magic03"), and 0 gives "se_magic01". Type 9 uses the weapon: blunt, sharp or magic each
    /// have a key, and anything else falls back to se_blunt. Every other type returns an empty
    /// string.
    /// </summary>
    private string GetSkillHitSound(int m_SkillType)
    {
        string name = string.Empty;
        int currentweapontype =0;
        if (m_SkillType >= 1 && m_SkillType <= 8)
        {
            name = "se_magic0" + m_SkillType.ToString();
        }
        else if (m_SkillType == 0)//flag of attacking action
        {
            name = "se_magic01";
        }
        else if(m_SkillType==9)
        {
            if(m_Character.m_Weapons!=null&&m_Character.m_Weapons.Count>0)
            {
                // Only the first weapon in dictionary enumeration order is read when several are
                // equipped.
                foreach(Appearance app in m_Character.m_Weapons.Values)
                {
					Utility.DebugLog("====> app.m_WeaponType: "+app.m_WeaponType);
                    currentweapontype = app.m_WeaponType;
                    break;
                }
            }
            else if(m_Character.m_Appearance!=null)              
            {
                currentweapontype=m_Character.m_Appearance.m_WeaponType;
            }

            switch(currentweapontype)
            {
                case (int)WeaponType.BLUNTWEAPON:
                    name = "se_blunt";
                    break;
                case (int)WeaponType.SHARPWEAPON:
                    name = "se_sharp";
                    break;
                case (int)CharacterWeaponType.Magic:
                    name = "se_magic10";
                    break;
            }


            if (name == string.Empty)
            {
                name = "se_blunt";
            }
        }
        return name;
    }
    /// <summary>
    /// Picks the attack sound from the fighter's appearance type. Humanoid types have one key for
    /// skill type 0 and a "magic" key for every other type. Creature types use one key for all
    /// skill types. An unlisted type falls back to se_boy. If no appearance matches the character,
    /// appearance (500001, 1) is used instead.
    /// </summary>
    private string GetSkillActionSound(int m_SkillType)
    {
        NvAppearanceController appctr = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;

        Appearance app = appctr.GetAppearance(m_Character.m_CharId,m_Character.m_AppearanceId);

        if(app == null)
        {
            Utility.DebugLogWarning("Check it!! m_Character.m_CharId: "+m_Character.m_CharId+"   m_Character.m_AppearanceId: "+m_Character.m_AppearanceId);
            app = appctr.GetAppearance(500001,1);
        }

        string name = string.Empty;

        switch (app.m_CharaType)
        {
            case (int)AppearanceType.BOY:
            if (m_SkillType == 0)
            {
                name = "se_boy";
            }
            else
            {
                name = "se_boymagic";
            }
            break;
            case (int)AppearanceType.UNCLE:
            if (m_SkillType == 0)
            {
                name = "se_uncle";
            }
            else
            {
                name = "se_unclemagic";
            }
            break;
            case (int)AppearanceType.NINJIA:
            if (m_SkillType == 0)
            {
                name = "se_ninja";
            }
            else
            {
                name = "se_ninjamagic";
            }
            break;
            case (int)AppearanceType.LADYBOY:
            if (m_SkillType == 0)
            {
                name = "se_ladyboy";
            }
            else
            {
                name = "se_ladyboymagic";
            }
            break;
            case (int)AppearanceType.GIRL:
            if (m_SkillType == 0)
            {
                name = "se_girl";
            }
            else
            {
                name = "se_girlmagic";
            }
            break;
            case (int)AppearanceType.LADY:
            if (m_SkillType == 0)
            {
                name = "se_lady";
            }
            else
            {
                name = "se_ladymagic";
            }
            break;
            case (int)AppearanceType.KUNNOICHI:
            if (m_SkillType == 0)
            {
                name = "se_kunnoichi";
            }
            else
            {
                name = "se_kunnoichimagic";
            }
          
            break;
            case (int)AppearanceType.WOLF:
            name = "se_wolf";
            break;
            case (int)AppearanceType.SNAKE:
            name = "se_snake";
            break;
            case (int)AppearanceType.FROG:
            name = "se_frog";
            break;
            case (int)AppearanceType.ANT:
            name = "se_ant";
            break;
            case (int)AppearanceType.SAND:
            name = "se_sand";
            break;
            case (int)AppearanceType.FOX:
            name = "se_fox";
            break;
            case (int)AppearanceType.GHOSTFIRE:
            name = "se_ghostfire";
            break;
            case (int)AppearanceType.ZOMBIE:
            name = "se_zombie";
            break;
            case (int)AppearanceType.SKELETON:
            name = "se_skeleton";
            break;
            case (int)AppearanceType.STONE:
            name = "se_stone";
            break;
            case (int)AppearanceType.DEVIL:
            name = "se_devil";
            break;
            case (int)AppearanceType.GHOST:
            name = "se_ghost";
            break;
            case (int)AppearanceType.MONKEY:
            name = "se_monkey";
            break;
            case (int)AppearanceType.TREE:
            name = "se_tree";
            break;
            case (int)AppearanceType.MONST:
            name = "se_monst";
            break;
            case (int)AppearanceType.CHICK:
            name = "se_chick";
            break;
            default:
            name = "se_boy";
            break;
        }
        return name;
    }
    /// <summary>
    /// Takes the buff id and instance id that ProcessBuff packs into the BuffActionUp motion event,
    /// and marks that instance fully finished. It does not advance the action itself; the tags are
    /// read the next time TryToDoNextAction runs. An unknown buff id is ignored silently.
    /// </summary>
    public void OnBuffNameUp(int buffid, int insid)
    {
        Dictionary<int, BuffInstance> i = null;
        m_CurBuffEventMap.TryGetValue(buffid, out i);
        if (i != null)
        {
            BuffInstance ins = null;
            i.TryGetValue(insid, out ins);
            if (ins != null)
            {
                ins.m_FinishTagGroup.SetAllHurtOver();
                ins.m_FinishTagGroup.SetEfxBingGo();
                ins.m_FinishTagGroup.SetMoveOver();
            }
            else
            {
                Utility.DebugLogError("Check it!!! buff id" + buffid.ToString() + " insid:" + insid.ToString() + " doesn't in the buff map!");
            }
        }
    }

    public void OnBuffBeginAnimEnd()
    {

    }

    /// <summary>
    /// Hit frame of the attack animation. It applies the hit only when
    /// CheckItIsNeedShowHitImmediately allows.
    /// </summary>
    public void OnHit()
    {
        if (CheckItIsNeedShowHitImmediately() == false)
        {
            return;
        }
        DoHit();
    }
    /// <summary>
    /// End of the death animation. It reports the hurt over to the attacker, or only logs when no
    /// hurt is recorded.
    /// </summary>
    public void OnDeadEnd()
    {
		if (m_CurHurt == null || m_CurHurt.m_Targetobj==null) 
		{
			Utility.DebugLogWarning("Check it!!  OnDeadEnd() and m_CurHurt==null || m_CurHurt.m_Targetobj==null  ");
			return;
		}
        SetHurtOver();
    }
    /// <summary>
    /// Tells the attacker in m_CurHurt that this fighter's reaction is over. The current skill is
    /// told if it exists; otherwise every instance of the attacker's buffs in BF_ACTION is told.
    /// m_CurHurt must be set and its attacker must carry an NvPlayerBattle. It is cleared
    /// afterwards.
    /// </summary>
    public void SetHurtOver()
    {
		NvPlayerBattle mycurhurterbattle = m_CurHurt.m_Attacker.GetComponent<NvPlayerBattle>();
        if (mycurhurterbattle.m_CurSkill != null)
        {
            mycurhurterbattle.m_CurSkill.m_FinishTagGroup.SetHurtOver(this.gameObject);
        }
        else if (mycurhurterbattle.m_CurBuffEventMap.Count > 0)
        {
            foreach (Dictionary<int, BuffInstance> i in mycurhurterbattle.m_CurBuffEventMap.Values)
            {
                foreach (BuffInstance ins in i.Values)
                {
					if(ins.m_Buffstate==BuffState.BF_ACTION)
                    ins.m_FinishTagGroup.SetHurtOver(this.gameObject);
                }
            }
        }
        m_CurHurt = null;
    }
    /// <summary>
    /// Returns to idle first, so the idle loop can play, and then reports the hurt over. With no
    /// recorded hurt it only logs.
    /// </summary>
    public void OnHurtEnd()
    {
        if (m_HurterState == fightstate.hurt)
        {
            OnHurterIdle();
        }

		if(m_CurHurt==null|| m_CurHurt.m_Targetobj==null)
		{
			Utility.DebugLogError("Check it!!");
			return;
		}
        SetHurtOver();
    }
    /// <summary>
    /// Same as OnHurtEnd but without the null check, so m_CurHurt must already be set.
    /// </summary>
    public void OnHurtEndImm()
    {
        if (m_HurterState == fightstate.hurt)
        {
            OnHurterIdle();
        }
        SetHurtOver();
    }
    /// <summary>
    /// Central animation-end dispatcher. An ATTACK end in the fight phase starts the walk home, and
    /// any end in prepare starts the move. A HURT end while hurt calls OnHurtEnd, and a DEAD end
    /// while hurt calls OnDeadEnd. The attacker and hurter checks are independent, so one animation
    /// end can advance both.
    /// </summary>
    public void OnAnimEnd()
    {
        MotionType eM = (MotionType)m_Character.m_CurMotion.m_MotionType;
        if (m_AttackerState == fightstate.fight && eM == MotionType.ATTACK)
        {
            OnReturn();
        }
        else if (m_AttackerState == fightstate.prepare)
        {
            OnAttackMove();
        }
        if (m_HurterState == fightstate.hurt && eM == MotionType.HURT)
        {
            OnHurtEnd();
        }

        if (m_HurterState == fightstate.hurt && eM == MotionType.DEAD)
        {
            OnDeadEnd();
        }

    }

    /// <summary>
    /// Animation event that launches the go effect toward the first enemy target, or toward the
    /// first target of either side when none is an enemy. An effect with no description or one that
    /// finishes itself sets the efx tag at once. A created particle is registered on the finish
    /// group, and EfxFinish later reports its end.
    /// </summary>
    public void OnPlayGoEffect()
    {
        if (m_CurSkill != null)
        {
            if (m_CurSkill != null && m_CurSkill.m_Desc != null)
            {
                SkillDesc desc = m_CurSkill.m_Desc;
                GameObject hurtobj = null;
				
                if (m_CurSkill.m_SkillTargets.Count > 0)
                {
					List<HurtInstance> tempars = GetHurtInstanceNotContainsMyTeam(m_CurSkill.m_SkillTargets);
					HurtInstance _hurt = null;
					if(tempars.Count > 0)
					{
						_hurt = tempars[0];
					}
					else
					{
					_hurt = m_CurSkill.m_SkillTargets[0];
					}

                    if (_hurt != null)
                    {
                        hurtobj = NvGlobalFunc.GetResObj(_hurt.m_Targetobj);
                    }
                    else
                    {
						Utility.DebugLog ("check it");
                    }
                }
                float offsetlength = GetOffsetOfSkillEfx(m_CurSkill);
                NvEfxController ctr = Singlton.getInstance("NvEfxController") as NvEfxController;
                EfxDesc tempdesc = ctr.GetEfxDesc(desc.m_GoEfx);

                if (tempdesc == null)
                {
                    m_CurSkill.m_FinishTagGroup.SetEfxBingGo();
                }
                else if (tempdesc != null && tempdesc.IsFinishMySelf() == true)
                {
                    m_CurSkill.m_FinishTagGroup.SetEfxBingGo();
                }
                NvParticle particle = null;
                // Mirroring here uses GetIsMirroEfx, which also mirrors box 0, while IsMirrorEfx
                // does not.
                particle = m_EfxCtr.CreateEfx(desc.m_GoEfx, NvGlobalFunc.GetResObj(this.gameObject), hurtobj, GetIsMirroEfx(), offsetlength, desc.GetGoSpeed()[1]);
                if (particle != null)
                {
                    m_Character.AddParticle(particle);
                    m_CurSkill.m_FinishTagGroup.AddListenEfx(particle);
                }
            }
            else
            {
                Utility.DebugLog("check it");
            }
        }
    }


    /// <summary>
    /// True for box ≤ 0. IsMirrorEfx is true only for box &lt; 0, so the two differ at box 0.
    /// </summary>
    public bool GetIsMirroEfx()
    {
        if (m_BoxIndex > 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Particle-end callback. It goes to the current skill and to every buff instance, so whichever
    /// finish group listens for this particle can mark it done. Each inner map is copied to a list
    /// first, so the calls out are not made while enumerating the dictionary itself.
    /// </summary>
    public void EfxFinish(NvParticle particle)
    {
        if (m_CurSkill != null)
        {
            m_CurSkill.m_FinishTagGroup.SetListenEfx(particle);
        }

        foreach (Dictionary<int, BuffInstance> _ins in m_CurBuffEventMap.Values)
        {
            List<BuffInstance> l = new List<BuffInstance>();
            foreach (BuffInstance ins in _ins.Values)
            {
                l.Add(ins);
            }
            foreach (BuffInstance ins in l)
            {
                ins.m_FinishTagGroup.SetListenEfx(particle);
            }

        }
    }

    /// <summary>
    /// Null when either the buff id or the instance id is unknown.
    /// </summary>
    public BuffInstance FindBuffIns(int buffid, int insid)
    {
        Dictionary<int, BuffInstance> i = null;
        m_CurBuffEventMap.TryGetValue(buffid, out i);
        BuffInstance ins = null;
        if (i != null)
        {
            i.TryGetValue(insid, out ins);
        }
        return ins;
    }

    /// <summary>
    /// Handles a buff event according to the instance's state. BF_BEFORE registers it and shows its
    /// icon. BF_OVER removes it unless another instance of that id is still acting or waiting, then
    /// tries to advance. BF_ACTION registers it, marks efx and move done, applies its result to
    /// every target, shows visuals only when it is maxweightbuff, and sets BF_WAIT before trying to
    /// advance.
    /// </summary>
    public void ProcessBuff(int buffins, BuffInstance Ins, BuffInstance maxweightbuff = null)
    {
        float offsetlength = GetOffsetOfBuffEfx(Ins);


        if (Ins.m_Buffstate == BuffState.BF_BEFORE)
        {
            Utility.DebugLogError("Add Buff: " + Ins.m_Desc.m_BuffId + " " + buffins);
            if (!m_CurBuffEventMap.ContainsKey(Ins.m_Desc.m_BuffId))
            {
                m_CurBuffEventMap[Ins.m_Desc.m_BuffId] = new Dictionary<int, BuffInstance>();
            }
            m_CurBuffEventMap[Ins.m_Desc.m_BuffId][buffins] = Ins;
            m_CurBuffMap[Ins.m_Desc.m_BuffId] = Ins;
            //增加Buff的显示
            NotifyBuffUpdateLisner(true, Ins, buffins);
        }
        else if (Ins.m_Buffstate == BuffState.BF_OVER)
        {
            Utility.DebugLogError("Over Buff: " + Ins.m_Desc.m_BuffId + " " + buffins);
            bool alreadyOver = false;
            // The id must already be in m_CurBuffEventMap here, or the indexer throws
            // KeyNotFoundException. ProcessBuffMapOnOver keeps ids for this reason.
            foreach (BuffInstance Tempins in m_CurBuffEventMap[Ins.m_Desc.m_BuffId].Values)
            {
                if (Tempins.m_Buffstate == BuffState.BF_ACTION || Tempins.m_Buffstate == BuffState.BF_WAIT)
                {
                    alreadyOver = true;
                    break;
                }
            }
            if (alreadyOver == false)
            {
                DeleteBuffFromBuffMap(Ins, buffins);
            }
            TryToDoNextAction();
        }
        else if (Ins.m_Buffstate == BuffState.BF_ACTION)
        {
            if (Ins.m_myHurt.m_Stateafterhurt == -1)
            {
                UnityEngine.Debug.LogError("===>>>>hurtstatus: -1");
            }
            Utility.DebugLogError("Action Buff: " + Ins.m_Desc.m_BuffId + " " + buffins);
            if (!m_CurBuffEventMap.ContainsKey(Ins.m_Desc.m_BuffId))
            {
                m_CurBuffEventMap[Ins.m_Desc.m_BuffId] = new Dictionary<int, BuffInstance>();
            }
            m_CurBuffEventMap[Ins.m_Desc.m_BuffId][buffins] = Ins;
            m_CurBuffEventMap[Ins.m_Desc.m_BuffId][buffins].m_FinishTagGroup.SetEfxBingGo();
            m_CurBuffEventMap[Ins.m_Desc.m_BuffId][buffins].m_FinishTagGroup.SetMoveOver();
            NvEfxController efxctr = Singlton.getInstance("NvEfxController") as NvEfxController;
            NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
            if (maxweightbuff == Ins)
            {		//only allow one buff to be shown    maxweightbuff

                soundCtr.PlaySe("se_blunt", false);
                NvParticle bufpar = efxctr.CreateEfx(Ins.m_Desc.m_ActionEfx, NvGlobalFunc.GetResObj(this.gameObject), null, false, offsetlength, 1);
                if (bufpar != null)
                {
                    m_Character.AddParticle(bufpar);
                    m_CurBuffEventMap[Ins.m_Desc.m_BuffId][buffins].m_FinishTagGroup.AddListenEfx(bufpar);
                }
                // The buff-end motion event is timed 0.2 s before the current motion ends,
                // treating the motion as at least 0.5 s long. Example: 1.2 s fires at 1000 ms,
                // while 0.3 s is raised to 0.5 s and fires at 300 ms.
                float moveintervaltime = m_Character.GetCurMotionLength();
				moveintervaltime= Mathf.Max(0.5f,moveintervaltime);
                NvMotionListener motionevt = this.gameObject.GetComponent<NvMotionListener>();
                if (motionevt != null)
                {
                    int[] param = new int[2];
                    param[0] = Ins.m_Desc.m_BuffId;
                    param[1] = buffins;
                    MotionEvent ts = new MotionEvent((int)((moveintervaltime - 0.2f) * 1000), (int)MotionEvtType.BuffActionUp, 0, 1, param);
                    motionevt.AddMotionEvent(ts);
                    TellActorsBuffUp(Ins,string.Empty,"shengxiao");
                }

            }
            // Every target gets a hurt record, a report and an HP update, but the effect, hit
            // reaction and text appear only for the heaviest buff. The hurt record lets the
            // target's SetHurtOver report back to this fighter's buff instances when no skill is
            // current.
            if (Ins.m_BuffTargets != null && Ins.m_BuffTargets.Count > 0)
            {
                //自分だけ集中線で もっとも高いバフだけ
                foreach (HurtInstance hurt in Ins.m_BuffTargets)
                {
                    NvCharacterView Mangaer = hurt.m_Targetobj.GetComponent<NvCharacterView>();
                    NvPlayerBattle enemybattle= hurt.m_Targetobj.GetComponent<NvPlayerBattle>();
                    enemybattle.SetHurt(hurt);

                    if (Ins == maxweightbuff)
                    {
                        NvParticle bufpar2 = efxctr.CreateEfx(Ins.m_Desc.m_ActionEfx, NvGlobalFunc.GetResObj(hurt.m_Targetobj), null, false, offsetlength, Ins.m_Desc.GetActionSpeed());
                        if (bufpar2 != null)
                        {
                            //弾く
                            Mangaer.AddParticle(bufpar2);
                        }
                        Mangaer.BBattackBegin(hurt);
                        TellActorsBuffUp(Ins,string.Empty,"shengxiao");
                    }
                    // Results are matched with Contains here, so any result string containing hit,
                    // critical or dodge counts.
                    if (hurt.m_Stateafterhurt == 0 &&
                        (hurt.m_HurtResult.Contains("hit") || hurt.m_HurtResult.Contains("critical") || hurt.m_HurtResult.Contains("dodge")))
                    {
                        enemybattle.m_IsNeedResurgence = false;
                        m_FightController.TellHurt(hurt);
                    }
				else if (hurt.m_Stateafterhurt == -1 || hurt.m_Stateafterhurt == 1)
                    {	
                        Utility.DebugLogError("TellDead");
						enemybattle.m_IsNeedResurgence = hurt.m_Stateafterhurt == 1 ? true : false;
                        Ins.m_FinishTagGroup.SetWaitToFinishTime(1);
                        m_FightController.TellDead(hurt);
                    }
                    else
                    {
                        Utility.DebugLogError ("hurt.m_Stateafterhurt:  " + hurt.m_Stateafterhurt+"  hurt.m_HurtResult: "+hurt.m_HurtResult);
                    }


                    Mangaer.OnHpMpUpdata(hurt);

                }
            }
            // IsAllBuffProcessed accepts only BF_WAIT, so this must be set before
            // TryToDoNextAction runs.
            Ins.m_Buffstate = BuffState.BF_WAIT;
            TryToDoNextAction();
        }
    }
    /// <summary>
    /// Uses integer division. For example, char id 12345 gives job 12 and skill 120000.
    /// </summary>
    public int GetDefaultSkillIdByJob()
    {
        int job = m_Character.m_CharId / 1000;
		return job*10000;
    }
    public void AddSkillCameraEfxHandle(NvCamerEfxHandle.CameraEfxHandleType type, NvCamerEfxHandle handle)
    {
        m_CameraEfxHandle.AddHandle(type, handle);
    }

    /// <summary>
    /// Installs a new current skill. An unknown id falls back to the job default, then to the fixed
    /// id 5100010. If every lookup fails, m_CurSkill keeps its previous value, and that value is
    /// returned.
    /// </summary>
    public SkillInstance AddSkills(HurtInstance myhurt, int skillid, List<HurtInstance> targetobjs, bool isCritical = false)
    {
        SkillDesc desc = NvGlobalFunc.GetSkillController().GetSkillById(skillid);
        if (desc == null)
        {
            desc = NvGlobalFunc.GetSkillController().GetSkillById(GetDefaultSkillIdByJob());
        }
        if (desc == null)
        {
            desc = NvGlobalFunc.GetSkillController().GetSkillById(5100010);		//default skill
        }
	SkillInstance instance2 = new SkillInstance(this.gameObject, desc, SkillState.SS_BEFORE, myhurt, isCritical, targetobjs);
	if( desc!=null&&instance2!=null)
	{
		m_CurSkill = instance2;
	}
	else
	{
	    Utility.DebugLogError(" Check it !!!    AddSkills  desc!=null && Instance != null:  skillid: "+skillid);
	}
        return m_CurSkill;
    }

    /// <summary>
    /// True only when both the buff side and the skill side are finished.
    /// </summary>
    private bool IsNeedToDoNextAction()
    {
        bool isbuffallover = IsAllBuffProcessed();
        bool isdoskillover = IsAllSkillProcessed();

        if (isbuffallover && isdoskillover)
        {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Having no current skill counts as finished.
    /// </summary>
    private bool IsAllSkillProcessed()
    {
        if (m_CurSkill != null)
        {
            if (m_CurSkill.m_FinishTagGroup.IsAllFinish() == false)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Every registered instance must be in BF_WAIT with all tags finished. Empty maps count as
    /// finished, which is why clearing them in ProcessBuffMapOnOver or DoNextActionImmd lets the
    /// next action go ahead.
    /// </summary>
    private bool IsAllBuffProcessed()
    {
        foreach (Dictionary<int, BuffInstance> buff in m_CurBuffEventMap.Values)
        {
            foreach (BuffInstance ins in buff.Values)
            {
				if(ins.m_Buffstate != BuffState.BF_WAIT)
					return false;
                if (ins.m_FinishTagGroup.IsAllFinish() == false)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Called after hits, buff steps and forced ends, and acts only the first time everything is
    /// finished. It drops the skill, empties the buff instances while keeping their ids, sets the
    /// guard, tells the fight controller, and runs the Over camera handlers.
    /// </summary>
    public void TryToDoNextAction()
    {
		Utility.DebugLogWarning ("!!!========> TryToDoNextAction   m_IsAlreadyDoNextAction: "+m_IsAlreadyDoNextAction);
        if (m_IsAlreadyDoNextAction == false && IsNeedToDoNextAction())
        {
            if (m_CurSkill != null)
            {
                PopSkillInstance();
            }
            ProcessBuffMapOnOver();
            m_IsAlreadyDoNextAction = true;
            m_FightController.OnOverOneAttack();
            m_CameraEfxHandle.DoHandler(NvCamerEfxHandle.CameraEfxHandleType.Over);
        }
    }

    /// <summary>
    /// Empties instances but keeps each per-id dictionary, so a later BF_OVER can still index by
    /// id.
    /// </summary>
    private void ProcessBuffMapOnOver()
    {
        foreach (Dictionary<int, BuffInstance> Ins in m_CurBuffEventMap.Values)
        {
            Ins.Clear();
        }
    }

    public delegate void waitforfun();
    /// <summary>
    /// Calls handle after timewait seconds of scaled game time, through a coroutine on this
    /// component. Disabling or destroying the GameObject first stops the coroutine, and handle is
    /// not called.
    /// </summary>
    public void WaitForNextAction(float timewait, waitforfun handle)
    {
        StartCoroutine(DoWait(timewait, handle));
    }
    IEnumerator DoWait(float timewait, waitforfun handle)
    {
        yield return new WaitForSeconds(timewait);
        handle();
    }


    public void PopSkillInstance()
    {
        Utility.DebugLogWarning("PopSkillInstance");
        m_CurSkill = null;
    }

    /// <summary>
    /// Plays the go motion at element 0 of GetGoSpeed and then the attack sound. The skill name
    /// text is set only when the object has an NvCharacterModule.
    /// </summary>
    public void DoSkillInstance(SkillInstance instance)
    {
        SkillDesc desc = instance.m_Desc;
        m_Character.PlayMotion(desc.m_GoMotion, WrapMode.Once, desc.GetGoSpeed()[0]);
        NvCharacterModule battle = this.gameObject.GetComponent<NvCharacterModule>();
        NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
        string name = GetSkillActionSound(desc.m_SkillType);
        soundCtr.PlaySe(name);
        if (battle != null)
        {
            m_Character.SetSkillNameText(desc.m_SkillName);
        }
    }


    //////-----------------> Output Call Back Begin <-----------------
    public int GetBoxIndex()
    {
        return m_BoxIndex;
    }
    /// <summary>
    /// Prefers the first enemy target. Failing that, it takes the first target in a different box
    /// from this one, then the first target overall. Returns null for an empty list.
    /// </summary>
    public HurtInstance GetOneHurtObj(List<HurtInstance> hurtlist)
    {
        if (hurtlist.Count > 0)
        {
            List<HurtInstance> tempbuff = GetHurtInstanceNotContainsMyTeam(hurtlist);
            if (tempbuff.Count > 0)
            {
                return tempbuff[0];
            }
            else
            {
                foreach (var hurtlistTemp in hurtlist)
                {
                    NvPlayerBattle hurttarget = hurtlistTemp.m_Targetobj.GetComponent<NvPlayerBattle>();
                    if (hurttarget && hurttarget.GetBoxIndex() != this.GetBoxIndex())
                    {
                        return hurtlistTemp;
                    }
                }
				return hurtlist[0];
            }

        }
        return null;
    }

    /// <summary>
    /// For box effects (type 2) only. It maps the chosen target to a box index to move to, and 0
    /// means none. Move type 1 uses the target's column: magnitude 1, 2 or 3 gives 2, 5 or 8 with
    /// the column's sign. Type 0 uses the row: 1, 2, 3 give 4, 5, 6, so row -2 gives -5. Type 2
    /// returns the target's own box. Any other magnitude gives 0.
    /// </summary>
    public int GetOneBoxMoveIndex(int efxid)
    {
        SkillInstance instance = m_CurSkill;
        EfxDesc desc = m_EfxCtr.GetEfxDesc(efxid);
        if (desc.m_EfxType != 2)
        {
			Utility.DebugLogError("===>desc.m_EfxType: "+desc.m_EfxType);
            return 0;
        }
        if (instance.m_SkillTargets.Count <= 0)
        {
            Utility.DebugLogError("Check it! instance.m_SkillTargets.Count<=0");
            return 0;
        }
        HurtInstance hurtins = GetOneHurtObj(instance.m_SkillTargets);
        if (hurtins == null)
        {
			Utility.DebugLogError("hurtins==null");
            return 0;
        }
        if (desc.m_OneBoxMoveType == 1)
        {
            NvPlayerBattle hurtplayer = hurtins.m_Targetobj.GetComponent<NvPlayerBattle>();
            int myrowindex = m_BattleBoxCtr.GetColumnIndex(hurtplayer.m_BoxIndex);
            int utilcount = System.Math.Abs(myrowindex);
            if (utilcount == 1)
            {
                return 2 * (myrowindex > 0 ? 1 : -1);
            }
            else if (utilcount == 2)
            {
                return 5 * (myrowindex > 0 ? 1 : -1);
            }
            else if (utilcount == 3)
            {
                return 8 * (myrowindex > 0 ? 1 : -1);
            }
        }
        else if (desc.m_OneBoxMoveType == 2)
        {
            NvPlayerBattle hurtplayer = hurtins.m_Targetobj.GetComponent<NvPlayerBattle>();
            return hurtplayer.m_BoxIndex;
        }
        else if (desc.m_OneBoxMoveType == 0)
        {
            NvPlayerBattle hurtplayer = hurtins.m_Targetobj.GetComponent<NvPlayerBattle>();
            int myrowindex = m_BattleBoxCtr.GetRowIndex(hurtplayer.m_BoxIndex);
            int utilcount = System.Math.Abs(myrowindex);
            if (utilcount == 1)
            {
                return 4 * (myrowindex > 0 ? 1 : -1);
            }
            else if (utilcount == 2)
            {
                return 5 * (myrowindex > 0 ? 1 : -1);
            }
            else if (utilcount == 3)
            {
                return 6 * (myrowindex > 0 ? 1 : -1);
            }
        }
        return 0;
    }

    /// <summary>
    /// Half the largest bound depth (z) among the attacker and all skill targets. Example: attacker
    /// 2 with targets 3 and 1.5 gives 3 / 2 = 1.5.
    /// </summary>
    public float GetOffsetOfSkillEfx(SkillInstance skill)
    {
        float size = 0;
        Vector3 tempsize = m_Character.GetBoundSizes();
        
        size = tempsize.z;
        if (skill.m_SkillTargets != null)
        {
            foreach (HurtInstance ins in skill.m_SkillTargets)
            {
                NvCharacterView viewtemp = ins.m_Targetobj.GetComponent<NvCharacterView>();
                tempsize = viewtemp.GetBoundSizes();
                if (size < tempsize.z)
                {
                    size = tempsize.z;
                }
            }
        }
        float ret = size / 2.0f;
        return ret;
    }
    /// <summary>
    /// Same rule as GetOffsetOfSkillEfx, taken over the buff's targets instead of a skill's.
    /// </summary>
    public float GetOffsetOfBuffEfx(BuffInstance buffs)
    {
        float size = 0;
        Vector3 tempsize = m_Character.GetBoundSizes();
        size = tempsize.z;
        if (buffs.m_BuffTargets != null)
        {

            foreach (HurtInstance ins in buffs.m_BuffTargets)
            {
                NvCharacterView viewtemp = ins.m_Targetobj.GetComponent<NvCharacterView>();
                tempsize = viewtemp.GetBoundSizes();
                if (size < tempsize.z)
                {
                    size = tempsize.z;
                }
            }
        }
        float ret = size / 2.0f;
        return ret;
    }
    /// <summary>
    /// Target objects of the current skill, in order. Empty when there is no skill.
    /// </summary>
    public List<GameObject> GetTargets()
    {
        List<GameObject> lst = new List<GameObject>();
        if (m_CurSkill != null && m_CurSkill.m_SkillTargets.Count > 0)
        {
            foreach (HurtInstance his in m_CurSkill.m_SkillTargets)
            {
                lst.Add(his.m_Targetobj);
            }
        }
        return lst;
    }

    /// <summary>
    /// The same test TryToDoNextAction uses, without acting on it or checking
    /// m_IsAlreadyDoNextAction.
    /// </summary>
    public bool IsOverOneAction()
    {
        return IsNeedToDoNextAction();
    }
    /// <summary>
    /// Replaces the slot and resets its success flag to false. skillindex must be 0..2, or the
    /// array access throws.
    /// </summary>
    public void SetSkillForSkillQueue(int skillindex,string str)
    {
        m_SkillQueue[skillindex] = new SkillQueueItem(str, false);

    }
    /// <summary>
    /// index must be 0..2. It becomes the current slot and stores whether the skill succeeded.
    /// </summary>
    public void SetCurSkillForSkillQueue(int index, bool Issucces)
    {
        m_CurSkillIndex = index;
        m_SkillQueue[m_CurSkillIndex].m_IsUseSkillSucess = Issucces;
    }
    public SkillQueueItem[] GetAllSkillItem()
    {
        return m_SkillQueue;
    }
    public int GetCurSkillIndex()
    {
        return m_CurSkillIndex;
    }
    /// <summary>
    /// True only for a negative box, the side whose effects are drawn mirrored.
    /// </summary>
    public bool IsMirrorEfx()
    {
        if (m_BoxIndex < 0)
        {
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {

    }

    //////-----------------> Output Call Back End <-----------------
}
