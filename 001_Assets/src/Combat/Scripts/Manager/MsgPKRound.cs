using System.Collections.Generic;

// Reply of a player battle (challengeBattle, 20003: arena, friend, raid boss challenge; treasure hunt; offline
// "Combat Prefabs/FightJs3"/"FightJs4"): both teams and their pets, the rounds, the result, the friends who helped,
// the reward and the opponent.
public class MsgPKRound : MsgBase
{
	/// <summary>
	/// The teams and pets are keyed by string. None of these fields has an initializer, so each is
	/// null until the reply sets it.
	/// </summary>
	public Dictionary<string, FightActorBase> p1;
	public Dictionary<string, FightActorBase> p2;
	public Dictionary<string, PetData> p1_pet;
	public Dictionary<string, PetData> p2_pet;
	public FightRounds round;
	public string result;
	public UserBaseData rf_ours;
	public UserBaseData rf_theirs;
	public RewardBase reward;
	public UserBaseData tgt_owner;
}
