// Reply of taking equipment off (equipTakeOff).
public class MsgCharaEquipTakeOff : MsgBase
{
	/// <summary>
	/// The equipment after it was taken off.
	/// </summary>
	public NvPlayerData.NvEquipAttrData equip;
}
