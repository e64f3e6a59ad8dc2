using System.Collections.Generic;

// Reply of a test battle (testBattle, 20000; offline "Combat Prefabs/FightJs"): the two teams, the rounds and the result.
public class MsgFightRound : MsgBase
{
	public Dictionary<string, FightActorBase> p1;
	public Dictionary<string, FightActorBase> p2;
	public FightRounds round;
	public string result;
}
