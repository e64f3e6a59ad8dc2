// Reply of using a scroll to make a craft (useScroll): the craft made.
public class MsgCharaScrollUseCraft : MsgBase
{
	public NvPlayerData.NvCraftAttrData target_item;
}
