using UnityEngine;

using System;
using IxdalorUnity;
using NetworkUtils;
using System.Collections.Generic;

public class FriendsSceneModel : MonoBehaviour
{
    public delegate void RequestFinished();

    public MsgFriendListAll m_FriendsAll;
    public MsgSearchById m_FriendById;
    public MsgSearchByLevel m_FriendsByLv;

    private Dictionary<uint, RequestFinished> m_CallBacks = new Dictionary<uint, RequestFinished>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RequesAllFriendList(RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvAll_MsgFriendListAll))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvAll_MsgFriendListAll] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvAll_MsgFriendListAll, cb);
            }
        }
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvAll_MsgFriendListAll, null,                                                                     
                OnOk, OnError);
    }

    public void RequestSearchFriendById(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvList_MsgFriendListSearchById))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvList_MsgFriendListSearchById] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvList_MsgFriendListSearchById, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvList_MsgFriendListSearchById, arg,
                OnOk, OnError);
    }

    public void RequestSearchFriendByLv(RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvList_MsgFriendListSearchByLevel))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvList_MsgFriendListSearchByLevel] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvList_MsgFriendListSearchByLevel, cb);
            }
        }
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvList_MsgFriendListSearchByLevel, null,                                                                     
                OnOk, OnError, true);
    }

    public void RequestFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvList_MsgFriendListRequest))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvList_MsgFriendListRequest] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvList_MsgFriendListRequest, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvList_MsgFriendListRequest, arg,
                OnOk, OnError);

    }

    public void RequestDeleteFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvList_MsgFriendListRelease))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvList_MsgFriendListRelease] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvList_MsgFriendListRelease, cb);
            }
        }

        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvList_MsgFriendListRelease, arg,
                 OnOk, OnError);

    }

    public void IgnoreFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvList_MsgFriendListPermit))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvList_MsgFriendListPermit] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvList_MsgFriendListPermit, cb);
            }
        }

        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvList_MsgFriendListPermit, arg,
                OnOk, OnError);
    }

    public void AcceptFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvList_MsgFriendListPermitted))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvList_MsgFriendListPermitted] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvList_MsgFriendListPermitted, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvList_MsgFriendListPermitted, arg,
                OnOk, OnError);
    }

    public void CancelApplyFriend(string id, RequestFinished cb)
    {
        if (cb != null)
        {
            if (m_CallBacks.ContainsKey((uint)ENetworkCmd.eRecvList_MsgFriendListWithdraw))
            {
                m_CallBacks[(uint)ENetworkCmd.eRecvList_MsgFriendListWithdraw] = cb;
            }
            else
            {
                m_CallBacks.Add((uint)ENetworkCmd.eRecvList_MsgFriendListWithdraw, cb);
            }
        }
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("tgt_player_id", id);
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eRecvList_MsgFriendListWithdraw, arg,
                OnOk, OnError);
    }

    private void OnOk(uint msgId, object obj, System.Object userObj)
    {
        switch (msgId)
        {
            case (uint)ENetworkCmd.eRecvAll_MsgFriendListAll:
            case (uint)ENetworkCmd.eRecvList_MsgFriendListRequest:
                {
                    MsgBase msg = obj as MsgBase;
                    if (msg.success == 1)
                    {
                        m_FriendsAll = obj as MsgFriendListAll;
                        foreach (List<FriendBase> listFriend in m_FriendsAll.friend_list.Values)//base data trong friend list
                        {
                            foreach (FriendBase friend in listFriend)
                            {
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
            case (uint)ENetworkCmd.eRecvList_MsgFriendListSearchById:
                {
                    MsgBase msg = obj as MsgBase;
                    if (msg.success == 1)
                    {
                        m_FriendById = obj as MsgSearchById;
                        CommonRes commonRes = m_FriendById.GetCommRes(m_FriendById.tgt_player.chara_id.ToString(), "0");
                        if (commonRes != null)
                        {
                            m_FriendById.tgt_player.portraitName = commonRes.res_filename;
                        }
                    }
                }
                break;
            case (uint)ENetworkCmd.eRecvList_MsgFriendListSearchByLevel:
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

            case (uint)ENetworkCmd.eRecvList_MsgFriendListRelease:
            case (uint)ENetworkCmd.eRecvList_MsgFriendListPermit:
            case (uint)ENetworkCmd.eRecvList_MsgFriendListPermitted:
                {

                }
                break;
            case (uint)ENetworkCmd.eRecvList_MsgFriendListWithdraw:
                {

                }
                break;
        }
        RequestFinished func;
        if (m_CallBacks.TryGetValue(msgId, out func))
        {
            func();
        }
        else
        {
            Utility.DebugLog("No such func!! + name : " + msgId);
        }
    }
    private void OnError(uint msgId, object obj, object userObj)
    {
        switch ((ENetworkCmd)msgId)
        {
            case ENetworkCmd.eRecvList_MsgFriendListSearchById:
                {

                }
                break;
        }

    }

}
