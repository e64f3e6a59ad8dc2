// Reply of buying equipment (equipBuy); registered in NvNetworkUtilsInitializer, no caller reads more than MsgBase.
public class MsgCharaEquipBuy : MsgBase
{
}
