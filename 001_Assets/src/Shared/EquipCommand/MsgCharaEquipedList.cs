using System.Collections.Generic;

// Reply of the equipment the characters wear (equipedList).
public class MsgCharaEquipedList : MsgBase
{
	/// <summary>
	/// Starts empty, so a reply without the field still gives a list.
	/// </summary>
	public List<NvPlayerData.NvEquipAttrData> equip_list = new List<NvPlayerData.NvEquipAttrData>();
}
