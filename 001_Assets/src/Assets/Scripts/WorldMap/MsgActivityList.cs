using System.Collections.Generic;

// Reply of the events billboard (eventsBillboard): the running and announced events.
public class MsgActivityList : MsgBase
{
	/// <summary>
	/// processActivityList replaces the manager's list with these events, in this order.
	/// </summary>
	public List<MsgActivityData> events = new List<MsgActivityData>();
}
