using System.Collections.Generic;

// Reply of a dungeon step or a training battle (dungeonExplore 20002, rankupBattle 20004; offline
// "Combat Prefabs/FightJs2"): the battle, its reward and the story lines shown before and after it.
public class MsgExploreDungeon : MsgBase
{
	public DungeonBattleBase dungeon_battle;
	public RewardBase reward;
	/// <summary>
	/// This field has no initializer, so it is null until the reply sets it.
	/// </summary>
	public List<MsgScenarioDlg> dialog;
}
