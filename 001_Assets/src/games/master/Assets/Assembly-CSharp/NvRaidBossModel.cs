/*
 * Provides the raid boss screen's request and reply handling. Each Request method clears the
 * cached reply for its command, posts the command with rb_type from curRaidBossType and registers
 * the calling dialog under that command id. Replies return through OnOk or OnError: a reply whose
 * success is 1 is cached in m_MsgTable for GetMsg and passed to every registered dialog's
 * callback, while any other reply or an error sends "OnMsgError" to each dialog. Both paths then
 * drop the one-shot listeners; persistent listeners stay until RemoveDlgListen. initialize must
 * run before curRaidBossType is set, and UpdateRewardList turns a reward into display rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using NetworkUtils;

//
// 画面モデル
//
public class NvRaidBossModel  : ModelBase 
{
	public NvRaidBossView m_RaidBossView = null;
	public NvRaidBossController	m_RaidBossCtr = null;
	
	private NvLocalizationManager mLocalMgr = null;
	private NvBattleManager m_BattleMgr = null;

	/* モデル情報 */
	Dictionary<ENetworkCmd,MsgBase>		    m_MsgTable	    = new Dictionary<ENetworkCmd,MsgBase>();
	/// <summary>
	/// Command id to dialog to listener, so each dialog has at most one listener per command;
	/// registering again from the same dialog overwrites its callback and once-flag.
	/// </summary>
	Dictionary<uint,Dictionary<NvRaidDlgBase,ListenItem>>     m_RequestDlg    = new Dictionary<uint, Dictionary<NvRaidDlgBase,ListenItem>>();
	/// <summary>
	/// Receives the raw reply object as delivered by the network handler, not a copy from
	/// m_MsgTable.
	/// </summary>
	public delegate void delegateOnReceiveMsg(System.Object msg);
	
	public RaidBossType m_RealcurRaidBossType;
	/// <summary>
	/// Every write is mirrored into the battle manager as an int, so the setter needs initialize to
	/// have assigned m_BattleMgr first.
	/// </summary>
	public RaidBossType curRaidBossType { 
		get {
			return m_RealcurRaidBossType;
		}
		set {
			m_RealcurRaidBossType = value;
			m_BattleMgr.Rb_type = (int)m_RealcurRaidBossType;
		}
	}
	public RaidBossType lastRaidBossType;

	/// <summary>
	/// Resolves the battle and localization singletons and the controller and view; a missing
	/// controller is only logged, and nothing stops the model from carrying on.
	/// </summary>
	public void initialize()
	{
		m_BattleMgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
  		/* コントローラーとビューを取得 */
	    m_RaidBossCtr	= Controller as NvRaidBossController;
		m_RaidBossView = m_RaidBossCtr.findView("NvRaidBossView") as NvRaidBossView;
        mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        if(m_RaidBossCtr != null)
		{}
        else
            Utility.DebugLogError("Check it!! ");
	}

	/// <summary>
	/// One dialog's registration for one command; m_IsListenOnce true means RemoveListen drops it
	/// after the first reply or error, false keeps it for later replies.
	/// </summary>
	public class ListenItem
	{
		public bool m_IsListenOnce;
		public delegateOnReceiveMsg callback;
	}

	/// <summary>
	/// A null dialog is ignored, so it gets neither a callback nor an OnMsgError for this request.
	/// The entry is created only when absent, so a dialog that re-requests keeps one entry with the
	/// newest callback.
	/// </summary>
	private void AddListenDlg(uint msgid,NvRaidDlgBase dlgbase,delegateOnReceiveMsg	callback,bool IsListenOnce = true)
	{
		if(dlgbase != null)
		{

			if(!m_RequestDlg.ContainsKey(msgid))
			{
				m_RequestDlg[msgid] = new Dictionary<NvRaidDlgBase,ListenItem>();
			}
			if(!m_RequestDlg[msgid].ContainsKey(dlgbase))
			{
				ListenItem item = new ListenItem();
				m_RequestDlg[msgid][dlgbase] = item;
			}
			m_RequestDlg[msgid][dlgbase].callback = callback;
			m_RequestDlg[msgid][dlgbase].m_IsListenOnce = IsListenOnce;
		}
	}
	
	/// <summary>
	/// Writes null instead of removing the key, so GetMsg returns null for both a cleared command
	/// and one never received.
	/// </summary>
	private void ClearMsg(ENetworkCmd	msgid)
	{
		if(m_MsgTable.ContainsKey(msgid))
		{
			m_MsgTable[msgid] = null;
		}
	}
	private void SetMsgToTable(MsgBase msg,ENetworkCmd	msgid)
	{
		m_MsgTable[msgid] = msg;
	}
	

	/// <summary>
	/// Every Request method follows this order: clear the old cached reply, post, then register the
	/// listener, so a stale reply is never visible while the new one is pending.
	/// </summary>
	public void RequestRaidBossArea(NvRaidDlgBase dlgbase,delegateOnReceiveMsg	callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_AREA);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_AREA,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),true);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_AREA,dlgbase,callback,IsListenOnce);
	}
	
	public void RequestTrigRaidBoss(NvRaidDlgBase dlgbase,delegateOnReceiveMsg	callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),true);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS,dlgbase,callback,IsListenOnce);
	}
	
	public void RequestRaidBossList(NvRaidDlgBase dlgbase,delegateOnReceiveMsg	callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSSLIST);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSSLIST,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),true);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSSLIST,dlgbase,callback,IsListenOnce);
	}
	
	/// <summary>
	/// BossId goes out as instance_id alongside the current rb_type.
	/// </summary>
	public void RequestRaidBossDetail(NvRaidDlgBase dlgbase,int BossId,delegateOnReceiveMsg	callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSSDETAIL);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("instance_id",BossId.ToString());
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSSDETAIL,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),true);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSSDETAIL,dlgbase,callback,IsListenOnce);
	}
	
	public void RequestRaidBossGiveUp(NvRaidDlgBase dlgbase,int BossId,delegateOnReceiveMsg	callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_GIVEUP);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("instance_id",BossId.ToString());
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_GIVEUP,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),true);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_GIVEUP,dlgbase,callback,IsListenOnce);
	}


	/// <summary>
	/// challengeBossType is sent as the separate "type" field; rb_type still comes from
	/// curRaidBossType.
	/// </summary>
	public void RequestRaidBossBattle(NvRaidDlgBase dlgbase,int bossinstanceid,int challengeBossType,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_BATTLE);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("instance_id",bossinstanceid.ToString());
		argument.addField("type",challengeBossType.ToString());
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_BATTLE,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),true);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_BATTLE,dlgbase,callback,IsListenOnce);
	}

	/// <summary>
	/// The checksum is passed through unchanged; the caller must supply it.
	/// </summary>
	public void RequestRaidBossFriendGreet(NvRaidDlgBase dlgbase,string checksum,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS_FRIEND_GREET);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("checksum",checksum);
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS_FRIEND_GREET,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),false);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS_FRIEND_GREET,dlgbase,callback,IsListenOnce);
	}
	
	public void RequestRaidBossSecretPurchase(NvRaidDlgBase dlgbase,string checksum,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS_SECRET_PURCHASE);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("checksum",checksum);
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS_SECRET_PURCHASE,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),false);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS_SECRET_PURCHASE,dlgbase,callback,IsListenOnce);
	}
	
	public void RequestRaidBossScore(NvRaidDlgBase dlgbase,int bossinstanceid,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_REWARD);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("instance_id",bossinstanceid.ToString());
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_REWARD,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),false);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_REWARD,dlgbase,callback,IsListenOnce);
	}
	
	/// <summary>
	/// rb_type and score_type here are fixed literals rather than curRaidBossType, so this ranking
	/// does not follow the currently selected boss type; page and get_info_flag come from the
	/// caller.
	/// </summary>
	public void RequestRaidBossGuildRank(NvRaidDlgBase dlgbase,int page,int flag,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_GUILD);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("rb_type","2");
		argument.addField("score_type","2");
		argument.addField("page",page.ToString());
		argument.addField("get_info_flag",flag.ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_GUILD,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),false);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_GUILD,dlgbase,callback,IsListenOnce);
	}
	
	public void RequestRaidBossGuildMemberRank(NvRaidDlgBase dlgbase,int page,int flag,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_GUILD_MEMBER);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("rb_type","2");
		argument.addField("score_type","1");
		argument.addField("page",page.ToString());
		argument.addField("get_info_flag",flag.ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_GUILD_MEMBER,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),false);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_GUILD_MEMBER,dlgbase,callback,IsListenOnce);
	}

	/// <summary>
	/// Same shape as the guild ranks but with its own fixed rb_type and score_type values.
	/// </summary>
	public void RequestRaidBossPlayerRank(NvRaidDlgBase dlgbase,int page,int flag,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_PLAYER);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("rb_type","1");
		argument.addField("score_type","1");
		argument.addField("page",page.ToString());
		argument.addField("get_info_flag",flag.ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_PLAYER,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),false);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_PLAYER,dlgbase,callback,IsListenOnce);
	}

	public void RequestRaidBossGiveUpAll(NvRaidDlgBase dlgbase,delegateOnReceiveMsg callback,bool IsListenOnce = true)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_GIVEUP_ALL);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("rb_type",((int)curRaidBossType).ToString());
		
		NvNetworkHandler.getInstance().postCommand((int)ENetworkCmd.eNC_MSG_RAID_BOSS_GIVEUP_ALL,argument,new	NetworkGenericCallback(OnOk),new NetworkGenericErrorCallback(OnError),true);
		
		AddListenDlg((uint)ENetworkCmd.eNC_MSG_RAID_BOSS_GIVEUP_ALL,dlgbase,callback,IsListenOnce);
	}

	/// <summary>
	/// Posts with the caller's own callbacks, so OnOk, OnError, m_MsgTable and the listener table
	/// are not involved; only the cached player rank reply is cleared.
	/// </summary>
	public void RequestFriend(NvRaidDlgBase dlgbase,int playerId,NetworkGenericCallback callback, NetworkGenericErrorCallback errorCallback)
	{
		ClearMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_RANK_PLAYER);
		
		NetworkArgument argument = new NetworkArgument();
		argument.addField("tgt_player_id",playerId.ToString());
		
		NvNetworkHandler.getInstance().postCommand(14002u,argument,callback,errorCallback,false);
	}

	/// <summary>
	/// Payload sent to each dialog's OnMsgError, pairing the command id with the raw reply or error
	/// object.
	/// </summary>
	public class MsgErrorInstance
	{
		public uint msgid = 0;
		public object msg = null;
	}
	
	/// <summary>
	/// The reply is cast to MsgBase. When success is 1, it is cached and every non-null registered
	/// dialog's callback gets the raw object; otherwise the reply is routed to OnError. Example:
	/// dialog A (once) and dialog B (persistent) wait on RAID_BOSSLIST; a successful reply runs
	/// both callbacks, then A is removed and B waits for the next reply.
	/// </summary>
	public void OnOk(uint msgId, System.Object obj, System.Object userObj)
	{
		MsgBase mb = obj as MsgBase;
		if(!m_RequestDlg.ContainsKey(msgId))
		{
			Utility.DebugLogError("===>>Check it !m_RequestDlg.ContainsKey(msgId): " + msgId);
		}

		if(mb.success == 1)
		{
			SetMsgToTable(mb,(ENetworkCmd)(int)msgId);
			// The loop enumerates the live dictionary, so a callback must not add or remove
			// dialogs for this same command while it runs; re-requesting from an already
			// registered dialog only updates its existing entry.
			foreach(KeyValuePair<NvRaidDlgBase,ListenItem> kv in m_RequestDlg[msgId])
			{
				if(kv.Key != null)
				{
					kv.Value.callback(obj);
				}
			}
		}
		else
		{
			// OnError already calls RemoveListen, so the later call below finds only persistent
			// listeners and removes nothing more.
			OnError(msgId,obj,userObj);
		}

		RemoveListen(msgId,obj,userObj);
		
		if(m_RequestDlg.ContainsKey(msgId))
		{
		}
	}
	
	/// <summary>
	/// Each non-null dialog is notified through Unity SendMessage on its GameObject, so a dialog
	/// needs an OnMsgError method to react. The callback stored in ListenItem is not called on this
	/// path.
	/// </summary>
	public void OnError(uint	msgId, System.Object	obj, System.Object	userObj)
	{
		if(!m_RequestDlg.ContainsKey(msgId))
		{
			Utility.DebugLogError("===>>Check it !m_RequestDlg.ContainsKey(msgId): " + msgId);
		}

		foreach(KeyValuePair<NvRaidDlgBase,ListenItem> kv in m_RequestDlg[msgId])
		{
			if(kv.Key != null)
			{
				object[] objtmp = new object[]{msgId,obj};
				MsgErrorInstance msg_error_instance = new MsgErrorInstance();
				msg_error_instance.msgid = msgId;
				msg_error_instance.msg = obj;
				kv.Key.gameObject.SendMessage("OnMsgError",msg_error_instance);
			}
		}

		RemoveListen(msgId,obj,userObj);
	}
	
	/// <summary>
	/// The entries are copied into tmp_dic first because removing from a Dictionary while
	/// enumerating it throws. Only once-flagged entries go, and the command key stays behind even
	/// when its inner dictionary becomes empty.
	/// </summary>
	private void RemoveListen(uint msgId, System.Object obj, System.Object userObj)
	{
		if(m_RequestDlg.ContainsKey(msgId))
		{
			Dictionary<NvRaidDlgBase,ListenItem> tmp_dic = new	Dictionary<NvRaidDlgBase,ListenItem>();
			foreach(KeyValuePair<NvRaidDlgBase,ListenItem> kv in m_RequestDlg[msgId])
			{
				tmp_dic[kv.Key] = kv.Value;
			}
			
			foreach(KeyValuePair<NvRaidDlgBase,ListenItem> kv in tmp_dic)
			{
				if(kv.Key != null && kv.Value.m_IsListenOnce == true)
				{
					m_RequestDlg[msgId].Remove(kv.Key);
				}
			}
		}
	}
	
	/// <summary>
	/// Removes the dialog from every command whatever its once-flag, using the same
	/// copy-then-remove pattern, so later replies neither call it back nor SendMessage to it.
	/// </summary>
	public void RemoveDlgListen(NvRaidDlgBase dlg)
	{
		Dictionary<NvRaidDlgBase,ListenItem>		tmp_dic	= new	Dictionary<NvRaidDlgBase, ListenItem>();
		foreach(Dictionary<NvRaidDlgBase,ListenItem> kvdic in m_RequestDlg.Values)
		{
			tmp_dic.Clear();
			foreach(KeyValuePair<NvRaidDlgBase,ListenItem> kv in kvdic)
			{
				tmp_dic[kv.Key] = kv.Value;
			}
			
			foreach(KeyValuePair<NvRaidDlgBase,ListenItem> kv in tmp_dic)
			{
				if(kv.Key == dlg)
				{
					kvdic.Remove(kv.Key);
				}
			}
		}
	}

	/// <summary>
	/// True only after a successful area reply has arrived since the last RequestRaidBossArea,
	/// which cleared the cache.
	/// </summary>
	public bool IsReceiveRaidBossArea()
	{
		return GetMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_AREA) != null;
	}
	
	public MsgBase GetMsg(ENetworkCmd msgId)
	{
		MsgBase msg = null;
		m_MsgTable.TryGetValue(msgId,out msg);
		return msg;
	}
	
	/// <summary>
	/// Goes back to the scene that SceneManager recorded in msPreSceneName.
	/// </summary>
	public void ReturnLastSceneMsgError()
	{
		SceneManager mSceneManager = Singlton.getInstance("SceneManager") as SceneManager;
		mSceneManager.ChangeScene(mSceneManager.msPreSceneName);
	}
	
	/// <summary>
	/// Both arguments are ignored; any call goes to TitleScene.
	/// </summary>
	public void OtherMsgError(int result,object userContext)
	{
		SceneManager mSceneManager = Singlton.getInstance("SceneManager") as SceneManager;
		mSceneManager.ChangeScene("TitleScene");
	}

	/// <summary>
	/// One list is reused for every call, so a list returned earlier is cleared and refilled by the
	/// next UpdateRewardList.
	/// </summary>
	private List<NvItemInfo> mRewardList = new List<NvItemInfo>();
	
	/// <summary>
	/// Rows are built in a fixed order: exp, gold, mcoin, maturity, PvE energy, PvP energy, then
	/// each item list. Scalars of zero or less and null or empty lists are skipped. List keys are
	/// parsed as int ids for name and icon lookups through msg. Example: exp 120, gold 0 and
	/// material_list {"5001": amount 3} give two rows, exp with itemMaxNum 120 and then
	/// GetDictName(5001) with itemMaxNum 3.
	/// </summary>
	public List<NvItemInfo> UpdateRewardList (RewardBase mReward,MsgBase msg)
	{
		mRewardList.Clear();
		// This first instance is always replaced before it is added.
		NvItemInfo itemInfo = new NvItemInfo();

		if (mReward.exp > 0) {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = mLocalMgr.GetValue("ExpNoComma");
            itemInfo.iconName = "exp";
            itemInfo.itemMaxNum = mReward.exp;
			mRewardList.Add(itemInfo);
		}
		
		if (mReward.gold > 0) {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = mLocalMgr.GetValue("GoldNoComma");
            itemInfo.iconName = "money";
            itemInfo.itemMaxNum = mReward.gold;
			mRewardList.Add(itemInfo);
		}
		
		if (mReward.mcoin > 0) {
			itemInfo = new NvItemInfo ();
			itemInfo.itemName = mLocalMgr.GetValue("MCoin");
			itemInfo.iconName = "mcoin";
			itemInfo.itemMaxNum = mReward.mcoin;
			mRewardList.Add (itemInfo);
		}

		if (mReward.maturity > 0) {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = mLocalMgr.GetValue("MaturityNoComma");
            itemInfo.iconName = "maturity";
            itemInfo.itemMaxNum = mReward.maturity;
			mRewardList.Add(itemInfo);
		}
		
		// pve energy
		if (mReward.energy_pve > 0) {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = mLocalMgr.GetValue("PveEnergy");
            itemInfo.iconName = "Rice";
            itemInfo.itemMaxNum = mReward.energy_pve;
			mRewardList.Add(itemInfo);
		}
		
		// pvp energy
		if (mReward.energy_pvp > 0) {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = mLocalMgr.GetValue("PvpEnergy");
            itemInfo.iconName = "pvpEnergy";
            itemInfo.itemMaxNum = mReward.energy_pvp;
			mRewardList.Add(itemInfo);
		}
		
		// material
		if (mReward.material_list!=null && mReward.material_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.material_list) {
                itemInfo = new NvItemInfo();
                // int.Parse throws on a non-numeric key, which aborts the whole list build.
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}
		
		// equip
		if  (mReward.equip_list!=null && mReward.equip_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.equip_list) {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}

		// scroll
		if (mReward.scroll_list!=null && mReward.scroll_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.scroll_list) {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}

		// craft
		if (mReward.craft_list!=null && mReward.craft_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.craft_list) {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}

		// item
		if (mReward.item_list!=null && mReward.item_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.item_list) {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}

		// trap
		if (mReward.trap_list!=null && mReward.trap_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.trap_list) {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}

		// chara
		if (mReward.chara_list!=null && mReward.chara_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.chara_list) {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                // Character rows also carry their parsed id in itemPrice; pet rows below do the
                // same.
                itemInfo.itemPrice = int.Parse(item.Key);
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}

		if (mReward.pet_list!=null && mReward.pet_list.Count > 0) {
			foreach (KeyValuePair<string, RewardItemBase> item in mReward.pet_list) {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(int.Parse(item.Key));
                itemInfo.iconName = msg.GetResIconName(int.Parse(item.Key));
                itemInfo.itemPrice = int.Parse(item.Key);
                itemInfo.itemMaxNum = item.Value.amount;
				mRewardList.Add(itemInfo);
			}
		}

		return mRewardList;
	}
}
