using System.Collections.Generic;

// Reply of the challenge lists (friendList, initChallenge): the players to challenge, the win bonuses and the
// challenges done/allowed today.
public class MsgFriendList : MsgBase
{
	public List<FriendBase> player_list = new List<FriendBase>();
	public List<ChallengeBonusInfo> bonus_list = new List<ChallengeBonusInfo>();
	public int challenge_num;
	public int max_challenge_num;
}
