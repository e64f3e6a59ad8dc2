// Reply of buying a craft (craftBuy); registered in NvNetworkUtilsInitializer, no caller reads more than MsgBase.
public class MsgCharaCraftBuy : MsgBase
{
}
