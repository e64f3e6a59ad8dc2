/*
 * Builds the battle scene's characters from the controller's current round message.
 * CreateFightPlayerByJson spawns the helper characters described by rf_ours and rf_theirs through
 * CreateFriends, then every actor in p1 and p2, all through CreatePlayer. CreatePlayer has the
 * character controller singleton build and initialise a model keyed by gid. It then places the
 * model at its slot, attaches battle, motion and shadow components, and registers it with the
 * fight controller's team.
 */
using UnityEngine;

public class NvFightPlayerCreater
{
	public NvFightController m_FightCtr = null;
	public NvFightView m_FightView = null;
	
	public NvFightPlayerCreater(NvFightController mFightCtr, NvFightView mFightView)
	{
		m_FightCtr = mFightCtr;
		m_FightView = mFightView;
	}

	public void CreateFightPlayerByJson()
	{
		BattleRound mFightRound = m_FightCtr.GetMsgRound();
		Utility.DebugLog("CreateFightPlayerByJson");
		// Helpers are created before the p1 and p2 actors; a missing side only logs a warning and
		// is skipped.
		if (mFightRound!=	null)
		{
			CreateFriends();
			if (mFightRound.p1 == null)
			{
				Utility.DebugLogWarning("==>m_FightRound.p1 == null");
			}
			if (mFightRound.p2 == null)
			{
				Utility.DebugLogWarning("==>m_FightRound.p2 == null");
			}			
			if (mFightRound.p1 != null)
			foreach (FightActorBase actor in mFightRound.p1.Values)
			{				
				CreatePlayer(actor);
			}
			
			
			if (mFightRound.p2 != null)
			foreach (FightActorBase actor in mFightRound.p2.Values)
			{				
				CreatePlayer(actor);
			}
			
			
		}
	}
	
	public GameObject CreatePlayer(FightActorBase actor)
	{
		BattleRound mFightRound = m_FightCtr.GetMsgRound();
		
		int charaID = actor.chara_id;			
		int gid = m_FightCtr.GetGidByBoxIndexAndTeamId(actor.position,actor.side);
		// The signed slot key is positive for side 1 and negated for any other side. For example,
		// position 3 on side 2 gives -3, and that key drives position, rotation, InitValue and
		// AddTeam.
		int boxindex = actor.position * ((actor.side == 1) ? 1 : -1);
		// Side 1 maps to team 1 and every other side maps to team 2.
		int teamindex =  (actor.side == 1)? 1 : 2;
		string name = m_FightCtr.GetCurMsg().GetDictName(charaID);			
		GameObject mylbj = null;
		
		(Singlton.getInstance("NvCharacterController") as NvCharacterController).CreateCharacterModule(charaID,gid,actor);
		// mylbj is only assigned when the controller's model map holds gid after
		// CreateCharacterModule runs.
		if ((Singlton.getInstance("NvCharacterController") as NvCharacterController).m_GameObjectMap.ContainsKey(gid)) 
		{
			mylbj = (Singlton.getInstance("NvCharacterController") as NvCharacterController).m_GameObjectMap[gid];
		}
		
		if (mylbj==null)
		{
			Utility.DebugLog(	"____ check it");
		}
		
		(Singlton.getInstance("NvCharacterController") as NvCharacterController).InitModule(gid, name, 1,actor.hp_max, actor.mp_max, actor.hp, actor.mp,boxindex);		
		
		// Slot transforms come from the signed boxindex, so the two sides share position numbers
		// but get separate placements.
		Vector3 m_pos = NvGlobalFunc.GetFightPostionController().GetPostion(boxindex);
		Vector3 m_rot = NvGlobalFunc.GetFightPostionController().GetRotation(boxindex);			
		mylbj.transform.position = m_pos;
		mylbj.transform.eulerAngles = m_rot; 
		NvPlayerBattle battle  = mylbj.AddComponent<NvPlayerBattle>() as NvPlayerBattle;
		if (battle != null)
		{
			battle.InitValue(boxindex);
		}
		NvMotionListener motionListener  =mylbj.AddComponent<NvMotionListener>() as NvMotionListener;
		NvCharacterShadow shade =mylbj.AddComponent<NvCharacterShadow>() as NvCharacterShadow;
		if (motionListener == null)
		{
			Utility.DebugLog( " check it ");
		}
		
		// Registration happens last, after the components are attached.
		m_FightCtr.AddTeam(teamindex,boxindex,mylbj);
		
		return mylbj;
	}
	
	public void CreateFriends()
	{		
		BattleRound mFightRound = m_FightCtr.GetMsgRound();	
		NvCharacterController mCharaCtr = Singlton.getInstance("NvCharacterController") as NvCharacterController;
		
		if (mFightRound.rf_ours != null)
		{
			// Only school values 1 to 3 produce a helper; any other value creates nothing.
			if (mFightRound.rf_ours.school > 0 && mFightRound.rf_ours.school < 4)
			{
				int f_charaId = mCharaCtr.GetCharaIdByJobAndGender(mFightRound.rf_ours.school,mFightRound.rf_ours.gender);
				Utility.DebugLogWarning("CreateFriends========> charaid: " + f_charaId +
				               "  m_FightRound.rf_ours.school: " + mFightRound.rf_ours.school +
				               "  m_FightRound.rf_ours.gender: " + mFightRound.rf_ours.gender);
				FightActorBase actor = new FightActorBase();
				actor.chara_id = f_charaId;
				// Helpers take fixed slot 10 with all stats set to 1, so this side-1 helper gets
				// boxindex 10 and team 1.
				actor.position = 10;
				actor.side = 1;				
				actor.hp = 1;
				actor.hp_max = 1;
				actor.mp = 1;
				actor.mp_max = 1;
				CreatePlayer(actor);
			}			
		}
		
		if (mFightRound.rf_theirs != null)
		{
			if (mFightRound.rf_theirs.school > 0 && mFightRound.rf_theirs.school < 4)
			{
				int f_charaId = mCharaCtr.GetCharaIdByJobAndGender(mFightRound.rf_theirs.school,mFightRound.rf_theirs.gender);
				Utility.DebugLogWarning("CreateFriends========> charaid: " + f_charaId
				               + "  m_FightRound.rf_theirs.school: " + mFightRound.rf_theirs.school
				               + " m_FightRound.rf_theirs.gender:  " + mFightRound.rf_theirs.gender);
				FightActorBase actor = new FightActorBase();
				actor.chara_id = f_charaId;
				actor.position = 10;
				// Side 2 turns slot 10 into boxindex -10 and team 2, mirroring our helper.
				actor.side = 2;
				actor.hp = 1;
				actor.hp_max = 1;
				actor.mp = 1;
				actor.mp_max = 1;
				CreatePlayer(actor);
				
			}
		}	
	}
}
