/*
 * Fetches the character's scroll list from the server through NvNetworkHandler and caches the
 * reply for readers of the public properties. RequestCharaScrollList posts the command with OnOk
 * and OnFailed as callbacks. On a successful reply, OnOk sorts the scrolls into three per-type
 * lists and copies the dictionary and resource maps. Listeners are notified afterwards through the
 * NvProxy base. Each successful reply replaces all cached contents, so the properties are only
 * meaningful after the first success notification.
 */
using UnityEngine;
using NetworkUtils;
using System.Collections.Generic;
using Ixdalor = Ixdalor.ServiceLibraries.ObjectStore;
using Ixdalor.ServiceLibraries.ObjectStore.Messages;
using Ixdalor.ServiceLibraries.ObjectStore.Messages.Responses;
using Ixdalor.ServiceLibraries.Notification.Messages;
using Ixdalor.ServiceLibraries.Notification.Messages.Responses;
using Ixdalor.ServiceLibraries.Avatar.Messages.Responses;
using Ixdalor.ServiceLibraries.Avatar.Messages;

public class NvCharaScrollListProxy : NvProxy
{
    List<NvPlayerData.NvScrollAttrData>                     mCharaEquipScrollList = new List<NvPlayerData.NvScrollAttrData>();
    List<NvPlayerData.NvScrollAttrData>                     mCharaCraftScrollList = new List<NvPlayerData.NvScrollAttrData>();
    List<NvPlayerData.NvScrollAttrData>                     mCharaFuseScrollList = new List<NvPlayerData.NvScrollAttrData>();

    Dictionary<string, DictItem>                            mScrollDict = new Dictionary<string, DictItem>();
    Dictionary<string, Dictionary<string, CommonRes>>       mScrollRes = new Dictionary<string, Dictionary<string, CommonRes>>();

    public NvCharaScrollListProxy() {
    }

    /// <summary>
    /// These return the live lists themselves, so a holder sees their contents replaced after each
    /// successful reply.
    /// </summary>
    public List<NvPlayerData.NvScrollAttrData> CharaEquipScrollList { get { return mCharaEquipScrollList; } }
    public List<NvPlayerData.NvScrollAttrData> CharaCraftScrollList { get { return mCharaCraftScrollList; } }
    public List<NvPlayerData.NvScrollAttrData> CharaFuseScrollList { get { return mCharaFuseScrollList; } }

    public Dictionary<string, DictItem> ScrollDict { get { return mScrollDict; } }
    public Dictionary<string, Dictionary<string, CommonRes>> ScrollRes { get { return mScrollRes; } }

    /// <summary>
    /// The type goes over the wire as its integer value in text. OnOk refills all three lists from
    /// whatever the reply contains, not only the list for the requested type.
    /// </summary>
    public void RequestCharaScrollList(EScrollType scrollType)
    {
        int st = (int)scrollType;
        NetworkUtils.NetworkArgument arg = new NetworkArgument();
        arg.addField("scroll_type", st.ToString());

        NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_LIST, arg, OnOk, OnFailed);
    }

    /// <summary>
    /// obj is cast to MsgBase, so every reply object for these commands must derive from it.
    /// </summary>
    private void OnOk(uint msgId, object obj, object userObj) {
        MsgBase msgBase = obj as MsgBase;
        // When isSuccess is false, the cached lists and maps keep their previous contents.
        if (msgBase.isSuccess) {
            switch(msgId) {
            case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_LIST:
                UpdateScrollList(obj as MsgCharaScrollList);
                UpdateDict_Res(obj as MsgCharaScrollList);
                break;
            default:
                break;
            }
        } else {
            //error
        }

        // This runs for both successful and unsuccessful replies, so listeners must check
        // isSuccess on the message themselves.
        NotifySuccess(msgId, obj, userObj);
    }

    private void OnFailed(uint msgId, string errMessage, object userObj) {
        NotifyFailed(msgId, errMessage, userObj);
    }

    /// <summary>
    /// Each list is cleared and then refilled in its own pass over msg.slist. Null entries and
    /// entries of any other scroll_type are dropped. For example, a list of [equip, null, fuse]
    /// leaves one equip scroll, no craft scrolls and one fuse scroll.
    /// </summary>
    void UpdateScrollList(MsgCharaScrollList msg) {
        mCharaEquipScrollList.Clear();
        foreach (NvPlayerData.NvScrollAttrData scroll in msg.slist) {
            if (scroll != null && scroll.scroll_type == (int)EScrollType.EST_EQUIP) {
                mCharaEquipScrollList.Add(scroll);
            }
        }

        mCharaCraftScrollList.Clear();
        foreach (NvPlayerData.NvScrollAttrData scroll in msg.slist) {
            if (scroll != null && scroll.scroll_type == (int)EScrollType.EST_CRAFT) {
                mCharaCraftScrollList.Add(scroll);
            }
        }
        
        mCharaFuseScrollList.Clear();
        foreach (NvPlayerData.NvScrollAttrData scroll in msg.slist) {
            if (scroll != null && scroll.scroll_type == (int)EScrollType.EST_FUSE) {
                mCharaFuseScrollList.Add(scroll);
            }
        }
    }


    /// <summary>
    /// Entries are added one by one into the proxy's own dictionaries, so references handed out
    /// through ScrollDict and ScrollRes stay the same object. The inner resource dictionaries are
    /// stored by reference, as the message holds them.
    /// </summary>
    void UpdateDict_Res(MsgCharaScrollList msg) {
        mScrollDict.Clear();
        foreach (KeyValuePair<string, DictItem> kvp in msg.dict) {
            mScrollDict.Add(kvp.Key, kvp.Value);
        }

        mScrollRes.Clear();
        foreach (KeyValuePair<string , Dictionary<string, CommonRes>> kvp in msg.resource) {
            mScrollRes.Add(kvp.Key, kvp.Value);
        }
    }
}
