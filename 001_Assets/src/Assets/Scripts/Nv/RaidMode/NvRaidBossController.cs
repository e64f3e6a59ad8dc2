using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NvUI;
using NetworkUtils;

/// <summary>
/// NvRaidBoss控制器
/// </summary>
public class NvRaidBossController : ControllerBase
{
	/// <summary>
	/// The raid area view.
	/// </summary>
	[System.ComponentModel.DefaultValue(null)]
	public NvRaidBossView m_RaidAreaView;
	/// <summary>
	/// The raid area model.
	/// </summary>
	[System.ComponentModel.DefaultValue(null)]
	public NvRaidBossModel m_RaidAreaModel;
	
	/// <summary>
	///  是否已经初始化
	/// </summary>
	private bool m_IsInit = false;
	
	/// <summary>
	/// Determines whether this instance is init.
	/// </summary>
	/// <returns><c>true</c> if this instance is init; otherwise, <c>false</c>.</returns>
	public bool IsInit()
	{
		return m_IsInit;
	}
	
	/// <summary>
	/// 开始时
	/// </summary>
	protected override void OnStart()
	{
	}
	
	void OnDestroy()
	{
	}
	
	protected override void OnAwake()
	{
		base.OnAwake();
		StartCoroutine(OnInit());
	}
	
	IEnumerator OnInit()
	{
		
		// 建立模型
		InitModelAndView();
		
		// 加载UI场景
		LoadUIScene();
		while (!IsLoadUIOK())
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// 初始化UI
		m_RaidAreaView.InitUIForRaid();

		while (!m_RaidAreaModel.IsReceiveRaidBossArea())
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		m_IsInit = true;
	}
	
	/// <summary>
	/// 建立模型
	/// </summary>
	void InitModelAndView()
	{
		// add model
		ModelBase model = m_modelNode.AddComponent<NvRaidBossModel>();
		addModel(model);
		
		// add view
		ViewBase view = m_viewNode.AddComponent<NvRaidBossView>();
		addView(view);
		
		m_RaidAreaModel = model as NvRaidBossModel;
		m_RaidAreaView = view as NvRaidBossView;
		
		m_RaidAreaView.initialize();
		m_RaidAreaModel.initialize();
	}

    /// <summary>
    /// 加载UI场景
    /// </summary>
	public void LoadUIScene()
	{
		if (null != m_RaidAreaView)
		{
			m_RaidAreaView.LoadUIScene();
		}
	}
	
	/// <summary>
	/// 加载UI场景是否OK
	/// </summary>
	/// <returns>
	/// <c>true</c> if the UI scene is loaded.
	/// </returns>
	public bool IsLoadUIOK()
	{
		if (null != m_RaidAreaView)
		{
			return m_RaidAreaView.IsLoadUIOK();
		}
		return false;
	}
	
	/// <summary>
	/// 返回村庄
	/// </summary>
	public void ReturnVilliage()
	{
        SceneManager sm = Singlton.getInstance("SceneManager") as SceneManager;
        sm.ChangeScene("Scene - ConstructionSite", null, false);
	}
	
	public void OnBeginToBossBattle ()
	{
		// 转换到战斗场景
        // （1）获取战斗消息

        MsgBase msg = m_RaidAreaModel.GetMsg(ENetworkCmd.eNC_MSG_RAID_BOSS_BATTLE);
        if (null != msg)
        {
	        // （2） 切换至战斗
	        NvBattleManager bm = Singlton.getInstance("NvBattleManager") as NvBattleManager;
	        bm.SetBattleType(BattleMode.BossBattle, msg);
	        string sceneName = bm.GetRandomBattleDungeonSceneName();
	        SceneManager sm1 = Singlton.getInstance("SceneManager") as SceneManager;
	        sm1.ChangeScene(sceneName, null, false);
		}
	}
}
