/*
 * Drives the raid-boss UI: it loads the Scene_UI_RaidBoss scene, finds the dialog manager under
 * RaidBossUIRoot, and lazily creates the area, boss list, boss detail, union rank and per-type
 * reward dialogs, caching each so later requests reuse the same instance. InitUIForRaid must run
 * before any Create or Open method, because it is where m_DialogMgr is assigned. While the view
 * lives, it holds the UI camera link scale at 1 and reapplies that on resume, then resets it in
 * OnDestroy. It also turns server timestamps into a local expiry time and a localized
 * remaining-time label.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NvRaidBossView : ViewBase
{
	NvRaidBossModel m_RaidBossModel = null;
	NvRaidBossController m_RaidBossController = null;
	
	public NvUIDialogManager m_DialogMgr = null;
	
	public NvUIRaidBossListDlg m_RaidBossListDlg = null;
	public NvUIRaidAreaDlg m_RaidAreaDlg = null;
	public NvUIRaidBossDetailDlg m_RaidBossDetailDlg = null;
	
	public NvUIRaidBossScore m_RaidBossScore = null;
		
	public NvRaidBossUnionRank m_UnionRankDlg = null;
	
	bool m_IsLoadUISceneOver = false; 
	
	NvGameUIManager m_gameUIManager   = null;
	
	/// <summary>
	/// Reward dialogs cached by reward type, filled by waitforcreaterewardui and pruned by
	/// OnPlayUIOver when a dialog is marked to be destroyed on close.
	/// </summary>
	public Dictionary<int ,NvRaidRewardBase>  m_RaidRewardDlgList = new Dictionary<int ,NvRaidRewardBase>();
	
	NvLocalizationManager	m_LocalMgr = null;
    NvKeyChecker m_keyChecker;
	#region   init
	/// <summary>
	/// Controller and findModel come from ViewBase; the model and the two singletons set here are
	/// used later by waitforcreaterewardui, GetTimeText and SetPauseLinsten, so this must run
	/// first.
	/// </summary>
	public void initialize()
	{
		m_RaidBossController  = Controller as NvRaidBossController;
		
		m_RaidBossModel = findModel("NvRaidBossModel") as NvRaidBossModel;
		
		m_LocalMgr 			= Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;	
        m_keyChecker = Singlton.getInstance("NvKeyChecker") as NvKeyChecker;
	}
	#endregion

	
	/// <summary>
	/// Names of scenes requested but not yet reported as loaded; IsLoadUIOK turns true once this
	/// empties.
	/// </summary>
	List<string>			m_levelAdded = new List<string>();
	
	public void LoadUIScene()
	{
		SceneManager sceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
		sceneMgr.AddScene("Scene_UI_RaidBoss", OnLoadedScene);
		
		m_levelAdded.Add("Scene_UI_RaidBoss");
	}
	
	public bool IsLoadUIOK()
	{
		return m_IsLoadUISceneOver;
	}
	
	/// <summary>
	/// Once every pending scene has reported in, the flag is set and never cleared again.
	/// </summary>
	private void OnLoadedScene(string str)
	{
		m_levelAdded.Remove(str);
		
		if(m_levelAdded.Count <= 0)
		{
			m_IsLoadUISceneOver = true;
		}
	}
	
	
	public void InitUIForRaid()
	{
		GameObject goRoot 		= UnityEngine.GameObject.Find("RaidBossUIRoot");
        m_DialogMgr = goRoot.GetComponent(typeof(NvUIDialogManager)) as NvUIDialogManager;
        m_gameUIManager = Singlton.getInstance("NvGameUIManager") as NvGameUIManager;
	    SetLinkScale();
		SetPauseLinsten();
        // The first call creates the dialog asynchronously and opens it from the creation
        // callback; later calls just reopen the cached one.
        if (m_RaidAreaDlg==null)
        {
            m_DialogMgr.CreateDialog("RaidArea", delegate(NvUIDialogBase dlg)
            {
                m_RaidAreaDlg = dlg as NvUIRaidAreaDlg;
                m_DialogMgr.OpenDialog("RaidArea");
			});
        }
		else
		{
			m_DialogMgr.OpenDialog("RaidArea");	
		}
    }
    private void SetLinkScale()
    {
        m_gameUIManager.setGameUILayoutCameraLinkScale(new Vector3(1.0f, 1.0f, 1.0f));  
    }
    private void SetPauseLinsten()
    {
        // Removing before adding keeps exactly one subscription, however many times InitUIForRaid
        // runs.
        m_keyChecker.eventOnResume -= PauseCallBack;
        m_keyChecker.eventOnResume += PauseCallBack;
    }
    private void ResetPauseLinsten()
    {
        m_keyChecker.eventOnResume -= PauseCallBack;
    }
    /// <summary>
    /// On resume the link scale is pushed back to (1,1,1), because something else may have changed
    /// it while paused.
    /// </summary>
    private void PauseCallBack(object sender, EventArgs e)
    {
        SetLinkScale(); 
    }
	/// <summary>
	/// Detaches the callback only when a dialog for that reward type is cached; for an uncached
	/// type nothing happens.
	/// </summary>
	public void RemoveRewardUICallback(int rewardtype,NvRaidRewardBase.DelegateOnOver callback)
	{
		string dlgName 					= "RaidReward_" + rewardtype;
		NvRaidRewardBase tmpdlg 		= null;
		
		if(m_RaidRewardDlgList.ContainsKey(rewardtype))
		{
			tmpdlg = m_RaidRewardDlgList[rewardtype];	
			tmpdlg.m_EvtOnOver -= callback;	
		}
		else
		{
		}
	}
	
	/// <summary>
	/// The dialog name is built from the type, so type 3 opens "RaidReward_3". A cached dialog is
	/// reused directly; otherwise it is created first and the same setup runs in the creation
	/// callback.
	/// </summary>
	public void OpenRewardUI(int rewardtype,object arg,NvRaidRewardBase.DelegateOnOver callback,
		NvUIDialogManager.CreateDialogCallBack creatover = null)
	{
		string nammetmp 				= "RaidReward_" + rewardtype;
		NvRaidRewardBase tmpdlg 		= null;
		if(m_RaidRewardDlgList.ContainsKey(rewardtype))
		{
			tmpdlg = m_RaidRewardDlgList[rewardtype];	
			waitforcreaterewardui(rewardtype, tmpdlg,  arg, nammetmp,  callback,  creatover);	
		}
		else
		{
			m_DialogMgr.CreateDialog(nammetmp, delegate(NvUIDialogBase dlg)
			{
				Utility.DebugLogError("===>>>CreateDialog dlg: " + dlg);
				tmpdlg = dlg as NvRaidRewardBase;
				waitforcreaterewardui(rewardtype, tmpdlg,  arg, nammetmp,  callback,  creatover);
			});
		}
	}
	
	private void waitforcreaterewardui(int rewardtype, NvRaidRewardBase tmpdlg, object arg, string nammetmp, 
		NvRaidRewardBase.DelegateOnOver callback, NvUIDialogManager.CreateDialogCallBack creatover)
	{
		tmpdlg.SetValue(arg);
		// The dialog also gets the last raid-boss trigger message held by the model, so initialize
		// must already have set m_RaidBossModel.
		tmpdlg.SetMsg(m_RaidBossModel.GetMsg(NetworkUtils.ENetworkCmd.eNC_MSG_TRIG_RAID_BOSS) as MsgTrigRaidBoss);
		m_DialogMgr.OpenDialog(nammetmp);
		
		if(tmpdlg != null)
		{
			// Unsubscribing first keeps a reopened dialog from firing the same callback twice.
			tmpdlg.m_EvtOnOver -= callback;
			tmpdlg.m_EvtOnOver += callback;
			
			// Caching here means the next OpenRewardUI for this type skips creation.
			m_RaidRewardDlgList[rewardtype]	= tmpdlg;
		}
		else
		{
			Utility.DebugLogError("Check it! Open RaidCommonReward false!!! nammetmp: " + nammetmp);
		}
		
		// creatover is called after the dialog has been opened and subscribed.
		if(creatover != null)
		{
			creatover(tmpdlg);
		}
	}
		
	public NvUIRaidBossListDlg GetBossList()
	{
		return m_RaidBossListDlg;
	}
	
	//联盟排名
	public NvRaidBossUnionRank GetUnionRankList()
	{
		return m_UnionRankDlg;
	}
	
	//联盟排名
	public void CreateUnionRanklist(NvUIDialogManager.CreateDialogCallBack callback)
	{
		// Create only builds the dialog and hands it to the callback without opening it;
		// OpenUnionRankList below builds if needed and then opens it.
		if(m_UnionRankDlg == null)
		{
			m_DialogMgr.CreateDialog("UnionRankList", delegate(NvUIDialogBase dlg)
			{
				m_UnionRankDlg = dlg as NvRaidBossUnionRank;		
				
				if(callback != null)
				{
					callback(m_UnionRankDlg);	
				}
			});
		}
		else
		{
			if(callback != null)
			{
				callback(m_UnionRankDlg);	
			}
		}
	}
	
	//联盟排名
	public void OpenUnionRankList(NvUIDialogManager.CreateDialogCallBack callback)
	{
		// The callback is passed to OpenDialog rather than called directly, so it follows the open
		// step.
		if(m_UnionRankDlg == null)
		{
			m_DialogMgr.CreateDialog("UnionRankList", delegate(NvUIDialogBase dlg)
			{
				m_UnionRankDlg = dlg as NvRaidBossUnionRank;	
				m_DialogMgr.OpenDialog("UnionRankList", 0, callback);	
			});
		}
		else
		{
			m_DialogMgr.OpenDialog("UnionRankList", 0, callback);	
		}
	}
	
	/// <summary>
	/// Same create-without-open pattern as the union rank list, for the boss list dialog.
	/// </summary>
	public void CreateBosslist(NvUIDialogManager.CreateDialogCallBack callback)
	{
		if(m_RaidBossListDlg == null)
		{
			m_DialogMgr.CreateDialog("RaidBossList", delegate(NvUIDialogBase dlg)
			{
				m_RaidBossListDlg = dlg as NvUIRaidBossListDlg;		
				
				if(callback != null)
				{
					callback(m_RaidBossListDlg);	
				}
			});
		}
		else
		{
			if(callback != null)
			{
				callback(m_RaidBossListDlg);	
			}
		}
	}
	
	public void OpenBossList(NvUIDialogManager.CreateDialogCallBack callback)
	{
		if(m_RaidBossListDlg == null)
		{
			m_DialogMgr.CreateDialog("RaidBossList", delegate(NvUIDialogBase dlg)
			{
				m_RaidBossListDlg = dlg as NvUIRaidBossListDlg;		
				m_DialogMgr.OpenDialog("RaidBossList", 0, callback);	
			});
		}
		else
		{
			m_DialogMgr.OpenDialog("RaidBossList", 0, callback);	
		}
	}
	
	
	/// <summary>
	/// Builds the detail dialog on first use and passes it to the callback without opening it.
	/// </summary>
	public void CreateBossDetail(NvUIDialogManager.CreateDialogCallBack callback)
	{
		if(m_RaidBossDetailDlg == null)
		{
			m_DialogMgr.CreateDialog("RaidBossDetail", delegate(NvUIDialogBase dlg)
			{
				m_RaidBossDetailDlg = dlg as NvUIRaidBossDetailDlg;
				if(callback != null)
				{
					callback(m_RaidBossDetailDlg);	
				}
			});
		}
		else
		{
			if(callback != null)
			{
				callback(m_RaidBossDetailDlg);	
			}
		}
	}
	
	public NvUIRaidBossDetailDlg GetBossDetail()
	{
		return m_RaidBossDetailDlg;
	}
	
	/// <summary>
	/// Unlike the other Open methods, this takes no callback and opens with OpenDialog's defaults.
	/// </summary>
	public void OpenBossDetail()
	{
		if(m_RaidBossDetailDlg == null)
		{
			m_DialogMgr.CreateDialog("RaidBossDetail", delegate(NvUIDialogBase dlg)
			{
				m_RaidBossDetailDlg = dlg as NvUIRaidBossDetailDlg;	
				m_DialogMgr.OpenDialog("RaidBossDetail");	
			});
		}
		else
		{
			m_DialogMgr.OpenDialog("RaidBossDetail");	
		}
	}
	#region 常见逻辑
	
	
	
	/// <summary>
	/// Undoes what InitUIForRaid set up: the camera link scale and the resume listener.
	/// </summary>
	public void OnDestroy()
	{
		if(m_gameUIManager != null)
		{
			m_gameUIManager.resetGameUILayoutCameraLinkScale();
		}
        ResetPauseLinsten();
	}
	
	//尝试获取唯一的数据  时间
    public DateTime GetRealExpireTime(int _expiredate, int _systemtime)
    {
        DateTime expiredate		= Utility.ConvertFromUnixTimestamp((long)_expiredate).ToLocalTime();
        DateTime systemtime		= Utility.ConvertFromUnixTimestamp((long)_systemtime).ToLocalTime();
        DateTime nowtime		= System.DateTime.Now.ToLocalTime();
		
        // Only the server-side gap is used, so the device clock's offset from the server has no
        // effect: expiry 1000 and server time 400 give 600 seconds, placed 600 seconds after the
        // local now.
        double th				= ( expiredate - systemtime).TotalSeconds;
		DateTime realtime 		= nowtime.AddSeconds(th);
        return realtime;
    }

    /// <summary>
    /// Builds the localized "remaining time" prefix, followed by a newline when ismultLine is true
    /// or ":" otherwise, and then one of four suffixes.
    /// </summary>
    public string GetTimeText(DateTime _expiredate, bool ismultLine = false)
    {
        string strremainTime = string.Empty;
		
		DateTime dt 	= System.DateTime.Now.ToLocalTime();
		
        TimeSpan ts 	= _expiredate - dt;
		
		strremainTime		= m_LocalMgr.GetValue("RaidBossRemainTime");
		
		if(ismultLine)
		{
			strremainTime += "\n";
		}
		else
		{
			strremainTime += ":";
		}
		
        // Branch order matters: any full day wins first. Under a day with zero hours and minutes,
        // positive seconds give the under-a-minute text. A zero or negative span, whose components
        // are all ≤ 0, gives the time-over text.
        if (ts.Days > 0 )
        {
			strremainTime += m_LocalMgr.GetValue("RaidBossTimeMoreThanOneDay");
        }
        else if (ts.Days <= 0 && ts.Hours <= 0	&& ts.Minutes <= 0 && ts.Seconds > 0 )
        {
			strremainTime += m_LocalMgr.GetValue("RaidBossTimeLessThanOneMin");
		}
		else if (ts.Days <= 0 && ts.Hours <= 0	&& ts.Minutes <= 0 && ts.Seconds <= 0 )
        {
			strremainTime += m_LocalMgr.GetValue("RaidBossBossTimeOver");
		}
        else
        {
            // Only hours and minutes are shown: 2h 30m 10s gives "2"+hour text+"30"+minute text,
            // and 1h 0m 5s shows only the hour part.
            if (ts.Hours > 0)
            {
                strremainTime = strremainTime + ts.Hours.ToString()+m_LocalMgr.GetValue("RaidBossTimeHour");
            }
			
            if (ts.Minutes > 0)
            {
                strremainTime = strremainTime + ts.Minutes.ToString()+m_LocalMgr.GetValue("RaidBossTimeMin");
            }
        }
		
        return strremainTime;
    }
	
	//播放完动画，根据脚本删除掉
	public void OnPlayUIOver(NvRaidRewardBase basereward)
	{
		if(basereward.m_destroyOnClose)
		{
			// The break after Remove is required; continuing the foreach after changing the
			// dictionary would throw on the next step.
			foreach(KeyValuePair<int ,NvRaidRewardBase> kp in m_RaidRewardDlgList)
			{
				if(kp.Value == basereward)
				{
					m_RaidRewardDlgList.Remove(kp.Key);
					break;
				}	
			}
		}
	}
	
	#endregion
}
