/*
 * Declares plain value types for rank, sign-in bonus, sign-in reward and statue reward entries;
 * only RankInfo carries the Serializable attribute.
 */
using UnityEngine;

[System.Serializable]
public struct RankInfo
{
    public string name;
    public int score;
}

public struct SignBonusInfo
{
    public int accumulate_count;
    public string gift_name;
    public string gift_description;
    public string icon_name;
    public bool is_get;
}

public struct SignRewardInfo
{
    public string icon_name;
    public string reward_name;
    public int reward_num;
}

public struct StatueRewardInfo
{
    public string icon_name;
    public string reward_name;
    public int reward_num;
}
