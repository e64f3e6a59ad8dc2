/*
 * Fetches the player's daily and event rewards, gift list and invite data from the server, submits
 * invite and gift codes, and keeps display-ready copies for the UI. Each request posts one command
 * with OnOk and OnFailed as callbacks. OnOk sends a successful reply to the builder for its
 * command id, which clears and refills the matching list or fields. It then calls NotifySuccess
 * for every reply, successful or not. Callers read the result flags and list properties after that
 * notification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
			
public class NvRewardProxy : NvProxy
{
	
	private List<DailyRewardDisplayData> mRewardList = new List<DailyRewardDisplayData>();
	
	public List<DailyRewardDisplayData> DailyRewardList
	{
		get
		{
			return mRewardList;
		}
	}
	
	private List<EventRewardDisplayData> mEventRewardList = new List<EventRewardDisplayData>();
	
	public List<EventRewardDisplayData> EventRewardList
	{
		get
		{
			return mEventRewardList;
		}
	}
	
	private List<GiftRewardDisplayData> mGiftList = new List<GiftRewardDisplayData>();
	
	public List<GiftRewardDisplayData> GiftRewardList
	{
		get
		{
			return mGiftList;
		}
	}
	
	/// <summary>
	/// The three counts come straight from server fields, not from the lengths of the display
	/// lists.
	/// </summary>
	private int mDailyRewardNumber = 0;
	
	public int DailyRewardNumber
	{
		get
		{
			return mDailyRewardNumber;
		}
	}
	
	private int mEventRewardNumber = 0;
	
	public int EventRewardNumber
	{
		get
		{
			return mEventRewardNumber;
		}
	}
	
	private int mGiftNumber = 0;
	
	public int GiftNumber
	{
		get
		{
			return mGiftNumber;
		}
	}
	
	/// <summary>
	/// Shared by the reward list and gift list requests. Both reset it to false, and either success
	/// sets it true, so it reflects whichever list reply came last.
	/// </summary>
	public bool isGetListSuccess = false;
	
	private int mRewardIntervalGiftID = 0;
	
	public int RewardIntervalGiftID
	{
		get
		{
			return mRewardIntervalGiftID ;
		}
	}
	
	private int mRewardIntervalNum = 0;
	
	public int RewardIntervalNum
	{
		get
		{
			return mRewardIntervalNum;
		}
	}
	
	private int mBeenInvitedRewardGiftID = 0;
	
	public int BeenInvitedRewardGiftID
	{
		get
		{
			return mBeenInvitedRewardGiftID;
		}
	}
	
	private int mPlayerInviteNum = 0;
	
	public int PlayerInviteNum
	{
		get
		{
			return mPlayerInviteNum;
		}
	}
	
	private int mPlayerRegTime = 0;
	
	public int PlayerRegTime
	{
		get
		{
			return mPlayerRegTime;
		}
	}
	
	private string mPlayerInviteCode;
	
	public string PlayerInviteCode
	{
		get
		{
			return mPlayerInviteCode;
		}
	}
	
	private int mRequestServerSystemTime;
	
	public int RequestServerSystemTime
	{
		get
		{
			return mRequestServerSystemTime;
		}
	}
	
	/// <summary>
	/// Can be set from outside; UpdateInviteInfo changes it only when been_invited is exactly 0 or
	/// 1.
	/// </summary>
	private bool mPlayerBeenInvitedFlag;
	
	public bool PlayerBeenInvitedFlag
	{
		get
		{
			return mPlayerBeenInvitedFlag;
		}
		
		set
		{
			mPlayerBeenInvitedFlag = value;
		}
	}
	
	/// <summary>
	/// Posting an invite code does not reset it, unlike isEnterGiftCodeSuccess, so it keeps its
	/// last value until a success reply sets it.
	/// </summary>
	public bool isEnterInviteCodeSuccess = false;
	
	private List<InviteGiftData> mInviteGiftList = new List<InviteGiftData>();
	
	public List<InviteGiftData> InviteGiftList
	{
		get
		{
			return mInviteGiftList;
		}
	}
	
	private string mInvitePlayerNickname;
	
	public string InvitePlayerNickname
	{
		get
		{
			return mInvitePlayerNickname;
		}
	}
	
	/// <summary>
	/// One slot per EShareInfo_Platform value; _NUM only sizes the array.
	/// </summary>
	private string[] mShareInfoArray = new string[(int)EShareInfo_Platform._NUM];
	
	public string[] ShareInfo
	{
		get
		{
			return mShareInfoArray;
		}
	}
	
	public enum EShareInfo_Platform
	{ 
		E_91ios , 
		E_Android , 
		E_Ios ,		
		_NUM , 
	}
		
	/// <summary>
	/// Posts without arguments; the reply fills DailyRewardList and EventRewardList.
	/// </summary>
	public void RequestRewardList()
	{
		isGetListSuccess = false;	
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_LIST, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ));	
	}
	
	public void RequestGiftList()
	{
		isGetListSuccess = false;	
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_GIFT_LIST, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ));			
	}
	
	public void RequestInviteInfo()
	{
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_INVITE_INFO, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ));	
	}
	
	public void RequestEnterInviteCode(string invite_code)
	{
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_ENTER_INVITE_CODE );
		arg.modifyField("invite_code", invite_code );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_ENTER_INVITE_CODE, arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );	
	}
	
	public bool isEnterGiftCodeSuccess = false;
	
	/// <summary>
	/// A successful reply builds CodeGiftReward from the returned item.
	/// </summary>
	public void RequestEnterGiftCode(string code)
	{
		isEnterGiftCodeSuccess = false;
		NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CODE_GIFT );
		arg.modifyField("code", code );
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CODE_GIFT, arg, 
			new NetworkUtils.NetworkGenericCallback( OnOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnFailed ), false );	
	}
	
	private NvItemInfo mCodeGiftReward;
	
	public NvItemInfo CodeGiftReward
	{
		get
		{
			return mCodeGiftReward;
		}
	}
	
	/// <summary>
	/// A reply with isSuccess false changes no state here, but it still reaches NotifySuccess.
	/// </summary>
	private void OnOk( uint msgId, object obj, object userObj )
	{
		MsgBase m = obj as MsgBase;
		
		if( m.isSuccess )
		{
			switch( (NetworkUtils.ENetworkCmd)msgId )
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_LIST:
				isGetListSuccess = m.isSuccess;
				UpdateRewardList( obj as MsgRewardList );
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_GET_GIFT_LIST:
				isGetListSuccess = m.isSuccess;
				UpdateGiftList( obj as MsgGiftList );
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_INVITE_INFO:
				UpdateInviteInfo( obj as MsgInviteInfo );
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_ENTER_INVITE_CODE:
				isEnterInviteCodeSuccess = m.isSuccess;
				mInvitePlayerNickname = (obj as MsgEnterInviteCode).invite_player_nickname;
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_CODE_GIFT:
				isEnterGiftCodeSuccess = m.isSuccess;
				UpdateGifeCodeReward( obj as MsgCodeGift);
				break;
			}
		}
		
		NotifySuccess( msgId,obj,userObj );
	}
	
	private void OnFailed( uint msgId, string errMessage, object userObj)
	{
		NotifyFailed( msgId,errMessage,userObj );
	}
	
	/// <summary>
	/// Each daily and event entry keeps drop_id and reg_date, the values that
	/// RequestGetReward(int,int) and RequestGetEventReward send back. iconName holds the dictionary
	/// name and iconImgName the icon resource.
	/// </summary>
	private void UpdateRewardList( MsgRewardList msg )
	{
		mDailyRewardNumber = msg.daily_reward_num;
		mEventRewardNumber = msg.event_reward_num;
		mGiftNumber = msg.gift_num;
		
		mRewardList.Clear();
		
		foreach( DailyRewardBase item in msg.daily_reward )
		{
			DailyRewardDisplayData info = new DailyRewardDisplayData();
			info.iconName = msg.GetDictName( item.drop_id );
			info.iconImgName = msg.GetResIconName(item.drop_id);
			info.expire = item.expire;
			info.drop_id = item.drop_id;
			info.reg_date = item.reg_date;
			
			mRewardList.Add( info );
		}
		
		mEventRewardList.Clear();
		
		foreach( EventRewardBase item in msg.event_reward )
		{
			EventRewardDisplayData info = new EventRewardDisplayData();
			info.iconName = msg.GetDictName( item.drop_id );
			info.iconImgName = msg.GetResIconName(item.drop_id);
			info.expire = item.expire;
			info.drop_id = item.drop_id;
			info.reg_date = item.reg_date;
			info.event_id = item.event_id;
			
			mEventRewardList.Add( info );
		}
	}
	
	/// <summary>
	/// Builds the gift display list in five passes. It makes one entry per master gift, marking
	/// fetched ones, and marks gifts present in gift_list as fetchable. It then groups the entries,
	/// runs GiftDisplayLogic.Dispose on each group, and finally moves fetchable gifts ahead of the
	/// rest.
	/// </summary>
	private void UpdateGiftList( MsgGiftList msg )
	{
		mGiftList.Clear();
			
		List<GiftRewardDisplayData> tmpGiftList = new List<GiftRewardDisplayData>();
		
		foreach(GiftRewardBase item in msg.gift_master.Values)
		{
			GiftRewardDisplayData info = new GiftRewardDisplayData();
			info.iconName = msg.GetDictName( item.gift_id );
			info.giftdes = msg.GetDictDesc( item.gift_id );
			
			// The icon comes from the common resource table, keyed by gift id and "0"; when no
			// resource is found, iconImgName stays unset.
			CommonRes res = msg.GetCommRes(item.gift_id.ToString() , "0");
			if( res != null )
			{
				info.iconImgName = res.res_filename;
			}
			
			info.enable_fetch = false;
			
			if( msg.fetched_gift.Contains( item.gift_id ) )
			{
				info.is_fetched = true;
			}
			else
			{
				info.is_fetched = false;
			}
			
			info.fetch_cd = item.fetch_cd;
			info.stack_max = item.stack_max;
			info.gift_type = item.gift_type;
			info.gift_id = item.gift_id;
			info.end_date = item.end_date;
			
			info.logic_id = item.logic_id;
			info.group_id = item.group_id;
			info.is_repeatable = item.is_repeatable;
			info.start_date = item.start_date;
			
			tmpGiftList.Add( info );
			
		}
		
		// Only the first entry with a matching gift_id receives the per-player fields, and a
		// gift_list entry with no master gift is ignored.
		foreach( GiftReward item  in msg.gift_list)
		{
			foreach(GiftRewardDisplayData info in tmpGiftList)
			{
				if( info.gift_id == item.gift_id )
				{
					info.enable_fetch = true;
					info.reg_date = item.reg_date;
					info.mod_date = item.mod_date;
					info.status = item.status;
					info.amount = item.amount;
					info.player_id = item.player_id;
					break;
				}
			}
		}
		
		Dictionary<int,List<GiftRewardDisplayData>> tmpGiftGroup = new Dictionary<int, List<GiftRewardDisplayData>>();
		
		List<GiftRewardDisplayData> tmpList = null;
		
		foreach( GiftRewardDisplayData item in tmpGiftList )
		{
			// A gift with either id at 0 joins group 0 and its logic_id is forced to 0, so group 0
			// is always processed with logic type 0. For example, logic 2 with group 0 becomes
			// logic 0.
			if( item.logic_id == 0 || item.group_id == 0 )
			{
				if( !tmpGiftGroup.TryGetValue(0 , out tmpList) )
				{
					tmpList = new List<GiftRewardDisplayData>();
					item.logic_id = 0;
					tmpList.Add( item );
					tmpGiftGroup.Add( 0 , tmpList );
				}
				else
				{
					item.logic_id = 0;
					tmpList.Add( item );
				}
				
			}
			else
			{
				// Other gifts are grouped by group_id, and each group's logic type is taken from
				// its first member's logic_id.
				if( !tmpGiftGroup.TryGetValue(item.group_id , out tmpList) )
				{
					tmpList = new List<GiftRewardDisplayData>();
					tmpList.Add( item );
					tmpGiftGroup.Add( item.group_id , tmpList );
				}
				else
				{
					tmpList.Add( item );
				}
			}
		}
		
		tmpGiftList.Clear();
		
		foreach(List<GiftRewardDisplayData> item in tmpGiftGroup.Values )
		{
			// Every group holds at least one entry, so item[0] exists. Members are appended after
			// Dispose returns, in the list's order at that point.
			GiftDisplayLogic.Dispose( item ,(GDLogicType) (item[0].logic_id));
			
			foreach(GiftRewardDisplayData info in item )
			{
				tmpGiftList.Add( info );
			} 
		}
		
		tmpGiftGroup.Clear();
		
		// Stable partition: fetchable entries move to mGiftList, and i stays put after RemoveAt.
		// For example, A(no), B(yes), C(no), D(yes) gives B, D, then A, C.
		for(int i = 0  ; i < tmpGiftList.Count ;)
		{
			if( tmpGiftList[i].enable_fetch )
			{
				mGiftList.Add( tmpGiftList[i] );
				tmpGiftList.RemoveAt(i);
			}
			else
			{
				i ++;
			}
		}
		
		foreach(GiftRewardDisplayData info in tmpGiftList )
		{
			mGiftList.Add( info );
		}
		
		tmpGiftList.Clear();
	}
	
	/// <summary>
	/// Reads the reward settings, the player's invite count and code, and the share texts, then
	/// builds InviteGiftList. The interval and been-invited gift ids must be keys in msg.dict, or
	/// the dictionary indexers throw KeyNotFoundException.
	/// </summary>
	private void UpdateInviteInfo( MsgInviteInfo msg )
	{
		mRewardIntervalGiftID = msg.reward_info.reward_interval_gift.gift_id;
		mBeenInvitedRewardGiftID = msg.reward_info.been_invite_reward.gift_id;
		mRewardIntervalNum = msg.reward_info.reward_interval_num;
		Dictionary<string, RewardGiftBase> rewardHash = msg.reward_info.reward_hash;
		
		mPlayerInviteNum = msg.player_invite_info.invite_num;
		mPlayerRegTime = msg.player_invite_info.reg_date;
		mPlayerInviteCode = msg.player_invite_info.invite_code;
		
		// Any value other than 0 or 1 leaves the previous flag unchanged.
		if( msg.been_invited == 0 )
		{
			mPlayerBeenInvitedFlag = false;
		}
		else if( msg.been_invited == 1 )
		{
			mPlayerBeenInvitedFlag = true;
		}
		
		mRequestServerSystemTime = msg.system_time;
		
		// Sorted by numeric gift id, which sets the order of the middle part of InviteGiftList.
		SortedDictionary<int, InviteGiftData> dictDisplayInfo = new SortedDictionary<int, InviteGiftData>();
		
		foreach (KeyValuePair<string, DictItem> item in msg.dict) 
		{
			InviteGiftData info = new InviteGiftData();
			info.iconName = msg.GetDictName(int.Parse(item.Key));
			info.giftdes = msg.GetDictDesc(int.Parse(item.Key));
			info.gift_id = int.Parse(item.Key);
			CommonRes res = msg.GetCommRes(item.Key, "0");
			if (res != null) 
			{
				info.iconImgName = res.res_filename;
			}
			dictDisplayInfo.Add(int.Parse(item.Key), info);
		}
		
		// reward_hash keys are numeric text compared with the invite count. Example: key "5" with
		// a matching gift and 7 invites gives gift_num "+5" and is_fetched true; with 3 invites
		// only gift_num is set.
		foreach(KeyValuePair<string,RewardGiftBase> item in rewardHash)
		{
			foreach(KeyValuePair<int,InviteGiftData> info in dictDisplayInfo)
			{
				if( item.Value.gift_id == info.Key )
				{
					if( mPlayerInviteNum >= int.Parse( item.Key) )
					{
						dictDisplayInfo[info.Key].is_fetched = true;
					}
					dictDisplayInfo[info.Key].gift_num ="+"+ item.Key ;
				}
			}
		}
		
		// Overwrites any "+n" set above for the interval gift.
		dictDisplayInfo[mRewardIntervalGiftID].gift_num = "...";
		
		
		mInviteGiftList.Clear();
		
		
		// Final order: the been-invited gift, then every other gift by ascending id, then the
		// interval gift.
		mInviteGiftList.Add( dictDisplayInfo[mBeenInvitedRewardGiftID] );
		
		foreach(KeyValuePair<int,InviteGiftData> item in dictDisplayInfo)
		{
			if( item.Key != mBeenInvitedRewardGiftID && item.Key != mRewardIntervalGiftID )
			{
				mInviteGiftList.Add( item.Value );
			}
		}
		
		mInviteGiftList.Add( dictDisplayInfo[mRewardIntervalGiftID] );
		
		dictDisplayInfo.Clear();		
		
		// fetch share info
		mShareInfoArray[(int)EShareInfo_Platform.E_91ios] = msg.share_info.ios91;
		mShareInfoArray[(int)EShareInfo_Platform.E_Android] = msg.share_info.android;
		mShareInfoArray[(int)EShareInfo_Platform.E_Ios] = msg.share_info.ios;
	}
	
	/// <summary>
	/// Replaces CodeGiftReward with a single entry built from the reply's item id and amount.
	/// </summary>
	private void UpdateGifeCodeReward( MsgCodeGift msg )
	{
		mCodeGiftReward = new NvItemInfo();
		mCodeGiftReward.itemName = msg.GetDictName(msg.item.item_id);
		mCodeGiftReward.iconName = msg.GetResIconName(msg.item.item_id);
		mCodeGiftReward.itemMaxNum = msg.item.amount;
	}
}
