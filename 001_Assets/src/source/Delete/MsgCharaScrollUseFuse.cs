// Reply of using a scroll to fuse a material (useScroll): the item made.
public class MsgCharaScrollUseFuse : MsgBase
{
	public NvPlayerData.NvFuseAttrData target_item;
}
