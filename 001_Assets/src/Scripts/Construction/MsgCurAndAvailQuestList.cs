// Reply of the taken and available quests (getQuestList), posted by NvConstructionModel; no caller reads more than MsgBase.
public class MsgCurAndAvailQuestList : MsgBase
{
}
