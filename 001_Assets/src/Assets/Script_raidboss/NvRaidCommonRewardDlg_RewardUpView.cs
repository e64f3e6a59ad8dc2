/*
 * Reward kinds, whose values index the up-view array, and the queue entry pairing a view with its
 * amount.
 */
using UnityEngine;

public partial class NvRaidCommonRewardDlg
{
    public enum BaseRewardType
    {
        Money,
        Mcoin,
        Exp
    }

    public class BaseRewardItem
    {
        public NvRaidRewardUpView m_view;
        public int m_Num;
    }
}
