// Reply of taking a craft off (craftTakeOff).
public class MsgCharaCraftTakeOff : MsgBase
{
	/// <summary>
	/// The craft after it was taken off.
	/// </summary>
	public NvPlayerData.NvCraftAttrData craft;
}
