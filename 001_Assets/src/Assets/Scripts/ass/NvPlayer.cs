/*
 * Holds one player's account, currency, energy and slot data and keeps it in step with server
 * data. SetBaseData pushes each received value through the reflection-based SetField, which can
 * forward every change to NvPlayerManager when bChangeValueNotify is set. Feature proxies are
 * added lazily as components on the same GameObject and cached in a 32-entry array by proxy id.
 * Each frame, LateUpdate advances a timer. Once CostSettings is assigned, it rebuilds PvE and PvP
 * energy and their countdowns about every two seconds, from the server baseline, the last pve/pvp
 * timestamps and the recovery settings. Quest target data (dungeon id, name and items keyed by
 * target id) is kept here as well.
 */
using System.Reflection;
using System;
using UnityEngine;

using BattleSystem;

/// <summary>
/// Proxy components created by GetOrCreateProxy sit on this same GameObject, while the mail box and
/// activity manager live on child objects made in Awake.
/// </summary>
public class NvPlayer : MonoBehaviour
{
	/// <summary>
	/// Assigned only in Awake, so it is null before Awake has run.
	/// </summary>
	private NvActivityManager mActsMgr;
	public NvActivityManager ActsMgr { get { return mActsMgr; } }

	private NvMailBox mMailBox;
	public NvMailBox MailBox { get { return mMailBox; } }

	/// <summary>
	/// m_EnergyRecvTime = 2f（游戏启动后，每2秒更新一次）后台计算服务器时间与玩家的上次领取能量的时间进行计算，得出所积累了多少能量，然后加到当前能量身上。
	/// </summary>
    private float m_EnergyRecvTime = 2f;
	/// <summary>
	/// Seconds gathered from Time.deltaTime since the last energy rebuild; the rebuild and
	/// ClearRefreshTime both set it back to 0.
	/// </summary>
	private float m_StartRecvTime;

	/// <summary>
	/// Stays -1 until the first energy rebuild; after that it holds the seconds left before the
	/// next recovery step, clamped to 0 through the matching recover interval.
	/// </summary>
	private int m_PveLeftTime = -1;
	private int m_PvpLeftTime = -1;
	public int PveLeftTime { get { return m_PveLeftTime; } }
	public int PvpLeftTime { get { return m_PvpLeftTime; } }

	// if change value notify
	public bool bChangeValueNotify;

	//////////////////////////////////////////////////////////
	// Data

	public string player_user_id = "";//用户账号名称 （暂不支持存储Unicode）(GREE USER ID)
	public string playerName = "";//角色名称 （暂不支持存储Unicode）
	public int userId = 0;//uid ,获取服务器数据时用
	public int playerId = 0;//角色 ID (create by server)
	public int chara_id = 0; //NARUTO角色ID（或许没用） （到花3,4必须要指定角色id）
	public string portraitName = "";//头像名	（可能作用不大）


	//////////////////////////////////////////////////////////
	// user_info 中的数据

	public int reg_date; //uint32	;//角色注册日期
	public int level = 0;// * 如果level=0则表示玩家是新建的，需要客户端修改
	public int money = 0;//金币数
	public int mCoin = 0;//mission 币
	public int maturity = 0;//* NARUTO// 一般攻击技能id 剑道，拳皇，怪拳法，棍法，忍具术，转忍。可以改变修行中的技能
	public int energy = 0;//目前查克拉
	/// <summary>
	/// Baseline for the local energy rebuild: energy is recomputed as this value plus the recovery
	/// earned since last_pve, so SetBaseData must set it alongside energy.
	/// </summary>
	public int server_energy = 0;//记录服务器上的查克拉数值	
	public int energy_pvp = 0;//pvp当前能量
	public int server_energy_pvp = 0;//pvp当前服务器记录的能量
	public int loginCombo = 0;//* NARUTO //非ＴＢＬ强制登录时间,maturity(成熟)字段, 超出时间踢出
	public int equip_slot = 0;//装备卡牌（实体)数量
	public int craft_slot=0;//术数量
	public int chara_slot = 0;//最初默认能容纳的角色卡牌数（实体)
	public int pet_slot = 0; //宠物卡牌数（实体)（无意义）
	public int equip_in_bag = 0;//装备卡牌（实体) 持有数
	public int craft_in_bag =0;//术卡持有数
	public int dungeon_avail = 0;//* NARUTO//	boss战次数
	public int exp = 0;//	玩家经验
	public int min_exp = 0;//玩家所漏经验**
	public int max_exp = 1;//玩家下一级所需要的所有经验
	public int max_chara_slot = 120;// （ラウンジ画面とかで必須な情報） //持有角色卡牌数
	public int max_pet_slot = 120;//// （ラウンジ画面とかで必須な情報） //持有宠物卡牌数
	public int max_battle_count = 1;//BT_NUM_LIST中,后台计算出的最大部队数量
	
	
	public int last_pvp = 0;// (pvp上次挑战时间 for daily pvp)
	public int last_pve = 0;//* 玩家上次pve挑战时间 daily pve 时间更新 register
	public int friendRequestNum = 0;//请求接收前的好友数量
	public int school = 0;// 1:NARUTO
	public int gender = 0;//1=男,2=女 3=enum
	public int vip_lv = 0;
	public int rank = 0;//用户rank
	public int main_quest_id = 0;
	public int login_date = 0;//* NARUTO 非TBL 游戏内时间，开始设置成服务器kick off 时间
	public int guild_id = 0;
	public int wealth_dot = 0;//财富点
	
	
	// CostConst 里的内容
	public CostConst CostSettings ;

	/// <summary>
	/// Shared by the quest methods at the end of the class; Awake and InitQuestTarget empty its
	/// item dictionary.
	/// </summary>
	public QuestTarget m_QuestTarget = new QuestTarget();
	// *************** Slot Proxy
	// NvProxys[0] == Bulding info	ePT_building
	// NvProxys[1] == PlayerData	ePT_PlayerDatad
	// NvProxys[2] == Inventory (item list)	ePT_Inventory
	private NvProxy[] mProxySlots = new NvProxy[32];

    /// <summary>
    /// 清空所有该代理下的监听表
    /// </summary>
    /// <param name="proxyid"></param>
	public void ClearProxyDataListeners(int proxyid)
	{
        // Ids outside the 32 slots, or slots whose proxy was never created, are skipped without
        // any message.
        if (proxyid >= 0 && proxyid < 32
         && mProxySlots[proxyid] != null)
        {
            mProxySlots[proxyid].ClearPlayerDataListeners();
        }
	}
	

    /// <summary>
    /// 清空所有代理下的监听表
    /// </summary>
	public void ClearAllProxyDataListeners()
	{
		// Only proxies already created by GetOrCreateProxy are cleared; slots never requested stay
		// null and are passed over.
		foreach(NvProxy proxy in mProxySlots)
		{
			if (proxy != null)
			{
				proxy.ClearPlayerDataListeners();
			}
		}
	}
	
    /// <summary>
    /// 查看变化源中的数据与带发过来的数据是否相等
    /// 不相等：监听表中所有的监听者，都将收到数据的变化通知
    /// </summary>
    /// <param name="feildName"></param>
    /// <param name="feildValue"></param>
	public void SetField(string feildName, object feildValue)
	{
		// GetField(string) finds only public fields, so private members such as m_PveLeftTime
		// cannot be set through this path and fall into the error branch below.
		FieldInfo info = GetType().GetField(feildName);
		if (info != null)
		{
			object oldvalue = info.GetValue(this);
			// Both sides are object, so this compares references; an int value is boxed separately
			// on each side, so this branch runs even when the number equals the current one.
			if (feildValue != oldvalue)
			{
                if(feildName == "rankreal")
                    Debug.LogError("===>>>>>>> SetField: " + feildName + " feildValue: " +(int)feildValue);
				// Reflection throws if the boxed value's type does not match the field type, for
				// example a long passed for an int field.
				info.SetValue(this, feildValue);

				// notify all data change listener if value changed
				if (bChangeValueNotify)
					NvPlayerManager.getInstance().ChangePlayerValue(this, feildName, oldvalue, info.GetValue(this));
			}
		}
		else
		{
			// An unknown field name is only logged; nothing is thrown and no field changes.
			Utility.DebugLog("====== error: NvPlayer Feild:" + feildName + " not find!!!", null, false);
		}
	}
	
    /// <summary>
    /// 获得默认情况下主角的金钱，角色等信息
    /// </summary>
    /// <param name="data"></param>
	public void SetBaseData(UserBaseData data)
	{
		// Every value goes through SetField, so each one can raise a change notification when
		// bChangeValueNotify is on.
		SetField("playerName", data.nickname);
		SetField("userId", data.user_id);
		SetField("playerId", data.player_id);

		SetField("reg_date", data.reg_date);

		SetField("level", data.lv);

		SetField("money", data.gold);
		SetField("maturity", data.maturity);
		SetField("loginCombo", data.login_combo);

		SetField("energy", data.energy_pve);
		// Runs after energy is set on the line above, so the server baseline takes the value just
		// received; swapping the two lines would store the old energy as the baseline.
		SetField("server_energy", energy);
		
		SetField("energy_pvp", data.energy_pvp);
		SetField("server_energy_pvp", energy_pvp);
		
		SetField("mCoin", data.mcoin);
		
		SetField("last_pvp", data.last_pvp);
		SetField("last_pve", data.last_pve);
		
		SetField("gender", data.gender);
		SetField("school", data.school);
        SetField("vip_lv", data.vip_lv);
		SetField("equip_slot", data.equip_slot);
		SetField("craft_slot", data.craft_slot);
		SetField("chara_slot", data.chara_slot);
		SetField("pet_slot", data.pet_slot);
		
		SetField("login_date", data.login_date);

		SetField("wealth_dot", data.wealth_dot);

		//重置代理下的时间
		ClearRefreshTime();
	}

    /// <summary>
    /// Each helper gets a child GameObject with an identity local transform, and its component is
    /// exposed through MailBox and ActsMgr.
    /// </summary>
    private void Awake()
    {
        //Creat MailBox
        GameObject pGo = new GameObject("MailBox");
        pGo.transform.parent = transform;
        pGo.transform.localPosition = Vector3.zero;
        pGo.transform.localRotation = Quaternion.identity;
        pGo.transform.localScale = Vector3.one;
        this.mMailBox = pGo.AddComponent<NvMailBox>(); 

        //Creat ActivityMgr
        pGo = new GameObject("ActivityMgr");
        pGo.transform.parent = transform;
        pGo.transform.localPosition = Vector3.zero;
        pGo.transform.localRotation = Quaternion.identity;
        pGo.transform.localScale = Vector3.one;
        this.mActsMgr = pGo.AddComponent<NvActivityManager>();

		// Starts with no quest target items; the dungeon id and name are left untouched until
		// InitQuestTarget.
		m_QuestTarget.m_DictItem.Clear();
    }

    /// <summary>
    /// With isSet false, reads a PlayerPrefs int flag and returns true only when the stored value
    /// is 1; a missing key is first written as 0 and gives false. With isSet true, it writes 1 and
    /// returns false, so the call that sets the flag never reports it.
    /// </summary>
    public bool checkLocalFileStatus(string name, bool isSet)
    {
        if (!isSet)
        {
            if (PlayerPrefs.HasKey(name))
            {
                if (PlayerPrefs.GetInt(name) == 0)
                {
                    return false;
                }
                else if (PlayerPrefs.GetInt(name) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                PlayerPrefs.SetInt(name, 0);
                return false;
            }
        }
        else
        {
            if (isSet)
            {
                PlayerPrefs.SetInt(name, 1);
                return false;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Determines whether this instance is bag full the specified type.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is bag full the specified type; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='type'>
    /// The slot type to check.
    /// </param>
    public bool isBagFull(E_SLOT_TYPE type)
    {
        // A bag counts as full when capacity is at or below the held count, e.g. equip_slot 50
        // with equip_in_bag 50 gives true; types other than equipment and ninjutsu always give
        // false.
        bool bFull = false;

        switch(type)
        {
        case E_SLOT_TYPE.E_EQUIPMENT:
            if (this.equip_slot <= this.equip_in_bag)
            {
                bFull = true;
            }
            break;
        case E_SLOT_TYPE.E_NINJUTSU:
            if (this.craft_slot <= this.craft_in_bag)
            {
                bFull = true;
            }
            break;
        default:
            break;
        }
        return bFull;
    }
    
    /// <summary>
    /// Returns the locally rebuilt energy, not the server_ value; unknown types give 0.
    /// </summary>
    public int GetCurrentEnergy(E_ENERGY_TYPE type)
    {
        int e = 0;

        switch(type)
        {
        case E_ENERGY_TYPE.E_PVE:
            e = this.energy;
            break;
        case E_ENERGY_TYPE.E_PVP:
            e = this.energy_pvp;
            break;
        default:
            break;
        }

        return e;
    }

    /// <summary>
    /// Gets the proxy by proxyid.
    /// id, 若该id对应的代理不存在，则创建相应的代理，代理加入父物体motherplate
    /// </summary>
    /// <returns>The proxy.</returns>
    public NvProxy GetProxy(int proxyid)
    {
        // Ids outside 0 to 31 return null instead of indexing past the slot array.
        if (proxyid >= 0 && proxyid < 32)
            return GetOrCreateProxy(proxyid);

        return null;
    }
    /// <summary>
    /// 在游戏对象NvPlayer上添加代理，例如BD这个标识意味着经济，添加经济代理组件
    /// </summary>
    /// <param name="proxyid">Proxyid.</param>
    private NvProxy GetOrCreateProxy(int proxyid)
    {
        // The first request for an id adds the matching component to this GameObject and caches
        // it; later requests return the cached instance, so each proxy type exists at most once
        // per player.
        NvProxy proxy = null;

        if (mProxySlots[proxyid] == null)
        {
            // The slot index is cast straight to EProxyType, so a new enum member needs its own
            // case here to get a component.
            switch ((NvProxy.EProxyType)proxyid)
            {
                case NvProxy.EProxyType.ePT_Building:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvPlayerBuildingProxy>();
                    proxy = mProxySlots[proxyid];
                    break;
                case NvProxy.EProxyType.ePT_PlayerData:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvPlayerDataProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_Inventory:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvInventoryProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_PlayerDataXChange:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvPlayerDataXChange>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaListData:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaListDataProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaEquipedListData:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaEquipDataProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaEquipListinBag:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaEquipListinBagProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaEquipPutOn:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaEquipPutOnProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaEquipTakeOff:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaEquipTakeOffProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaEquipSell:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaEquipSellProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaEquipStrengthen:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaEquipStrengthenProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;

                case NvProxy.EProxyType.ePT_CharaCraftedListData:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftDataProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaCraftListinBag:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftListinBagProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaCraftPutOn:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftPutOnProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaCraftTakeOff:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftTakeOffProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaCraftSell:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftSellProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaCraftStrengthen:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftStrengthenProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaCraftExchange:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftExchangeProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaCraftChangeSlot:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaCraftChangeSlotProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaScrollList:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaScrollListProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;

                case NvProxy.EProxyType.ePT_CharaScrollUse:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaScrollUseProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_Shop:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvShopProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_CharaExtendSlot:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvCharaExtendSlotProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_Forming:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvFormingProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;

                case NvProxy.EProxyType.ePT_DungeonAvail:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvDungeonAvailProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_ChallengeInit:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvChallengeInitProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;          
                case NvProxy.EProxyType.ePT_ChallengeBillboard:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvChallengeBillboardProxy>();
                    proxy = mProxySlots[proxyid]; 
                    break;
                case NvProxy.EProxyType.ePT_GetReward:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvGetRewardProxy>();
                    proxy = mProxySlots[proxyid];
                    break;
                case NvProxy.EProxyType.ePT_Reward:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvRewardProxy>();
                    proxy = mProxySlots[proxyid];
                    break;
                case NvProxy.EProxyType.ePT_Collection:
                    mProxySlots[proxyid] = gameObject.AddComponent<CollectionProxy>();
                    proxy = mProxySlots[proxyid];
                    break;
                case NvProxy.EProxyType.ePT_ReputeRanking:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvReputeRankingProxy>();
                    proxy = mProxySlots[proxyid];
                    break;
                case NvProxy.EProxyType.ePT_MoneyTree:
                    mProxySlots[proxyid] = gameObject.AddComponent<NvMoneyTreeProxy>();
                    proxy = mProxySlots[proxyid];
                    break;
            }

            // Owner is set once, at creation, which links the proxy back to this player.
            proxy.Owner = this;
        }
        else
        {
            proxy = mProxySlots[proxyid];
        }

        return proxy;
    }

    /// <summary>
    /// Drives the energy timer on every frame.
    /// </summary>
    private void LateUpdate()
    {
        UpdateOfflineEnergy();
    }

	/// <summary>
	/// Setting the timer to 0 makes the next energy rebuild wait a full interval again; SetBaseData
	/// calls this after loading fresh server values.
	/// </summary>
	public void ClearRefreshTime()
	{
		m_StartRecvTime = 0f;
	}

    private void UpdateOfflineEnergy()
    {
        // Without CostSettings nothing happens, and the timer does not advance either.
        if (CostSettings == null)
        {
            return;
        }

        // The test is strictly greater than, so with 2f the rebuild runs on the first frame after
        // more than two seconds have gathered; that frame does not add its own deltaTime.
        if (m_StartRecvTime > m_EnergyRecvTime)
        {
            m_StartRecvTime = 0;

            // The padded intervals, recover interval plus 20 seconds, divide the elapsed time
            // below, while the unpadded recover interval bounds the countdown clamp.
            int nPvpIntervalTime = CostSettings.recover_interval_pvp + 20;
            int nPveIntervalTime = CostSettings.recover_interval_pve + 20;

            int nPvpRecoverCount = CostSettings.recover_time_energy_pvp;
            int nPveRecoverCount = CostSettings.recover_time_energy_pve;

            int nPvpMax = CostSettings.max_energy_pvp;
            int nPveMax = CostSettings.max_energy_pve;

            int nPvpTime = last_pvp;
            int nPveTime = last_pve;

            // Energy already above the maximum is left as it is; it is only rebuilt and capped
            // when at or below the maximum.
            if (this.energy_pvp <= nPvpMax)
            {
                // Recovery steps are whole elapsed intervals since last_pvp, measured against the
                // device clock. Example: server_energy_pvp 3, recover count 1, interval 300 (so
                // 320 padded), 700 seconds elapsed: 700 / 320 = 2, so energy becomes 5, capped at
                // max_energy_pvp.
                this.energy_pvp = Mathf.Min(nPvpMax, this.server_energy_pvp + nPvpRecoverCount * ((int.Parse(Utility.ConvertToUnixTimestamp(System.DateTime.Now).ToString()) - nPvpTime) / nPvpIntervalTime));
            }

            // Countdown is the interval minus the time spent in the current padded interval. With
            // the numbers above: 300 - 700 % 320 = 300 - 60 = 240. A remainder of 310 would give
            // -10, which the clamp raises to 0.
            m_PvpLeftTime = Mathf.Clamp(CostSettings.recover_interval_pvp - (int.Parse(Utility.ConvertToUnixTimestamp(System.DateTime.Now).ToString()) - nPvpTime) % nPvpIntervalTime, 0, CostSettings.recover_interval_pvp);

            // Same rebuild for PvE, from server_energy and last_pve; values above max_energy_pve
            // are left as they are.
            if (this.energy <= nPveMax)
            {
                this.energy = Mathf.Min(nPveMax, this.server_energy + nPveRecoverCount * ((int.Parse(Utility.ConvertToUnixTimestamp(System.DateTime.Now).ToString()) - nPveTime) / nPveIntervalTime));
            }

            // PvE countdown, worked the same way as the PvP one, with the PvE interval.
            m_PveLeftTime = Mathf.Clamp(CostSettings.recover_interval_pve - (int.Parse(Utility.ConvertToUnixTimestamp(System.DateTime.Now).ToString()) - nPveTime) % nPveIntervalTime, 0, CostSettings.recover_interval_pve);
        }
        else
        {
            m_StartRecvTime += Time.deltaTime;
        }
    }

    public void SetRankUp()
    {
        // Rank rises by one and stays at 6 at most, so a rank-6 player stays at 6.
        this.rank = this.rank + 1 > 6 ? 6 : this.rank + 1;
    }

	//--选择作为目标的副本ID----------------------------
	public void SetQuestTargetDungenID(int id)
	{
		// Only the dungeon id changes; the items and quest name are kept.
		m_QuestTarget.m_DungeonID = id;
	}

	//--选择作为目标的任务名----------------------------
	public void SetQuestTargetName(string name)
	{
		m_QuestTarget.m_QuestName = name;
	}

	//--初始化接下的任务数据----------------------------
	public void InitQuestTarget()
	{
		// Resets the target to id -1, an empty name and no items before a new quest's data is
		// added.
		m_QuestTarget.m_DictItem.Clear();
		m_QuestTarget.m_DungeonID = -1;
		m_QuestTarget.m_QuestName = string.Empty;
	}

	//--添加或者修改任务物品----------------------------
	public void AddQuestTargetItem(QuestTargetItem qt)
	{
		// Items with a target id of 0 or below are dropped without notice.
		if (qt.target_id <= 0)
			return;

		QuestTargetItem obj = null;
		// For an existing id, the fields are copied into the stored object, so anything holding
		// that object sees the update and the passed qt is not kept; a new id stores qt itself.
		if (m_QuestTarget.m_DictItem.TryGetValue(qt.target_id, out obj))
		{
			obj.target_id = qt.target_id;
			obj.target_num = qt.target_num;
			obj.target_amount = qt.target_amount;
			obj.target_name = qt.target_name;
		}
		else
		{
			m_QuestTarget.m_DictItem.Add(qt.target_id, qt);
		}
	}

	//--更新任务目标物品数量在查询任务的时候----------------------
	public void UpdateQuestTargetNum(int target_id, int num)
	{
		QuestTargetItem obj = null;
		// Only ids already added through AddQuestTargetItem are updated; unknown ids are ignored
		// rather than inserted.
		if (m_QuestTarget.m_DictItem.TryGetValue(target_id, out obj))
		{
			obj.target_num = num;
		}
	}

    /// <summary>
    /// _E_EXTEND_SLOT_NUM equals 3, the count of the members listed before it.
    /// </summary>
    public enum E_EXTEND_SLOT_TYPE
    {
        E_EQUIPMENT,
        E_NINJUTSU,
        E_CHARA_QUEUE,
        _E_EXTEND_SLOT_NUM
    }
}
