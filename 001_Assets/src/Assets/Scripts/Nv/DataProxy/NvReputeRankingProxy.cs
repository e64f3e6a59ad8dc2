/*
 * Caches the reputation ranking reply for today and yesterday, along with the bonus list and a
 * description text. RequestReputeRanking posts the command, and a successful reply flows through
 * OnOk into UpdatePlayerList, which rebuilds every list and counter before listeners are notified.
 * Failures are only forwarded.
 */
using UnityEngine;
using System.Collections.Generic;
using NetworkUtils;

/// <summary>
/// One bonus row, built in UpdatePlayerList from a ReputeBonusInfo entry.
/// </summary>
public class NvReputeRankingBonusInfo
{
	public int maturity;
	public string ItemIconName;
	public string ItemName;
}

public class NvReputeRankingProxy : NvProxy {

	/// <summary>
	/// These properties hand out the live lists, so callers see later refreshes, and any change a
	/// caller makes alters the proxy's data.
	/// </summary>
	public List<ReputeInfo> TodayRankList { 
		get {
			return mToday_Rank;
		}
	}
	
	public List<ReputeInfo> YesterdayRankList { 
		get {
			return mYesterday_Rank;
		}
	}
	
	public List<NvReputeRankingBonusInfo > BonusList { 
		get {
			return mBonusList;
		}
	}
	
	public int TodayWinNum { 
		get {
			return mToday_Win_Num;
		}
	}
	
	public int YesterdayWinNum { 
		get {
			return mYesterday_Win_Num;
		}
	}
	
	public int TodayReputeNum { 
		get {
			return mToday_Repute_Num;
		}
	}

	public int YesterdayReputeNum { 
		get {
			return mYesterday_Repute_Num;
		}
	}
	
	public int TodayRank {
		get {
			return mToday_rank_num;
		}
	}
	
	public int YesterdayRank {
		get {
			return mYesterday_rank_num;
		}
	}
	
	public string ReputeDec { 
		get {
			return mReputeDec;
		}
	}
	
	
	private int mToday_Repute_Num;
	private int mToday_Win_Num;
	private int mToday_rank_num;

	private int mYesterday_Repute_Num;
	private int mYesterday_Win_Num;
	private int mYesterday_rank_num;

	
	private List<ReputeInfo > mToday_Rank = new List<ReputeInfo >();
	private List<ReputeInfo > mYesterday_Rank = new List<ReputeInfo >();
	private List<NvReputeRankingBonusInfo > mBonusList = new List<NvReputeRankingBonusInfo >();
	
	private string mReputeDec;
	

	
	/// <summary>
	/// Uses the postCommand overload that takes no argument; the reply returns through OnOk or
	/// OnFailed.
	/// </summary>
	public void RequestReputeRanking ()
	{
		NvNetworkHandler.getInstance().postCommand
		(
			(uint)ENetworkCmd.eNC_MSG_REPUTE_RANKING,
			new NetworkGenericCallback(OnOk),
			new NetworkGenericErrorCallback(OnFailed)
		);
	}
	
    private void OnOk(uint msgId, object obj, object userObj)
    {
    	MsgBase msg = obj as MsgBase;
    	if (msg.isSuccess)
    	{    		
    		switch ((ENetworkCmd)(int)msgId)
    		{
    		case ENetworkCmd.eNC_MSG_REPUTE_RANKING:
    			UpdatePlayerList (obj as MsgReputeRanking);
    			break;
    		default:
    			break;
    		}
    	}
    	else
    	{
    	}
    	
    	// Listeners are notified whether or not isSuccess holds.
    	NotifySuccess(msgId, obj, userObj);
    }
	
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);		
	}
	
	/// <summary>
	/// Each list is cleared before refilling, so the previous ranking is dropped even if the new
	/// lists are empty. The reply's ReputeInfo objects are stored as they are, after portraitName
	/// is set from the resource keyed by chara_id and "0"; without that resource, portraitName
	/// keeps its value.
	/// </summary>
	private void UpdatePlayerList (MsgReputeRanking msg)
	{
    	mToday_Rank.Clear ();
		CommonRes avatarRes = null;
		foreach (ReputeInfo r in msg.current_maturity_top10)
		{
			avatarRes = msg.GetCommRes ("" + r.chara_id, "0");
			if (avatarRes != null)
			{
				r.portraitName = avatarRes.res_filename;
			}
			mToday_Rank.Add (r);
		}
		
    	mYesterday_Rank.Clear ();
		foreach (ReputeInfo r in msg.last_maturity_top10)
		{
			avatarRes = msg.GetCommRes ("" + r.chara_id, "0");
			if (avatarRes != null)
			{
				r.portraitName = avatarRes.res_filename;
			}
			mYesterday_Rank.Add (r);
		}
		

		mToday_Repute_Num = msg.current_maturity;
		mYesterday_Repute_Num = msg.last_maturity;
		
		mToday_Win_Num = msg.current_win_count;
		mYesterday_Win_Num = msg.last_win_count;

		mToday_rank_num = msg.current_rank;
		mYesterday_rank_num = msg.last_rank;
		
    	// Each bonus takes its icon and name from the reply's resource and dictionary data keyed
    	// by drop_id, and its maturity is copied as given.
    	mBonusList.Clear ();
        foreach (ReputeBonusInfo bi in msg.bonus_list)
        {
        	CommonRes itemIconRes;
			NvReputeRankingBonusInfo reputeItem = new NvReputeRankingBonusInfo ();
			itemIconRes = msg.GetCommRes ("" + bi.drop_id, "0");
			if (itemIconRes != null)
			{
				reputeItem.ItemIconName = itemIconRes.res_filename;
			}
			
		   	reputeItem.ItemName = msg.GetDictName (bi.drop_id);
			reputeItem.maturity = bi.maturity;
			mBonusList.Add (reputeItem);
        }
 
		// dec
		mReputeDec = msg.GetDictDesc (msg.description_id);

	}
}
