using System.Collections.Generic;

// A fighter taking part in an action: who it is (chara, side, position), what the action did to its HP and MP,
// its state after it (battle_status: "-1" = 1 dead, "5" = 1 brought back to life) and its buffs that were
// added, took effect or were removed (buff_delta).
public class ActionActorBase
{
	public int chara_id;
	public int side;
	public int position;
	public int hp_delta;
	public int mp_delta;
	public Dictionary<string, int> battle_status = new Dictionary<string, int>();
	public List<BuffDeltaItem> buff_delta;
}
