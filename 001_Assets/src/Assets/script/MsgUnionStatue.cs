/*
 * Statue reply payloads. MsgUnionStatue holds three visit tiers (advanced, normal and extreme)
 * sharing the MsgUnionStatueVisit shape, plus the statue's level info and two rewards.
 * MsgUnionStatueVisitAction returns the updated guild and member records.
 */
using NvLitJson;
using UnityEngine;

public class MsgUnionStatueInfo
{
    public int res_id;
    public int exp;
    public int lv;
    public int exp_require;

    public MsgUnionStatueInfo() { }
}

public class MsgUnionStatueVisit
{
    public int exp;
    public int cost_num;
    public int limit_num;
    public int visit_num;
    public int available;
    public int cost_type;
    /// <summary>
    /// leave_time is a double, while the other visit fields are ints.
    /// </summary>
    public double leave_time;
    public int point;
    public int wealth;
    
    public MsgUnionStatueVisit() { }
}

public class MsgUnionStatue : MsgBase
{
    public MsgUnionStatueVisit advanced_visit;
    public MsgUnionStatueVisit normal_visit;
    public MsgUnionStatueVisit extreme_visit;
    public MsgUnionStatueInfo statue;
    public RewardBase half_reward;    // 2分の１未満
    public RewardBase full_reward;    // 2分の１以上
}

public class MsgUnionStatueVisitAction : MsgBase
{
    public Guild_Info guild;
    public Guild_Member guild_member;
}
