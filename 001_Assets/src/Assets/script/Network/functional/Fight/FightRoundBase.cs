using System.Collections.Generic;

// One round of a battle script: its number (from 1) and the actions played in it, in order.
public class FightRoundBase
{
	public int round_num;
	public List<ActionClassBase> action = new List<ActionClassBase>();
}
