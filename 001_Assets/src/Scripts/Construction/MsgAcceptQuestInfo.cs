// Reply of taking a quest (acceptQuest), posted by NvConstructionModel; no caller reads more than MsgBase.
public class MsgAcceptQuestInfo : MsgBase
{
}
