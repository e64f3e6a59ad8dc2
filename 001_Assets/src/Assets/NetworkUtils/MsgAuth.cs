// Reply of the platform authorization (authorize); registered in NvNetworkUtilsInitializer, no caller reads more
// than MsgBase.
public class MsgAuth : MsgBase
{
}
