// Reply of the session check (checkSession): session_expire 1 when the session has run out.
public class MsgChkSession : MsgBase
{
	public int session_expire;
}
