using System.Collections.Generic;

// The rounds of a battle script ("round" of a fight reply), in the order they are played.
public class FightRounds
{
	public List<FightRoundBase> Round = new List<FightRoundBase>();
}
