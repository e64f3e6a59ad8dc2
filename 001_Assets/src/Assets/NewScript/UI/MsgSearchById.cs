// Reply of looking a player up by id (searchByPlayerId).
public class MsgSearchById : MsgBase
{
	public FriendBase tgt_player;
}
