/*
 * Drives the area map screen: it picks a region id, asks the server for that region's map, and
 * builds columns of dungeon icons from the reply. ProcessData fills NvAreaModel, links
 * neighbouring columns, applies the player's clear states, selects a starting icon and scrolls the
 * draggable panel toward it. Selecting an icon fills the name, description and cost labels and
 * moves a highlight circle. Carry only raises mbEnter; the next Update stores the chosen dungeon
 * in PlayerPrefs and switches to its battle scene. PlayerPrefs and the player manager's dungeon id
 * carry the region choice between visits, so requestAreaData depends on what Carry, Update and the
 * back actions leave there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NvAreaController : ControllerBase
{
	#region 變數
	/// <summary>
	/// PlayerPrefs keys that Update writes just before loading the battle scene; requestAreaData
	/// reads msDungeon_key back after a battle to reopen the region the player left.
	/// </summary>
	public const string	msDungeon_key		= "current_dungeon_id";
	public const string	msDungeon_name		= "current_dungeon_name";
	public const string	msMaxBattle_key		= "current_maxbattle_id";

	public NvAreaModel mModel;
	public UISprite mTitle;
	public GameObject mText;
	public GameObject mName;
	public GameObject mCircle;
	public GameObject mFinger;
	public GameObject mCost;
	public UILabel mEnerge;
	public GameObject mCarry;
	public GameObject mPatrol;
	public UILabel mEnergyCost;
	public GameObject mPatrolPanel;
	public PatrolModel mPatrolModel;
	public Transform mGroup;
	
	/// <summary>
	/// Set by Carry and consumed by the next Update, which then sets mbGotoNextScene so the
	/// PlayerPrefs writes and the scene change happen once.
	/// </summary>
	private bool mbEnter = false;
	private bool mbGotoNextScene = false;
	private bool mbBack = false;
	/// <summary>
	/// Refreshed from the player's PvE energy every frame; Carry and Patrol compare it with the
	/// selected icon's cost.
	/// </summary>
	public int miEnerge=0;

	public int miExternalDungeonId;	// 其他頁面以 id 引導進這裡.
	public int miExternalRegionId;

	/// <summary>
	/// Columns in creation order. ParseRegionMap walks positions in ascending order, so this order
	/// follows column index, but a list index equals a column index only when no column is skipped.
	/// </summary>
	public List<IconColumnController> mIconControllerList = new List<IconColumnController>();

	public UnityEngine.Object mIconColumnPrefab;
	/// <summary>
	/// Scaled by the screen ratio and used both to place columns and to place the highlight circle,
	/// so the circle lines up with the icons.
	/// </summary>
	public float mIconColumnOffsetY = -45.0f;
	public string	mIconColumnURL = String.Empty;

	/// <summary>
	/// Last successful region reply; Carry reads its craft and equipment counts from it, so Carry
	/// needs a reply to have arrived.
	/// </summary>
	private	MsgRegionMap regionData = null;
	
	private NvTutorial mTutorial = null;
	/// <summary>
	/// Set by InitCurrentIcon so that the next selection scales the circle by the screen ratio
	/// once; later selections only move it, because scaling again would compound the ratio.
	/// </summary>
	private bool mbInitCircle = false ;
	
	/// <summary>
	/// Filled the first time ChargeScene is loaded, so later energy purchases reuse it instead of
	/// loading the scene again.
	/// </summary>
	private ChargeSceneController mChargeSceneController;

	#endregion


	#region 方法 生命週期
	void Awake()
    {
        addModel(mModel);
		// The player manager's dungeon id is reset to 0 by Carry and the back actions, so a
		// nonzero value here means another screen sent the player in. Integer division drops the
		// last two digits to get the region, e.g. 610105 / 100 * 100 = 610100.
		miExternalDungeonId = NvPlayerManager.getInstance().GetDungeonld();
		// 區域值的末兩碼一定是 00
		miExternalRegionId = miExternalDungeonId / 100 * 100;
		
		// May be null; every later tutorial call checks for that first.
		mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
	}

    // Use this for initialization
    void Start()
    {
        requestAreaData();
		
		mEnergyCost.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("mEnergyCost");
		
		NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
		sm.PlayBgm("bgm_world",0.2f,0.5f);
		
       
		if(mTutorial!=null)
		{
			mTutorial.TutorialChkActive("AreaUI");
		}

    }

    // Update is called once per frame
    void Update()
    {
		// Energy is polled every frame instead of on change, so the label and cost colour follow
		// purchases made elsewhere.
		NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
		miEnerge = player.GetCurrentEnergy(E_ENERGY_TYPE.E_PVE);
		if (mEnerge != null)
		{
			mEnerge.text = miEnerge.ToString();
			if (mModel.mCurrentIconModel != null && mCost != null)
			{
				// Red when the cost is above the energy, green otherwise; with cost 5 and energy 5
				// the label is green, matching Carry's >= test.
				if (mModel.mCurrentIconModel.mCost > miEnerge)
				{
					mCost.GetComponent<UILabel>().color = Color.red;
				}
				else
				{
					mCost.GetComponent<UILabel>().color = Color.green;
				}
			}
		}

        // The scene switch runs here instead of in Carry, so the PlayerPrefs values are written in
        // the same frame as ChangeScene.
        if (mbEnter == true && mbGotoNextScene == false && mModel.mCurrentIconModel != null)
        {
			PlayerPrefs.SetInt(msDungeon_key, mModel.mCurrentIconModel.mId);
			
			PlayerPrefs.SetString(msDungeon_name, mModel.mCurrentIconModel.mName);
			PlayerPrefs.SetInt(msMaxBattle_key, mModel.mCurrentIconModel.mMaxBattle);
			
		    SceneManager sceneManager = (Singlton.getInstance("SceneManager") as SceneManager);
			// The scene name is the fixed prefix plus the icon's scene name, so each dungeon's
			// mSceneName must match an existing battle scene.
			sceneManager.ChangeScene("BattleScene - " + mModel.mCurrentIconModel.mSceneName);
			
		   
		   NvBattleManager bm = Singlton.getInstance("NvBattleManager") as NvBattleManager;
			bm.SetBattleType(BattleMode.DungeonBattle);

			mbEnter = false;
            mbGotoNextScene = true;
        }
    }

    /// <summary>
    /// Picks the region from, in order, an id handed in by another screen, the dungeon last entered
    /// when returning from a battle scene, or the world map's saved region. It then sets the title
    /// and sends request 50001 for that region.
    /// </summary>
    void requestAreaData()
    {	
		string regionId = string.Empty;
		string regionText = string.Empty;
		if (miExternalRegionId > 0)		// 其他頁面以 id 引導進這裡.
		{
			regionId = miExternalRegionId.ToString();
			regionText = " from Mission";
		}
		else
		{
			if ((Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler).IsChangeScene()
				&& (Singlton.getInstance("SceneManager") as SceneManager).msPreSceneName.Contains("BattleScene")
			)
			{
				// The dungeon id saved by Update before the battle is cut to its region, e.g.
				// 610203 becomes 610200.
				regionId = (PlayerPrefs.GetInt(msDungeon_key)/100*100).ToString();
				regionText = " from Battle";
			}
			else
			{
				// PlayerPrefs.GetInt returns 0 when the key was never saved, giving region id "0".
				regionId = PlayerPrefs.GetInt("WorldMap_RegionId").ToString();
				regionText = " from WorldMap";
			}
		}
		Utility.DebugLog("The region id is " + regionId + regionText);

        // Region Title
		ChangeTitle(int.Parse(regionId));

        // The observer is registered before the request is sent, so the reply reaches ProcessData.
        registerDataObserver(50001u, new ControllerBase.dataObserver(ProcessData));
        NetworkUtils.NetworkArgument networkArgument = NvNetworkHandler.getInstance().queryNetworkArgument(50001u);
        networkArgument.modifyField("region_id", regionId);
        mModel.requestNetworkMessage(50001u, networkArgument);
    }

    /// <summary>
    /// Checks that every object the scroll adjustment in ProcessData touches exists; ProcessData
    /// only logs a false result and carries on.
    /// </summary>
    bool CheckProcessData()
    {
        if (mModel == null)
        {
            Utility.DebugLog("===>> CheckProcessData mModel==null ");
            return false;
        }

        if (mGroup == null)
        {
            Utility.DebugLog("===>> CheckProcessData mGroup==null ");
            return false;
        }

        if (mGroup.GetComponent<UIDraggablePanel>() == null)
        {
            Utility.DebugLog("===>> CheckProcessData mGroup.GetComponent<UIDraggablePanel>()==null ");
            return false;
        }


        if (mModel.mCurrentIconModel == null)
        {
            Utility.DebugLog("===>> CheckProcessData mModel.mCurrentIconModel==null ");
            return false;
        }

        if (mGroup.GetComponent<UIPanel>() == null)
        {
            Utility.DebugLog("===>> CheckProcessData mGroup.GetComponent<UIPanel>()==null ");
            return false;
        }

        if (mGroup.GetComponent<UIDraggablePanel>() == null)
        {
            Utility.DebugLog("===>> CheckProcessData mGroup.GetComponent<UIDraggablePanel>()==null ");
            return false;
        }


        if (mIconControllerList == null)
        {
            Utility.DebugLog("===>> CheckProcessData mIconControllerList==null ");
            return false;
        }

        return true;
    }

    // Callback function from NvNetworkHandler when receiving data.
    void ProcessData(System.Object _obj)
    {
        Utility.DebugLog("ProcessData from network.");

        // Only a successful reply builds the screen; on failure nothing is parsed and no icon is
        // selected.
        MsgBase baseData = (MsgBase)_obj;
		if (baseData.isSuccess.Equals(true))
		{

            regionData = _obj as MsgRegionMap;

            NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			player.SetBaseData(regionData.owner);
	
			Utility.DebugLog("Energe: " + regionData.owner.energy_pve);

            // Parse
            ParseRegionMap(regionData);
            // Order matters: ParseRegionMap creates the columns and registers icons in
            // mIconModelMap, LinkIconModel joins those columns, and ParsePlayerData looks icons up
            // in that map before selecting the current icon.
            LinkIconModel();
            ParsePlayerData(regionData);

            // Update
            foreach (IconColumnController iconColumn in mIconControllerList)
            {
                // Columns are refreshed after the player states are applied, so they show the
                // final lock, open or clear state.
                iconColumn.UpdateIconColumn();
            }
		    SetColumnIconTexture();
		
		    // Adjust Scroll Position
			mGroup.GetComponent<UIDraggablePanel>().restrictWithinPanel = true;
			// Bounds and scrollbars are recalculated for the newly built columns before any
			// position is set.
			mGroup.GetComponent<UIDraggablePanel>().UpdateScrollbars(true);

			// When another screen sent the player to a dungeon, the panel is scrolled so that
			// dungeon's column is in view.
			if (miExternalDungeonId>0)
			{

                if (CheckProcessData() == false)
                {
                    Utility.DebugLogError("!!!!!====>>>>check test false");
                }

                int max = mIconControllerList.Count - 1;
                // The selected icon's column is its position divided by the icons per column; with
                // no selected icon the first column is used.
                int iCurColumn = (mModel.mCurrentIconModel == null) ? 0 : mModel.mCurrentIconModel.mPos / IconColumnModel.msMaxIcon ;
                // Short maps (max <= 7) and the first five columns stay at the left edge, and the
                // last five go to the right edge. The columns between map linearly, e.g. 13
                // columns give max 12, and column 6 gives (6 - 4) / (12 - 8) = 0.5. The last
                // branch is reached only when max is above 9, so max - 8 is never zero there.
                float fValue = (max <= 7) ? 0.0f :
                    (iCurColumn <= 4) ? 0.0f :
                    (iCurColumn >= max - 4) ? 1.0f :
                    ((float)(iCurColumn - 4) * 1.0f / ((float)(max - 8) * 1.0f));

                fValue = Mathf.Clamp(fValue, 0.0f, 1.0f);

                

                UIDraggablePanel dp = mGroup.GetComponent<UIDraggablePanel>();

                // relativePositionOnReset is changed only for this reset and restored afterwards,
                // so later ResetPosition calls use the panel's own setting.
                float fPosBeforeReSet = dp.relativePositionOnReset.x;
                dp.relativePositionOnReset.x = fValue;

                // Resetting is skipped when the group has no children or is inactive.
                if (mGroup.childCount > 0 && mGroup.gameObject.active == true)
                {
                    mGroup.GetComponent<UIDraggablePanel>().ResetPosition();
                }


                mGroup.GetComponent<UIDraggablePanel>().relativePositionOnReset.x = fPosBeforeReSet;
                 
				Utility.DebugLog("Update drag panel!");
				
				
			}
			else
			{
                if (mGroup.childCount > 0 && mGroup.gameObject.active == true)
                {
                    mGroup.GetComponent<UIDraggablePanel>().ResetPosition();
                }

			}
				
		    // Pulls the panel back inside its bounds after the reset above.
		    mGroup.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);

			// Revise clip range to fit the screen width
			UIPanel panel = mGroup.GetComponent<UIPanel>();
			// The clip window is moved opposite to the group's local x, so the visible area stays
			// over the screen after the group has scrolled.
			Vector4 newClipRect = panel.clipRange;
			newClipRect.x = -mGroup.transform.localPosition.x;
			newClipRect.y = 0; 
			panel.clipRange = newClipRect;

			Utility.DebugLog("Bound X: " + mGroup.GetComponent<UIDraggablePanel>().bounds.size.x + "Y: " + mGroup.GetComponent<UIDraggablePanel>().bounds.size.y);
		}
	}
	
    // Create Each Panel
    IconColumnController CreateIconColumn(int i)
    {
        // Columns are found by their "IconColumn" + index name, so a column is created once and
        // later icons in the same column reuse it.
        foreach (IconColumnController iconColumn in mIconControllerList)
        {
            if (iconColumn.name == "IconColumn" + i)
            {
                return iconColumn;
            }
        }

        if (mIconColumnPrefab == null)
        {
            // The prefab is loaded from mIconColumnURL only when none was assigned.
            mIconColumnPrefab = NvGlobalFunc.ResourceLoad(mIconColumnURL);
        }

        GameObject newColumn = Utility.Instantiate(mIconColumnPrefab) as GameObject;
        newColumn.transform.parent = mGroup;
        newColumn.transform.rotation = Quaternion.identity;
		newColumn.transform.localScale = Vector3.one;

        // Setting new column's position
        float step_x = newColumn.GetComponent<IconColumnFrame>().GetWidth();
        float orig_x = 0f;

        UIPanel panel = mGroup.GetComponent<UIPanel>();

        if (panel)
        {
            // orig_x is the left edge of the clip window, e.g. width 800 centred at 0 gives -400.
            orig_x = -panel.clipRange.z / 2 + panel.clipRange.x;
        }

        Utility.DebugLog("@@@@ step_x: " + step_x + " orig_x: " + orig_x);

		Vector3 scaleRatio = Utility.GetScreenRatio();
	    // With orig_x -400 and a column width of 100, column 2 is placed at x = 200 + 100 * 2 =
	    // 400; y is the column offset scaled by the screen ratio.
	    newColumn.transform.localPosition = new Vector3(-orig_x/2+step_x * i, mIconColumnOffsetY * scaleRatio.y, 0);
		
		newColumn.transform.localScale = Vector3.Scale(newColumn.transform.localScale, scaleRatio);
		
        newColumn.name = "IconColumn" + i;

        IconColumnController iconColumnController = newColumn.AddComponent<IconColumnController>();
        // Gives the column a back reference to this controller before its icon objects are added.
        iconColumnController.mController = this;

        // Add object
        iconColumnController.AddIconObject();

        mIconControllerList.Add(iconColumnController);

        return iconColumnController;
    }

    // Link Column
    void LinkIconModel()
    {
        // Links every column model to its right neighbour (first argument) and its left neighbour
        // (second argument), using null at both ends.
        int length = mIconControllerList.Count;
        Utility.DebugLog("List length: " + length);

        if (length < 1)
        {
            return;
        }

        for (int i = 0; i < length; i++)
        {
            if (i == length - 1)
            {
                // The last column is tested first, so a single column gets null for both
                // neighbours instead of reaching the i + 1 lookup.
                mIconControllerList[i].mColumnModel.LinkChild(null, (i > 0) ? mIconControllerList[i - 1].mColumnModel : null);
            }
            else if (i == 0)
            {
                mIconControllerList[i].mColumnModel.LinkChild(mIconControllerList[i + 1].mColumnModel, null);
            }
            else
            {
                mIconControllerList[i].mColumnModel.LinkChild(mIconControllerList[i + 1].mColumnModel, mIconControllerList[i - 1].mColumnModel);
            }
        }
    }

    // Parse IconData
    void ParseRegionMap(MsgRegionMap regionMap)
    {
        // The sorted map is keyed by position, so icons are visited left to right. Dictionary.Add
        // throws on a repeated key, so positions must be unique and the map must start empty.
        foreach (RegionMapBase iconData in regionMap.region_map.Values)
        {
            mModel.mSortedModelMap.Add(iconData.pos, iconData);
        }

        foreach (RegionMapBase iconData in mModel.mSortedModelMap.Values)
        {
            // Column and slot come from the position, e.g. with msMaxIcon 3, position 7 goes to
            // column 2, slot 1.
            int iColumnIndex = iconData.pos / IconColumnModel.msMaxIcon;
            IconColumnController iconController = CreateIconColumn(iColumnIndex);
            if (iconController == null)
            {
                Utility.DebugLogError("Can't Create IconColumnController");
            }

            GameObject iconObject = iconController.GetIconObject(iconData.pos % IconColumnModel.msMaxIcon);
            IconModel iconModel = iconObject.GetComponent<IconModel>();

            // The icon's dungeon id must be a key in both the resource and dict tables of the
            // reply, or the lookup throws.
            iconModel.SetModel(iconData, regionMap.resource[iconData.dungeon_id.ToString()]);

            iconModel.mName = regionMap.dict[iconModel.mId.ToString()].name;
            iconModel.mDescription = regionMap.dict[iconModel.mId.ToString()].description;

            iconController.mColumnModel.AddIconModel(iconModel);

            mModel.AddModel(iconModel.mId.ToString(), iconModel);
        }
    }

    // Parse Player's icon state data
    void ParsePlayerData(MsgRegionMap regionMap)
    {
        // Each status is cast straight to IconModel.E_STATE, and each player dungeon must already
        // be registered in mIconModelMap by ParseRegionMap.
        foreach (PlayerDungeonBase playerDungeon in regionMap.player_dungeon.Values)
        {
            mModel.mIconModelMap[playerDungeon.dungeon_id.ToString()].meState = (IconModel.E_STATE)playerDungeon.status;
        }

        // Set current icon
        InitCurrentIcon();
    }

    // Set icon texture from Cache:icon dictionary.
    void SetColumnIconTexture()
    {
        // Runs after the columns are updated, so textures are applied to the final icon objects.
        foreach (IconColumnController iconController in mIconControllerList)
        {
            iconController.mColumnModel.SetIconTexture();			
        }
    }

    /// <summary>
    /// Chooses the icon selected when the screen opens: the dungeon handed in by another screen,
    /// which also gets the finger marker, or otherwise the icon at the lowest position. If nothing
    /// matches, no icon is selected.
    /// </summary>
    void InitCurrentIcon()
    {
		// Arms the one-time circle scaling for the selection made below.
		mbInitCircle = true ;
        // Sorted model map is useful only for getting the first node now!
        if (miExternalDungeonId > 0)	// 其他頁面以 id 引導進這裡.
        {
            foreach (string id in mModel.mIconModelMap.Keys)
            {
                if ((miExternalDungeonId).ToString().Equals(id))
                {	
					Vector3 scaleRatio = Utility.GetScreenRatio();

                    GameObject obj = (mModel.mIconModelMap[id] as IconModel).gameObject;
                    ShowMessageWithouSE(obj);
					
					if (mFinger==null)
					{
						Utility.DebugLogError("==>>>InitCurrentIcon mFinger == null");
					}
					// The finger is reparented under the chosen icon and put at z -1 so it follows
					// the icon and draws in front of it.
					mFinger.SetActiveRecursively(true);
					mFinger.transform.parent = obj.transform;
					mFinger.transform.localPosition = new Vector3(0, 0, -1f);
					mFinger.transform.localScale = Vector3.Scale(mFinger.transform.localScale, scaleRatio);
                    break;
                }
            }
        }
        else
        {
            // Takes the first entry of the sorted map, which is the lowest position; with an empty
            // map id stays 0.
            int id = 0;
            foreach (RegionMapBase iconData in mModel.mSortedModelMap.Values)
            {
                id = iconData.dungeon_id;
                break;
            }

            foreach (string key in mModel.mIconModelMap.Keys)
            {
                if (id.ToString().Equals(key))
                {
                    GameObject obj = (mModel.mIconModelMap[key] as IconModel).gameObject;
                    ShowMessageWithouSE(obj);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The selected icon is read by Update for the cost colour and scene change, and by Carry and
    /// Patrol for cost and id.
    /// </summary>
    public void SetCurrentModel(IconModel iconModel)
    {
        mModel.mCurrentIconModel = iconModel;
    }
    /// <summary>
    /// Sets the title sprite for known region ids; the last four listed ids get the wider 232 x 65
    /// scale, and all others, including unmatched ids, get 180 x 65 with the sprite left unchanged.
    /// </summary>
    void ChangeTitle(int iRegionId)
    {
        Vector3 scale = new Vector3(232.0f, 65.0f, 1.0f);
		
        Vector3 bigScale = new Vector3(180.0f, 65.0f, 1.0f);
			
			
        Vector3 s = bigScale ;
		Utility.DebugLog("Change Title:"+iRegionId);
        switch (iRegionId)
        {
            case 610100:
                mTitle.spriteName = "wood";
                break;
            case 610200:
                mTitle.spriteName = "thunder";
               break;
            case 610300:
                mTitle.spriteName = "earth";
                break;
            case 610400:
                mTitle.spriteName = "wind";
                break;
            case 610500:
                mTitle.spriteName = "fire";
                break;
            case 610600:
                mTitle.spriteName = "gold";
                break;
            case 610700:
                mTitle.spriteName = "water";
                break;
            case 610800:
                mTitle.spriteName = "whirl";
                s = scale;
                break;
            case 610900:
                mTitle.spriteName = "devildom";
                s = scale;
                break;
            case 611000:
                mTitle.spriteName = "acheron";
                 s = scale;
                break;
            case 611100:
                mTitle.spriteName = "moshan";
                s = scale;
                break;
            default:
                break;
        }
        mTitle.transform.localScale = s;

    }
    #endregion


    #region 方法 Button
    /// <summary>
    /// Handles selecting an icon with sound effects. A locked icon plays se_unable and returns
    /// without changing the selection or labels.
    /// </summary>
    void ShowMessage(GameObject obj)
	{	
		Utility.DebugLog("ShowMessage: " + obj.transform.parent.name + obj.name);

	    IconModel iconModel = obj.GetComponent<IconModel>();
		
		if (iconModel.meState == IconModel.E_STATE.E_LOCK)
		{
			NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
			sm.PlaySe("se_unable");
			return;
		}
		else if ((iconModel.meState == IconModel.E_STATE.E_CLEAR))
	    {
			NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
			sm.PlaySe("se_drum");
			// Cleared dungeons get the yellow carry sprite and show patrol only if the icon allows
			// it; open dungeons get the green sprite with patrol hidden.
			mCarry.transform.Find("Background").GetComponent<UISprite>().spriteName = "carry-out_on_y";
			mCarry.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
			mCarry.SetActiveRecursively(true);
	        mPatrol.SetActiveRecursively(iconModel.CanPatrol());
	    }
	    else if (iconModel.meState == IconModel.E_STATE.E_OPEN)
	    {
			NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
			sm.PlaySe("se_drum");
			mCarry.transform.Find("Background").GetComponent<UISprite>().spriteName = "carry-out_on_g";
			mCarry.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
			mCarry.SetActiveRecursively(true);
	        mPatrol.SetActiveRecursively(false);
	    }
		
	    // Labels are filled for any state that isn't locked, including states matched by neither
	    // branch above.
	    mName.GetComponent<UILabel>().text = iconModel.mName;
	    mText.GetComponent<UILabel>().text = iconModel.mDescription;
		mCost.GetComponent<UILabel>().text = iconModel.mCost.ToString();
		
		Vector3 scaleRatio = Utility.GetScreenRatio();
        // The circle takes the column's x and the icon's y plus the column offset, scaled by the
        // screen ratio, at z -1 to draw in front.
        mCircle.transform.localPosition = new Vector3(obj.transform.parent.localPosition.x, (obj.transform.localPosition.y + mIconColumnOffsetY) * scaleRatio.y, -1);
		if (mbInitCircle)
		{
			mCircle.transform.localScale = Vector3.Scale(mCircle.transform.localScale, scaleRatio);
			mbInitCircle = false ;
		}
        mCircle.SetActiveRecursively(true);

	    SetCurrentModel(iconModel);
    }
    
    /// <summary>
    /// Checks that the objects ShowMessageWithouSE touches exist and logs the first one missing.
    /// </summary>
    bool CheckFuc(GameObject obj)
    {
        if (obj == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc obj==null");
            return false;
        }

        IconModel iconModel = obj.GetComponent<IconModel>();
        if (iconModel == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc model==null");
            return false;
        }

        if (iconModel != null)
        {
            Utility.DebugLog("!!!!!!!! CheckFuc model.meState: " + iconModel.meState);
        }


        if (mCarry == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mCarry==null");
            return false;
        }

        if (mCarry.transform.Find("Background") == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mCarry.transform.Find(Background)==null");
            return false;
        }

        if (mCarry.transform.Find("Background").GetComponent<UISprite>() == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mCarry.transform.Find(Background).GetComponent<UISprite>()==null");
            return false;
        }

        if (mPatrol == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mPatrol==null");
            return false;
        }

        if (mName.GetComponent<UILabel>() == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mName.GetComponent<UILabel>()==null");
            return false;
        }


        if (mText == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mText==null");
            return false;
        }


        if (mText.GetComponent<UILabel>() == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mText.GetComponent<UILabel>()==null");
            return false;
        }

        if (mCost == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mCost==null");
            return false;
        }


        if (mCost.GetComponent<UILabel>() == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mCost.GetComponent<UILabel>()==null");
            return false;
        }

        if (mCircle == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc mCircle==null");
            return false;
        }


        if (obj.transform.parent == null)
        {
            Utility.DebugLogError("===>>>>> CheckFuc obj.transform.parent==null");
            return false;
        }

        return true;
    }
	
	/// <summary>
	/// Same selection steps as ShowMessage without sound effects; InitCurrentIcon uses it for the
	/// starting selection.
	/// </summary>
	void ShowMessageWithouSE(GameObject obj)
	{	
		Utility.DebugLog("ShowMessageWithouSE ShowMessage: " + obj.transform.parent.name + obj.name);

	    IconModel iconModel = obj.GetComponent<IconModel>();

        // The check result is only logged; the method continues either way.
        if (CheckFuc(obj) == false)
        {
            Utility.DebugLog("ShowMessageWithouSE ShowMessage CheckFuc(obj)==false ");
        }

		if (iconModel.meState == IconModel.E_STATE.E_LOCK)
		{
			return;
		}
		else if ((iconModel.meState == IconModel.E_STATE.E_CLEAR))
	    {
			mCarry.transform.Find("Background").GetComponent<UISprite>().spriteName = "carry-out_on_y";
			mCarry.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
			mCarry.SetActiveRecursively(true);
	        mPatrol.SetActiveRecursively(iconModel.CanPatrol());
	    }
	    else if (iconModel.meState == IconModel.E_STATE.E_OPEN)
	    {
			mCarry.transform.Find("Background").GetComponent<UISprite>().spriteName = "carry-out_on_g";
			mCarry.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
			mCarry.SetActiveRecursively(true);
	        mPatrol.SetActiveRecursively(false);
	    }
		
	    mName.GetComponent<UILabel>().text = iconModel.mName;
	    mText.GetComponent<UILabel>().text = iconModel.mDescription;
		mCost.GetComponent<UILabel>().text = iconModel.mCost.ToString();
		
		Vector3 scaleRatio = Utility.GetScreenRatio();
        mCircle.transform.localPosition = new Vector3(obj.transform.parent.localPosition.x, (obj.transform.localPosition.y + mIconColumnOffsetY) * scaleRatio.y, -1);
		if (mbInitCircle)
		{
			mCircle.transform.localScale = Vector3.Scale(mCircle.transform.localScale, scaleRatio);
			mbInitCircle = false ;
		}
        mCircle.SetActiveRecursively(true);

        Utility.DebugLog("===>> SetCurrentModel begin");
	    SetCurrentModel(iconModel);
        Utility.DebugLog("===>> SetCurrentModel end"); 

    }
	
    /// <summary>
    /// Leaves the area screen while mbBack is false. It clears quest targets, closes the area
    /// scene, and resets the dungeon id so the next visit does not treat an old id as a handed-in
    /// dungeon.
    /// </summary>
    void BackToWorld(GameObject obj)
	{
		if(mbBack==false)
	    {
			NvPlayerManager spm = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
			NvPlayer player = spm.CurrentPlayer;
			player.InitQuestTarget();
			
	        AreaSceneSingltonControler area = Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler;
	        area.Close();
			NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
			sm.PlaySe("se_click");
		
			NvPlayerManager.getInstance().SetDungeonId(0)	;
			
			NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
			if(tutorial!=null)
			{
				tutorial.TutorialReturnForMission1();
				tutorial.ClosePatrolTutorial();
			}
	    }
	}
	
    void BackToConstruct(GameObject obj)
	{
		if(mbBack==false)
		{
			NvPlayerManager spm = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
			NvPlayer player = spm.CurrentPlayer;
			player.InitQuestTarget();
			
			AreaSceneSingltonControler area = Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler;
			// When GoConstruction returns false, both the map and area scenes are closed.
			if (area.GoConstruction() == false)
			{
				MapSceneSingltonControler map = Singlton.getInstance("MapSceneSingltonControler") as MapSceneSingltonControler;
				map.Close();
				area.Close();
			}
			
	        NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
	        sm.PlaySe("se_click");

			// Resetting the dungeon id makes the next Awake compute region 0, so requestAreaData
			// falls back to the battle or world map source.
			NvPlayerManager.getInstance().SetDungeonId(0);
			
			if(mTutorial!=null)
			{
				mTutorial.TutorialCloseMsg2();
				mTutorial.ActiveTutorialScene();
			}
		}

	}

	

    /// <summary>
    /// Starts a dungeon run for the selected icon. The battle starts in the next Update, so this
    /// method only validates and sets mbEnter.
    /// </summary>
    void Carry(GameObject obj)
    {
        if (mbEnter == true)
        {
            return;
        }

        if (mModel.mCurrentIconModel == null)
        {
            return;
        }

		if (mTutorial!=null)
		{		
			mTutorial.TutorialCloseMsg2();
		}

        // Energy equal to the cost is enough, e.g. cost 5 and energy 5 passes.
        if (miEnerge >= mModel.mCurrentIconModel.mCost)
        {
			// check craft and equi count before entering battle.
            NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			// A run is refused when either the craft or the equipment count has reached the
			// player's slot count.
			if(regionData.cur_craft_num >= player.craft_slot || regionData.cur_equip_num >= player.equip_slot)
			{
				ShowBagFullMessage();
				return;
			}
			
			// Clearing the handed-in dungeon id makes the return from battle use the PlayerPrefs
			// dungeon key to pick the region.
			NvPlayerManager.getInstance().SetDungeonId(0);
			
            mbEnter = true;
        }
        else
        {
            ShowNoEnergeMessage();
        }

        // The click sound plays after a started run and after the no-energy prompt, but not after
        // the bag-full return.
        NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
        sm.PlaySe("se_click");
    }

    /// <summary>
    /// Shows a yes/no box whose answer goes to ConfirmDelete.
    /// </summary>
    public void ShowNoEnergeMessage()
    {
        NvLocalizationManager localMgr = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(localMgr.GetValue("AreaGotoBuy"), localMgr.GetValue("AreaNoEnergeTitle"), NvMessageBox.EMessageBoxStyle.eStyle_YesNo, ConfirmDelete);
    }

	public void ShowBagFullMessage()
    {
        NvLocalizationManager localMgr = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(localMgr.GetValue("CraftOrEquipFull"), string.Empty);
    }	
	
	/// <summary>
	/// On confirmation, opens the PvE energy purchase, reusing the cached charge controller or
	/// loading ChargeScene the first time.
	/// </summary>
	void ConfirmDelete(int code, object userContext)
	{
		// eConfirmClickedStyle_Ok = 3
		if (code == 3) 
		{
			if (mChargeSceneController)
			{
				mChargeSceneController.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE);
			}
			else
			{
				SceneManager sceneManager = Singlton.getInstance("SceneManager") as SceneManager;
				sceneManager.AddScene("ChargeScene", onLoadChargeScene, true);
			}
		}
	}
	
	/// <summary>
	/// Finds and caches the charge controller once the scene has loaded, then opens the PvE
	/// purchase.
	/// </summary>
	private void onLoadChargeScene (string name)
	{
		mChargeSceneController = GameObject.FindObjectOfType(typeof(ChargeSceneController)) as ChargeSceneController;
		mChargeSceneController.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE);
	}

    /// <summary>
    /// Opens the patrol panel for the selected icon when the energy covers its cost, otherwise
    /// offers to buy energy.
    /// </summary>
    void Patrol(GameObject obj)
    {
        if (mbEnter == true)
        {
            return;
        }

        if (mModel.mCurrentIconModel == null)
        {
            return;
        }

        if (miEnerge >= mModel.mCurrentIconModel.mCost)
        {
            // The patrol model gets the dungeon id and cost before the panel is shown and entered;
            // the second content block starts hidden.
            mPatrolModel.InitPatrolModel(mModel.mCurrentIconModel.mId, mModel.mCurrentIconModel.mCost);
            mPatrolPanel.SetActiveRecursively(true);
            mPatrolPanel.GetComponent<PatrolController>().EnterIn();
			mPatrolPanel.GetComponent<PatrolController>().mContent2.SetActiveRecursively(false) ;
			
			NvSoundController sm = Singlton.getInstance("NvSoundController") as NvSoundController;
	        sm.PlaySe("se_enter");
        }
        else
        {
            // no energe 
            ShowNoEnergeMessage();
        }
		
		if(mTutorial!=null)
		{
			mTutorial.TutorialChkInside("AreaUI");
		}
    }
	
	protected void OnDestroy()
	{
		 NvGlobalFunc.SetLockLitTime();
	}
    #endregion
}
