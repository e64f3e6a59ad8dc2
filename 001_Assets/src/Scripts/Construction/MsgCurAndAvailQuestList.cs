using System.Collections.Generic;

// Reply of the taken and available quests (getQuestList), posted by NvConstructionModel; NvConstructionView reads
// the two lists (named as in MsgGetBldgList).
public class MsgCurAndAvailQuestList : MsgBase
{
	public List<MsgQuestItem> avail_quest_list = new List<MsgQuestItem>();
	public List<MsgMyQuestItem> current_quest_list = new List<MsgMyQuestItem>();
}
