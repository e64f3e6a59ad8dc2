/*
 * Drives the hunt-ground dialog. Each server ground message goes to OnUpdateGroundInfo, which
 * gives every enemy a local cooldown deadline and refreshes the level digits, both buff grids, the
 * experience bar and the refresh countdown, and plays the box animation when the level rises.
 * Monsters are spawned only once the open animation has ended (OnOpenEnd sets isOpenEnd).
 * CreateAllMonster then compares the server list with monsterDic, loads assets asynchronously and
 * instantiates the prefab in the load callbacks. Update polls the countdown every frame and
 * requests the ground again when it runs out. A click on a monster whose cooldown has passed
 * stores it in the static lastBattleMonster and switches to the battle scene; on the next message,
 * if the server list no longer holds that monster, a dead copy is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MonsterItem = NvHuntMonsterConfig.MonsterItem;
using ShowItem = NvHuntMonsterConfig.ShowItem;

public class NvVillageHuntDlg : NvVillageBaseDlg
{
	public enum PropertyType
	{
		hp,
		atk,
		def,
		mAtk,
		mDef,
		dex,
	}

	/// <summary>
	/// Passed through the asset loader as its extra argument: OnMonsterResload fills spriteTex and
	/// clipTab as each asset arrives, and the end callbacks hand the finished object to
	/// NvMonsterBtnSpirit.Init. cdTime is left at its default for dead monsters.
	/// </summary>
	[System.Serializable]
	public class HuntMonsterInfo
	{
		internal int phyeId;
		internal int MonsterId;
		internal MonsterItem config;
		internal Texture spriteTex;
		internal DateTime cdTime;
		internal Dictionary<string, AnimationClip> clipTab = new Dictionary<string, AnimationClip>();
	}

	readonly string HUNT_RES_PATH = "UI Prefabs/UnionHuntGround/";

	public NvNumber m_nvNumber1;
	public NvNumber m_nvNumber2;

	public Animation boxAnimation;
	public UISprite box;
	public UILabel timeLabel;
	public UISlider progressBar;
	public UILabel barLable;

	public UIGrid grid1;
	public UIGrid grid2;

	public Transform groundLeftTop;
	public Transform groundRightBottom;
	public GameObject monsterPrefab;
	/// <summary>
	/// Keyed by phye_id and holding only live monsters. Dead copies are never added, so
	/// CreateAllMonster never destroys them.
	/// </summary>
	private Dictionary<int, GameObject> monsterDic = new Dictionary<int, GameObject>();

	/// <summary>
	/// Stays false until the open animation callback fires. Messages that arrive before then only
	/// store enemyInfos, and the monsters are built later by OnOpenEnd.
	/// </summary>
	private bool isOpenEnd = false;
	private List<MsgHuntEnemyInfo> enemyInfos;
	/// <summary>
	/// Static, so it survives leaving for the battle scene and is still there when the next ground
	/// message arrives.
	/// </summary>
	private static HuntMonsterInfo lastBattleMonster;

	public GameObject propertyPrefab;
	public readonly Dictionary<PropertyType, string> propertySpriteTab = new Dictionary<PropertyType, string>
	{
		{PropertyType.hp, "hp"},
		{PropertyType.atk, "li"},
		{PropertyType.def, "fang"},
		{PropertyType.mAtk, "zhi"},
		{PropertyType.mDef, "kang"},
		{PropertyType.dex, "min"}
	};
	/// <summary>
	/// For each grid, the items it currently shows, so the next UpdateBuff can destroy them before
	/// adding new ones.
	/// </summary>
	public Dictionary<UIGrid, List<GameObject>> buffObjectDic = new Dictionary<UIGrid, List<GameObject>>();

	/// <summary>
	/// Set only when a positive remaining time is received and cleared once expiry has sent a
	/// request, so each countdown triggers one request.
	/// </summary>
	private bool canRefreshTime = false;
	private DateTime refreshTime;

	private NvVillageMainDlg m_MainDlg;

	/// <summary>
	/// Static, and -1 means no level has been seen yet, so the first message never plays the
	/// level-up animation.
	/// </summary>
	static int lastLevel = -1;

	/// <summary>
	/// 更新关卡信息
	/// </summary>
	/// <param name="goundMsg"></param>
	public void OnUpdateGroundInfo(MsgUnionHuntGround goundMsg)
	{
		// A null list becomes empty, so CreateAllMonster then removes every existing monster.
		enemyInfos = goundMsg.hy_enemy_list ?? new List<MsgHuntEnemyInfo>();

		if (enemyInfos != null)
		{
			foreach (var infoItem in enemyInfos)
			{
				// Turns the cooldown in seconds into a local deadline. For example, battle_cd 30
				// received at 12:00:00 gives 12:00:30, and OnMonsterClick compares that against
				// DateTime.Now.
				infoItem.cdTime = DateTime.Now.AddSeconds(infoItem.battle_cd);
			}
		}

		if (isOpenEnd)
		{
			CreateAllMonster();
		}

		UpdateGroundLv(goundMsg.hy_info.hy_lv);
		UpdateBuff(grid1, goundMsg.buff_info);
		UpdateBuff(grid2, goundMsg.next_buff_info, true);
		UpdateGroundExp(goundMsg.hy_info.hy_exp, goundMsg.hy_info.exp_require, goundMsg.IsMaxLv);
		
		// 剩余 + 收到数据时间
		SetFlushTime(goundMsg.next_flush - goundMsg.system_time);

		// A level higher than in the previous message plays the full box animation. Otherwise, if
		// experience has reached the requirement, the box is frozen in its later pose by
		// PlayBoxOpen.
		if (lastLevel != -1 && lastLevel < goundMsg.hy_info.hy_lv)
		{
			PlayBoxAnimation();
		}
		else if (goundMsg.hy_info.hy_exp >= goundMsg.hy_info.exp_require)
		{
			PlayBoxOpen();
		}
		lastLevel = goundMsg.hy_info.hy_lv;
		// The monster fought last is drawn as dead if its phye_id is missing from the new list. It
		// is cleared either way, so this check happens only once per battle.
		if (lastBattleMonster != null)
		{
			if (goundMsg.hy_enemy_list == null ||
				!goundMsg.hy_enemy_list.Any(m => m.phye_id == lastBattleMonster.phyeId))
			{
				CreateDeadMonster(lastBattleMonster.phyeId, lastBattleMonster.MonsterId);
			}
			lastBattleMonster = null;
		}
	}

	/// <summary>
	/// Takes seconds remaining, computed from the server's two timestamps, and anchors them to the
	/// local clock. A zero or negative time still sets refreshTime but leaves canRefreshTime as it
	/// was.
	/// </summary>
	void SetFlushTime(double time)
	{
		if (time > 0)
		{
			canRefreshTime = true;
		}
		refreshTime = DateTime.Now.AddSeconds(time);
	}

	private void UpdateGroundLv(int level)
	{
		// Only the last two digits are shown: level 107 gives 7 on the one-digit widget, and level
		// 23 uses the two-digit widget.
		int result = level % 100;
		if (result >= 10)
		{
			m_nvNumber2.gameObject.SetActive(true);
			m_nvNumber1.gameObject.SetActive(false);
			m_nvNumber2.setNumber(result);
		}
		else
		{
			m_nvNumber2.gameObject.SetActive(false);
			m_nvNumber1.gameObject.SetActive(true);
			m_nvNumber1.setNumber(result);
		}
	}

	/// <summary>
	/// 更新BUFF信息
	/// </summary>
	/// <param name="grid"></param>
	/// <param name="buffMsg"></param>
	private void UpdateBuff(UIGrid grid, MsgHuntgroundBuff buffMsg, bool bNextLevelInfo = false)
	{
		// If either argument is null, the error is logged and the old grid items stay in place.
		if (grid == null || buffMsg == null)
		{
			if (grid == null)
			{
				Utility.DebugLogError("grid is null");
			}
			if (buffMsg == null)
			{
				Utility.DebugLogError("buff msg is null");
			}
			return;
		}

		List<GameObject> objList;
		if (!buffObjectDic.TryGetValue(grid, out objList))
		{
			objList = new List<GameObject>();
			buffObjectDic.Add(grid, objList);
		}

		foreach (var item in objList)
		{
			Destroy(item);
		}
		objList.Clear();

		// These calls set the display order; AddGridItem skips any rate of zero.
		AddGridItem(grid, objList, PropertyType.hp, buffMsg.hp_rate, bNextLevelInfo);
		AddGridItem(grid, objList, PropertyType.atk, buffMsg.str_rate, bNextLevelInfo);
		AddGridItem(grid, objList, PropertyType.mAtk, buffMsg.wiz_rate, bNextLevelInfo);
		AddGridItem(grid, objList, PropertyType.def, buffMsg.def_rate, bNextLevelInfo);
		AddGridItem(grid, objList, PropertyType.mDef, buffMsg.res_rate, bNextLevelInfo);
		AddGridItem(grid, objList, PropertyType.dex, buffMsg.dex_rate, bNextLevelInfo);

		grid.Reposition();
	}

	/// <summary>
	/// 更新经验条
	/// </summary>
	/// <param name="currExp"></param>
	/// <param name="maxExp"></param>
	private void UpdateGroundExp(int currExp, int maxExp, bool bMaxLv = false)
	{
		if (!bMaxLv)
		{
			// For example, 30 of 120 gives a slider value of 0.25 and the label "30/120".
			progressBar.sliderValue = currExp / (float)maxExp;
			barLable.text = string.Format("{0}/{1}", currExp, maxExp);
		}
		else
		{
			progressBar.sliderValue = 1f;
			barLable.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("VillageHuntGroundLevelMax");
		}
	}

	#region refresh huntContent

	/// <summary>
	/// Called every frame from Update. Minutes are total minutes, so 125 seconds shows "02:05" and
	/// 75 minutes shows "75:00".
	/// </summary>
	public void UpdateFlushTime()
	{
		// defalut (struct default value)
		if (refreshTime != default(DateTime) && canRefreshTime)
		{
			TimeSpan span = refreshTime.Subtract(DateTime.Now);
			if (span > TimeSpan.Zero)
			{
				timeLabel.text = ((int)span.TotalMinutes).ToString().PadLeft(2, '0') + ":" + span.Seconds.ToString().PadLeft(2, '0');
			}
			else
			{
				if (canRefreshTime)
				{
					// Cleared before the request so later frames don't send it again. Until a new
					// message brings a positive time, the outer check fails and the label shows
					// "--:--".
					canRefreshTime = false;
					(m_VillageCtr as NvUnionVillageHuntGroundController).SendRequestHuntGround();
				}
				else
				{
					timeLabel.text = "00:00";
				}
			}
		}
		else
		{
			timeLabel.text = "--:--";
		}
	}
	#endregion



	/// <summary>
	/// Releases the input lock that OnMonsterClick sets before a battle.
	/// </summary>
	public void OnMessageBackError()
	{
		Lock(false);
	}

	protected override void Awake()
	{
		base.Awake();

		// Registers this dialog with the controller so that ground responses reach
		// OnUpdateGroundInfo.
		m_VillageCtr = Singlton.getInstance("NvUnionVillageHuntGroundController") as NvUnionVillageHuntGroundController;
		m_VillageCtr.m_Dlg = this;

		m_MainDlg = (Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController).m_Dlg as NvVillageMainDlg;

		if (m_MainDlg != null)
		{
			SetCallBack(AnimEvtType.CloseBegin, m_MainDlg.UpdateVillageData);
		}
	}

	protected override void Start()
	{
		// OnOpenEnd is added to callback slot 1 before base.Start runs.
		m_PlayAnimCallBack[1] += OnOpenEnd;
		base.Start();

		// Static bounds shared by every monster button.
		NvMonsterBtnSpirit.LeftTop = groundLeftTop;
		NvMonsterBtnSpirit.RightBottom = groundRightBottom;

		if (boxAnimation != null)
		{
			// Samples the clip at 10% and stops, leaving the box in the same resting pose that
			// BoxAnimationEnd returns to.
			boxAnimation.Play();
			boxAnimation[boxAnimation.clip.name].normalizedTime = 0.1f;
			boxAnimation.Sample();
			boxAnimation.Stop();
		}

		(m_VillageCtr as NvUnionVillageHuntGroundController).SendRequestHuntGround();
	}

	void Update()
	{
		UpdateFlushTime();
	}

	/// <summary>
	/// 引导人物升级动画
	/// </summary>
	private void PlayBoxAnimation()
	{
		if (boxAnimation != null)
		{
			boxAnimation.Play();
			// BoxAnimationEnd is called by name once the clip has played through.
			Invoke("BoxAnimationEnd", boxAnimation.clip.length);
		}
	}

	void PlayBoxOpen()
	{
		if (boxAnimation != null)
		{
			boxAnimation.Play();
			// Samples one second into the clip and freezes there, used when experience is full but
			// the level has not risen.
			boxAnimation[boxAnimation.clip.name].time = 1f;
			boxAnimation.Sample();
			boxAnimation.Stop();
		}
	}

	/// <summary>
	/// 升级动画结束
	/// </summary>
	void BoxAnimationEnd()
	{
		boxAnimation[boxAnimation.clip.name].normalizedTime = 0.1f;
		boxAnimation.Sample();
		boxAnimation.Stop();
	}

	/// <summary>
	/// 弹出窗口结束，初始化怪物
	/// </summary>
	void OnOpenEnd()
	{
		isOpenEnd = true;
		if (this.enemyInfos != null)
		{
			CreateAllMonster();
		}
	}

	void OnMonsterClick(object obj)
	{
		GameObject monsterObj = obj as GameObject;
		if (monsterObj != null)
		{
			NvMonsterBtnSpirit monsterCfg = monsterObj.GetComponentInChildren<NvMonsterBtnSpirit>();
			if (monsterCfg != null)
			{
				// Only monsters whose cooldown deadline has passed can be fought.
				// lastBattleMonster is set before the scene change so that the next ground message
				// can check its outcome.
				if (monsterCfg.monsterConfig.cdTime <= DateTime.Now)
				{
					lastBattleMonster = monsterCfg.monsterConfig;
					Lock(true);
					NvBattleManager battleManager = Singlton.getInstance("NvBattleManager") as NvBattleManager;
					battleManager.SetBattleType(BattleMode.HuntBattle, null);
					battleManager.SetHuntId(monsterCfg.monsterConfig.phyeId);
					((SceneManager)Singlton.getInstance("SceneManager")).ChangeScene("BattleScene - Barrack", null, false);
				}
				else
				{
					(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(
						(Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("VillageHuntBattleCD"),
						string.Empty,
						NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
				}
			}
		}
	}

	void OnOpenHelp(object obj)
	{
		UnityEngine.Debug.LogError("==============click open help");
		HelpSystem hs = Singlton.getInstance("HelpSystem") as HelpSystem;
		// The hunter flag is set before Open.
		hs.isHunter = true;
		hs.Open();
	}

	/// <summary>
	/// 添加一个格子数据
	/// </summary>
	/// <param name="grid"></param>
	/// <param name="saveList"></param>
	/// <param name="num"></param>
	/// <param name="type"></param>
	void AddGridItem(UIGrid grid, List<GameObject> saveList, PropertyType type, int num, bool bNextLevelInfo = false)
	{
		// A rate of zero adds no item. A positive rate reads "+5%", and a negative one reads "-3%"
		// because the minus sign comes from the number itself.
		if (num == 0) { return; }
		GameObject item = (Instantiate(propertyPrefab) as GameObject);
		item.transform.parent = grid.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		saveList.Add(item);

		var labelTrans = item.transform.FindChild("Label");
		if (labelTrans != null)
		{
			var label = labelTrans.GetComponent<UILabel>();
			if (label != null)
			{
				// Next-level buffs are shown in green and current ones in black.
				label.color = bNextLevelInfo ? Color.green : Color.black;
			}
		}

		NvUnionHuntPorpertyItem picItem = item.GetComponent<NvUnionHuntPorpertyItem>();
		if (picItem != null)
		{
			picItem.propertyLabel.text = num > 0 ? ("+" + num + "%") : (num + "%");

			string spriteName;
			if (propertySpriteTab.TryGetValue(type, out spriteName))
			{
				picItem.propertySprite.spriteName = spriteName;
			}
		}
	}

	/// <summary>
	/// Every existing monster starts as a removal candidate, and those still in the list are kept.
	/// For example, existing {1,2} with list {2,3} creates 3, keeps 2 and destroys 1. Creation is
	/// asynchronous, so 3 enters monsterDic only when its load ends.
	/// </summary>
	void CreateAllMonster()
	{
		Dictionary<int, GameObject> removeTab = new Dictionary<int, GameObject>();
		foreach (var monsterItem in monsterDic)
		{
			removeTab.Add(monsterItem.Key, monsterItem.Value);
		}

		foreach (var infoItem in enemyInfos)
		{
			if (!monsterDic.ContainsKey(infoItem.phye_id))
			{
				CreateMonster(infoItem.phye_id, infoItem.enemy_id, infoItem.cdTime);
			}
			else
			{
				removeTab.Remove(infoItem.phye_id);
			}
		}

		foreach (var removeItem in removeTab)
		{
			Destroy(removeItem.Value);
			monsterDic.Remove(removeItem.Key);
		}
	}

	void CreateMonster(int pId, int monsterId, DateTime monsterCDTime)
	{
		// An unknown monsterId falls back to the default config. The resources are loaded as the
		// sprite first, then the idle clips, then the move clips.
		MonsterItem config = NvHuntMonsterConfig.Inst.FindItemConfig(monsterId);
		if (config == null)
		{
			config = NvHuntMonsterConfig.Inst.GetDefault();
		}

		List<string> resList = new List<string>();
		resList.Add(HUNT_RES_PATH + config.spiriteName);
		foreach (ShowItem idle in config.idleAnimationList)
		{
			resList.Add(HUNT_RES_PATH + idle.resName);
		}
		foreach (ShowItem move in config.moveAnimationList)
		{
			resList.Add(HUNT_RES_PATH + move.resName);
		}

		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		loader.LoadMultiAsset(resList.ToArray(), OnMonsterResload, OnMonsterLoadEnd, new HuntMonsterInfo()
		{
			phyeId = pId,
			MonsterId = monsterId,
			cdTime = monsterCDTime,
			config = config,
		});
	}
	/// <summary>
	/// Loads the same resources as CreateMonster but sets no cooldown and ends in the dead-monster
	/// callback.
	/// </summary>
	void CreateDeadMonster(int pId, int monsterId)
	{
		MonsterItem config = NvHuntMonsterConfig.Inst.FindItemConfig(monsterId);
		if (config == null)
		{
			config = NvHuntMonsterConfig.Inst.GetDefault();
		}

		List<string> resList = new List<string>();
		resList.Add(HUNT_RES_PATH + config.spiriteName);
		foreach (ShowItem idle in config.idleAnimationList)
		{
			resList.Add(HUNT_RES_PATH + idle.resName);
		}
		foreach (ShowItem move in config.moveAnimationList)
		{
			resList.Add(HUNT_RES_PATH + move.resName);
		}

		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		loader.LoadMultiAsset(resList.ToArray(), OnMonsterResload, OnMonserDeadLoadEnd, new HuntMonsterInfo()
		{
			phyeId = pId,
			MonsterId = monsterId,
			config = config,
		});
	}
	void RemoveMonster(int monsterId)
	{
		// Looks up monsterDic, whose keys are phye ids.
		if (monsterDic.ContainsKey(monsterId))
		{
			Destroy(monsterDic[monsterId]);
			monsterDic.Remove(monsterId);
		}
	}

	/// <summary>
	/// Called once for each loaded asset. Clips are keyed by clip name, so a repeated name
	/// overwrites the earlier clip.
	/// </summary>
	void OnMonsterResload(object loadObj, AssetLoadHandle args, bool isError)
	{
		HuntMonsterInfo monsterInfo = args.ExArg as HuntMonsterInfo;
		if (monsterInfo != null && !isError)
		{
			if (loadObj is Texture)
			{
				monsterInfo.spriteTex = loadObj as Texture;
			}
			else if (loadObj is AnimationClip)
			{
				AnimationClip clip = loadObj as AnimationClip;
				monsterInfo.clipTab[clip.name] = clip;
			}
		}
	}

	/// <summary>
	/// 进入关卡怪物初始化
	/// </summary>
	/// <param name="args"></param>
	/// <param name="isError"></param>
	void OnMonsterLoadEnd(object args, bool isError)
	{
		HuntMonsterInfo monsterInfo = args as HuntMonsterInfo;
		if (monsterInfo != null)
		{
			// The ContainsKey check stops a second load for the same id from spawning a duplicate.
			// The position is a random point between the two ground corners.
			if (monsterPrefab != null && !monsterDic.ContainsKey(monsterInfo.phyeId))
			{
				GameObject monsterObj = (Instantiate(monsterPrefab) as GameObject);
				monsterDic.Add(monsterInfo.phyeId, monsterObj);
				monsterObj.transform.parent = groundLeftTop.parent;
				monsterObj.transform.localScale = Vector3.one;
				monsterObj.transform.position = new Vector3(
					Mathf.Lerp(groundLeftTop.transform.position.x, groundRightBottom.transform.position.x, UnityEngine.Random.value),
					Mathf.Lerp(groundLeftTop.transform.position.y, groundRightBottom.transform.position.y, UnityEngine.Random.value),
					0);

				// Clicks are routed by method name to OnMonsterClick on this dialog.
				monsterObj.GetComponent<UIButtonMessage>().target = this.gameObject;
				monsterObj.GetComponent<UIButtonMessage>().functionName = "OnMonsterClick";
				monsterObj.GetComponentInChildren<NvMonsterBtnSpirit>().Init(monsterInfo);
			}
			else
			{
				Utility.DebugLogError("=======monsterPrefab is null, why???");
			}
		}
	}

	void OnMonserDeadLoadEnd(object args, bool isError)
	{
		HuntMonsterInfo monsterInfo = args as HuntMonsterInfo;
		if (monsterInfo != null)
		{
			// The dead copy stays out of monsterDic, is given no click target here, and is named
			// with its phye_id.
			if (monsterPrefab != null && !monsterDic.ContainsKey(monsterInfo.phyeId))
			{
				GameObject monsterObj = (Instantiate(monsterPrefab) as GameObject);
				monsterObj.transform.parent = groundLeftTop.parent;
				monsterObj.transform.localScale = Vector3.one;
				monsterObj.transform.position = new Vector3(
					Mathf.Lerp(groundLeftTop.transform.position.x, groundRightBottom.transform.position.x, UnityEngine.Random.value),
					Mathf.Lerp(groundLeftTop.transform.position.y, groundRightBottom.transform.position.y, UnityEngine.Random.value),
					0);
				monsterObj.GetComponentInChildren<NvMonsterBtnSpirit>().Init(monsterInfo);
				monsterObj.GetComponentInChildren<NvMonsterBtnSpirit>().Dead();
				monsterObj.name = "dead monster" + monsterInfo.phyeId;
			}
			else
			{
				Utility.DebugLogError("=======monsterPrefab is null, why???");
			}
		}
	}
}
