// One story line of a dungeon step (MsgExploreDungeon.dialog), shown before the battle (after 0) or after it
// (after 1): who speaks (name, portrait sprite), where the speaker stands (side: ScenariogSideType), whether it is
// a speaker's line or a narration (type: ScenarioBackgroudType) and the words.
public class MsgScenarioDlg
{
	public int after;
	public int side;
	public int type;
	public string name;
	public string portrait;
	public string content;
}
