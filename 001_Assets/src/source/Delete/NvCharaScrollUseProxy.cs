/*
 * Asks the server to use one scroll and keeps the item it was applied to. RequestCharaScrollUse
 * picks one of three commands by scroll type, sets the scroll id on that command's argument and
 * posts it. On success, OnOk stores a clone of the returned target item in the field for that type
 * and passes the item's owner to mPlayer.SetBaseData. Listeners are then notified whether the
 * reply succeeded or not.
 */
using UnityEngine;
using NetworkUtils;
using Ixdalor = Ixdalor.ServiceLibraries.ObjectStore;
using Ixdalor.ServiceLibraries.ObjectStore.Messages;
using Ixdalor.ServiceLibraries.ObjectStore.Messages.Responses;
using Ixdalor.ServiceLibraries.Notification.Messages;
using Ixdalor.ServiceLibraries.Notification.Messages.Responses;
using Ixdalor.ServiceLibraries.Avatar.Messages.Responses;
using Ixdalor.ServiceLibraries.Avatar.Messages;

public class NvCharaScrollUseProxy : NvProxy
{
    NvPlayerData.NvEquipAttrData                            mEquipItem;
    NvPlayerData.NvCraftAttrData                            mCraftItem;
    NvPlayerData.NvFuseAttrData                             mFuseItem;
    /// <summary>
    /// Holds the flag from the most recent OnOk reply. OnFailed does not touch it, so after a
    /// failure it still shows the previous result.
    /// </summary>
    public bool isSuccess = false;

    public NvCharaScrollUseProxy() {
    }

    /// <summary>
    /// Each reply sets only the field matching its command; the other two keep whatever an earlier
    /// reply left in them.
    /// </summary>
    public NvPlayerData.NvEquipAttrData EquipTargetItem { get { return mEquipItem; } }
    public NvPlayerData.NvCraftAttrData CraftTargetItem { get { return mCraftItem; } }
    public NvPlayerData.NvFuseAttrData FuseTargetItem { get { return mFuseItem; } }

    /// <summary>
    /// scrollType is compared with the EScrollType values as ints. Any other value sends nothing,
    /// so neither callback ever fires.
    /// </summary>
    public void RequestCharaScrollUse(int scrollID, int scrollType)
    {
        if (scrollType == (int)EScrollType.EST_EQUIP)
        {
            // The argument comes from queryNetworkArgument for this command, and modifyField then
            // sets scroll_id on it before posting.
            NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_EQUIP);
            arg.modifyField("scroll_id", scrollID.ToString());
            NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_EQUIP, arg, OnOk, OnFailed);
        }
        else if (scrollType == (int)EScrollType.EST_CRAFT)
        {
            NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_CRAFT);
            arg.modifyField("scroll_id", scrollID.ToString());
            NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_CRAFT, arg, OnOk, OnFailed);
        }
        else if (scrollType == (int)EScrollType.EST_FUSE)
        {
            NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_FUSE);
            arg.modifyField("scroll_id", scrollID.ToString());
            NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_FUSE, arg, OnOk, OnFailed);
        }
    }

    private void OnOk(uint msgId, object obj, object userObj) {
        MsgBase msgBase = obj as MsgBase;
        isSuccess = msgBase.isSuccess;
        if (msgBase.isSuccess) {
            switch(msgId) {
            case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_EQUIP:
                MsgCharaScrollUseEquip msgEquip = obj as MsgCharaScrollUseEquip;
                // The field keeps the result of Clone() rather than the message's own target_item.
                mEquipItem = msgEquip.target_item.Clone();
                // The player's base data is updated from the owner carried on the target item.
                mPlayer.SetBaseData(msgEquip.target_item.owner);
                break;
            case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_CRAFT:
                MsgCharaScrollUseCraft msgCraft = obj as MsgCharaScrollUseCraft;
                mCraftItem = msgCraft.target_item.Clone();
                mPlayer.SetBaseData(msgCraft.target_item.owner);
                break;
            case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_FUSE:
                MsgCharaScrollUseFuse msgFuse = obj as MsgCharaScrollUseFuse;
                mFuseItem = msgFuse.target_item.Clone();
                mPlayer.SetBaseData(msgFuse.target_item.owner);
                break;
            default:
                break;
            }
        } else {
            //error
        }
        
        // Called even when isSuccess is false; listeners can read isSuccess or the message to tell
        // the cases apart.
        NotifySuccess(msgId, obj, userObj);
    }

    private void OnFailed(uint msgId, string errMessage, object userObj) {
        NotifyFailed(msgId, errMessage, userObj);
    }
}
