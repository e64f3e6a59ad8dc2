// Reply of putting a craft on (craftPutOn): the craft and the one it replaced, if any.
public class MsgCharaCraftPutOn : MsgBase
{
	/// <summary>
	/// old_craft is the craft that was replaced, if any.
	/// </summary>
	public NvPlayerData.NvCraftAttrData craft;
	public NvPlayerData.NvCraftAttrData old_craft;
}
