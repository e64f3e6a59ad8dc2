using System.Collections.Generic;

// The friends lists of a reply: the players of each list by kind (FriendsSceneController.E_FRIEND_TYPE as a
// string), the friend limit and the friend challenges left today.
public class FriendsAll : MsgBase
{
	public Dictionary<string, List<FriendBase>> friend_list = new Dictionary<string, List<FriendBase>>();
	public int max_friend_num;
	public int remain_friend_challenge;
	public int max_friend_challenge;
}
