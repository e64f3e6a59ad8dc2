// Ids of the battle requests whose replies NvFightView observes; they are the network command ids
// (NetworkUtils.ENetworkCmd) that NvFightModel posts.
public enum NvMessageID
{
	eMSG_BATTLE_ROUND = 20000,		// eNC_MSG_FIGHT_ROUND
	eMSG_DUNGEON_LAUNCH = 20002,	// eNC_MSG_EXPLORE_DUNGEON
	eMSG_PK_LAUNCH = 20003,			// eNC_MSG_PK_Battle
	eMSG_DAOJO_LAUNCH = 20004,		// eNC_MSG_TRAIN_BATTLE
	eMSG_BOSS_LAUNCH = 20006,		// eNC_MSG_BOSS_BATTLE_ASK_HELP (asked from the boss fight's end dialog)
	eMSG_HUNT_BATTLE = 151002,		// eNC_MSG_VILLAGE_HUNTBATTLE
}
