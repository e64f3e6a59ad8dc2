using System.Collections.Generic;

// One fighter of a battle script (a value of p1/p2 in MsgFightRound, MsgPKRound and DungeonBattleBase): the chara,
// its place (side 1 ours, 2 theirs; position = box index on its side, 10 for a helping friend), its level, rank and
// school, its HP/MP at the start and at most, and its skills by queue slot (craft_list "1_id".."3_id" -> skill id).
public class FightActorBase
{
	public int chara_id;
	public int chara_lv;
	public int rank;
	public int school;
	public int side;
	public int position;
	public int hp;
	public int hp_max;
	public int mp;
	public int mp_max;
	public Dictionary<string, int> craft_list = new Dictionary<string, int>();
}
