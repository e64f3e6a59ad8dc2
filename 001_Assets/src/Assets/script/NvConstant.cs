// Constants of the construction (village building) dialog.
public static class NvConstant
{
	// MsgQuestItemBase.quest_type values
	public static class EQUEST_TYPE
	{
		public const int MAIN = (int)QuestType.MAIN;
	}

	// flags the server sends as 0 / 1
	public enum ETRUEFALSE
	{
		FALSE = 0,
		TRUE = 1,
	}
}
