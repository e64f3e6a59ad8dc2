using System.Collections.Generic;

// Reply of the equipment in the bag (equipListInBag).
public class MsgCharaEquipListinBag : MsgBase
{
	/// <summary>
	/// Starts empty, so a reply without the field still gives a list.
	/// </summary>
	public List<NvPlayerData.NvEquipAttrData> equip_list = new List<NvPlayerData.NvEquipAttrData>();
}
