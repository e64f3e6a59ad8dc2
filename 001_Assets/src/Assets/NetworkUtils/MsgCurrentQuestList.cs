// Reply of the current quests (currentQuestList); registered in NvNetworkUtilsInitializer, no caller reads more
// than MsgBase.
public class MsgCurrentQuestList : MsgBase
{
}
