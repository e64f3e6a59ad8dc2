// Reply of strengthening a craft (craftStrengthen): the craft after it and the rate applied.
public class MsgCharaCraftStrengthen : MsgBase
{
	/// <summary>
	/// rate is the rate the strengthening applied.
	/// </summary>
	public NvPlayerData.NvCraftAttrData craft;
	public double rate;
}
