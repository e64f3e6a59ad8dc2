// The reply of a request the game server refused ("success": 0): err holds the error code and the message to show.
public class MsgError : MsgBase
{
	public ErrorMsgBase err;
}
