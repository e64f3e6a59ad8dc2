/*
 * Runs the guild village main screen. When the open animation begins, it initializes each building
 * and applies icons cached in PlayerPrefs for the player's guild id. When opening ends, it locks
 * input and asks the shared village controller for building data. The controller's callbacks
 * unlock input; for the building-info message, it compares server levels with the levels stored
 * last time, saves the new levels and icons, and plays staggered level-up animations for the
 * buildings that rose. Once every level-up animation has stopped, the background fades back from
 * grey to white and input is unlocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvVillageMainDlg : NvVillageBaseDlg
{
    public enum BuildType
    {
		DIAOXIANG,
		LIECHANG,
		RENLIANFANG,
		CANGBAOGE,
		MAX,
    }

    /// <summary>
    /// Sized by BuildType.MAX, so four slots, one per building type.
    /// </summary>
    public GameObject[] m_AnimInitPosList = new GameObject[(int)BuildType.MAX];
	
	/// <summary>
	/// Indexed both by (int)BuildType in SetSelect and by fixed indices elsewhere. Index 0 pairs
	/// with the STATUE keys, 1 with HUNTER_YARD, 2 with SCIENCE_MUSEUM and 3 with SHOP. Awake
	/// dereferences every slot, so each one must be assigned.
	/// </summary>
	public NvVillageBuilding[] m_BuildingList = new NvVillageBuilding[(int)BuildType.MAX];
	public TweenColor m_BgTweenColor;
    
	/// <summary>
	/// MAX means no building is selected; SetSelect skips closing anything while it holds this
	/// value.
	/// </summary>
	private BuildType m_SelectBuilding = BuildType.MAX;
    private NvPlayerManager m_PlayerMgr;
    private NvPlayer m_Player;
	
	/// <summary>
	/// Buildings still waiting for their level-up animation. The coroutine drains it, and
	/// OnLvUpAnimStop treats an empty list as the sign that the last animation has been started.
	/// </summary>
	private List<NvVillageBuilding> m_LevelUpBuildingList = new List<NvVillageBuilding>();
	

    /// <summary>
    /// Registers the animation-phase callbacks and the controller's network events before any
    /// request can be sent. This also gives each building a back reference to this dialog.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
		
		m_VillageCtr  = Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController;
		m_VillageCtr.m_Dlg = this;
		
		SetCallBack(NvVillageBaseDlg.AnimEvtType.OpenBegin, OnInitUI);
	    SetCallBack(NvVillageBaseDlg.AnimEvtType.OpenEnd, OnOpenFinshCallBack);
	    SetCallBack(NvVillageBaseDlg.AnimEvtType.CloseBegin, OnCloseBeginCallBack);
		
		for (int i = 0; i < m_BuildingList.Length; ++i)
		{
			m_BuildingList[i].m_MainDlg = this;
		}
		
	    ((NvUnionVillageMainController)m_VillageCtr).m_NetworkCallBackOK += OnNetworkOk;
	    ((NvUnionVillageMainController)m_VillageCtr).m_NetworkCallBackFail += OnNetworkError;
        m_PlayerMgr = NvPlayerManager.getInstance();
        m_Player = m_PlayerMgr.CurrentPlayer;
    }

    /// <summary>
    /// Removes the handlers added in Awake, so the controller singleton no longer calls into this
    /// destroyed dialog.
    /// </summary>
    void OnDestroy()
    {
		((NvUnionVillageMainController)m_VillageCtr).m_NetworkCallBackOK -= OnNetworkOk;
	    ((NvUnionVillageMainController)m_VillageCtr).m_NetworkCallBackFail -= OnNetworkError;
    }
	
	
	void OnInitUI()
	{
		for (int i = 0; i < m_BuildingList.Length; ++i)
		{
			m_BuildingList[i].Init();
		}
		
		// Keys are the guild id followed by a suffix and are written by CheckBuildingLvUp. On the
		// first visit for a guild none exist, so the sprites set by Init remain.
		if (PlayerPrefs.HasKey(m_Player.guild_id.ToString() + "_NV_SHOP_ICON"))
		{
			ChangePic(m_BuildingList[3].m_BuildingSprite, PlayerPrefs.GetString(m_Player.guild_id.ToString() + "_NV_SHOP_ICON"));
		}
		
		if (PlayerPrefs.HasKey(m_Player.guild_id.ToString() + "_NV_SCIENCE_MUSEUM_ICON"))
		{
			ChangePic(m_BuildingList[2].m_BuildingSprite, PlayerPrefs.GetString(m_Player.guild_id.ToString() + "_NV_SCIENCE_MUSEUM_ICON"));
		}
		
		if (PlayerPrefs.HasKey(m_Player.guild_id.ToString() + "_NV_HUNTER_YARD_ICON"))
		{
			ChangePic(m_BuildingList[1].m_BuildingSprite, PlayerPrefs.GetString(m_Player.guild_id.ToString() + "_NV_HUNTER_YARD_ICON"));
		}
		
		if (PlayerPrefs.HasKey(m_Player.guild_id.ToString() + "_NV_STATUE_ICON"))
		{
			ChangePic(m_BuildingList[0].m_BuildingSprite, PlayerPrefs.GetString(m_Player.guild_id.ToString() + "_NV_STATUE_ICON"));
		}
	}
	
	/// <summary>
	/// Reapplies the cached icons immediately, then fetches fresh data, which may update levels and
	/// icons again.
	/// </summary>
	public void UpdateVillageData()
	{
		OnInitUI();
		RequestVillageData();
	}
	
	
	/// <summary>
	/// The baffle blocks UI input while the close animation runs; OnOpenFinshCallBack lifts it.
	/// </summary>
	public void OnCloseBeginCallBack()
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableUIBaffle(true);
	}
	
	public void OnOpenFinshCallBack()
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableUIBaffle(false);
		RequestVillageData();
	}
	
	void RequestVillageData()
	{
		// Held until OnNetworkOk or OnNetworkError releases it.
		Lock(true);
		((NvUnionVillageMainController)m_VillageCtr).RequestVillageBuildingData(m_Player.guild_id);
	}
	
	private void OnNetworkOk(uint msgId)
    {
        // Unlocks for every message id, not only the building-info reply.
        Lock(false);
        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_BUILDINGINFO:	// 村庄获取
                OnReceiveVillageBuildingData();
                break;
            default:
                break;
        }
    }
    private void OnNetworkError(uint msgId)
    {
        Lock(false);
    }
	
	void OnReceiveVillageBuildingData()
	{
		UnionBuildingData data = ((NvUnionVillageMainController)m_VillageCtr).m_BuildingData;
		
		CheckBuildingLvUp(data);
	}
	
	
	public void ChangePic(UITexture texture,string picname)
	{
        // Loading is asynchronous, so the callback checks that the texture was loaded and that the
        // target still exists before assigning it.
        string resPath = "UI Prefabs/UnionVillage/" + picname;		
        AssetBundleLoader asset_ = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		
        asset_.LoadSingleAsset(resPath, (object obj, AssetLoadHandle args, bool isError) =>{
            Texture newTexture = obj as Texture;
            if (newTexture != null && texture != null)
            {
                texture.mainTexture = newTexture;
            }
        }, null);
	}
	
	
	private void OnShop()
	{
		NvUnionVillageShopController shopCtl = Singlton.getInstance("NvUnionVillageShopController") as NvUnionVillageShopController;
		shopCtl.Open(false, null, null);
	}
	
	private void OnShopLvUp()
	{
		NvUnionVillageShopLvUpController shopCtl = Singlton.getInstance("NvUnionVillageShopLvUpController") as NvUnionVillageShopLvUpController;
		shopCtl.Open(false, null, null);
	}
	
	private void OnTechnology()
	{
		NvUnionVillageTechnologyController technCtl = Singlton.getInstance("NvUnionVillageTechnologyController") as NvUnionVillageTechnologyController;
		technCtl.Open(false, null, null);
	}
	
	
	private void OnHuntGround()
	{
		NvUnionVillageHuntGroundController huntCtl = Singlton.getInstance("NvUnionVillageHuntGroundController") as NvUnionVillageHuntGroundController;
		huntCtl.Open(false, null, null);
	}
	
	private void OnStatue()
	{
		NvUnionVillageStatueController statueCtl = Singlton.getInstance("NvUnionVillageStatueController") as NvUnionVillageStatueController;
		statueCtl.Open(false, null, null);
	}
	
	private void OnTechnologyLvUp()
	{
		NvUnionVillageTechnologyLvUpController lvupCtl = Singlton.getInstance("NvUnionVillageTechnologyLvUpController") as NvUnionVillageTechnologyLvUpController;
		lvupCtl.Open(false, null, null);
	}
	
	
	public void SetSelect(BuildType type)
	{
		// Closes the previously selected building only when one was selected (not MAX) and it
		// differs from the new choice.
		if ((int)m_SelectBuilding >= (int)BuildType.DIAOXIANG && (int)m_SelectBuilding <=(int)BuildType.CANGBAOGE)
		{
			if (type != m_SelectBuilding)
			{
				m_BuildingList[(int)m_SelectBuilding].Close(null);
			}
		}
		
		m_SelectBuilding = type;
	}
	
	
	/// <summary>
	/// MAX and any other unlisted value open nothing.
	/// </summary>
	public void OnEnter(BuildType type)
	{
		switch(type)
		{
		case BuildType.CANGBAOGE:
			OnShop();
			break;
		case BuildType.RENLIANFANG:
			OnTechnology();
			break;
		case BuildType.LIECHANG:
			OnHuntGround();
			break;
		case BuildType.DIAOXIANG:
			OnStatue();
			break;
		}
	}
	
	/// <summary>
	/// Only two building types have level-up screens; the other two cases do nothing.
	/// </summary>
	public void OnLvUp(BuildType type)
	{
		switch(type)
		{
		case BuildType.CANGBAOGE:
			OnShopLvUp();
			break;
		case BuildType.RENLIANFANG:
			OnTechnologyLvUp();
			break;
		case BuildType.LIECHANG:
			break;
		case BuildType.DIAOXIANG:
			break;
		}
	}
	
	
	
	private void CheckBuildingLvUp(UnionBuildingData data)
	{
		int shopLv = data.shop.lv;
		int technologyLv = data.science_museum.lv;
		int huntgroundLv = data.hunteryard.lv;
		int statueLv = data.statue.lv;
		
		// A default of -1 marks "no stored level for this guild", so the first fetch never counts
		// as a level-up. For example, stored 2 and server 3 counts as a level-up, while nothing
		// stored and server 3 does not.
		int oldshopLv = PlayerPrefs.GetInt(m_Player.guild_id.ToString() + "_NV_SHOP_LV", -1);
		int oldtechnologyLv = PlayerPrefs.GetInt(m_Player.guild_id.ToString() + "_NV_SCIENCE_MUSEUM_LV", -1);
		int oldhuntgroundLv = PlayerPrefs.GetInt(m_Player.guild_id.ToString() + "_NV_HUNTER_YARD_LV", -1);
		int oldstatueLv = PlayerPrefs.GetInt(m_Player.guild_id.ToString() + "_NV_STATUE_LV", -1);
		
		
		// Levels and icons are overwritten before the comparison result is used, so the same
		// level-up is detected only once.
		PlayerPrefs.SetInt("NV_VILLAGE_GUILD_ID", m_Player.guild_id);
		PlayerPrefs.SetInt(m_Player.guild_id.ToString() + "_NV_SHOP_LV", shopLv);
		PlayerPrefs.SetInt(m_Player.guild_id.ToString() + "_NV_SCIENCE_MUSEUM_LV", technologyLv);
		PlayerPrefs.SetInt(m_Player.guild_id.ToString() + "_NV_HUNTER_YARD_LV", huntgroundLv);
		PlayerPrefs.SetInt(m_Player.guild_id.ToString() + "_NV_STATUE_LV", statueLv);
		
		// The next OnInitUI can show these icons before the server reply arrives.
		PlayerPrefs.SetString(m_Player.guild_id.ToString() + "_NV_SHOP_ICON", data.shop.icon);
		PlayerPrefs.SetString(m_Player.guild_id.ToString() + "_NV_SCIENCE_MUSEUM_ICON", data.science_museum.icon);
		PlayerPrefs.SetString(m_Player.guild_id.ToString() + "_NV_HUNTER_YARD_ICON", data.hunteryard.icon);
		PlayerPrefs.SetString(m_Player.guild_id.ToString() + "_NV_STATUE_ICON", data.statue.icon);
		
		bool hasLvUp = false;
		if ((shopLv > oldshopLv && oldshopLv != -1)
			|| (technologyLv > oldtechnologyLv && oldtechnologyLv != -1)
			|| (huntgroundLv > oldhuntgroundLv && oldhuntgroundLv != -1)
			|| (statueLv > oldstatueLv && oldstatueLv != -1)
			)
		{
			hasLvUp = true;
		}

		// Without a level-up, buildings keep their state and no lock is taken.
		if (!hasLvUp)
		{
			return;
		}
		
		// This lock stays held until WaitForLvUpAnimEnd finishes. Buildings that did not rise get
		// LevelUp(false) instead of joining the queue.
		Lock(true);
		m_LevelUpBuildingList.Clear();
		
		// The order of the checks sets the animation order: statue, hunter yard, shop, then
		// science museum.
		if (statueLv > oldstatueLv && oldstatueLv != -1)
		{
			m_LevelUpBuildingList.Add(m_BuildingList[0]);
		}
		else
		{
			m_BuildingList[0].LevelUp(false);
		}
		if (huntgroundLv > oldhuntgroundLv && oldhuntgroundLv != -1)
		{
			m_LevelUpBuildingList.Add(m_BuildingList[1]);
		}
		else
		{
			m_BuildingList[1].LevelUp(false);
		}
		if (shopLv > oldshopLv && oldshopLv != -1)
		{
			m_LevelUpBuildingList.Add(m_BuildingList[3]);
		}
		else
		{
			m_BuildingList[3].LevelUp(false);
		}
		if (technologyLv > oldtechnologyLv && oldtechnologyLv != -1)
		{
			m_LevelUpBuildingList.Add(m_BuildingList[2]);
		}
		else
		{
			m_BuildingList[2].LevelUp(false);
		}
		
		
		StartCoroutine(StartPlayLevelUpAnims());
	}
	
	
	IEnumerator StartPlayLevelUpAnims()
	{
		
		// A grey-to-grey looping tween keeps the background dimmed for the whole sequence.
		m_BgTweenColor.from = Color.grey;
        m_BgTweenColor.to = Color.grey;
        m_BgTweenColor.style = UITweener.Style.Loop;
        m_BgTweenColor.Reset();
        m_BgTweenColor.Play(true);
		
		
		
		while(m_LevelUpBuildingList.Count > 0)
		{
			// Each building is removed before LevelUp(true) is called. When the last building
			// starts animating, the list is therefore already empty.
			NvVillageBuilding building = m_LevelUpBuildingList[0];
			
			m_LevelUpBuildingList.Remove(building);
			building.LevelUp(true);
			
			// Staggers the start of each building's animation by 0.7 seconds.
			yield return new WaitForSeconds(0.7f);
		}
	}

	/// <summary>
	/// Ignores stops that happen while buildings are still queued; only a stop after the queue has
	/// emptied starts the final wait.
	/// </summary>
	public void OnLvUpAnimStop(string animname, GameObject obj)
	{
		if (m_LevelUpBuildingList.Count == 0)
		{
			StartCoroutine(WaitForLvUpAnimEnd());
		}
	}
	
	
	IEnumerator WaitForLvUpAnimEnd()
	{
		bool isPlaying = false;
		
		// Polls every 0.1 seconds until no building reports a level-up animation playing. The body
		// runs at least once, so the wait is never shorter than 0.1 seconds.
		do{
			isPlaying = false;
			for (int i = 0; i < m_BuildingList.Length; ++i)
			{
				if (m_BuildingList[i].IsLvUpAnimPlaying())
				{
					isPlaying = true;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}while(isPlaying);
		
		
		
		// Replaces the looping grey tween with a single two-second fade back to white.
		m_BgTweenColor.from = Color.grey;
        m_BgTweenColor.to = Color.white;
        m_BgTweenColor.style = UITweener.Style.Once;
		m_BgTweenColor.duration = 2f;
		m_BgTweenColor.Reset();
        m_BgTweenColor.Play(true);
		
		
		for (int i = 0; i < m_BuildingList.Length; ++i)
		{
			m_BuildingList[i].OnLvUpAnimStop();
		}
		
		// Releases the lock taken in CheckBuildingLvUp.
		Lock(false);
	}
}
