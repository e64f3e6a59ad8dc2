using System.Collections.Generic;

// The battle part of a dungeon, raid boss or hunting yard reply (dungeon_battle, raidboss_battle, hy_battle): the two
// teams (p1 ours, p2 theirs) and our pets, the rounds, the result ("w…" won) and the friends who helped each side.
public class DungeonBattleBase
{
	public Dictionary<string, FightActorBase> p1;
	public Dictionary<string, FightActorBase> p2;
	public Dictionary<string, PetData> p1_pet;
	public FightRounds round;
	public string result;
	public UserBaseData rf_ours;
	public UserBaseData rf_theirs;
}
