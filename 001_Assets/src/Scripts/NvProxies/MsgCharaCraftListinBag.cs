using System.Collections.Generic;

// Reply of the crafts in the bag (craftListInBag).
public class MsgCharaCraftListinBag : MsgBase
{
	public List<NvPlayerData.NvCraftAttrData> craft_list = new List<NvPlayerData.NvCraftAttrData>();
}
