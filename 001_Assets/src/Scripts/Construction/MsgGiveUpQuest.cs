// Reply of giving a quest up (giveupQuest), posted by NvConstructionModel; no caller reads more than MsgBase.
public class MsgGiveUpQuest : MsgBase
{
}
