// Reply of whether the dungeon may be entered (isDungeonAvail): 1 yes.
public class MsgDungeonAvail : MsgBase
{
	/// <summary>
	/// This is an int, not a bool. Only 1 means the dungeon may be entered.
	/// </summary>
	public int dungeon_avail;
}
