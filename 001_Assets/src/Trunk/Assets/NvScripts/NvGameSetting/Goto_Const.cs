using UnityEngine;

public class Goto_Const
{
    // Goto 常量

    public static readonly int E_GOTO_NONE = 0; // NONE
    public static readonly int E_GOTO_VILLAGE_LEADER = 1;   // 村长
    public static readonly int E_GOTO_TAVERN = 5;   // 酒馆
    public static readonly int E_GOTO_ARENA = 9; // 竞技场
    public static readonly int E_GOTO_ELITE_TOWER = 10; // 挑战
    public static readonly int E_GOTO_BOSS = 19;    // BOSS
    public static readonly int E_GOTO_CLOSE = 20;   // 暂时屏蔽Goto编号 
}
