// Reply of moving a craft to another slot of its character (craftChangeSlot).
public class MsgCharaCraftChangeSlot : MsgBase
{
	/// <summary>
	/// The craft after the move.
	/// </summary>
	public NvPlayerData.NvCraftAttrData craft;
}
