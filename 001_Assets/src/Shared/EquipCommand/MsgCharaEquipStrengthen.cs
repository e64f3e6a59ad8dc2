// Reply of strengthening equipment (equipStrengthen): the equipment after it, the character wearing it and
// the rate applied.
public class MsgCharaEquipStrengthen : MsgBase
{
	/// <summary>
	/// chara is the character wearing the piece; rate is the rate applied.
	/// </summary>
	public NvPlayerData.NvEquipAttrData equip;
	public NvPlayerData.NvCharaAttrData chara;
	public double rate;
}
