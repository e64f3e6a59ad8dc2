/*
 * Fetches the list of players who can be challenged, the bonus list and the current and maximum
 * challenge counts. On a successful reply the caches are replaced; listeners are notified either
 * way.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvChallengeInitProxy : NvProxy
{
	private int mChallengeNum;
	private int mMaxChallengeNum;

	private List<FriendBase> mPlayerList = new List<FriendBase>();
	private List<ChallengeBonusInfo> mBonusList = new List<ChallengeBonusInfo>();

	public List<FriendBase> ChallengerList
	{
		get { return mPlayerList;}
	}	
	
	public List<ChallengeBonusInfo> BonusList
	{
		get {return mBonusList;}
	}

	public int ChallengeNum
	{
		get { return mChallengeNum;}
	}

	public int MaxChallengeNum
	{
		get { return mMaxChallengeNum; }
	}

	public void RequestChallengePlayerList()
	{
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHALLENGE_INIT,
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
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHALLENGE_INIT:
				UpdatePlayerList(obj as MsgFriendList);
				break;
			}
		}
		
		NotifySuccess(msgId, obj, userObj);
	}
	
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}

	/// <summary>
	/// Clears before refilling, so entries missing from the new reply do not linger.
	/// </summary>
	private void UpdatePlayerList(MsgFriendList msg)
	{
		mPlayerList.Clear();
		foreach(FriendBase base_info in msg.player_list)
		{	
			mPlayerList.Add(base_info);
		}	
								
		mBonusList.Clear();
		foreach(ChallengeBonusInfo bouns_info in msg.bonus_list)
		{
			mBonusList.Add(bouns_info);
		}
							
		mChallengeNum = msg.challenge_num;
		mMaxChallengeNum = msg.max_challenge_num;
	}
}
