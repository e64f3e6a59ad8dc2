/*
 * Sends reward, gift and money-tree requests to the server and turns each successful reply into
 * display entries. Every request method posts one command with OnOk and OnFailed as callbacks.
 * OnOk records isSuccess and picks a handler by command id. It then raises NotifySuccess whether
 * or not the server reported success, so listeners must read isSuccess, ErrorCode and ErrorMsg.
 * Single rewards fill RewardList in a fixed order, while the multi-item command fills
 * RewardMultiDict, merging entries by display name. LoadLocalMgr has to run before a reply with
 * experience, gold, coin, maturity or energy arrives, because those entries take localized names
 * from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvGetRewardProxy : NvProxy
{
	
	/// <summary>
	/// Last reward received from a single-reward reply; UpdateReward replaces it on each call, and
	/// the multi-item path does not touch it.
	/// </summary>
	private RewardBase mReward;
		
	public RewardBase Reward
	{
		get
		{
			return mReward;
		}
	}
	
	/// <summary>
	/// Rebuilt by UpdateReward on every item, daily, event, water or shake reply; the multi-item
	/// reply leaves it as it was.
	/// </summary>
	private List<NvItemInfo> mRewardList = new List<NvItemInfo>();

	public List<NvItemInfo> RewardList
	{
		get
		{
			return mRewardList;
		}
	}
	
	/// <summary>
	/// Keyed by localized item name, so two rewards that resolve to the same name share one entry
	/// whose count is their sum.
	/// </summary>
	private Dictionary<string, NvItemInfo> mRewardMultiDict = new Dictionary<string, NvItemInfo>();
	
	public Dictionary<string, NvItemInfo> RewardMultiDict
	{
		get
		{
			return mRewardMultiDict;
		}
	}

	/// <summary>
	/// Number of items consumed: UpdateReward sets it to 1, and UpdateRewardMulti sets it to the
	/// reply's use_num.
	/// </summary>
	private int mRewardMultiConsume;
	
	public int RewardMultiConsume 
	{
		get
		{
			return mRewardMultiConsume;
		}
	}
	
	private GiftInfo mGift;
	
	/// <summary>
	/// Filled only when a reply arrives with isSuccess false. OnFailed leaves ErrorMsg and
	/// ErrorCode as they were, so both can still hold values from an earlier reply.
	/// </summary>
	public string ErrorMsg = string.Empty;
	
	public string GiftSuccessMsg = string.Empty;
	
	public int ErrorCode = -1;
	
	/// <summary>
	/// Copied from each reply in OnOk before dispatch; posting a new request does not reset it.
	/// </summary>
	public bool isSuccess;

	private NvLocalizationManager mLocalMgr;
	
	public void LoadLocalMgr(NvLocalizationManager mgr)
	{
		mLocalMgr = mgr;
	}
	
	/// <summary>
	/// Writes the item id, as text, into the command's preset argument; a successful reply is
	/// handled by UpdateReward.
	/// </summary>
	public void RequestGetReward(int itemID)
	{
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM );
		arg.modifyField("item_id", itemID.ToString() );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM, arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );	
	}
	
	/// <summary>
	/// Picks the command by count. Zero or a negative count posts nothing, and 1 goes through
	/// RequestGetReward(int). Anything larger, for example 3, posts the multi-item command with
	/// item_id and amount "3". That argument is built new with addField rather than taken from
	/// queryNetworkArgument.
	/// </summary>
	public void RequestGetRewardAll(int itemID,int itemCount)
	{
		if(itemCount <= 0)
			return;
		
		if( itemCount <= 1)
		{
			RequestGetReward(itemID);
			return;
		}
				
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("item_id", itemID.ToString() );
		arg.addField("amount", itemCount.ToString() );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_MULTI_ITEM, arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );			
	}
	
	/// <summary>
	/// Sends a drop id and registration date, the same pair each daily reward list entry carries; a
	/// successful reply is handled by UpdateReward.
	/// </summary>
	public void RequestGetReward(int rewardID,int reg_date)
	{
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_USE_REWARD );
		arg.modifyField("drop_id", rewardID.ToString() );
		arg.modifyField("reg_date", reg_date.ToString() );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USE_REWARD , arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );	
	}
	
	/// <summary>
	/// Same as the daily variant, but also sends event_id, matching the fields of an event reward
	/// entry.
	/// </summary>
	public void RequestGetEventReward(int rewardID,int reg_date,int event_id)
	{
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_USE_EVENT_REWARD );
		arg.modifyField("drop_id", rewardID.ToString() );
		arg.modifyField("reg_date", reg_date.ToString() );
		arg.modifyField("event_id", event_id.ToString() );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USE_EVENT_REWARD, arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );		
	}
	
	/// <summary>
	/// A successful reply goes to UpdateShakeMoneyTreeReward, which also records mcoin_next in
	/// MCoin.
	/// </summary>
	public void RequestGetRewardAfterShakeMoneyTree( int type )
	{
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHAKE_MONEY_TREE );
		arg.modifyField("type", type.ToString() );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHAKE_MONEY_TREE, arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );		
	}
	
	/// <summary>
	/// A successful reply goes to UpdateGift, which may set GiftSuccessMsg.
	/// </summary>
	public void RequestGetGift( int gift_id )
	{		
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_USE_GIFT );
		arg.modifyField("gift_id", gift_id.ToString() );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USE_GIFT, arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );	
	}
	
	/// <summary>
	/// Holds mcoin_next from the last shake reply; it stays 0 until one arrives.
	/// </summary>
	public int MCoin
	{
		get
		{
			return mMCoin;
		}
	}
	
	/// <summary>
	/// Sends the target player's id as tgt_player_id; the reply is read as MsgGetReward by
	/// UpdateReward.
	/// </summary>
	public void RequestGetRewardAfterWaterFriendMoneyTree( int player_id )
	{
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_WATER_MONEY_TREE );
		arg.modifyField("tgt_player_id", player_id.ToString() );
		NvNetworkHandler.getInstance().postCommand((uint) NetworkUtils.ENetworkCmd.eNC_MSG_WATER_MONEY_TREE , arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );	
	}

	/// <summary>
	/// Every reply object is cast to MsgBase, and a failed one to MsgError, so the reply types must
	/// derive from these. A command id not listed in the switch still sets isSuccess and still
	/// notifies.
	/// </summary>
	private void OnOk( uint msgId, object obj, object userObj )
	{
		MsgBase m = obj as MsgBase;
		
		isSuccess = m.isSuccess;
		
		if( m.isSuccess )
		{
			switch( (NetworkUtils.ENetworkCmd)msgId )
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM:
			case NetworkUtils.ENetworkCmd.eNC_MSG_USE_REWARD:
			case NetworkUtils.ENetworkCmd.eNC_MSG_USE_EVENT_REWARD:
			// These four commands are all read as MsgGetReward and share one builder.
			case NetworkUtils.ENetworkCmd.eNC_MSG_WATER_MONEY_TREE:
				UpdateReward( obj as MsgGetReward );
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_MULTI_ITEM:
				UpdateRewardMulti( obj as MsgGetRewardMulti );
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_SHAKE_MONEY_TREE:
				UpdateShakeMoneyTreeReward( obj as MsgShakeMoneyTree );
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_USE_GIFT:
				UpdateGift( obj as MsgGetGift );
				break;
			}
		}
		else
		{
			// A reply with isSuccess false is read as MsgError; its code and message text become
			// ErrorCode and ErrorMsg.
			MsgError errMsg = obj as MsgError;
			
			ErrorCode = errMsg.err.code;
			ErrorMsg = errMsg.err.message.message;
		}
		
		// Runs for failed replies too. Errors delivered to OnFailed go through NotifyFailed
		// instead.
		NotifySuccess( msgId,obj,userObj );
	}
	
	private void OnFailed( uint msgId, string errMessage, object userObj)
	{
		NotifyFailed( msgId,errMessage,userObj );
	}
	
	/// <summary>
	/// Flattens a RewardBase into RewardList. The six totals come first, in the order exp, gold,
	/// mcoin, maturity, PvE energy, PvP energy, each only when above 0. Then comes one entry per
	/// key of the material, equip, scroll, craft, item, trap, chara and pet maps, in that order.
	/// Map keys are numeric ids stored as text, and int.Parse throws on any other text.
	/// </summary>
	private void UpdateReward( MsgGetReward msg )
	{
		mReward = msg.reward;
		
		if( msg.item != null )
		{
			// Player base data is refreshed from the item's owner only when the reply carries an
			// item.
			mPlayer.SetBaseData( msg.item.owner );
		}
		
		// Cleared first, so a reply with no positive totals and only empty maps leaves an empty
		// list rather than the previous reward.
		mRewardList.Clear();
		mRewardMultiConsume = 1;
		
		NvItemInfo info = new NvItemInfo();
		
		// Example: exp 50, gold 0 and mcoin 10 give two entries, experience 50 and then coin 10;
		// the gold block is skipped.
		if( mReward.exp > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("ExpNoComma");
			info.iconName = "exp";
			info.itemMaxNum = mReward.exp;
			mRewardList.Add(info);
		}
		
		if( mReward.gold > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("GoldNoComma");
			info.iconName = "money";
			info.itemMaxNum = mReward.gold;
			mRewardList.Add(info);
		}
		
		if( mReward.mcoin > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("MCoin");
			info.iconName = "mcoin";
			info.itemMaxNum = mReward.mcoin;
			mRewardList.Add(info);
		}
		
		if( mReward.maturity > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("MaturityNoComma");
			info.iconName = "maturity";
			info.itemMaxNum = mReward.maturity;
			mRewardList.Add(info);
		}
		
		if( mReward.energy_pve > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("PveEnergy");
			info.iconName = "Rice";
			info.itemMaxNum = mReward.energy_pve;
			mRewardList.Add(info);
		}
		
		if( mReward.energy_pvp > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("PvpEnergy");
			info.iconName = "pvpEnergy";
			info.itemMaxNum = mReward.energy_pvp;
			mRewardList.Add(info);
		}
		
		if( mReward.material_list != null && mReward.material_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.material_list)
			{
				info = new NvItemInfo();
				// Name and icon are looked up by the parsed id in the reply's own tables.
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			}
		}
		
		if( mReward.equip_list != null && mReward.equip_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.equip_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			}
		}
		
		
		if( mReward.scroll_list != null && mReward.scroll_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.scroll_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			}
		}
		
		if( mReward.craft_list != null && mReward.craft_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.craft_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			} 
		}
		
		if( mReward.item_list != null && mReward.item_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.item_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			}
		}
		
		if( mReward.trap_list != null && mReward.trap_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.trap_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			}
		}
		
		if( mReward.chara_list != null && mReward.chara_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.chara_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				// For characters the numeric id is also stored in itemPrice; only chara and pet
				// entries set this field.
				info.itemPrice = int.Parse(item.Key);
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			}
		}
		
		if( mReward.pet_list != null && mReward.pet_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in mReward.pet_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemPrice = int.Parse(item.Key);
				info.itemMaxNum = item.Value.amount;
				mRewardList.Add(info);
			}
		}
	}
	
	/// <summary>
	/// Same flattening as UpdateReward, but every entry goes through AddRewardDict, so identical
	/// names add up instead of appearing twice. RewardList and mReward keep their earlier contents.
	/// </summary>
	private void UpdateRewardMulti( MsgGetRewardMulti msg )
	{
		if( msg.item != null )
		{
			mPlayer.SetBaseData( msg.item.owner );
		}
		
		mRewardMultiDict.Clear();
		// Taken from the reply rather than from the amount sent by RequestGetRewardAll.
		mRewardMultiConsume = msg.use_num;
		
		RewardBase reward = msg.reward;
		
		NvItemInfo info = new NvItemInfo();
		
		if( reward.exp > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("ExpNoComma");
			info.iconName = "exp";
			info.itemMaxNum = reward.exp;
			AddRewardDict(info);
		}
		
		if( reward.gold > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("GoldNoComma");
			info.iconName = "money";
			info.itemMaxNum = reward.gold;
			AddRewardDict(info);
		}
		
		if( reward.mcoin > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("MCoin");
			info.iconName = "mcoin";
			info.itemMaxNum = reward.mcoin;
			AddRewardDict(info);
		}
		
		if( reward.maturity > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("MaturityNoComma");
			info.iconName = "maturity";
			info.itemMaxNum = reward.maturity;
			AddRewardDict(info);
		}
		
		if( reward.energy_pve > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("PveEnergy");
			info.iconName = "Rice";
			info.itemMaxNum = reward.energy_pve;
			AddRewardDict(info);
		}
		
		if( reward.energy_pvp > 0 )
		{
			info = new NvItemInfo();
			info.itemName = mLocalMgr.GetValue("PvpEnergy");
			info.iconName = "pvpEnergy";
			info.itemMaxNum = reward.energy_pvp;
			AddRewardDict(info);
		}
		
		if( reward.material_list != null && reward.material_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.material_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			}
		}
		
		if( reward.equip_list != null && reward.equip_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.equip_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			}
		}
		
		
		if( reward.scroll_list != null && reward.scroll_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.scroll_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			}
		}
		
		if( reward.craft_list != null && reward.craft_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.craft_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			}
		}
		
		if( reward.item_list != null && reward.item_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.item_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			}
		}
		
		if( reward.trap_list != null && reward.trap_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.trap_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			} 
		}
		
		if( reward.chara_list != null && reward.chara_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.chara_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemPrice = int.Parse(item.Key);
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			}
		}
		
		if( reward.pet_list != null && reward.pet_list.Count > 0)
		{
			foreach(KeyValuePair<string,RewardItemBase> item in reward.pet_list)
			{
				info = new NvItemInfo();
				info.itemName = msg.GetDictName(int.Parse(item.Key));
				info.iconName = msg.GetResIconName(int.Parse(item.Key));
				info.itemPrice = int.Parse(item.Key);
				info.itemMaxNum = item.Value.amount;
				AddRewardDict(info);
			}
		}
	}
	
	/// <summary>
	/// Merges entries by itemName. Example: an entry named Ore with 2, then another id also named
	/// Ore with 3, leaves one Ore entry with 5. The object kept is the first one added, so its icon
	/// and itemPrice stay as they were.
	/// </summary>
	private void AddRewardDict(NvItemInfo info)
	{
		NvItemInfo itemInfo = null;
		
		if( mRewardMultiDict.TryGetValue( info.itemName, out itemInfo))
		{
			itemInfo.itemMaxNum += info.itemMaxNum;
		}
		else
		{
			mRewardMultiDict.Add(info.itemName, info );
		}
	}
	
	/// <summary>
	/// Set only by UpdateShakeMoneyTreeReward and read through MCoin.
	/// </summary>
	private int mMCoin;
	
	/// <summary>
	/// Reuses UpdateReward for the list, then applies base data from reward.owner. This runs after
	/// UpdateReward, so it overrides any owner data applied from msg.item there.
	/// </summary>
	private void UpdateShakeMoneyTreeReward( MsgShakeMoneyTree msg )
	{
		UpdateReward( msg );
		mPlayer.SetBaseData( msg.reward.owner );
		mMCoin = msg.mcoin_next;
	}
	
	/// <summary>
	/// Public, unlike the other update methods. When the reply has no item, neither the player data
	/// nor GiftSuccessMsg changes, so GiftSuccessMsg may still hold an earlier gift's text.
	/// </summary>
	public void UpdateGift( MsgGetGift msg )
	{
		if( msg.item != null )
		{
			mPlayer.SetBaseData( msg.item.owner );
			
			GiftSuccessMsg = string.Empty;
			// The text is the gift's dictionary description, looked up by gift_id in the reply.
			GiftSuccessMsg = msg.GetDictDesc(msg.gift.gift_id);
		}
	}
}
