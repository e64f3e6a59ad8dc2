/*
 * Declares the skill phase, battle mode and buff phase enums; each member takes its implicit
 * value, counting from zero.
 */
using UnityEngine;

public enum SkillState
{
		SS_BEFORE,
		SS_DURING,
		SS_BINGO
}

public enum BattleMode
{
    TestBattle,
    DungeonBattle,
    PkBattle,
    TreasureHunt,
    TrainBattle,
    BossBattle,
    FriendPk,
    ChanllegeInRaidBoss,
    HuntBattle,
    DemoBattle,
}

public enum BuffState
{
	    BF_BEFORE,
	    BF_WAIT,
	    BF_ACTION,
	    BF_OVER,
}
