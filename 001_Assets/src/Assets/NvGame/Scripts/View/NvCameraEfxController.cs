/*
 * Runs temporary battle camera effects: a scene colour flash or a speed-line overlay, plus hiding
 * each visible fighter outside a chosen set of players. Each SetCameraEfx overload resets whatever
 * effect is running, starts the visual, marks the controller active and hides players. The skill
 * and particle overloads also register a callback handle that ends the effect when the skill is
 * over or hits, or when the particle ends. TimeOver effects are ended from Update by counting
 * elapsed time. Hidden characters are recorded by id so the reset can show them again;
 * NvCameraShock and BattleRound are small data holders.
 */
using UnityEngine;
using System.Collections.Generic;
public class NvCameraEfxController : MonoBehaviour
{
    //-------------请不要 把和特效无关的东西加进来-------9.12-----------



    private NvCameraEfx m_CurCameraEfx = null;
    /// <summary>
    /// Scene colour changer taken from the singleton registry in Awake; used to flash the colour
    /// and to revert it on reset.
    /// </summary>
    private NvSceneChangeColor mColorChange = null;
    /// <summary>
    /// Set by every SetCameraEfx overload and cleared by ResetCameraEfx; this is what IsInCameraEfx
    /// reports.
    /// </summary>
    private bool m_IsInCameEfx = false;
    /// <summary>
    /// Seconds since the current effect started; it only advances for TimeOver effects.
    /// </summary>
    private float m_PassTime = 0.0f;
    /// <summary>
    /// Key and value are both the character id, so the dictionary acts as a set and a character
    /// hidden twice is stored once; ResetPlayerHiddingCameraEfx drains it.
    /// </summary>
    private Dictionary<int,int> m_HitCharactersInEfx = new Dictionary<int,int>();
	void Awake()
    {
        // Fetched in Awake so it is ready before any SetCameraEfx call uses it.
        mColorChange = Singlton.getInstance("NvSceneChangeColor") as NvSceneChangeColor;

	}
	
	void Start () {
        
	}


    public NvSpeedLineController GetSpeedLine()
    {        
        // Searches the scene on every call, so it returns null when no speed-line controller
        // exists; callers that play speed lines call it several times.
        return FindObjectOfType(typeof(NvSpeedLineController)) as NvSpeedLineController;
    }

    //-------------------镜头效果-------
    public  bool IsInCameraEfx()
    {
        return m_IsInCameEfx;
    }
    /// <summary>
    /// 历程斩 不能传入多个效果
    /// </summary>
    /// <param name="skillins"></param>
    public void SetCameraEfx(SkillInstance skillins)
    {
        // Ending the previous effect first shows the players it hid again, so sets of hidden
        // players from back-to-back effects do not pile up.
        ResetCameraEfxAndVisablePlayer();


        m_CurCameraEfx = skillins.m_Desc.m_CameraEfx;
        // Only these two types produce a visual; any other type still marks the controller active
        // and hides players.
        if (m_CurCameraEfx.m_CamerEfxType == (int)CamerEfxType.ChangeSceneObjectColor)
        {
            mColorChange.Play(NvSceneChangeColor.E_TYPE.E_ONCE, skillins.m_Desc.m_CameraEfx.m_Color.ToColor(), 0.2f);
        }
        else if (m_CurCameraEfx.m_CamerEfxType == (int)CamerEfxType.KeepOutSceneObject)
        {
            GetSpeedLine().SetColor(m_CurCameraEfx.m_Color.ToColor());
            // Line speed changes only when both vectors are given; otherwise the speed line keeps
            // whatever speed it already has.
            if (m_CurCameraEfx.m_MoveDistance != null && m_CurCameraEfx.m_MoveSpeed != null)
            {
                GetSpeedLine().SetLineSpeed(m_CurCameraEfx.m_MoveDistance.ToVector3(), m_CurCameraEfx.m_MoveSpeed.ToVector3());
            }
            GetSpeedLine().Play();
        }
        m_IsInCameEfx = true;

        // Restarts the TimeOver countdown for the new effect.
        m_PassTime = 0.0f;

        

        //--------------特效-玩家关系--------------
        Dictionary<GameObject, GameObject> VisablePlayers = new Dictionary<GameObject, GameObject>();
        // The empty dictionary created just above is replaced by the computed set.
        VisablePlayers = GetVisablePlayers(skillins.m_Attacker, skillins.m_Desc.m_CameraEfx);
        SetPlayerVisableForCameraEfx(VisablePlayers);

        ///-------------产出Handle---------
        NvPlayerBattle attackerbattle = skillins.m_Attacker.GetComponent<NvPlayerBattle>();
        // The end type picks which attacker event resets the effect. SkillOver ends it when the
        // skill is over, SkillHit when it hits; TimeOver registers no handle and is ended by
        // UpdateCameraEfx.
        if (m_CurCameraEfx.m_CameraEfxOverType == (int) CameraEfxOverType.SkillOver)
        {
            NvCamerEfxHandle handle
                = new NvCamerEfxHandle( true
                                        , new NvCamerEfxHandle.CameraEfxHandle(ResetCameraEfxAndVisablePlayer)
                                        , NvCamerEfxHandle.CameraEfxHandleType.Over);
            // The handle is stored on the attacker's NvPlayerBattle, and when it fires it calls
            // ResetCameraEfxAndVisablePlayer.
            attackerbattle.m_CameraEfxHandle.AddHandle(NvCamerEfxHandle.CameraEfxHandleType.Over, handle);
        }
        else if ( m_CurCameraEfx.m_CameraEfxOverType == (int) CameraEfxOverType.SkillHit )
        {
            NvCamerEfxHandle lengqueEndHandle
                = new NvCamerEfxHandle(true, new NvCamerEfxHandle.CameraEfxHandle(ResetCameraEfxAndVisablePlayer),
                                       NvCamerEfxHandle.CameraEfxHandleType.Hit);
            attackerbattle.m_CameraEfxHandle.AddHandle(lengqueEndHandle.m_CameraEfxHandleType, lengqueEndHandle);
        }

    }

    /// 该函数不需要 设置 特效持续结束时间
    public void SetCameraEfx(NvCameraEfx efx, Dictionary<GameObject,GameObject> Visableplayers)
    {
        // Only effects with no owner-based visibility and no end trigger are accepted, because
        // this overload has no owner to compute visibility from and registers no end handle.
        if ( efx.m_PlayerVisableType != (int) PlayerVisableType.None ||
             efx.m_CameraEfxOverType != (int) CameraEfxOverType.None)
        {
            Utility.DebugLogError("Check it!!");
            return;
        }

        // Same reset-before-start order as the skill overload, so players hidden by the previous
        // effect are shown before the caller's set is applied.
        ResetCameraEfxAndVisablePlayer();
        m_CurCameraEfx = efx;
        if (m_CurCameraEfx.m_CamerEfxType == (int)CamerEfxType.ChangeSceneObjectColor)
        {
            mColorChange.Play(NvSceneChangeColor.E_TYPE.E_ONCE, m_CurCameraEfx.m_Color.ToColor(), 0.2f);
        }
        else if (m_CurCameraEfx.m_CamerEfxType == (int)CamerEfxType.KeepOutSceneObject)
        {
            GetSpeedLine().SetColor(m_CurCameraEfx.m_Color.ToColor());
            if (m_CurCameraEfx.m_MoveDistance != null && m_CurCameraEfx.m_MoveSpeed != null)
            {
                GetSpeedLine().SetLineSpeed(m_CurCameraEfx.m_MoveDistance.ToVector3(), m_CurCameraEfx.m_MoveSpeed.ToVector3());
            }
            GetSpeedLine().Play();
        }
        m_IsInCameEfx = true;
        ///------------特效-玩家关系--------------
        SetPlayerVisableForCameraEfx(Visableplayers);
    }


    //--------CameraEfxController.SetCameraEfx---Particle特效控制的粒子播放--------
    public void SetCameraEfx(NvParticle efx)
    {
        // Without an active fight controller the call returns before resetting anything, so a
        // running effect stays as it is.
        NvFightController fc = NvGlobalFunc.GetFightController();
        if (fc == null)
        {
            return;
        }
        ResetCameraEfxAndVisablePlayer();
        m_CurCameraEfx = efx.m_desc.m_CameEfx;
        if (m_CurCameraEfx.m_CamerEfxType == (int)CamerEfxType.ChangeSceneObjectColor)
        {
            mColorChange.Play(NvSceneChangeColor.E_TYPE.E_ONCE, m_CurCameraEfx.m_Color.ToColor(),  0.2f);
        }
        else if (m_CurCameraEfx.m_CamerEfxType == (int)CamerEfxType.KeepOutSceneObject)
        {
            GetSpeedLine().SetColor(m_CurCameraEfx.m_Color.ToColor());
            if (m_CurCameraEfx.m_MoveDistance != null && m_CurCameraEfx.m_MoveSpeed != null)
            {
                GetSpeedLine().SetLineSpeed(m_CurCameraEfx.m_MoveDistance.ToVector3(), m_CurCameraEfx.m_MoveSpeed.ToVector3());
            }
            GetSpeedLine().Play();
        }
        m_IsInCameEfx = true;
        Dictionary<GameObject, GameObject> VisablePlayers = new Dictionary<GameObject, GameObject>();
        // A null owner is only logged; visibility is still computed with it.
        if ( efx.m_Owner == null)
        {
            Utility.DebugLogError("===> check it efx.m_Owner==null");
        }
        Utility.DebugLog("============>efx.m_desc.m_CameEfx.m_PlayerVisableType:  " + efx.m_desc.m_CameEfx.m_PlayerVisableType);
        // The owner of the particle plays the role the attacker plays in the skill overload.
        VisablePlayers = GetVisablePlayers(efx.m_Owner, efx.m_desc.m_CameEfx);
        SetPlayerVisableForCameraEfx(VisablePlayers);

        ///---------
        NvParticleListener particlelistener = efx.m_Obj.GetComponent<NvParticleListener>();
        NvCamerEfxHandle handle
               = new NvCamerEfxHandle(true, new NvCamerEfxHandle.CameraEfxHandle(ResetCameraEfxAndVisablePlayer),
                                      NvCamerEfxHandle.CameraEfxHandleType.Over);
        // The handle is always of type Over on the particle's listener, so the effect ends with
        // the particle whatever m_CameraEfxOverType says.
        particlelistener.m_CameraEfxHandle.AddHandle(handle.m_CameraEfxHandleType, handle);
    }

    //---------重置 玩家的半透明设置---------
    public void ResetPlayerHiddingCameraEfx()
    {
        // Characters are looked up by id, so one removed from the scene since it was hidden
        // returns null and is skipped.
        NvCharacterController charactercontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;

        foreach (int charaterid in m_HitCharactersInEfx.Values)
        {
            NvCharacterView charactendog = charactercontroller.GetCharacterView(charaterid);
            if (charactendog != null)
            {
                charactendog.SetVisable(true);
            }
        }
        
        // Cleared after showing them again, so the next effect starts with an empty record.
        m_HitCharactersInEfx.Clear();
    }

    //-----------------重置--效果--玩家可见性 -----------

    public void ResetCameraEfx()
    {
        // When no speed line exists the method logs and returns before reverting the colour or
        // clearing the active flag, the effect and the timer.
        NvSpeedLineController speeedlinecontroller = GetSpeedLine();
        if (speeedlinecontroller == null)
        {
            Utility.DebugLogError("NvSpeedLineController == null");
            return;
        }
        speeedlinecontroller.Stop();
        // Reverts over 0.2 seconds, the same time the colour flash is played with.
        mColorChange.Revert(0.2f,false);
        m_IsInCameEfx = false;
        m_CurCameraEfx = null;
        m_PassTime = 0.0f;
    }

    public  void ResetCameraEfxAndVisablePlayer()
    {
        // Visual effects are stopped first, then the hidden players are shown again.
        ResetCameraEfx();
        ResetPlayerHiddingCameraEfx();
    }

    /// <summary>
    /// 根据类型 设置相应相机效果下玩家可见性信息
    /// </summary>
    /// <param name="m_Owner"></param>
    /// <param name="m_CameEfx"></param>
    /// <returns></returns>
    private Dictionary<GameObject, GameObject> GetVisablePlayers(GameObject m_Owner, NvCameraEfx m_CameEfx)
    {
        // Outside a fight the set is empty.
        NvFightController fc = NvGlobalFunc.GetFightController();
        if (fc == null)
        {
            Dictionary<GameObject, GameObject> vismaperro = new Dictionary<GameObject, GameObject>();
            return vismaperro;
        }
        Dictionary<GameObject, GameObject> vismap = new Dictionary<GameObject, GameObject>();

        // Owner keeps only the owner; OwnerTeam keeps the owner's whole team; HunterTeam keeps the
        // team of the first target; OwnerAndHuntTargets keeps the owner and each target. Any other
        // value returns an empty set, and then every visible fighter gets hidden. For example,
        // with three fighters on each side and type Owner, five are hidden.
        switch (m_CameEfx.m_PlayerVisableType)
        {
            case (int) PlayerVisableType.Owner:
            {
                vismap[m_Owner] = m_Owner;
            } break;

            case (int) PlayerVisableType.OwnerTeam:
            {
                // A team id of 0 is only logged; it matches neither team constant, so no members
                // are added.
                int teamid = fc.GetTeam(m_Owner);      //MayBE  the self is Null
                if (teamid == 0)
                {
                    Utility.DebugLogError("Check it !!  teamid ==0 ");
                }
                Dictionary<int, GameObject> teamcharas = null;
                // TEAM_ONE maps to m_MyTeam and TEAM_TWO to m_OtherTeam.
                if (teamid == (int)FightConstant.TEAM_ONE)
                {
                    teamcharas = fc.m_MyTeam;
                }
                else if (teamid == (int)FightConstant.TEAM_TWO)
                {
                    teamcharas = fc.m_OtherTeam;
                }
                if (teamcharas == null)
                {
                    Utility.DebugLogError("Check it! Vismap == null");
                }

                if (teamcharas != null)
                foreach (GameObject member in teamcharas.Values)
                {
                    vismap[member] = member;
                } 
            }

            break;

            case (int) PlayerVisableType.HunterTeam:
            {
                ///---------Player Target-------
                List<GameObject> targetlist =  GetTargets(m_Owner);
                // Only the first target decides the team; with no targets the set stays empty.
                if (targetlist.Count >0)
                {
                    int teamid = fc.GetTeam(targetlist[0]);
                    if (teamid == 0)
                    {
                        Utility.DebugLogError("Check it !!  teamid ==0 ");
                    }
                    Dictionary<int, GameObject> teamcharas = null;
                    if (teamid == (int)FightConstant.TEAM_ONE)
                    {
                        teamcharas = fc.m_MyTeam;
                    }
                    else if (teamid == (int)FightConstant.TEAM_TWO)
                    {
                        teamcharas = fc.m_OtherTeam;
                    }
                    if (teamcharas == null)
                    {
                        Utility.DebugLogError("Check it! Vismap == null");
                    }

                    foreach (GameObject member in teamcharas.Values)
                    {
                        vismap[member] = member;
                    } 
                }



            }
            break;
            case (int) PlayerVisableType.OwnerAndHuntTargets:
                // Indexer assignment means an owner who is also a target is stored once.
                vismap[m_Owner] = m_Owner;
                ///---------Player self--------
                List<GameObject> targetlist1 = GetTargets(m_Owner);

                foreach ( GameObject target in targetlist1)
                {
                    vismap[target] = target;
                }
                break;
        }

        return vismap;
    }


    /// <summary>
    /// A null owner gives an empty list; otherwise the list comes from the owner's NvPlayerBattle.
    /// </summary>
    private List<GameObject> GetTargets(GameObject m_Owner) 
    {
        List<GameObject> targetlist = new List<GameObject>();
        if (m_Owner != null)
        {
            NvPlayerBattle battle = m_Owner.GetComponent<NvPlayerBattle>();
            targetlist = battle.GetTargets();
        }
        return targetlist;
    }
    /// <summary>
    /// Both teams are walked. A fighter is hidden and recorded only if it is not in the visible set
    /// and is visible now, so fighters that were already hidden for other reasons are not shown
    /// again by the reset.
    /// </summary>
    private void SetPlayerVisableForCameraEfx(Dictionary<GameObject, GameObject> VisablePlayers )
    {
        NvFightController fc = NvGlobalFunc.GetFightController();
        foreach (GameObject myteamobj in fc.m_MyTeam.Values)
        {
            NvCharacterView view = myteamobj.GetComponent<NvCharacterView>();
            if (view != null)
            {
                if (myteamobj == null)
                {
                    Utility.DebugLogError("====>>SetPlayerVisableForCameraEfx myteamobj==null 1");
                }
                // The m_IsVisable check keeps the record limited to fighters this controller
                // actually hid.
                if (myteamobj!=null && !VisablePlayers.ContainsKey(myteamobj) && view.m_IsVisable)
                {
                    m_HitCharactersInEfx[view.m_Chargid] = view.m_Chargid;
                    view.SetVisable(false);
                }
            }
        }

        foreach (GameObject myteamobj in fc.m_OtherTeam.Values)
        {
            NvCharacterView view = myteamobj.GetComponent<NvCharacterView>();
            if (view != null)
            {
                if (myteamobj == null)
                {
                    Utility.DebugLogError("====>>SetPlayerVisableForCameraEfx myteamobj==null 2");
                }
                if (myteamobj != null && !VisablePlayers.ContainsKey(myteamobj) && view.m_IsVisable)
                {
                    view.SetVisable(false);
                    m_HitCharactersInEfx[view.m_Chargid] = view.m_Chargid;
                }
            }
        }

    }

    private void UpdateCameraEfx()
    {
        // Effects with other end types rely on their handles, so nothing is counted for them here.
        if (m_CurCameraEfx != null && m_CurCameraEfx.m_CameraEfxOverType == (int)CameraEfxOverType.TimeOver)
        {
            m_PassTime += Time.deltaTime;
            // Strictly greater, so the effect ends on the first frame on which the accumulated
            // time goes past m_Passtime; for example, with m_Passtime 0.5 and 0.2-second frames it
            // ends on the third frame, at 0.6.
            if (m_PassTime > m_CurCameraEfx.m_Passtime)
            {
                ResetCameraEfxAndVisablePlayer();
            }
        }

    }

    // Update is called once per frame
    void Update () {       
        UpdateCameraEfx();
	}
}
/// <summary>
/// 说明：镜头振动类，同时适用于手机的外接设备振动
/// </summary>
public class NvCameraShock {
    public bool m_IsPhoneShock = false;             //! 是否支持设备振动
    public int m_Time;                              //! 振动持续时间 单位是毫秒!

    //! 振动方向
    public NvJsonVector3 m_Dir = NvJsonVector3.up();

    /// <summary>
    /// The cast comes before the division so fractions are kept: 1500 ms gives 1.5 rather than the
    /// integer result 1.
    /// </summary>
    public float GetTime()
    {
        return (float)m_Time / 1000;// 转化成秒!!!!!
    }
}
/// <summary>
/// PVP和PVE战斗回合信息
/// </summary>
public class BattleRound
{
    //原有的战斗回合msg中，双方的战斗信息和战斗命令都写成在同一个对象里了
    //为了表示清楚，将两者分开，p1 p2为a b 双方的战斗信息， round为双方发送的命令
    public Dictionary<string, FightActorBase> p1;
    /// <summary>
    /// Together with p1, maps a string key to each side's actor data, taken as-is from the message.
    /// </summary>
    public Dictionary<string, FightActorBase> p2;
    public FightRounds                        round;
    public UserBaseData                       rf_ours;      //战斗结果，如果有，那么战斗结束，结果存储在此
    public UserBaseData                       rf_theirs;      //战斗结果，如果有，那么战斗结束，结果存储在此
    /// <summary>
    /// Result text copied unchanged from the message.
    /// </summary>
    public string                             result;
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="fightrount">战斗回合数据</param>
    public BattleRound(MsgFightRound fightrount)
    {
        // A null message leaves every field null.
        if (fightrount != null)
        {
            p1      = fightrount.p1;
            p2      = fightrount.p2;
            round   = fightrount.round;    
            result  = fightrount.result;
            // This message type carries no final per-side data, so both are set to null.
            rf_ours = null;
            rf_theirs = null;
        }
    }


    /// <summary>
    /// The PK message also carries final per-side data, which is copied across.
    /// </summary>
    public BattleRound(MsgPKRound fightrount)
    {
        if (fightrount != null)
        {
            p1     = fightrount.p1;
            p2     = fightrount.p2;
            round  = fightrount.round;
            result = fightrount.result;
            rf_ours = fightrount.rf_ours;
            rf_theirs = fightrount.rf_theirs;
        }
    }

    public BattleRound(MsgExploreDungeon dungeon)
    {
        // The nested battle object must also exist; otherwise every field stays null.
        if (dungeon != null && dungeon.dungeon_battle != null)
        {
            p1 = dungeon.dungeon_battle.p1;
            p2 = dungeon.dungeon_battle.p2;
            if (p1 == null)
            {
            }

            if (p2 == null)
            {
            }
            round = dungeon.dungeon_battle.round;
            result = dungeon.dungeon_battle.result;
            rf_ours = dungeon.dungeon_battle.rf_ours;
            rf_theirs = dungeon.dungeon_battle.rf_theirs;
        }
    }

    public BattleRound(MsgBossBattle dungeon)
    {
        // Same copy as the dungeon constructor, read from the raid boss battle object.
        if (dungeon != null && dungeon.raidboss_battle != null)
        {
            p1 = dungeon.raidboss_battle.p1;
            p2 = dungeon.raidboss_battle.p2;
            if (p1 == null)
            {
            }

            if (p2 == null)
            {
            }
            round = dungeon.raidboss_battle.round;
            result = dungeon.raidboss_battle.result;
            rf_ours = dungeon.raidboss_battle.rf_ours;
            rf_theirs = dungeon.raidboss_battle.rf_theirs;
        }
    }


    public BattleRound(MsgUnionHuntBattle huntBattle)
    {
        // Same copy again, read from hy_battle; a null message or a null hy_battle leaves every
        // field null.
        if (huntBattle != null && huntBattle.hy_battle != null)
        {
            p1     = huntBattle.hy_battle.p1;
            p2     = huntBattle.hy_battle.p2;
            if(p1 == null)
            {
            }
            
            if (p2 == null)
            {
            }
            round  = huntBattle.hy_battle.round;
            result = huntBattle.hy_battle.result;
            rf_ours = huntBattle.hy_battle.rf_ours;
            rf_theirs = huntBattle.hy_battle.rf_theirs;
        }
    }

}
