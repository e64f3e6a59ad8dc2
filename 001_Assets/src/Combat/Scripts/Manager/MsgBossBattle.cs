// Reply of a raid boss battle (bossBattle, 100006; offline "Combat Prefabs/FightJs5"): the battle, the boss instance
// fought (asked for help with) and whether the boss ran away (run_away 1).
public class MsgBossBattle : MsgBase
{
	/// <summary>
	/// The battle is read from raidboss_battle, not dungeon_battle as in MsgExploreDungeon.
	/// </summary>
	public DungeonBattleBase raidboss_battle;
	public int instance_id;
	public int run_away;
}
