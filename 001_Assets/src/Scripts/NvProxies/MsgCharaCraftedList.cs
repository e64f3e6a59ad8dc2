using System.Collections.Generic;

// Reply of the crafts the characters wear (craftedList).
public class MsgCharaCraftedList : MsgBase
{
	public List<NvPlayerData.NvCraftAttrData> craft_list = new List<NvPlayerData.NvCraftAttrData>();
}
