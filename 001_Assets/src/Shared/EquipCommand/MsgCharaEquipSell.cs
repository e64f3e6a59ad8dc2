// Reply of selling equipment (equipSell); NvCharaEquipSellProxy reads only the common reply parts.
public class MsgCharaEquipSell : MsgBase
{
}
