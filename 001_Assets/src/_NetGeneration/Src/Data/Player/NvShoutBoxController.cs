/*
 * Connects the shout box view and model found on the same object. Awake fetches both, and Start
 * hides the view and hands it ShowNextShoutDelegate; with simulated data enabled, Start also
 * queues the inspector entries and shows the view. Otherwise RequestShoutBoxText registers this
 * controller with the current player's building proxy, and OnPlayerDataOk fills the model from the
 * building list's notices. Whenever the view invokes its delegate, the next queued text is shown,
 * and the view hides once nothing remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvShoutBoxController : MonoBehaviour, IPlayerDataListener
{
    private NvShoutBoxView mShoutBoxView;
    private NvShoutBoxModel mShoutBoxModel;

    private NvPlayer m_Player;
    private NvPlayerBuildingProxy mBProxy;
    private string tempStr;

    /// <summary>
    /// When set, Start fills the model from SimulateDataList instead of waiting for server notices,
    /// and RequestShoutBoxText does nothing.
    /// </summary>
    public bool UsedSimulateData = false;

    public List<ShoutBoxSimulateData> SimulateDataList = null;

    void Awake()
    {
        mShoutBoxView = GetComponent<NvShoutBoxView>();
        mShoutBoxModel = GetComponent<NvShoutBoxModel>();
    }

    void Start()
    {
        if (mShoutBoxView != null && mShoutBoxModel != null)
        {
            mShoutBoxView.Hide();
            mShoutBoxView.showNextShoutDelegate = ShowNextShoutDelegate;
        }

        if (UsedSimulateData && SimulateDataList != null)
        {
            foreach (ShoutBoxSimulateData data in SimulateDataList)
            {
                mShoutBoxModel.AddShoutBoxText(data.message, data.loop_num);
            }
        }

        if (UsedSimulateData)
        {
            mShoutBoxView.Show();
        }
    }

    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_GET_BLDG_LIST:
                MsgBase mb = msgObj as MsgBase;
                if (mb.success == 1)
                {
                    MsgGetBldgList msgnfo = mb as MsgGetBldgList;
                    if (msgnfo != null)
                    {
                        // Notices are queued only while the model is empty, so a repeated building
                        // list does not stack copies onto texts still being shown.
                        if (!mShoutBoxModel.HadShoutBoxText())
                        {
                            foreach (NoticeData time in msgnfo.player_notice)
                            {
                                mShoutBoxModel.AddShoutBoxText(time.message, time.broadcast_num);
                            }
                            if (mShoutBoxModel.HadShoutBoxText())
                            {
                                mShoutBoxView.Show();
                            }
                        }
                    }
                }
                break;
        }
    }

    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
    }

    /// <summary>
    /// Each call consumes one showing of the head text through the model; when the model yields
    /// nothing, the view is hidden.
    /// </summary>
    private void ShowNextShoutDelegate(NvShoutBoxView view)
    {
        if (mShoutBoxView == null && mShoutBoxModel == null)
            return;

        if (mShoutBoxModel.HadShoutBoxText() && mShoutBoxModel.GetShoutBoxTextStr(out tempStr))
        {
            mShoutBoxView.ShowShoutText(tempStr);
        }
        else
        {
            mShoutBoxView.Hide();
        }
    }

    public void RequestShoutBoxText()
    {
        if (UsedSimulateData == false)
        {
            // The player and its building proxy are looked up once and cached; if there is no
            // current player yet, a later call tries again.
            if (m_Player == null)
            {
                m_Player = NvPlayerManager.getInstance().CurrentPlayer;
                if (m_Player != null)
                    mBProxy = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy;
            }

            if (mBProxy != null)
            {
                mBProxy.RegisterPlayerDataListener(10002, this);
            }
        }
    }

    public void Show()
    {
        if (mShoutBoxView == null && mShoutBoxModel == null)
            return;

        mShoutBoxView.Show();
    }

    public void Hide()
    {
        if (mShoutBoxView == null && mShoutBoxModel == null)
            return;

        mShoutBoxView.Hide();
    }
}
