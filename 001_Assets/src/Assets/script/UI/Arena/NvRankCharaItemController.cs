/*
 * Fills the fixed row views from the ranking list in order. Rows past the end of the list get
 * index -1, which hides them.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvRankCharaItemController : MonoBehaviour
{
    public NvRankCharaItemView[] RankCharaList = new NvRankCharaItemView[10];

    public void UpdateCharaItemList(List<ReputeInfo> info_list)
    {
        int len = RankCharaList.Length;
        if (len <= 0)
            return;

        // A null list hides every row, which gives the empty state used before data arrives.
        if(info_list == null)
        {
            for (int i = 0; i < len; ++i)
                RankCharaList[i].UpdateItem(null,-1);
            return;
        }

        int clen = info_list.Count;
        for(int i =0 ; i < len;++i)
        {
            if(i >= clen)
            {
                RankCharaList[i].UpdateItem(null,-1);
                continue;
            }
            RankCharaList[i].UpdateItem(info_list[i],i);
        }
    }
}
