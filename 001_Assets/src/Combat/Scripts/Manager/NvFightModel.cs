/*
 * Feeds battle data to the fight controller and then plays it back one action at a time.
 * requestFightJson reads the battle mode from the NvBattleManager singleton. If the manager
 * already holds a message, it is cast to that mode's message type and handed to the matching
 * Receive method on the controller. Otherwise a network request is built from controller and
 * manager values, and offline play reads a bundled JSON text asset instead. After SetMsgFound
 * stores a round, each DoOneAction call moves the two-part cursor m_CurActionIndex through rounds
 * and their actions, letting NvHelpAttack act first. initialize must run before the other methods
 * because it sets m_FightCtr and m_HelpAttack.
 */
using UnityEngine;
using NvLitJson;

public class NvFightModel : ModelBase
{
	/// <summary>
	/// Round data set by SetMsgFound; DoOneAction does nothing while this is null.
	/// </summary>
	private BattleRound m_FightRound = null;
	private NvHelpAttack m_HelpAttack = null;
	public NvFightController m_FightCtr = null;
	/// <summary>
	/// Cursor into the round data: element 0 indexes round.Round, element 1 indexes that round's
	/// action list.
	/// </summary>
	public int[] m_CurActionIndex = new int[2];
	
	public NvFightModel()
	{
	}
	
	void Awake()
	{
		
	}
	
	/// <summary>
	/// Reads Controller from ModelBase, so it must run once the controller is attached; the methods
	/// below that use m_FightCtr or m_HelpAttack depend on it.
	/// </summary>
	public void initialize()
	{
		m_FightCtr = Controller as NvFightController;
		m_HelpAttack = new NvHelpAttack(m_FightCtr);
	}
	
	public BattleRound GetMsgRound()
	{
		return m_FightRound;
	}
	
	/// <summary>
	/// The helper is reset first and only then given the new round, so it starts from Reset with
	/// the latest round.
	/// </summary>
	public void SetMsgFound(BattleRound mFightRound)
	{
		m_FightRound = mFightRound;
		m_HelpAttack.Reset();
		m_HelpAttack.SetRound(mFightRound);
	}
	
	public void requestFightJson()
	{
		//Control the Send messages 
		
		NvBattleManager mManager = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		// Clears the controller's previous round before either the held message or a reply
		// supplies new data.
		m_FightCtr.m_FightRound = null;
		// In every mode except TestBattle, a non-null message here goes straight to the controller
		// and no request is sent; a request is built only when it is null.
		MsgBase msg = mManager.GetMsgForBattle();
		if (!mManager.IsOffLine())
		{
			BattleMode battleMode = mManager.GetBattleType();
			if (battleMode == BattleMode.TestBattle)
			{
				// TestBattle always requests 20000u with no arguments, whatever msg holds.
				requestNetworkMessage(20000u, null, null, true, false);
			}
			else if (battleMode == BattleMode.DungeonBattle)
			{
				if (msg != null)
				{
					// The as-cast yields null for a message of another type; then nothing is
					// delivered and no request is sent either.
					MsgExploreDungeon message = msg as MsgExploreDungeon;
					if (message!=null)
					{
						m_FightCtr.ReceiveDungeonJson(message);
					}
				}
				else
				{
					// Fills the queried argument template with the dungeon id, the current step
					// and the controller's refight value before sending 20002u.
					NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument(20002u);
					int dungeon_id = m_FightCtr.GetBattleDungeonId();
					arg.modifyField("dungeon_id", dungeon_id.ToString());

					int step = m_FightCtr.GetCurBattleStep();
					arg.modifyField("step", step.ToString());

					int cont = m_FightCtr.IsReFightDungeon();
					arg.modifyField("cont", cont.ToString());

					requestNetworkMessage(20002u, arg, null, true, true);					
				}
			}
			else if (battleMode == BattleMode.PkBattle)
			{
				if (msg != null)
				{
					MsgPKRound message = msg as MsgPKRound;
					if (message!=null)
					{
						m_FightCtr.ReceivePKJson(message);
					}
				}
				else
				{
					NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument(20003u);
					NvBattleManager battleManager = Singlton.getInstance("NvBattleManager") as NvBattleManager;
					// rarr[0] fills the rank field and rarr[1] the target's rank, so the returned
					// array needs at least two elements.
					int[] rarr = battleManager.GetPkBattleRank();
					int playerId = battleManager.GetPkTargetPlayerId();
					if (arg == null)
					{
						Utility.DebugLogWarning("=> arg==null");
					}
					arg.modifyField("tgt_player_id", playerId.ToString());
					arg.modifyField("tgt_player_rank", rarr[1].ToString());
					arg.modifyField("rank", rarr[0].ToString());
					requestNetworkMessage(20003u, arg, null, true, true);
				}
			}
			else if (battleMode == BattleMode.FriendPk)
			{
				if (msg != null)
				{
					MsgPKRound message = msg as MsgPKRound;
					if (message!=null)
					{
						m_FightCtr.ReceivePKJson(message);
					}
				}
				else
				{
					NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument(20003u);
					NvBattleManager battleManager = Singlton.getInstance("NvBattleManager") as NvBattleManager;
					int playerId = battleManager.GetPkTargetPlayerId();
					if (arg == null)
					{
						Utility.DebugLogWarning("=> arg==null");
					}
					arg.modifyField("tgt_player_id", playerId.ToString());
					// FriendPk sends the same 20003u request as PkBattle but adds friend_pk=1 and
					// sends no rank fields.
					arg.addOrSetField("friend_pk","1");				
					requestNetworkMessage(20003u, arg, null, true, true);
				}
			}
			else if (battleMode == BattleMode.ChanllegeInRaidBoss)
			{
				if (msg != null)
				{
					MsgPKRound message = msg as MsgPKRound;
					if (message!=null)
					{
						m_FightCtr.ReceivePKJson(message);
					}
				}
				else
				{
					NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument(20003u);
					NvBattleManager battleManager = Singlton.getInstance("NvBattleManager") as NvBattleManager;
					int playerId = battleManager.GetPkTargetPlayerId();
					if (arg == null)
					{
						Utility.DebugLogWarning("=> arg==null");
					}
					arg.modifyField("tgt_player_id", playerId.ToString());
					// Same request again, marked random_pk=1 and carrying the manager's CheckSum.
					arg.addOrSetField("random_pk","1");	
					arg.addOrSetField("checksum",battleManager.CheckSum);	
					requestNetworkMessage(20003u, arg, null, true, true);
				}
			}
			else if (battleMode == BattleMode.TreasureHunt)
			{
				if (msg != null)
				{
					MsgPKRound message = msg as MsgPKRound;
					if (message!=null)
					{
						m_FightCtr.ReceivePKJson(message);
					}
				}
				else
				{
					// TreasureHunt and BossBattle have no request path here: without a held
					// message they only log an error, and this method supplies no fight data.
					Utility.DebugLogError("Check it!  i can't battle in TreasureHunt mode without battlemsg");
				}
			}
			else if (battleMode == BattleMode.TrainBattle)
			{
				if (msg != null)
				{
					MsgExploreDungeon message = msg as MsgExploreDungeon;
					if (message!=null)
					{
						m_FightCtr.ReceiveTrainJson(message);
					}
				}
				else
				{
					// Train battles reuse the dungeon fields but take the level id from
					// GetTrainLevelId and send 20004u without the cont field.
					NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument(20004u);
					int dungeon_id = m_FightCtr.GetTrainLevelId();
					arg.modifyField("dungeon_id", dungeon_id.ToString());

					int step = m_FightCtr.GetCurBattleStep();
					arg.modifyField("step", step.ToString());
	
					requestNetworkMessage(20004u, arg, null, true, true);
				}
			}
			else if (battleMode == BattleMode.BossBattle)
			{
				if(msg != null)
				{
					MsgBossBattle msgBattle = msg as MsgBossBattle;
					if (msgBattle!=null)
					{
						m_FightCtr.ReceiveBossBattleJson(msgBattle);
					}
				}
				else
				{
					Utility.DebugLogError("Check it BossBattle can't sendmsg by fightmodel");
				}
				
			}
			else if (battleMode == BattleMode.HuntBattle)
			{
				if (msg != null)
				{
					MsgUnionHuntBattle msgBattle = msg as MsgUnionHuntBattle;
					if (msgBattle!=null)
					{
						m_FightCtr.ReceiveHuntBattleJson(msgBattle);
					}
				}
				else
				{
					NvBattleManager battleMgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
					// Unlike the other requests, this builds a fresh argument rather than querying
					// a template for 151002u.
					NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
					arg.addOrSetField("phye_id", battleMgr.GetHuntId().ToString());
					requestNetworkMessage(151002u, arg, null, true, true);
				}
			}
		}
		else
		{
			Utility.DebugLog("================> pre to load fight json!!!!!!!!!!!!!");
			// Offline mode does not use the network; the data comes from text assets.
			LoadLocationFightJson();
		}
	}
	
	/// <summary>
	/// Acts only when the controller's current message is a MsgBossBattle; its instance_id is sent
	/// as 20006u together with the ask type and rb type.
	/// </summary>
	public void requestAskForHelp(int helpertype,int rt)
	{
		MsgBossBattle msgBattle = m_FightCtr.GetCurMsg() as MsgBossBattle;
		if (msgBattle != null)
		{
			int mInstanceId = msgBattle.instance_id;
			NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
			arg.addField("ask_type",helpertype.ToString());
			arg.addField("instance_id",mInstanceId.ToString());
			arg.addField("rb_type",rt.ToString());
			requestNetworkMessage(20006u, arg, null, true, true);
		}
	}
	
	public void requestSkip()
	{
		requestNetworkMessage(20005u, null, null, true, true);
	}
	
	void LoadLocationFightJson()
	{
		BattleMode battleMode = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
		if (battleMode == BattleMode.TestBattle)
		{
			// Each offline branch reads a fixed Resources text asset and parses it with NvLitJson
			// into the same message type the online path gives that Receive method.
			TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightJs", typeof(TextAsset));
			string str = m_Txt.text;
			MsgFightRound msg = JsonMapper.ToObject<MsgFightRound>(str);
			m_FightCtr.ReceiveFightJson(msg);
		}
		else if (battleMode == BattleMode.DungeonBattle)
		{
			TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightJs2", typeof(TextAsset));
			string str = m_Txt.text;
			MsgExploreDungeon msg = JsonMapper.ToObject<MsgExploreDungeon>(str);
			// Parse problems are only logged; the parsed message is still passed on.
			if (JsonMapper.HasInterpretError())
			{
				Utility.DebugLogWarning(JsonMapper.GetInterpretError());
			}
			m_FightCtr.ReceiveDungeonJson(msg);
		}
		else if (battleMode == BattleMode.BossBattle)
		{
			TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightJs5", typeof(TextAsset));
			string str = m_Txt.text;
			MsgBossBattle msg = JsonMapper.ToObject<MsgBossBattle>(str);
			if (JsonMapper.HasInterpretError())
			{
				Utility.DebugLogWarning(JsonMapper.GetInterpretError());
			}
			m_FightCtr.ReceiveBossBattleJson(msg);
		}
		else if (battleMode == BattleMode.TrainBattle)
		{
			TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightJs2", typeof(TextAsset));
			string str = m_Txt.text;
			MsgExploreDungeon msg = JsonMapper.ToObject<MsgExploreDungeon>(str);
			if (JsonMapper.HasInterpretError())
			{
				Utility.DebugLogWarning(JsonMapper.GetInterpretError());
			}
			m_FightCtr.ReceiveTrainJson(msg);
		}
		else if (battleMode == BattleMode.PkBattle
		    || battleMode == BattleMode.FriendPk
		    || battleMode == BattleMode.ChanllegeInRaidBoss)
		{
			// The three PK-style modes share this asset, while TreasureHunt reads FightJs4 into
			// the same MsgPKRound type.
			TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightJs3", typeof(TextAsset));
			string str = m_Txt.text;
			MsgPKRound msg = JsonMapper.ToObject<MsgPKRound>(str);
			if (JsonMapper.HasInterpretError())
			{
				Utility.DebugLogWarning(JsonMapper.GetInterpretError());
			}
			m_FightCtr.ReceivePKJson(msg);
		}
		else if (battleMode == BattleMode.TreasureHunt)
		{
			TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightJs4", typeof(TextAsset));
			string str = m_Txt.text;
			MsgPKRound msg = JsonMapper.ToObject<MsgPKRound>(str);
			if (JsonMapper.HasInterpretError())
			{
				Utility.DebugLogWarning(JsonMapper.GetInterpretError());
			}
			m_FightCtr.ReceivePKJson(msg);
			
		}
		else if (battleMode == BattleMode.HuntBattle)
		{
			// Shares FightJs5 with BossBattle but parses it as MsgUnionHuntBattle.
			TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightJs5", typeof(TextAsset));
			string str = m_Txt.text;
			MsgUnionHuntBattle msg = JsonMapper.ToObject<MsgUnionHuntBattle>(str);
			if (JsonMapper.HasInterpretError())
			{
				Utility.DebugLogWarning(JsonMapper.GetInterpretError());
			}
			m_FightCtr.ReceiveHuntBattleJson(msg);
		}
		
	}
	
	/// <summary>
	/// Plays one step. It returns without moving the cursor when there is no round, when the fight
	/// is over, or when a friend help attack used this step. Otherwise it removes help attacker 0,
	/// calls BeginSkipBattle on the view and plays the action at the cursor.
	/// </summary>
	public void DoOneAction()
	{
		if (m_FightRound == null)
		{
			Utility.DebugLog(" Check it");
			return ;
		}
				
		if (m_FightCtr.IsOverFight())
		{
			return;
		}
		
		if (m_HelpAttack.DoFriendsHelpAttack())
		{
			return;
		}			
		
		m_HelpAttack.DestroyHelpAttacker(0);
		m_FightCtr.m_FightView.BeginSkipBattle();
		
		Utility.DebugLog("==================> Round.Count:  " + m_FightRound.round.Round.Count
		              + "   action.Count: " + m_FightRound.round.Round[m_CurActionIndex[0]].action.Count
		              + "   m_CurActionIndex[0]: " + m_CurActionIndex[0]
		              + "   m_CurActionIndex[1]:  " + m_CurActionIndex[1]);
		
		if (m_FightRound.round.Round.Count > m_CurActionIndex[0] 
		 && m_FightRound.round.Round[m_CurActionIndex[0]].action.Count > m_CurActionIndex[1])
		{
			ActionClassBase action = m_FightRound.round.Round[m_CurActionIndex[0]].action[m_CurActionIndex[1]];					
			// For round_num from 1 up, the value is folded into 0..2: round_num 1 gives 0, 3 gives
			// 2, and 4 gives 0 again.
			int round = (m_FightRound.round.Round[m_CurActionIndex[0]].round_num - 1) % 3;			
			m_FightCtr.DoOneAction(round, action);
			
			// After the last action of a round that is not the final round, the cursor moves to
			// action 0 of the next round; otherwise only the action index grows. With two rounds
			// of 3 actions, [0,2] becomes [1,0], while [1,2] becomes [1,3], which fails the check
			// above on the next call, so the fight is ended.
			if (m_CurActionIndex[1] == m_FightRound.round.Round[m_CurActionIndex[0]].action.Count-1
			    && m_CurActionIndex[0] < m_FightRound.round.Round.Count - 1)
			{
				m_CurActionIndex[0]++;
				m_CurActionIndex[1] = 0;
			}
			else
			{
				m_CurActionIndex[1]++;
			}
		}
		else
		{
			m_FightCtr.OverFight();
		}
	}
	
	public void OverFight()
	{
		// Moves the round index to the last round and leaves the action index as it is;
		// m_FightRound must be set.
		m_CurActionIndex[0] = m_FightRound.round.Round.Count - 1;
	}
	
	public void ResetFight()
	{
		m_FightRound = null;
		// A new array replaces the old one, so code that kept the previous array reference still
		// sees the old values.
		m_CurActionIndex = new int[2];
		m_CurActionIndex[0] = 0;
		m_CurActionIndex[1] = 0;
		m_HelpAttack.Reset();
	}
	
	/// <summary>
	/// Handles only failed replies. For a MsgError, its title and message appear in an OK box. For
	/// 20006u the view is told about the error at once; for any other id, closing the box calls
	/// ReturnToLastSceneForPKError. A failed reply that is not a MsgError sends the player to
	/// TitleScene.
	/// </summary>
	protected override void OnMessageErrorImpl(uint msgId, object _errMsg, object userObj)
	{		
		MsgBase retMsg = _errMsg as MsgBase;
	    if(!retMsg.isSuccess)
		{          
			MsgError errorMsg = _errMsg as MsgError;			 
			if (errorMsg != null)
			{
				NvCommonUIManager.MessageDescriptor msg = new NvCommonUIManager.MessageDescriptor();
				msg.errorBase = errorMsg;
				msg.title = errorMsg.err.message.title;
				msg.details = errorMsg.err.message.message;
			    NvCommonUIManager mCmUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager; 
				
				if (msgId == 20006u)
				{
					mCmUIManager.showMessageBox(msg.details, msg.title,
			                       NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);
				    m_FightCtr.m_FightView.OnMsgError(msgId, _errMsg, userObj);
				}
				else
				{
					mCmUIManager.showMessageBox(msg.details, msg.title,
			                       NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
			                       new NvUIDialogBase.OnEndModal(ReturnToLastSceneForPKError), true, false);
				}
				
			}	
			else
			{
				Utility.DebugLogError("=====>>>>  errMsg == null");
				OtherMsgError(0, null);
			}
	    }
	}
	
	/// <summary>
	/// On any network failure for this model's requests: fades out the progress bar, shows the
	/// localized ConnectionFailed text, and returns to TitleScene through OtherMsgError once the
	/// box is closed.
	/// </summary>
	protected override void OnMessageNetErrorImpl(uint msgId, object userObj)
	{
		//Control the error for NetWork
		SceneManager sm = Singlton.getInstance("SceneManager") as SceneManager;
		sm.SetFadeOutPgBar();
		string content = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("ConnectionFailed");
		NvCommonUIManager mManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		mManager.showMessageBox(content, string.Empty,
			                                 NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
			                                 new NvUIDialogBase.OnEndModal(OtherMsgError));
	}
	
	/// <summary>
	/// Ignores both arguments; its signature matches OnEndModal so it can be passed as that
	/// callback.
	/// </summary>
	public void OtherMsgError(int result, System.Object userContext)
	{	
		SceneManager sm = Singlton.getInstance("SceneManager") as SceneManager;
		sm.ChangeScene("TitleScene", null, false);	
	}
	
	/// <summary>
	/// Dialog callback that leaves the fight through the controller's OverFightReturnScene.
	/// </summary>
	public void ReturnToLastSceneForPKError(int result, System.Object userContext)
	{			
		m_FightCtr.OverFightReturnScene();	
	}
}
