// Reply of using a scroll to make equipment (useScroll): the equipment made.
public class MsgCharaScrollUseEquip : MsgBase
{
	public NvPlayerData.NvEquipAttrData target_item;
}
