using System.Collections.Generic;

// Reply of looking players up by level (searchByLevel).
public class MsgSearchByLevel : MsgBase
{
	public List<FriendBase> list = new List<FriendBase>();
}
