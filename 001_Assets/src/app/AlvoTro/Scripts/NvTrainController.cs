/*
 * Drives the training screen's startup and rank-up progress. On Awake a coroutine initializes the
 * sibling view and model, switches the battle manager to training mode and asks the model for the
 * rank-up list. It then polls the model's message state until a successful reply arrives, and only
 * after that builds the UI. Replies come back through the model into OnReceiveRankUp or
 * OnReceiveRankUpAction, which raise the training manager's highest unlocked rank type and pass
 * the message on to the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ballance;
//using Utility = Ballance.Utility;
using mHotween;
//================================================================
// Name:    NvTrainController
// Date:    2012/11/24
// Purpose: 修行
//================================================================
public class NvTrainController : MonoBehaviour {
    public NvTrainView      m_TrainView;	

    public NvTrainModel     m_TrainModel = null;

    public NvUITrainDlg     m_TrainDlg = null;

	public NvUITrainAutoShowDlg     m_TrainAutoDlg = null;

    /// <summary>
    /// Set only at the end of OnInit, after the reply has arrived and the view UI is built.
    /// </summary>
    bool                m_IsInit = false;

    MsgRankUpDungenonList m_MsgRankUp = null;       //记录最近受到的消息

    NvBattleManager m_BattleMgr = null;
	
	public bool              m_IsAddSceneOpentype = false;

    public bool IsInit()
    {
        return m_IsInit;
    }
	protected void OnDestroy()
    {
        NvGlobalFunc.SetLockLitTime();
    }
	protected void Awake()
    {
        StartCoroutine( OnInit() );
    }
    IEnumerator OnInit()
    {        
        InitModelAndView();
        NvTrainManager trainmgr = Singlton.getInstance( "NvTrainManager" ) as NvTrainManager;
        m_BattleMgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
        m_BattleMgr.SetBattleType(BattleMode.TrainBattle);
        int ranktype = ( int ) trainmgr.CurRankType;
        // Rank types 0 to 6 map to a region through the training manager; any other value requests
        // region 0, which the model sends with no region argument.
        if (ranktype >= 7 || ranktype < 0)
        {
            m_TrainModel.RequestRankUpList(0);
        }
        else
        {
            int reginonid = trainmgr.GetRegionIdByRankType(ranktype);
            Utility.DebugLog( "reginonid:  " + reginonid ); 
            m_TrainModel.RequestRankUpList(reginonid);
        }
        //Wait for ReceiveRankUp.
        while (!IsReceiveRankUp())
        {
            // Polls every 0.1 seconds; the model reports state 1 only after a successful reply, so
            // a failed reply keeps this loop waiting.
            yield return new WaitForSeconds( 0.1f );
        }

        m_TrainView.InitUIForTrain();
        m_IsInit = true;
        yield break;
    }
    void InitModelAndView() 
    {
        m_TrainView.initialize();
        m_TrainModel.initialize();
    }

    public bool IsReceiveRankUp()
    {
        if (m_TrainModel.GetMsgState() != 1)
        {
            return false;
        }
        return true;
    }

    public void OnReceiveRankUp(MsgRankUpDungenonList msg)
    {
        m_MsgRankUp = msg;
        int regionID = 0 ;
        // Only the first key enumerated from region_map is used; an empty map leaves regionID at
        // 0, and a non-numeric key makes int.Parse throw.
        foreach( string key in m_MsgRankUp.region_map.Keys ) {
            regionID = int.Parse(key);
            break;
        }
        NvTrainManager trainmgr = Singlton.getInstance( "NvTrainManager" ) as NvTrainManager;
        // Takes the hundreds digit of the region ID, e.g. key "1302" gives 1302 / 100 = 13, then
        // 13 % 10 = 3.
        int realEnableType = (regionID / 100) % 10;
        // The stored rank type is only raised, never lowered, so a reply for a lower region leaves
        // it unchanged.
        if( trainmgr.MyRealRankType < ( RankType )realEnableType ) {
            trainmgr.MyRealRankType = ( RankType )realEnableType;
        }

        if ( m_TrainView != null )
        {
            m_TrainView.OnReceiveRankUp( msg );
        }
    }
    /// <summary>
    /// 主动打完一级，解锁二级地区
    /// </summary>
    public void OnReceiveRankUpAction( MsgRankUpDungenonList msg ) 
    {
        m_MsgRankUp = msg;
        int regionID = 0 ;
        foreach( string key in m_MsgRankUp.region_map.Keys ) {
            regionID = int.Parse(key);
            break;
        }
        NvTrainManager trainmgr = Singlton.getInstance( "NvTrainManager" ) as NvTrainManager;
        int realEnableType = (regionID / 100) % 10;
        if( trainmgr.MyRealRankType < ( RankType )realEnableType ) {
            trainmgr.MyRealRankType = ( RankType )realEnableType;
        }

        // NVロボの現在のデータもここで変更しておく
        NvPlayerManager pm = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
        // Unlike OnReceiveRankUp, this path also marks the current player as ranked up.
        pm.CurrentPlayer.SetRankUp();

        if ( m_TrainView != null )
        {
            m_TrainView.OnReceiveRankUpAction( msg );
        }
    }
    /// <summary>
    /// 取最远可攻打的波数
    /// </summary>
    /// <returns></returns>
    public int GetCanRankUpFightRank()
    {
        NvTrainManager trainmgr = Singlton.getInstance( "NvTrainManager" ) as NvTrainManager;
        // Returns the highest rank type unlocked so far, as kept up to date by the two receive
        // handlers.
        return (int)trainmgr.MyRealRankType;
    }

    public void RequestRankUpAction()
    {
        m_TrainModel.RequestRankUpAction();
    }
    /// <summary>
    /// 强制返回村落
    /// </summary>
    public void ReturnVilliage( ) {
        SceneManager sm = Singlton.getInstance("SceneManager") as SceneManager;
        sm.ChangeScene( "Scene - ConstructionSite" , null , false );
    }
}
