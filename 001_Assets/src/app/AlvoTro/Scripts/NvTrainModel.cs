/*
 * Sends the training screen's three network requests and routes their replies. Each request sets a
 * shared message state to 0, and each handler sets it to 1 only when the reply's success flag is
 * 1, storing the message and forwarding it to the controller or the dialog. The controller polls
 * that state during startup. The same method is registered for both callback slots of every
 * postCommand, so failed and successful replies reach the same handler.
 */
using UnityEngine;
using Ballance;
using mMessage;
//using Utility = Ballance.Utility;
//================================================================
// Name:    NvTrainModel
// Date:    2012/11/24
// Purpose: 修行
//================================================================
public class NvTrainModel : MonoBehaviour {




    public NvTrainView m_TrainView;

    public NvTrainController m_TrainCtr;
    MsgRankUpDungenonList m_MsgRankUp = null;       //记录最近受到的消息
    MsgRankAutoDungenonList m_MsgAutoRankUp = null; 


    /// <summary>
    /// -1 before any request, 0 while a request is outstanding, 1 after a successful reply; it is
    /// shared by all three request kinds, so it reflects only the latest one.
    /// </summary>
    int m_TrainMsgState = -1;
    public void initialize()
    {
        // Both references are looked up on this same GameObject, replacing any values assigned in
        // the inspector.
        m_TrainCtr = gameObject.GetComponent<NvTrainController>();
        m_TrainView = gameObject.GetComponent<NvTrainView>();
        if( m_TrainCtr != null)
        {
            
        }
        else
        {
            Utility.DebugLogError( "Check it!! "); 
        }
    }

    public MsgRankUpDungenonList GetMsgRankUpDungenonList()
    {
        return m_MsgRankUp;
    }

    /// <summary>
    /// 打副本请求
    /// </summary>
    /// <param name="RankUpRegionId">地区ID'</param>
    public void RequestRankUpList( int RankUpRegionId ) 
    {
        // A positive ID is added as region_id to the argument queried for command 21001; zero or a
        // negative ID sends the command with no argument.
        if( RankUpRegionId > 0 )
        {
            NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument(21001u);
            arg.modifyField( "region_id" , RankUpRegionId.ToString() );
            NvNetworkHandler.getInstance().postCommand(21001u, arg, OnReceiveRankUp, OnReceiveRankUp);
        }
        else
        {
            NvNetworkHandler.getInstance().postCommand(21001u , null , OnReceiveRankUp , OnReceiveRankUp );
        }				
        m_TrainMsgState = 0 ;
    }
    private void OnError( uint msgId, object obj, object userObj) {
    }
    /// <summary>
    /// 连续出击请求
    /// </summary>
    /// <param name="RankUpRegionId">地区ID'</param>
    public void RequestAutoRankList(int RankUpRegionId )
    {
        // Unlike RequestRankUpList, this builds a fresh argument and adds the field instead of
        // modifying a queried one.
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField( "region_id" , RankUpRegionId.ToString() );
        NvNetworkHandler.getInstance().postCommand(21003u, arg, OnReceiveAutoRankUp, OnReceiveAutoRankUp);
        m_TrainMsgState = 0;
    }
    /// <summary>
    /// 主动打状态数据刷新请求
    /// </summary>
    public void RequestRankUpAction() 
    {
        NvNetworkHandler.getInstance().postCommand(21002u , null , OnReceiveRankUpAction , OnReceiveRankUpAction );
        m_TrainMsgState = 0;
    }


    /// <summary>
    /// 主动打请求返回
    /// </summary>
    public void OnReceiveRankUp( uint msgId , object mobj , object userObj  ) 
    {
        MsgBase msg = mobj as MsgBase;

        if (msg != null)
        {
            if (msg.success == 1)
            {
                // This handler and OnReceiveRankUpAction both store into m_MsgRankUp, so
                // GetMsgRankUpDungenonList returns whichever of the two replies arrived last.
                m_MsgRankUp = mobj as MsgRankUpDungenonList;
                m_TrainCtr.OnReceiveRankUp(m_MsgRankUp);
                // Only a success value of 1 reaches this line; any other value, or a reply that is
                // not a MsgBase, leaves the state at 0.
                m_TrainMsgState = 1;
            }
            else if (msg.success == 0)
            {
                //error 
            }
        }
        else
        {
            //error
        }
    }
    /// <summary>
    /// 连续出击请求返回
    /// </summary>
    public void OnReceiveAutoRankUp( uint msgId , object mobj , object userObj  ) 
    {
        MsgBase msg = mobj as MsgBase;
        if (msg != null)
        {
            if (msg.success == 1)
            {
                m_MsgAutoRankUp = mobj as MsgRankAutoDungenonList;
                // Forwarding is skipped when the dialog is absent, but the state still becomes 1
                // below.
                if ( m_TrainCtr.m_TrainView.m_TrainDlg != null )
                {
                    m_TrainCtr.m_TrainView.m_TrainDlg.OnReceiveAutoRankUp( m_MsgAutoRankUp );
                }
                m_TrainMsgState = 1;
            }
            else if (msg.success == 0)
            {
                //error 
            }
        }
        else
        {
            //error
        }
    }

    /// <summary>
    /// 主动打完一级，解锁二级地区
    /// </summary>
    public void OnReceiveRankUpAction( uint msgId , object mobj , object userObj  ) 
    {
        MsgBase msg = mobj as MsgBase;

        if (msg != null)
        {
            if (msg.success == 1)
            {
                m_MsgRankUp = mobj as MsgRankUpDungenonList;

                m_TrainCtr.OnReceiveRankUpAction(m_MsgRankUp);
                m_TrainMsgState = 1;
            }
            else if (msg.success == 0)
            {
                //error 
            }
        }
        else
        {
            //error
        }
    }

    public int GetMsgState() 
    {
        return m_TrainMsgState;
    }
}
