/*
 * Keeps a local cache of collection series and their collections, keyed by series id and filled
 * from server responses. Each Request method builds a NetworkArgument for one command, sets its
 * fields, sometimes attaches a userObj with context, and posts it with OnOk and OnFailed as
 * callbacks. OnOk switches on the message id, updates the cache for list, battle, revenge,
 * set-trap and reward replies, then forwards the reply to NotifySuccess. GetSeries only reads the
 * cache; on a miss it can post a request, so the data shows up later, after the notification.
 * Asking for series 0 fetches the series list and then fills in the series with the highest id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NetworkUtils;

public class CollectionProxy : NvProxy
{
    /// <summary>
    /// Set again on each battle or revenge reply. It is true only when the reply carries a trap
    /// whose collection id is positive.
    /// </summary>
    protected bool m_triggerTrapDuringLastBattle = false;
    public bool TriggerTapDuringLastBattle
    {
        get { return m_triggerTrapDuringLastBattle; }
    }
    /// <summary>
    /// Keyed by series id. The code here only adds entries and never removes them; UpdateCollection
    /// and UpdateCollectionFromBattle fill it.
    /// </summary>
    protected Dictionary<int, CollectionSeries> m_SeriesTable = new Dictionary<int, CollectionSeries>();
    public CollectionSeries[] AllSeries
    {
        // Copies the values into a list and sorts them by descending m_SeriesId, so ids 1, 3, 2
        // come out as 3, 2, 1. An empty table gives null, not an empty array.
        get 
        {
            List<CollectionSeries> list = new List<CollectionSeries>();
            foreach (KeyValuePair<int, CollectionSeries> oneseries in m_SeriesTable)
            {
                list.Add(oneseries.Value);
            }

            if (list.Count > 0)
            {
                list.Sort(new SeriesComparer());
                return list.ToArray();
            }

            return null; 
        }
    }

    /// <summary>
    /// On a miss with requestIfNotExisted true, a list request is posted and null is returned. The
    /// caller must wait for the NotifySuccess that follows UpdateCollection and then read again.
    /// </summary>
    public CollectionSeries GetSeries(int series_id, bool requestIfNotExisted = true)
    {
        if (m_SeriesTable.ContainsKey(series_id))
        {
            return m_SeriesTable[series_id];
        }
        else if(requestIfNotExisted)
        {
            RequestCollectionList(series_id);
        }

        return null;
    }

    private class SeriesComparer : IComparer<CollectionSeries>
    {
        /// <summary>
        /// Reverses the usual order so that the larger id sorts first.
        /// </summary>
        public int Compare(CollectionSeries x, CollectionSeries y)
        {
            if (x.m_SeriesId > y.m_SeriesId)
            {
                return -1;
            }
            else if (x.m_SeriesId < y.m_SeriesId)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    public void RequestSeriesList()
    {
        // Series id 0 makes UpdateCollection treat the reply as the series list, not as one
        // series.
        RequestCollectionList(0);
    }

    public void RequestCollectionList(int series_id)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_GET_COLLECTION_LIST);
        arg.modifyField("series_id", series_id.ToString());
        // OnOk casts this back to int to learn which series the reply is for, including 0.
        arg.userObj = series_id;

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_GET_COLLECTION_LIST, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed));
    }

    public void RequestCollectionHolders(int collection_id, int page)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS);
        arg.modifyField("collection_id", collection_id.ToString());
        arg.modifyField("page", page.ToString());

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed));      
    }

    public void RequestCollectionBattle(int collection_id, int target_player_id, NetworkGenericCallback cb = null)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_COLLECTION_BATTLE);
        arg.modifyField("collection_id", collection_id.ToString());
        arg.modifyField("tgt_player_id", target_player_id.ToString());
        // OnOk reads this array on an unsuccessful reply and invokes index 1 as the caller's
        // callback. Index 0 is null if the collection is not cached yet.
        arg.userObj = new object[2] { this.FindCollection(collection_id), cb };

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_COLLECTION_BATTLE, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed));
    }

    public void RequestCollectionRevenge(int collection_id, int target_player_id, NetworkGenericCallback cb = null)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_COLLECTION_REVENGE);
        arg.modifyField("collection_id", collection_id.ToString());
        arg.modifyField("tgt_player_id", target_player_id.ToString());
        arg.userObj = new object[2] { this.FindCollection(collection_id), cb };

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_COLLECTION_REVENGE, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed));   
    }

    public void RequestCollectionBattleHistory(int page)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY);
        arg.modifyField("page", page.ToString());

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed)); 
    }

    public void RequestBuyTrap(int trap_id, int amount, int d = 1)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_BUY_TRAP);
        arg.modifyField("amount", amount.ToString());
        arg.modifyField("trap_id", trap_id.ToString());
        arg.modifyField("d", d.ToString());

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_BUY_TRAP, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed)); 
    }

    public void RequestSetTrap(int collection_id, int trap_id)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_SET_TRAP);
        arg.modifyField("collection_id", collection_id.ToString());
        arg.modifyField("trap_id", trap_id.ToString());
        // After success, OnOk reads para[0] as the collection id and raises that collection's trap
        // count by one.
        arg.userObj = new object[2]{ collection_id, trap_id};

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_SET_TRAP, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed)); 
    }

    public void RequestCompReward(int series_id)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_GET_COMP_REWARD);
        arg.modifyField("series_id", series_id.ToString());
        // OnOk uses this id to look up the cached series with requestIfNotExisted false. It then
        // stores the reward message on that series.
        arg.userObj = series_id;

        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_GET_COMP_REWARD, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed)); 
    }

    public CollectionSeries FindSeriesByCollectionId(int collection_id)
    {
        // Scans the series in turn and returns the first one whose collections contain the id, or
        // null if none do.
        foreach (KeyValuePair<int, CollectionSeries> oneseries in m_SeriesTable)
        {
            if (oneseries.Value.m_Collections.ContainsKey(collection_id))
            {
                return oneseries.Value;
            }
        }

        return null;
    }

    public Collection FindCollection(int collection_id)
    {
        // Same scan as FindSeriesByCollectionId, but returns the Collection itself.
        foreach (KeyValuePair<int, CollectionSeries> oneseries in m_SeriesTable)
        {
            if (oneseries.Value.m_Collections.ContainsKey(collection_id))
            {
                return oneseries.Value.m_Collections[collection_id];
            }
        }

        return null;
    }

    private void UpdateCollection(int series_id, MsgCollectionList msg)
    {
        // Keeps the requested id, because series_id may be replaced below by the highest revealed
        // id. The value still shows whether the request was for one specific series.
        int tmpsid = series_id;

        //first time to get series is 0, then update series list
        if (series_id == 0 && msg.reveal_series != null)
        {
            // Ends up as the revealed series with the largest series_id, so revealed ids 2, 5, 3
            // leave 5.
            SeriesBaseData sid = null;
            foreach (KeyValuePair<string, SeriesBaseData> oneseries in msg.reveal_series)
            {
                if (sid == null)
                {
                    sid = oneseries.Value;
                }
                else if (sid.series_id < oneseries.Value.series_id)
                {
                    sid = oneseries.Value;
                }

                if (!m_SeriesTable.ContainsKey(oneseries.Value.series_id))
                {
                    CollectionSeries collections = new CollectionSeries();
                    m_SeriesTable.Add(oneseries.Value.series_id, collections);

                    collections.m_SeriesName = msg.GetDictName(oneseries.Value.series_id);
                    collections.m_SeriesDesc = msg.GetDictDesc(oneseries.Value.series_id);
                    collections.m_SeriesId = oneseries.Value.series_id;
                    CommonRes resinfo = msg.GetCommRes(oneseries.Value.series_id.ToString(), "0");
                    if (resinfo != null)
                    {
                        collections.m_IconName = resinfo.res_filename;
                    }
                    // TryGetValue writes straight into m_GiftId. When the key is absent, the field
                    // is set to its default value.
                    if (msg.series_reward != null && msg.series_reward.Count > 0 &&
                        msg.series_reward.TryGetValue(oneseries.Value.series_id.ToString(), out collections.m_GiftId))
                    {
                        collections.m_GiftName = msg.GetDictName(collections.m_GiftId);
                        collections.m_GiftDesc = msg.GetDictDesc(collections.m_GiftId);
                        resinfo = msg.GetCommRes(collections.m_GiftId.ToString(), "0");
                        if (resinfo != null)
                        {
                            collections.m_GiftIconName = resinfo.res_filename;
                        }
                    }
                }
            }

            if (series_id == 0 && sid != null)
            {
                series_id = sid.series_id;
            }
        }

        // When the list reply reveals no series, series_id stays 0 and nothing more is updated.
        if (series_id > 0)
        {
            CollectionSeries currser = null;
            if (!m_SeriesTable.ContainsKey(series_id))
            {
                currser = new CollectionSeries();
                m_SeriesTable.Add(series_id, currser);

                currser.m_SeriesName = msg.GetDictName(series_id);
                currser.m_SeriesDesc = msg.GetDictDesc(series_id);
                currser.m_SeriesId = series_id;
                CommonRes resinfo = msg.GetCommRes(series_id.ToString(), "0");
                if (resinfo != null)
                {
                    currser.m_IconName = resinfo.res_filename;
                }
                if (msg.series_reward != null && msg.series_reward.Count > 0 &&
                    msg.series_reward.TryGetValue(series_id.ToString(), out currser.m_GiftId))
                {
                    currser.m_GiftName = msg.GetDictName(currser.m_GiftId);
                    currser.m_GiftDesc = msg.GetDictDesc(currser.m_GiftId);
                    resinfo = msg.GetCommRes(currser.m_GiftId.ToString(), "0");
                    if (resinfo != null)
                    {
                        currser.m_GiftIconName = resinfo.res_filename;
                    }
                }                
            }
            else
            {
                currser = m_SeriesTable[series_id];

                // Gift details are filled again only while the gift icon name is still empty. The
                // gift id is taken from this reply only when the request named a specific series.
                if (currser.m_GiftIconName == string.Empty)
                {
                    if (tmpsid != 0 && msg.series_reward != null && msg.series_reward.ContainsKey(series_id.ToString()))
                    {
                        currser.m_GiftId = msg.series_reward[series_id.ToString()];
                    }

                    CommonRes resinfo = msg.GetCommRes(currser.m_GiftId.ToString(), "0");
                    if (resinfo != null)
                    {
                        currser.m_GiftIconName = resinfo.res_filename;
                    }

                    currser.m_GiftName = msg.GetDictName(currser.m_GiftId);
                    currser.m_GiftDesc = msg.GetDictDesc(currser.m_GiftId);         
                }
            }

            // The keys of series_master are collection ids written as strings. int.Parse throws if
            // a key is not numeric.
            foreach (KeyValuePair<string, SeriesData> seriesCollection in msg.series_master)
            {
                int collection_id = int.Parse( seriesCollection.Key);

                Collection col = null;
                if (currser.m_Collections.ContainsKey(collection_id))
                {
                    col = currser.m_Collections[collection_id];
                }
                else
                {
                    col = new Collection();
                    currser.m_Collections.Add(collection_id, col);

                    col.m_CollectionName = msg.GetDictName(collection_id);
                    col.m_CollectionDesc = msg.GetDictDesc(collection_id);
                    // Name, description, max amount and icon are set only when a collection is
                    // first created; later replies leave them unchanged.
                    col.m_MaxAmount = seriesCollection.Value.stack_max;
                    col.m_CollectionId = collection_id;

                    CommonRes resinfo = msg.GetCommRes(collection_id.ToString(), "0");
                    if (resinfo != null)
                    {
                        col.m_IconName = resinfo.res_filename;
                    }
                }

                SeriesInfo seriesInfo = null;
                // Amount and trap count are updated only for collections that appear in
                // series_player_data.
                if (msg.series_player_data.TryGetValue( seriesCollection.Key, out seriesInfo))
                {
                    col.Amount = seriesInfo.amount;
                    col.m_TrapAmount = seriesInfo.trap_num;

                    if (msg.defeated_log != null)
                    {
                        // PrevAmount is the current amount plus one for each defeated_log entry on
                        // this collection with a nonzero result. For example, an amount of 2 with
                        // three such entries gives 5.
                        int tmpamount = seriesInfo.amount;
                        foreach (BattleHistoryRecord  oneHistory in msg.defeated_log)
                        {
                            if (oneHistory.collection_id == collection_id && oneHistory.result != 0)
                            {
                                tmpamount++;
                            }
                        }
                        col.PrevAmount = tmpamount;
                    }
                }
            }

            //make a zero item instead of disappear
            if (msg.defeated_log != null)
            {
                // This needs the collection to already exist in the current series. Its zero
                // amount against a PrevAmount of 1 records the loss.
                foreach (BattleHistoryRecord history in msg.defeated_log)
                {
                    SeriesInfo tmpseriesinfo = null;
                    if (!msg.series_player_data.TryGetValue(history.collection_id.ToString(), out tmpseriesinfo))
                    {
                        Collection col = currser.m_Collections[history.collection_id];

                        col.Amount = 0;
                        col.PrevAmount = 1;
                        col.m_TrapAmount = history.trap_num;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies a battle or revenge reply. It records the trap flag, passes the owner data to
    /// mPlayer, creates the series and the collection if they are missing, then overwrites the
    /// amount.
    /// </summary>
    private void UpdateCollectionFromBattle(MsgCollectionBattle msg)
    {
        m_triggerTrapDuringLastBattle = (msg.trap != null && msg.trap.collection_id > 0) ? true : false;
        
        mPlayer.SetBaseData(msg.collection.owner);

        CollectionSeries currser = null;
        if (m_SeriesTable.ContainsKey(msg.collection.series_id))
        {
            currser = m_SeriesTable[msg.collection.series_id];
        }
        else
        {
            currser = new CollectionSeries();
            m_SeriesTable.Add(msg.collection.series_id, currser);

            int series_id = msg.collection.series_id;
            currser.m_SeriesName = msg.GetDictName(series_id);
            currser.m_SeriesDesc = msg.GetDictDesc(series_id);
            currser.m_SeriesId = series_id;
            CommonRes resinfo = msg.GetCommRes(series_id.ToString(), "0");
            if (resinfo != null)
            {
                currser.m_IconName = resinfo.res_filename;
            }
            if (msg.series_reward != null && msg.series_reward.Count > 0 &&
                msg.series_reward.TryGetValue(series_id.ToString(), out currser.m_GiftId))
            {
                currser.m_GiftName = msg.GetDictName(currser.m_GiftId);
                currser.m_GiftDesc = msg.GetDictDesc(currser.m_GiftId);
                resinfo = msg.GetCommRes(currser.m_GiftId.ToString(), "0");
                if (resinfo != null)
                {
                    currser.m_GiftIconName = resinfo.res_filename;
                }
            }
        }

        Collection col = null;
        if (currser.m_Collections.ContainsKey(msg.collection.collection_id))
        {
            col = currser.m_Collections[msg.collection.collection_id];
        }
        else
        {
            col = new Collection();

            int collection_id = msg.collection.collection_id;
            currser.m_Collections.Add(collection_id, col);

            col.m_CollectionName = msg.GetDictName(collection_id);
            col.m_CollectionDesc = msg.GetDictDesc(collection_id);
            col.m_MaxAmount = msg.collection.stack_max;
            col.m_CollectionId = collection_id;
            CommonRes resinfo = msg.GetCommRes(collection_id.ToString(), "0");
            if (resinfo != null)
            {
                col.m_IconName = resinfo.res_filename;
            }
        }

        // Only Amount changes here; the trap count and PrevAmount keep their earlier values.
        col.Amount = msg.collection.amount;    
    }

    /// <summary>
    /// Runs after the server confirms a set-trap. An unknown collection only logs a warning.
    /// </summary>
    private void IncreaseTrapAmountInCollecition(int collection_id)
    {
        Collection col = FindCollection(collection_id);
        if (col != null)
        {
            col.m_TrapAmount++;
        }
        else
        {
            Utility.DebugLogWarning("CollectionProxy: Set a trap to a collection that is not even existed! how could it be!");
        }
    }

    private void OnOk(uint msgId, object obj, object userObj)
    {
        MsgBase msg = obj as MsgBase;

        if (msg.isSuccess)
        {
            switch ((ENetworkCmd)msgId)
            {
                case ENetworkCmd.eNC_MSG_GET_COLLECTION_LIST:
                    {
                        int series_id = (int)userObj;
                        UpdateCollection(series_id, msg as MsgCollectionList);
                    }
                    break;
                // Holders, battle history and buy-trap replies leave the cache as it is; listeners
                // get them through NotifySuccess.
                case ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS:
                    break;
                case ENetworkCmd.eNC_MSG_COLLECTION_BATTLE:
                case ENetworkCmd.eNC_MSG_COLLECTION_REVENGE:
                    {
                        UpdateCollectionFromBattle(msg as MsgCollectionBattle);                        
                    }
                    break;
                case ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY:
                    break;
                case ENetworkCmd.eNC_MSG_BUY_TRAP:
                    break;
                case ENetworkCmd.eNC_MSG_SET_TRAP:
                    {
                        object[] para = (object[])userObj;
                        IncreaseTrapAmountInCollecition((int)para[0]);
                    }
                    break;
                case ENetworkCmd.eNC_MSG_GET_COMP_REWARD:
                    {
                        CollectionSeries oneseries = GetSeries((int)userObj,false);
                        oneseries.m_GiftRaw = obj as MsgSeriesReward;
                    }
                    break;
            }
        }
        else
        {
            switch ((ENetworkCmd)msgId)
            {
                // The caller's callback is invoked only here, on an unsuccessful reply, with a
                // null message and a null user object. A successful battle never calls it from
                // this class.
                case ENetworkCmd.eNC_MSG_COLLECTION_BATTLE:
                case ENetworkCmd.eNC_MSG_COLLECTION_REVENGE:
                    {
                        //make sure to change the attacker state
                        object[] paras = (object[])userObj;
                        NetworkGenericCallback cb = paras[1] as NetworkGenericCallback;
                        if (cb != null)
                        {
                            cb(msgId, null, null);
                        }
                    }
                    break;
            }
        }

        // Runs after the cache update and whatever isSuccess was, so listeners see the refreshed
        // data.
        NotifySuccess(msgId, obj, userObj);
    }

    /// <summary>
    /// Network-level errors leave the cache unchanged and do not call the battle callback.
    /// </summary>
    private void OnFailed(uint msgId, string errMessage, object userObj)
    {
        NotifyFailed(msgId, errMessage, userObj);
    }
}
