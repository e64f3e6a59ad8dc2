// Reply of finishing a quest (finishQuest), posted by NvConstructionModel; no caller reads more than MsgBase.
public class MsgFinishQuestInfo : MsgBase
{
}
