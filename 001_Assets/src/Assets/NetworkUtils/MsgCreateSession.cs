// Reply of the account session (createSession, 10000); registered in NvNetworkUtilsInitializer, no caller reads
// more than MsgBase.
public class MsgCreateSession : MsgBase
{
}
