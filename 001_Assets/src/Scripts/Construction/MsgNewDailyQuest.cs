// Reply of changing the daily quest (changeDailyQuest), posted by NvConstructionModel; no caller reads more than MsgBase.
public class MsgNewDailyQuest : MsgBase
{
}
