/*
 * Requests the challenge billboard and caches the reward, rank, opponents, top-10 list and
 * challenge log from the reply. The caches are updated only on a successful reply to that command,
 * but listeners are notified whether the reply succeeded or not. The log is also turned into one
 * localized multi-line string.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvChallengeBillboardProxy : NvProxy
{
	private int mReward;
	private int mRewardTaken;
	private int mRank;

	private string mChallengeLogStr;

	private List<ChallengeLog> mChallengeLog = new List<ChallengeLog>();
	private List<FriendBase> mOpponentList = new List<FriendBase>();
	private List<FriendBase> mTop10List = new List<FriendBase>();

	public int	Reward
	{
		get { return mReward;}
	}
	
	/// <summary>
	/// The server reports is_reward_taken as 1 when the reward has been claimed.
	/// </summary>
	public bool isRewardTaken
	{
		get { return mRewardTaken == 1;}
	}
	
	public int	PlayerRank
	{
		get { return mRank;}
	}

	public string	ChallengeLogStr
	{
		get { return mChallengeLogStr;}
	}

	public List<FriendBase>	OpponentList
	{
		get { return mOpponentList;}
	}
	
	public List<FriendBase>	Top10List
	{
		get { return mTop10List;}
	}

	public void RequestChallengeBillboard()
	{
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHALLENGE_BILLBOARD,
		                                           new NetworkUtils.NetworkGenericCallback(OnOk),
		                                           new NetworkUtils.NetworkGenericErrorCallback(OnFailed));	
	}

	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg = obj as MsgBase;
		if(msg.isSuccess)
		{	
			switch ((NetworkUtils.ENetworkCmd)msgId)
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHALLENGE_BILLBOARD:
				UpdateBillboardData(obj as MsgChallengeBillboard);
				break;
			}
		}
		
		// Called even when msg.isSuccess is false, so listeners must check the message themselves.
		NotifySuccess(msgId, obj, userObj);
	}
	
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}

	private void UpdateBillboardData(MsgChallengeBillboard msg)
	{
		mReward = msg.reward;							
		mRewardTaken = msg.is_reward_taken;							
		mRank = msg.rank;
		
		mOpponentList.Clear();

		CommonRes resTemp = null;	

		foreach(FriendBase opponent_info in msg.opponents)
		{		
			// Looks up the portrait by chara_id under key "0"; an entry with no resource keeps its
			// existing portraitName.
			resTemp = msg.GetCommRes(opponent_info.chara_id.ToString(), "0");		
			if( resTemp != null )
			{
				opponent_info.portraitName = resTemp.res_filename;
			}	
				
			mOpponentList.Add(opponent_info);
		}	
							
		mTop10List.Clear();
		foreach(FriendBase top10_info in msg.top10)
		{			
			resTemp = msg.GetCommRes(top10_info.chara_id.ToString(), "0");		
			if( resTemp != null )
			{
				top10_info.portraitName = resTemp.res_filename;
			}
			
			mTop10List.Add(top10_info);
		}	
		
		mChallengeLog.Clear();
		foreach(ChallengeLog log in msg.challenge_log)
		{	
			mChallengeLog.Add(log);
		}
		
		BuildChallengeLog2Str();
	}

	/// <summary>
	/// Rebuilds the string from scratch. Status "w" uses the win template and "l" the lose
	/// template; other statuses are skipped. %1 becomes the nickname between the rank's color code
	/// and "[-]", %2 becomes the rank, and each entry ends with a newline.
	/// </summary>
	private void BuildChallengeLog2Str()
	{
		NvLocalizationManager ins = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

		mChallengeLogStr = string.Empty;
		foreach(ChallengeLog log in mChallengeLog)
		{
			if (log.status.Equals("w"))
			{
				string str = ins.GetValue("ArenaChallengeLogWin");
				str = str.Replace("%1", Utility.Rank2ColorCode(log.chara_rank) + log.nickname + "[-]");
				str = str.Replace("%2", "" + log.rank);
				str += "\n";
				mChallengeLogStr += str;
			}
			else if(log.status.Equals("l"))
			{
				string str = ins.GetValue("ArenaChallengeLogLose");
				str = str.Replace("%1", Utility.Rank2ColorCode(log.chara_rank) + log.nickname + "[-]");
				str = str.Replace("%2", "" + log.rank);
				str += "\n";
				mChallengeLogStr += str;
			}
		}
	}
}
