// Reply of putting equipment on (equipPutOn): the equipment and the piece it replaced, if any.
public class MsgCharaEquipPutOn : MsgBase
{
	/// <summary>
	/// old_equip is the piece that was replaced, if any.
	/// </summary>
	public NvPlayerData.NvEquipAttrData equip;
	public NvPlayerData.NvEquipAttrData old_equip;
}
