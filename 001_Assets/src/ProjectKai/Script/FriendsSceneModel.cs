/*
 * Wraps the friend-related server commands for a scene. Each public request method stores the
 * caller's callback under the command id, then posts that command through the NvNetworkHandler
 * singleton with OnOk and OnError as handlers. OnOk switches on the message id and, on success,
 * keeps the reply in m_FriendsAll, m_FriendById or m_FriendsByLv. It also fills each friend's
 * portraitName from the reply's common resources. Only after that does it invoke the callback
 * stored for that id. The callback table is the only state shared between the request methods and
 * OnOk, so a callback can read the matching public field when it fires.
 */
using UnityEngine;

using System;
using IxdalorUnity;
using NetworkUtils;
using System.Collections.Generic;

public class FriendsSceneModel : MonoBehaviour
{
    /// <summary>
    /// Completion signal with no arguments; the callback reads the reply from the public fields
    /// instead.
    /// </summary>
    public delegate void RequestFinished();

    /// <summary>
    /// Replaced by OnOk on each reply with success 1 in the FRIEND_LIST_ALL / REQUEST_FRIEND
    /// branch; earlier values survive failed replies.
    /// </summary>
    public MsgFriendListAll m_FriendsAll;
    public MsgSearchById m_FriendById;
    public MsgSearchByLevel m_FriendsByLv;

    /// <summary>
    /// One callback slot per command id. A new request for the same command overwrites the earlier
    /// callback. A request made with a null cb leaves the previous callback in place, so that
    /// callback fires again for the new reply.
    /// </summary>
    private Dictionary<uint, RequestFinished> m_CallBacks = new Dictionary<uint, RequestFinished>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Posts FRIEND_LIST_ALL with no argument of its own. If the id is not registered in
    /// NvNetworkHandler, nothing is sent and cb never runs, though it stays stored.
    /// </summary>
    public void RequesAllFriendList(RequestFinished cb)
    {
        // A null cb skips registration only; the command is still posted.
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_FRIEND_LIST_ALL))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_FRIEND_LIST_ALL] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_FRIEND_LIST_ALL, cb);
            }
        }
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_FRIEND_LIST_ALL, null,                                                                     
                OnOk, OnError);
    }

    /// <summary>
    /// The id is sent as the "tgt_player_id" field. The reply lands in m_FriendById before cb is
    /// invoked.
    /// </summary>
    public void RequestSearchFriendById(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_SEARCH_BY_ID))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_SEARCH_BY_ID] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_SEARCH_BY_ID, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_SEARCH_BY_ID, arg,
                OnOk, OnError);
    }

    /// <summary>
    /// The only request here posted with suppressSystemError set to true; the flag is passed on to
    /// the routine.
    /// </summary>
    public void RequestSearchFriendByLv(RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_SEARCH_BY_LV))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_SEARCH_BY_LV] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_SEARCH_BY_LV, cb);
            }
        }
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_SEARCH_BY_LV, null,                                                                     
                OnOk, OnError, true);
    }

    /// <summary>
    /// RequestFriend and the delete, ignore, accept and cancel methods below share one shape: store
    /// cb, then send a single "tgt_player_id" field.
    /// </summary>
    public void RequestFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND, arg,
                OnOk, OnError);

    }

    public void RequestDeleteFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_DELETE_FRIEND))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_DELETE_FRIEND] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_DELETE_FRIEND, cb);
            }
        }

        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_DELETE_FRIEND, arg,
                 OnOk, OnError);

    }

    /// <summary>
    /// Maps to the REFUSE_FRIEND command.
    /// </summary>
    public void IgnoreFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_REFUSE_FRIEND))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_REFUSE_FRIEND] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_REFUSE_FRIEND, cb);
            }
        }

        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_REFUSE_FRIEND, arg,
                OnOk, OnError);
    }

    public void AcceptFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_ACCEPT_FRIEND))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_ACCEPT_FRIEND] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_ACCEPT_FRIEND, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_ACCEPT_FRIEND, arg,
                OnOk, OnError);
    }

    /// <summary>
    /// Maps to the REQUEST_FRIEND_CANCEL command.
    /// </summary>
    public void CancelApplyFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND_CANCEL))
            {
                m_CallBacks[(uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND_CANCEL] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND_CANCEL, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND_CANCEL, arg,
                OnOk, OnError);
    }

    /// <summary>
    /// Success handler for every command posted above. The switch updates state for the commands
    /// that carry data, and the shared callback lookup runs afterwards for every msgId.
    /// </summary>
    private void OnOk(uint msgId, object obj, System.Object userObj)
    {
        switch (msgId)
        {
            case (uint)ENetworkCmd.eNC_MSG_FRIEND_LIST_ALL:
            case (uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND:
                {
                    MsgBase msg = obj as MsgBase;
                    // Only success 1 stores the reply; success 0 or any other value leaves the
                    // field untouched, and the callback still runs below.
                    if (msg.success == 1)
                    {
                        m_FriendsAll = obj as MsgFriendListAll;
                        // friend_list is a dictionary whose values are lists of friends; every
                        // list is walked.
                        foreach (List<FriendBase> listFriend in m_FriendsAll.friend_list.Values)//base data trong friend list
                        {
                            foreach (FriendBase friend in listFriend)
                            {
                                // The lookup key is the friend's chara_id as a string plus "0".
                                // When no resource matches, portraitName is left as it was.
                                CommonRes commonRes = m_FriendsAll.GetCommRes(friend.chara_id.ToString(), "0");
                                if (commonRes != null)
                                {
                                    friend.portraitName = commonRes.res_filename;
                                }
                            }
                        }
                    }
                    else if (msg.success == 0)
                    {
                    }
                }
                break;
            case (uint)ENetworkCmd.eNC_MSG_SEARCH_BY_ID:
                {
                    MsgBase msg = obj as MsgBase;
                    if (msg.success == 1)
                    {
                        m_FriendById = obj as MsgSearchById;
                        // A single target player, so only one portrait lookup is needed.
                        CommonRes commonRes = m_FriendById.GetCommRes(m_FriendById.tgt_player.chara_id.ToString(), "0");
                        if (commonRes != null)
                        {
                            m_FriendById.tgt_player.portraitName = commonRes.res_filename;
                        }
                    }
                }
                break;
            case (uint)ENetworkCmd.eNC_MSG_SEARCH_BY_LV:
                {
                    MsgBase msg = obj as MsgBase;
                    if (msg.success == 1)
                    {
                        m_FriendsByLv = obj as MsgSearchByLevel;
                        foreach (FriendBase friend in m_FriendsByLv.list)
                        {
                            CommonRes commonRes = m_FriendsByLv.GetCommRes(friend.chara_id.ToString(), "0");
                            if (commonRes != null)
                            {
                                friend.portraitName = commonRes.res_filename;
                            }
                        }
                    }
                    else if (msg.success == 0)
                    {

                    }
                }
                break;

            // These replies store nothing; only the callback below runs.
            case (uint)ENetworkCmd.eNC_MSG_DELETE_FRIEND:
            case (uint)ENetworkCmd.eNC_MSG_REFUSE_FRIEND:
            case (uint)ENetworkCmd.eNC_MSG_ACCEPT_FRIEND:
                {

                }
                break;
            case (uint)ENetworkCmd.eNC_MSG_REQUEST_FRIEND_CANCEL:
                {

                }
                break;
        }
        RequestFinished func;
        // Runs for any msgId and any success value. A missing entry, for example when the request
        // was made with a null cb and none was stored before, only logs the id.
        if (m_CallBacks.TryGetValue(msgId, out func))
        {
            func();
        }
        else
        {
            Utility.DebugLog("No such func!! + name : " + msgId);
        }
    }
    /// <summary>
    /// No branch takes any action, and no stored callback is invoked on this path. Entries in
    /// m_CallBacks stay until a later request overwrites them.
    /// </summary>
    private void OnError(uint msgId, object obj, object userObj)
    {
        switch ((ENetworkCmd)msgId)
        {
            case ENetworkCmd.eNC_MSG_SEARCH_BY_ID:
                {

                }
                break;
        }

    }

}
