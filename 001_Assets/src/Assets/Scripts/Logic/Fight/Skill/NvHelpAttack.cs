/*
 * Runs the friend help attack of a battle round, at most once per side until Reset.
 * DoFriendsHelpAttack checks our side's helper first and then theirs. When a helper with a school
 * above zero has not yet acted, it opens the help-attack UI and passes DoOursFriendHelpAttack or
 * DoTheirsFriendHelpAttack as the callback. That callback plays a camera effect and moves the
 * helper at box 10 or -10 toward the position of box 8 or -8. When the move stops, OnStop picks a
 * skill from the helper's school, asks the fight controller to cast it, and marks that side done.
 * SetRound must supply m_FightRound before DoFriendsHelpAttack is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvHelpAttack
{ 
    NvFightController fightcontr;
    BattleRound m_FightRound;
    NvFightPostionController m_FightPosCtr;
    /// <summary>
    /// Index 0 is our side and 1 is theirs; OnStop sets an entry after issuing the attack, and
    /// Reset clears both.
    /// </summary>
    bool[] m_IsActionHelpAttack = new bool[2];

    public NvHelpAttack( NvFightController ctr )
    {
        fightcontr = ctr;
        m_FightPosCtr = NvGlobalFunc.GetFightPostionController();
    }

    /// <summary>
    /// Also drops the round, so SetRound must run again before DoFriendsHelpAttack, which reads
    /// m_FightRound.
    /// </summary>
    public void Reset()
    {
        m_IsActionHelpAttack[0] = false;
        m_IsActionHelpAttack[1] = false;
        m_FightRound = null;
    }

    public void SetRound(BattleRound mFightRound)
    {
        m_FightRound = mFightRound;
    }

    //only has friend help attacked skill, can be call this functuion
    public bool DoFriendsHelpAttack()
    {
        if (fightcontr.IsOverFight())
        {
            return true;
        }

        if (!m_IsActionHelpAttack[0] && m_FightRound.rf_ours!=null && m_FightRound.rf_ours.school>0)
        {
            // Box id 0 hides both help attackers (10 and -10); SendMove shows the chosen one
            // again.
            SetVisableHelpAttacker(false,0);
            NvHelpAttackItem item = GetHelpItem(m_FightRound.rf_ours, ScenariogSideType.Left);
            NvFightView view = fightcontr.findView("NvFightView") as NvFightView;
            if (view != null)
            {
                // The attack only starts when the UI invokes this callback.
                view.OpenBattleHelpAttackUI(item, DoOursFriendHelpAttack,"se_help");
            }

            return true;
        }

        if (!m_IsActionHelpAttack[1] && m_FightRound.rf_theirs != null && m_FightRound.rf_theirs.school > 0)
        {
            SetVisableHelpAttacker(false, 0);
            NvHelpAttackItem item = GetHelpItem(m_FightRound.rf_theirs, ScenariogSideType.Right);
            NvFightView view = fightcontr.findView("NvFightView") as NvFightView;
            if (view != null)
            {
                view.OpenBattleHelpAttackUI(item, DoTheirsFriendHelpAttack,"se_help");
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// The sign of boxid picks the team: positive indexes m_MyTeam and negative indexes
    /// m_OtherTeam. The helper at boxid is shown and the one at -boxid is hidden. OnStop is
    /// subscribed so the skill fires only when the move finishes.
    /// </summary>
    void SendMove(int boxid,int targetposboxid)
    { 
        SetVisableHelpAttacker(true,boxid);
        SetVisableHelpAttacker(false, -boxid);

        NvCharacterView characterview=null;
        if (boxid > 0)
        {
            characterview = fightcontr.m_MyTeam[boxid].GetComponent<NvCharacterView>();
        }
        else
        {
            characterview = fightcontr.m_OtherTeam[boxid].GetComponent<NvCharacterView>();
        }
        characterview.m_MoveSpeed = 100.0f;
        characterview.EventOnStop += OnStop;
        
        Vector3 targetpos = m_FightPosCtr.GetPostion( targetposboxid );
        // Keeps the character's current height, so the move changes only x and z.
        targetpos.y = characterview.transform.position.y;
        characterview.MoveTo(targetpos,true);
    }

    /// <summary>
    /// Unsubscribes first, so later moves of the same character do not fire the help attack again.
    /// The side comes from the sign of m_BoxIndex. A skill id of 0 is logged but still passed to
    /// the fight controller.
    /// </summary>
    void OnStop(int gid)
    {
        NvCharacterView view = (Singlton.getInstance("NvCharacterController") as NvCharacterController).GetCharacterView(gid);
        view.EventOnStop -= OnStop;
        NvCharacterModule module = view.GetComponent<NvCharacterModule>();

        NvBattleManager mBattleMgr = (NvBattleManager)Singlton.getInstance("NvBattleManager");
        
        int skillid = 0;
        if (module.m_BoxIndex > 0)
        {
            skillid = mBattleMgr.GetHelpAttackSkillIdByJob(m_FightRound.rf_ours.school);
        }
        else 
        {
            skillid =mBattleMgr.GetHelpAttackSkillIdByJob(m_FightRound.rf_theirs.school);
        }
        if(skillid == 0)
        {
            Utility.DebugLogError("Check it!! " );
        }
        fightcontr.DoFriendsHelpAttack(module.m_BoxIndex, skillid);

        //set sign about attack complete!!!
        if (module.m_BoxIndex > 0)
        {
            m_IsActionHelpAttack[0] = true;
        }
        else if (module.m_BoxIndex<0)
        {
            // A box index of 0 sets neither flag.
            m_IsActionHelpAttack[1] = true;
        }
    }

    /// <summary>
    /// Does nothing if the fight has already ended. Otherwise it builds a fixed camera effect for
    /// our helper at box 10 and then moves that helper toward box 8.
    /// </summary>
    void DoOursFriendHelpAttack()
    {
        if (fightcontr.IsOverFight())
        {
            return;
        }

        NvCameraEfx  efx = new NvCameraEfx();
        Color color = Color.red;
        Vector3 movespeed = new Vector3(-2.5f, 0, 0);
        Vector3 movedistance = new Vector3(1, 0, 0);

        efx.m_Color = new NvJsonColor(color);
        efx.m_MoveSpeed = new NvJsonVector3(movespeed);
        efx.m_MoveDistance = new NvJsonVector3(movedistance);
        efx.m_CamerEfxType = 1;
        efx.m_PlayerVisableType = 4;
        efx.m_CameraEfxOverType = 3;

        // Used as a set, with each key mapped to itself, to name the characters the camera effect
        // applies to.
        Dictionary<GameObject, GameObject> characterlist = new Dictionary<GameObject, GameObject>();

        GameObject attacker = fightcontr.m_MyTeam[10];
        characterlist[attacker] = attacker;

        NvCameraEfxController efxcontr = Singlton.getInstance("NvCameraEfxController") as NvCameraEfxController;
        efxcontr.SetCameraEfx(efx, characterlist);

        SendMove(10,8);
    }

    /// <summary>
    /// Same as DoOursFriendHelpAttack for the other side, using boxes -10 and -8 and the same
    /// effect values.
    /// </summary>
    void DoTheirsFriendHelpAttack()
    {
        if (fightcontr.IsOverFight())
        {
            return;
        }

        NvCameraEfx  efx = new NvCameraEfx();
        Color color = Color.red;
        Vector3 movespeed = new Vector3(-2.5f, 0, 0);
        Vector3 movedistance = new Vector3(1, 0, 0);

        efx.m_Color = new NvJsonColor(color);
        efx.m_MoveSpeed = new NvJsonVector3(movespeed);
        efx.m_MoveDistance = new NvJsonVector3(movedistance);
        efx.m_CamerEfxType = 1;
        efx.m_PlayerVisableType = 4;
        efx.m_CameraEfxOverType = 3;

        Dictionary<GameObject, GameObject> characterlist = new Dictionary<GameObject, GameObject>();

        GameObject attacker = fightcontr.m_OtherTeam[-10];
        characterlist[attacker] = attacker;

        NvCameraEfxController efxcontr = Singlton.getInstance("NvCameraEfxController") as NvCameraEfxController;
        efxcontr.SetCameraEfx(efx, characterlist);

        SendMove(-10,-8);
    }

    public string GetHelpPlayerName(UserBaseData playerdata)
    {
        return playerdata.nickname;
    }

    /// <summary>
    /// The side enum is cast to int for the item, next to the helper's nickname and head icon
    /// resource name.
    /// </summary>
    public NvHelpAttackItem GetHelpItem(UserBaseData playerdata, ScenariogSideType sidetype)
    {
        string playername = GetHelpPlayerName(playerdata); 
        string headiconpath = GetHeadIconResName(playerdata);
        NvHelpAttackItem  item =new NvHelpAttackItem((int)sidetype,playername, headiconpath);
        return item;
    }

    /// <summary>
    /// A school other than 1, 2 or 3 keeps "man2". Within a school, gender 0 picks the first name
    /// and any other gender picks the second.
    /// </summary>
    string GetHeadIconResName(UserBaseData playerdata)
    {
        string resname = "man2";
        switch (playerdata.school)
        {
            case 1:

                if (playerdata.gender == 0)
                {
                    resname = "yaren11M";
                }
                else
                {
                    resname = "yaren12F";
                }
                break;

            case 2:

                if (playerdata.gender == 0)
                {
                    resname = "jiaoren06M";
                }
                else
                {
                    resname = "jiaoren05F";
                }
                break;

            case 3:
                if (playerdata.gender == 0)
                {
                    resname = "xiren01M";
                }
                else
                {
                    resname = "xiren04F";
                }
                break;
        }
        return resname;
    }

    //only help attaker
    public void DestroyHelpAttacker(int boxid=0)
    {
        if (boxid == 0)
        {
            fightcontr.DestroyTeamPlayer(10);
            fightcontr.DestroyTeamPlayer(-10);
        }
        else if (boxid == 10 || boxid == -10)
        {
            fightcontr.DestroyTeamPlayer(boxid);
        }
    }

    /// <summary>
    /// 0 applies to both helpers (10 and -10); any other id is passed straight through.
    /// </summary>
    public void SetVisableHelpAttacker(bool visable,int boxId=0)
    { 
        if (boxId==0)
        {
            fightcontr.SetHelpCharactorVisable(10, visable);
            fightcontr.SetHelpCharactorVisable(-10, visable);
        }
        else
        { 
            fightcontr.SetHelpCharactorVisable(boxId,visable);
        }
    }
}
