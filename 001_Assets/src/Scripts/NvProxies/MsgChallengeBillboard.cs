using System.Collections.Generic;

// Reply of the arena billboard (challengeBillboard): the player's rank and reward, the opponents,
// the top ten and the latest challenges.
public class MsgChallengeBillboard : MsgBase
{
	public int reward;
	public int is_reward_taken;
	public int rank;
	public List<FriendBase> opponents = new List<FriendBase>();
	public List<FriendBase> top10 = new List<FriendBase>();
	public List<ChallengeLog> challenge_log = new List<ChallengeLog>();
}
