using System.Collections.Generic;

// Reply of the world session (createSession, eNC_MSG_SESSION): the session id and the world servers by id
// (what the title scene reads as NvCreateSession.mSession).
public class MsgSession : MsgBase
{
	public string session_id;
	public Dictionary<string, WorldServerStatus> world_list = new Dictionary<string, WorldServerStatus>();
}
