/*
 * Shows two adjacent reward tiers from a bonus list whose entries are compared by maturity in list
 * order. The first view shows the last tier reached, or the first tier if none is reached, and the
 * second view shows the next tier. gotten=true marks tiers the given maturity has reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public  class BonusInfo
{
    public int ShowNum1;
    public int ShowNum2;
    public int MaxCutCount;
    public int MinCutCount;
}

public class NvRankBonusController : MonoBehaviour
{
    public NvRankBonusView BonusView1;
    public NvRankBonusView BonusView2;

    int mBonusNum;

    /// <summary>
    /// A null or empty list leaves both views unchanged. So does a missing view.
    /// </summary>
    public void UpdateBonusView(int Maturity_num,List<NvReputeRankingBonusInfo> bonus_list)
    {
        if (bonus_list == null)
            return;

        mBonusNum = bonus_list.Count;
        if (BonusView1 == null || BonusView2 == null || mBonusNum <= 0)
            return;
        
        // Below the first threshold nothing has been reached, so the first two tiers are shown
        // unmarked. A one-entry list fills only the first view and logs an error.
        if(Maturity_num < bonus_list[0].maturity)
        {
            if(mBonusNum < 2)
            {
                BonusView1.setBonuInfo(bonus_list[0], false);
                Utility.DebugLogError("Bonu Info List error!!!!!!!!!!!!!!!!!!!", null, false);
            }
            else
            {
                BonusView1.setBonuInfo(bonus_list[0],false);
                BonusView2.setBonuInfo(bonus_list[1],false);                
            }
            return;
        }

        // At or above the last threshold, the last two tiers are shown with only the final one
        // marked gotten.
        if(Maturity_num >= bonus_list[mBonusNum - 1].maturity)
        {
            if (mBonusNum < 2)
            {
                BonusView1.setBonuInfo(bonus_list[mBonusNum - 1],false);
                Utility.DebugLogError("Bonu Info List error!!!!!!!!!!!!!!!!!!!", null, false);
            }
            else
            {
                BonusView1.setBonuInfo(bonus_list[mBonusNum - 2], false);
                BonusView2.setBonuInfo(bonus_list[mBonusNum - 1],true);
            }

            return;
        }

        // Between thresholds: with maturities 10, 20, 30 and a value of 25, i=1 matches 20<=25<30,
        // so view 1 shows tier 20 as gotten and view 2 shows tier 30 as not gotten.
        NvReputeRankingBonusInfo info; 
        for(int i = 0; i < mBonusNum;++i)
        {
            info = bonus_list[i];
            if(i < mBonusNum - 1)
            {
                if (Maturity_num >= info.maturity && Maturity_num < bonus_list[i + 1].maturity)
                {
                    BonusView1.setBonuInfo(info, true);
                    BonusView2.setBonuInfo(bonus_list[i + 1], false);
                    return;
                }
            }
            else if(Maturity_num >= info.maturity)
            {
                BonusView1.setBonuInfo(bonus_list[i - 1], false);
                BonusView2.setBonuInfo(bonus_list[i], true);
                return;
            }


        }

    }
}
