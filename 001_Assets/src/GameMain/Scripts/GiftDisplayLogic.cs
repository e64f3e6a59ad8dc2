using System;
using System.Collections.Generic;
using UnityEngine;

public class GiftDisplayLogic
{
    /// <summary>
    /// Filters data_list in place by Type; a Type value with no case leaves the list unchanged.
    /// </summary>
    public static void Dispose(List<GiftRewardDisplayData> data_list, GDLogicType Type)
    {
        switch (Type)
        {
            case GDLogicType.GDLT_DEFAULT:
                Dispose_Default(data_list);
                break;
            case GDLogicType.GDLT_KEEP_FETCH_SINGLE:
                Dispose_KeepFetchSingle(data_list);
                break;
        }
    }

    private static void Dispose_KeepFetchSingle(List<GiftRewardDisplayData> data_list)
    {
        GiftRewardDisplayData target = null;
        // Order decides the result: [unfetchable, fetchable A, fetched] becomes [A], but [fetched,
        // fetchable A] becomes empty.
        foreach (GiftRewardDisplayData data in data_list)
        {
            // 受け取り済みのものが見つかった時点で、処理を中止する。結果、何も表示されない。
            if (data.is_fetched)
            {
                data_list.Clear();
                return;
            }

            if (data.enable_fetch)
            {
                target = data;
                break;
            }
        }

        // If no entry is fetchable and none is fetched, the list is left untouched. Clearing waits
        // until after the loop because changing the list mid-foreach would break enumeration.
        if (target != null)
        {
            data_list.Clear();
            data_list.Add(target);
        }
    }

    private static void Dispose_Default(List<GiftRewardDisplayData> data_list)
    {
        // i advances only when nothing is removed, since RemoveAt shifts the next entry into slot
        // i.
        for (int i = 0; i < data_list.Count;)
        {
            if (data_list[i].is_fetched)
            {
                data_list.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }
}
