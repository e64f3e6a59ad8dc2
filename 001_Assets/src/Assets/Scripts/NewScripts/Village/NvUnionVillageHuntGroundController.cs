/*
 * Drives the union village hunt-ground scene by posting a hunt-ground request and sending replies
 * to the open hunt dialog; any reply whose success is not 1 goes to the error path. After a
 * battle, it waits for the scene manager to finish loading. It then reopens the village main
 * controller with the union and reopens the hunt-ground controller singleton.
 */
using UnityEngine;
using System.Collections;

public class NvUnionVillageHuntGroundController : NvUnionVillageBaseController {

    #region property
    protected override string currSceneName
    {
        get { return "Scene_UnionHuntGround"; }
    }

    protected override string currSceneRootName
    {
        get { return "HuntGroundRoot"; }
    }
    #endregion

    public int lastAttackId = 0;

    public void SendRequestHuntGround()
    {
        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        // The request carries no payload, and its results arrive through OnOk and OnError.
        nh.postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_HUNTGROUND, null, new NetworkUtils.NetworkGenericCallback(OnOk),
            new NetworkUtils.NetworkGenericErrorCallback(OnError));
    }

    public void BackFromBattle()
    {
        StartCoroutine(WaitAddScene());
    }

    IEnumerator WaitAddScene()
    {
        // Polls once per frame so the village is reopened only after loading has finished.
        while ((Singlton.getInstance("SceneManager") as SceneManager).IsLoading())
        {
            yield return 0;
        }

        var union = Singlton.getInstance("NvUnion") as NvUnion;
        NvUnionVillageMainController villctr = Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController;
        villctr.Open(false, union, union.Open);

        (Singlton.getInstance("NvUnionVillageHuntGroundController") as NvUnionVillageHuntGroundController).Open();
    }

    #region network
    public void OnOk(uint msgId, object obj, object userObj)
    {
        MsgBase msgBase = obj as MsgBase;
        if(msgBase.success == 1)
        {
            NvVillageHuntDlg dlgA = m_Dlg as NvVillageHuntDlg;
            if ( dlgA == null )
            {
                // Replies that arrive while no hunt dialog is open are dropped.
                return;
            }

            switch ( msgId )
            {
                // Both ids carry hunt-ground data and are handled the same way, while any other id
                // is ignored.
                case 151001:
                case 151003:
                    dlgA.OnUpdateGroundInfo(msgBase as MsgUnionHuntGround);
                    break;
            }
        }
        else
        {
            // Failed replies reuse the error path, so the dialog is still told.
            OnError(msgId, obj, userObj);
        }
    }

    public void OnError(uint msgId, object obj, object userObj)
    {
        Utility.DebugLogError(msgId + " Failed:");
        try
        {
            // Serializing the payload can throw, and the catch ensures the dialog below is still
            // notified.
            Debug.Log(NvLitJson.JsonMapper.ToJson(obj));
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
		NvVillageHuntDlg dlg = m_Dlg as NvVillageHuntDlg;
		if ( dlg != null )
        {
			dlg.OnMessageBackError();
		}
    }

    public delegate void delegateOnReceiveMsg(object msg);

    #endregion

}
