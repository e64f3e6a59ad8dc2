// Reply of the friends lists (friendListAll, friendRequest): all of FriendsAll.
public class MsgFriendListAll : FriendsAll
{
}
