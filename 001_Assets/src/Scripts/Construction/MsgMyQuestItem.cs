// A quest the player has taken (MsgGetBldgList.current_quest_list); status 1: its targets are met.
public class MsgMyQuestItem : MsgQuestItemBase
{
	public int status;
}
