// Reply of exchanging two crafts (craftExchange): the craft and the one it was exchanged with.
public class MsgCharaCraftExchange : MsgBase
{
	/// <summary>
	/// craft is the one moved; t_craft is the one it was exchanged with.
	/// </summary>
	public NvPlayerData.NvCraftAttrData craft;
	public NvPlayerData.NvCraftAttrData t_craft;
}
