/*
 * Two test MonoBehaviours. TesterNetworkHandler posts a first command once it has the handler
 * singleton. On success it fetches the preset argument for a second command, edits it and posts
 * it, chaining OnOk into OnOk1. TesterNetworkSchedular registers a repeating task named
 * "testTask", destroys its own GameObject after 60 seconds, and removes the task in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using NvLitJson;
using NetworkUtils;
using UnityEngine;
using NvUtil;

public class TesterNetworkHandler : MonoBehaviour
{
    private IEnumerator Start()
    {
        // Start runs as a coroutine, so the first command is posted only after yielding on the
        // handler instance.
        yield return NvNetworkHandler.getInstance();

        NetworkArgument arg = new NetworkArgument();
        arg.addField("user_id", "2007");
        arg.addField("token", "DUMMY");
        arg.addField("gamertag", "DUMMY");
        arg.addField("token_secret", "DUMMY");
        NvNetworkHandler.getInstance().postCommandSafe(10000u, arg, OnOk, OnError);
    }

    private void OnOk(uint msgId, object obj, object userObj)
    {
        Utility.DebugLog("=======> SUCCESS!!!!!!!!!");
        MsgBase msg = (obj as MsgBase);
        Utility.DebugLog("msg.success = " + msg.success);

        // modifyField changes dungeon_id only if the queried argument already has that key;
        // otherwise it just logs an error. addField leaves any existing user_id unchanged.
        NetworkArgument nArg = NvNetworkHandler.getInstance().queryNetworkArgument(20002u);
        nArg.modifyField("dungeon_id", "610102");
        nArg.addField("user_id", "2007");
        NvNetworkHandler.getInstance().postCommand(20002u, nArg, OnOk1, OnError1);
    }

    private void OnOk1(uint msgId, object obj, object userObj)
    {
        Utility.DebugLog("TEST =======> SUCCESS!!!!!!!!!");
        MsgBase msg = (obj as MsgBase);
        if (msg.isSuccess)
        {
            Utility.DebugLog("222222222222222222222=======> SUCCESS!!!!!!!!!");
        }
        else
        {
        }
    }

    private void OnError(uint msgId, string strError, object userObj)
    {
    }
    private void OnError1(uint msgId, string strError, object userObj)
    {
    }
}


public class TesterNetworkSchedular : MonoBehaviour, NetworkUtils.INetworkListener
{
    private IEnumerator Start()
    {
        yield return NvNetworkSchedular.getInstance();
        // the task OnDestroy removes: the player's status, polled every 5 seconds, its replies handed to this tester
        NetworkTask task = NvNetworkSchedular.getInstance().appendTask("testTask", 40000u);
        task.schedularGapSec = 5f;
        task.recevier = this;
    }

    private void OnDestroy()
    {
        // The removal line is logged only when removeTask returns true.
        if (NvNetworkSchedular.getInstance().removeTask("testTask"))
        {
            Utility.DebugLog("=====> testTask removed!");
        }
    }

    public float fTime = 0;

    void Update()
    {
        // Adds up real frame time. The first frame where the total passes 60 seconds destroys the
        // object, and Unity then calls OnDestroy, which removes the task.
        fTime += Time.deltaTime;
        if (fTime > 60)
        {
            // auto destory
            Utility.DebugLog("=====> time out, auto-destoried.");
            GameObject.Destroy(this.gameObject);
        }
    }

    public void OnOk(object obj)
    {
    }

    public void OnError(string errMessage)
    {
        Utility.DebugLog("=========> failed : " + errMessage);
    }
}
