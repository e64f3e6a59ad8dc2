/*
 * Declares the reward kind and reward style enums, both numbered from zero.
 */
using UnityEngine;

public enum RewardType
{
    EXP = 0,
    GOLD,
    MATURITY,
    ITEM,
    UNKNOW
}

public enum RewardStyle
{
    STYLE_NIL = 0,
    STYLE_DAILY,
    STYLE_EVENT,
    STYLE_GIFT
}
