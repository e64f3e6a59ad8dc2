/*
 * Shows the buildings the player can construct as a horizontal list, shows the requirements of the
 * selected one, and sends the construct request for the structure picked on the map. Apply runs
 * Init, hides the requirement panel and starts a coroutine that waits for the dialog animation
 * before filling the list. Filling the list keeps only the cached templates marked canBuild, sets
 * up each item through ProcessBuildingItemInstance and then selects the first item. Selecting an
 * item uses cached requirements or asks the building proxy for them, and server replies come back
 * through OnPlayerDataOk, which updates the panel or finishes construction and then unlocks the
 * dialog. OnDlgClose undoes the listener registration and clears the list, so the next Apply
 * starts fresh.
 */
using System.Collections.Generic;
using NetworkUtils;
using Net.ZenviTia.Milk.Shared;
using TypeEnum;
using UnityEngine;
using System.Collections;

public class NvBuildinglistTabPage : MonoBehaviour, IPlayerDataListener
{
	/// <summary>
	/// Owning dialog; its lock state, animation state and close handler are driven from this page.
	/// </summary>
	public NvUIDialogBuildList m_BuildingDlg;

	//Required Conditions
	public NvUIButton mBtnBuild;
	public NvUILabel mLblRequiredBuildCount;
	public NvUILabel mLblRequiredYueli;
	public NvUILabel mLblRequiredMaterial0;
	public NvUILabel mLblRequiredMaterial1;
	public NvUILabel mLblRequiredLevel;
	public NvUILabel mLblRequiredCondition;
	public NvUILabel mLblRequiredMoney;
	public NvUILabel mStaticLblMaterial;
	public NvUILabel mStaticLblNecessary;
	public NvUILabel mStaticLblLevel;
	public NvUILabel mStaticLblMatrurity;
	public NvUILabel mStaticLblMoney;
	public NvUIImage mStaticImgMatrurity;
	public NvUIImage mStaticImgMoney;
	public NvUIImage mMat0Icon;
	public NvUIImage mMat1Icon;

	public NvUIListClipCreateHelper mListBuildings;
	public GameObject mBuildingItemPrefab;

	/// <summary>
	/// Currently highlighted item; the build button reads its building id, so nothing is built
	/// until an item has been selected.
	/// </summary>
	private NvUIListItemBase m_lastSelectedItem = null;
	private NvPlayer mCurrentPlayer;
	/// <summary>
	/// Guards the one-time wiring in Init, so click handlers are not added again on every Apply and
	/// do not fire several times per tap.
	/// </summary>
	private bool m_inited = false;
	private NvSoundController mSoundController;
	/// <summary>
	/// Keys are the indexes that ApplyProperty uses for both the check flags and the description
	/// strings, so all six keys 0 to 5 must exist or the lookup there throws.
	/// </summary>
	private Dictionary<int, NvUILabel> m_CondLabels = new Dictionary<int, NvUILabel>(); // 0=level, 1=yueli, 2=money, 3=material0, 4=material1, 5=condition
	/// <summary>
	/// Captions and icons for the rows with keys 0, 1, 2 and 5. Material rows 3 and 4 have no entry
	/// because ApplyProperty toggles mMat0Icon and mMat1Icon for them instead.
	/// </summary>
	private Dictionary<int, NvUIBase[]> m_StaticControls = new Dictionary<int, NvUIBase[]>();
	private List<NvPlayerBuildingProxy.NvBuildingTemplate> m_Canbuildlist = new List<NvPlayerBuildingProxy.NvBuildingTemplate>(); //building can create list;
	private NvPlayerBuildingProxy m_PlayerBuildingProxy; //player building proxy;
	private NvInventoryProxy m_InventoryProxy; //player overlappable item inventory
	/// <summary>
	/// Static, so every instance shares one template array, taken from the first building proxy
	/// that InternalInit finds.
	/// </summary>
	private static NvPlayerBuildingProxy.NvBuildingTemplate[] sListBuildingTemplate = null;
	private NvPlayerDataXChange m_PlayerDataXChangeProxy;
	private NvUIDialogBase m_pageOwner;
	private NvTutorial mTutorial;

	#region TutorialFunc
	public void Lock()
	{
		m_BuildingDlg.Lock();
		mListBuildings.Lock(true);
	}
	
	public void Unlock()
	{
		m_BuildingDlg.Unlock();
		mListBuildings.Lock(false);
	}
	#endregion

	/// <summary>
	/// The wiring inside the guard runs once per component, but InternalInit runs on every call, so
	/// listeners are registered again after OnDlgClose removed them.
	/// </summary>
	protected void Init()
	{
		if(!m_inited)
		{
			m_inited = true;
			mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
			mBtnBuild.eventOnClick += new OnElementTriggered(OnBtnBuildClicked);
			mBtnBuild.eventOnClickWhileDisabled += new OnElementTriggered(OnBtnBuildClickedWhileDisabled);
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
			mStaticLblMaterial.text = lm.GetValue("MaterialNoComma");
			mStaticLblNecessary.text = lm.GetValue("NecessaryNoComma");
			mStaticLblLevel.text = lm.GetValue("LevelNoComma");
			mStaticLblMatrurity.text = lm.GetValue("MaturityNoComma");
			mStaticLblMoney.text = lm.GetValue("GoldNoComma");
			// The Count guards keep Dictionary.Add from throwing on duplicate keys.
			if(m_CondLabels.Count <= 0)
			{
				m_CondLabels.Add(0, mLblRequiredLevel);
				m_CondLabels.Add(1, mLblRequiredYueli);
				m_CondLabels.Add(2, mLblRequiredMoney);
				m_CondLabels.Add(3, mLblRequiredMaterial0);
				m_CondLabels.Add(4, mLblRequiredMaterial1);
				m_CondLabels.Add(5, mLblRequiredCondition);
			}
			if(m_StaticControls.Count <= 0)
			{
				m_StaticControls.Add(0, new NvUIBase[]{mStaticLblLevel});
				m_StaticControls.Add(1, new NvUIBase[]{mStaticLblMatrurity, mStaticImgMatrurity});
				m_StaticControls.Add(2, new NvUIBase[]{mStaticLblMoney, mStaticImgMoney});
				m_StaticControls.Add(5, new NvUIBase[]{mStaticLblNecessary});
			}
			mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
		}
		InternalInit();
	}

	/// <summary>
	/// Entry point each time the tab is shown.
	/// </summary>
	public void Apply()
	{
		Init();

		// hide requirement panel
		ShowPanel(false);
		
		if( null != mTutorial )
		{
			mTutorial.TutorialCloseMsg();
		}

		// Wait until dialog ani run complete than create building list.
		StartCoroutine(WaitForBuildList());
		
		if( null != mTutorial )
		{
			mTutorial.TutorialChkInside( "BuildingList" );
		}

		// Keeps the dialog locked while the list is built. OnPlayerDataOk and OnPlayerDataFailed
		// call Unlock.
		Lock();
	}

	/// <summary>
	/// Null entries in the two dictionaries are skipped, but the five controls set directly below
	/// are assumed to be assigned.
	/// </summary>
	private void ShowPanel(bool flag)
	{
		foreach(KeyValuePair<int, NvUILabel> key in m_CondLabels)
		{
			if(key.Value != null)
			{
				key.Value.setVisible(flag);
			}
		}

		foreach(KeyValuePair<int, NvUIBase[]> kv in m_StaticControls)
		{
			foreach(NvUIBase data in kv.Value)
			{
				if(data != null)
				{
					data.setVisible(flag);
				}
			}
		}
		mStaticLblMaterial.setVisible(flag);
		mStaticImgMatrurity.setVisible(flag);
		mStaticImgMoney.setVisible(flag);
		mMat0Icon.setVisible(flag);
		mMat1Icon.setVisible(flag);
	}

	/// <summary>
	/// Reached by name through UIButtonMessage, so the method name must match the string set in
	/// ProcessBuildingItemInstance. When the requirements are not cached yet, the dialog locks
	/// until the requirements reply reaches OnPlayerDataOk, which gets the building id back as
	/// userObj.
	/// </summary>
	private void OnListItemSelected(GameObject sender)
	{
		if(m_PlayerBuildingProxy != null)
		{
			NvBuildingItem item = sender.GetComponent<NvBuildingItem>();
			item.mHightlighten.setVisible(true);
			if(m_lastSelectedItem != null && m_lastSelectedItem != item)
			{
				NvBuildingItem last = m_lastSelectedItem as NvBuildingItem;
				last.mHightlighten.setVisible(false);
			}
			if(m_PlayerBuildingProxy.GetBuildingRequirements(item.mBuildingId) == null)
			{
				m_PlayerBuildingProxy.RequestBuildingRequirements(item.mBuildingId);
				//lock the dialog
				Lock();
			}
			else
			{
				ApplyProperty( item.mBuildingId );
			}
			this.m_lastSelectedItem = item;
		}
	}

	/// <summary>
	/// Needs both a selected list item and a structure selected on the map, whose location is the
	/// construction target. The button is hidden so it cannot be pressed twice, and a server reply
	/// without success shows it again.
	/// </summary>
	private void OnBtnBuildClicked(object sender, object context)
	{
		if(m_PlayerBuildingProxy != null && m_lastSelectedItem != null)
		{
			NvBuildingItem item = m_lastSelectedItem as NvBuildingItem;
			if( m_PlayerDataXChangeProxy.LastSelectedStructure != null )
			{
				m_PlayerBuildingProxy.RequestConstructBuilding(item.mBuildingId, m_PlayerDataXChangeProxy.LastSelectedStructure.location);
				//lock the dialog
				mBtnBuild.setVisible(false);
				Lock();
			}
		}
	}

	/// <summary>
	/// Fires when ApplyProperty has disabled the button because a requirement is unmet or the
	/// maximum count is reached.
	/// </summary>
	private void OnBtnBuildClickedWhileDisabled(object sender, object context)
	{
		mSoundController.PlaySe( "se_unable", false );
	}

	#region functions for IPlayerDataListener
	/// <summary>
	/// userObj depends on the message: an int building id for requirements, and an int array with
	/// the building id at index 0 for construct. isLockDlg stays true, so every reply unlocks the
	/// dialog.
	/// </summary>
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		MsgBase MsgObj = msgObj as MsgBase;
		bool isLockDlg = true;
		if(MsgObj.isSuccess)
		{
			switch(msgId)
			{
			case (uint)ENetworkCmd.eNC_MSG_GET_BLDG_REQUIREMENTS:
				ApplyProperty( (int)userObj );
				break;
			case (uint)ENetworkCmd.eNC_MSG_BLDG_CONSTRUCT:
				// construct target building
				int[] t_data = (int[])userObj;
				ApplyConstruct( t_data[0] ); // 0 : build id
				// Tutorial
				if( null != mTutorial )
				{
					mTutorial.TutorialBuildingIdChk(t_data[0]); // 0 : build id
				}
				break;
			case (uint)ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
				//覆盖的物品数量有变化
				break;
			}
		}
		else if(msgId == (uint)ENetworkCmd.eNC_MSG_BLDG_CONSTRUCT)
		{
			// Construct reply without success: restores the build button hidden in
			// OnBtnBuildClicked so the player can try again.
			mBtnBuild.setVisible(true);
		}
		if(isLockDlg)
		{
			Unlock();
		}
	}
	
	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
		Unlock();
	}
	#endregion

	/// <summary>
	/// Proxies are fetched only while still null. Listener registration repeats on every call to
	/// match the unregistering in OnDlgClose.
	/// </summary>
	private void InternalInit()
	{
		//初始化玩家数据得到相关的代理
		if(mCurrentPlayer != null && m_PlayerBuildingProxy == null)
		{
			m_PlayerBuildingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy;
		}
		if(mCurrentPlayer != null && m_PlayerDataXChangeProxy == null)
		{
			m_PlayerDataXChangeProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
		}
		if(mCurrentPlayer != null && m_InventoryProxy == null)
		{
			m_InventoryProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
		}
		//注册玩家数据事件
		if(m_InventoryProxy != null)
		{
			m_InventoryProxy.RegisterPlayerDataListener((uint)ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
		}
		if(m_PlayerBuildingProxy != null)
		{
			// The template cache is filled only here, and SetCanBuildListData depends on it. If no
			// building proxy was found, the cache stays null and the later foreach throws.
			m_PlayerBuildingProxy.RegisterPlayerDataListener((uint)ENetworkCmd.eNC_MSG_BLDG_CONSTRUCT, this);
			m_PlayerBuildingProxy.RegisterPlayerDataListener((uint)ENetworkCmd.eNC_MSG_GET_BLDG_REQUIREMENTS, this);
			//初始化当前建筑物表数据
			//做缓冲形式，保证当前只有一份建筑表样本数据，减少连接
			if(sListBuildingTemplate == null)
				sListBuildingTemplate = m_PlayerBuildingProxy.buildingTemples;
		}
	}
	
	private void RequestItemInventory()
	{
		m_InventoryProxy.RequestOverlappableItemInventory();
	}

	/// <summary>
	/// Yields once per frame until the dialog animation finishes, so the list is created only after
	/// the dialog has settled.
	/// </summary>
	private IEnumerator WaitForBuildList()
	{
		while(m_BuildingDlg.IsPlayingAnim())
		{
			yield return 1;
		}
		//初始化列表
		BuildList();

		
	}
	//building create list
	private void BuildList()
	{
		//初始化列表
		if(mBuildingItemPrefab != null)
		{
			// Must run before GetBuildingListCreateItem, which sizes its data array from
			// m_Canbuildlist.
			SetCanBuildListData();
			NvUIListCreaterItem createItem = GetBuildingListCreateItem();
			mListBuildings.CreateItems(createItem);
		}
	}

	//building template
	private void SetCanBuildListData()
	{
		// Cleared first so that repeated Apply calls do not duplicate entries.
		m_Canbuildlist.Clear();
		foreach(NvPlayerBuildingProxy.NvBuildingTemplate item in sListBuildingTemplate)
		{
			if(item.canBuild == true)
			{
				m_Canbuildlist.Add(item);
			}
		}
	}

	//设置建筑物列表显示的指引
	private NvUIListCreaterItem GetBuildingListCreateItem()
	{
		// Copies the buildable templates into the object array the list helper expects. Each item
		// is set up by ProcessBuildingItemInstance, and the first item is selected once creation
		// finishes.
		NvUIListCreaterItem createItem = new NvUIListCreaterItem();
		object[] dataSet = null;
		int i = m_Canbuildlist.Count;
		dataSet = new object[i];
		for(int j = 0; j < m_Canbuildlist.Count; j++)
		{
			dataSet[j] = m_Canbuildlist[j];
		}
		createItem.m_CheckPointOffset = 20f;
		createItem.m_ProcessInstance = new NvUIListCreaterItem.OnProcessInstanceObj(ProcessBuildingItemInstance);
		createItem.mdata = dataSet;
		createItem.prefab = mBuildingItemPrefab;
		createItem.direction = ArrangeDirection.horizontal;
		createItem.m_Padding = new Vector2(-3f, 0);
		createItem.m_MaxLine = 0;
		createItem.m_MaxGCItem = 2;
		createItem.m_UIPanel = mListBuildings.GetComponent<UIPanel>();
		createItem.m_OnCreateInitOk = delegate() {
			//选中第一个项目
			SetSelectDefaultOne();
		};

		return createItem;
	}

	/// <summary>
	/// Selects the item stored under key 0, which runs the same path as a tap.
	/// </summary>
	private void SetSelectDefaultOne()
	{
		if(mListBuildings.m_AllItemDict.Count > 0)
		{
			OnListItemSelected(mListBuildings.m_AllItemDict[0].gameObject);
		}
	}

	//设置建筑物列表显示的具体展示
	private void ProcessBuildingItemInstance(GameObject obj, object arg)
	{
		// arg is an object array with the template at index 0 and an int at index 1.
		object[] list = arg as object[];
		int i = (int)list[1];
		GameObject go = obj;
		NvPlayerBuildingProxy.NvBuildingTemplate buildingTemplate = list[0] as NvPlayerBuildingProxy.NvBuildingTemplate;
		NvBuildingItem item = go.GetComponent<NvBuildingItem>();
		item.transform.parent = mListBuildings.m_Grid.transform;
		item.transform.localScale = Utility.GetScreenRatio();
		item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, -100f);
		// Any UIPanel on the item is destroyed; the list's own UIPanel is the one given to the
		// helper.
		UIPanel panel = item.GetComponent<UIPanel>();
		if(panel != null)
		{
			Destroy(panel);
		}
		// Adds a UIButtonMessage when the prefab lacks one, so every item routes taps to
		// OnListItemSelected on this object.
		UIButtonMessage btn = item.GetComponent<UIButtonMessage>();
		if(btn == null)
		{
			btn = item.gameObject.AddComponent<UIButtonMessage>();
		}
		btn.target = this.gameObject;
		btn.functionName = "OnListItemSelected";
		item.SetSprite(buildingTemplate.buildingSpriteName);
		item.mBuildingId = buildingTemplate.buildingId;
		item.mHightlighten.setVisible(false);

		MarkBuildingItem(item, buildingTemplate.buildingId);
	}
	
	/// <summary>
	/// Shows the built icon once count reaches maxCount, for example 3 of 3. A building with no
	/// info counts as not built.
	/// </summary>
	private void MarkBuildingItem(NvBuildingItem item, int buildingId)
	{
		NvPlayerBuildingProxy.NvBuildingInfo buildinginfo = m_PlayerBuildingProxy.FindBuildingInfo(buildingId);
		if(buildinginfo != null)
		{
			if(buildinginfo.count >= buildinginfo.maxCount)
			{
				item.mAlreadyBuiltIcon.setVisible(true);
			}
			else
			{
				item.mAlreadyBuiltIcon.setVisible(false);
			}
		}
		else
		{
			item.mAlreadyBuiltIcon.setVisible(false);
		}
	}

	/// <summary>
	/// Produces six strings whose indexes match m_CondLabels. Only the first two materials are
	/// shown. With one material, index 4 is empty. Index 5 stays null when there are no
	/// prerequisite buildings; otherwise, for A level 2 and B level 3, it reads "A 2 &lt;level&gt;
	/// B 3 &lt;level&gt;".
	/// </summary>
	private string[] GetRequireValsDescription(NvPlayerBuildingProxy.NvBuildingRequirements req)
	{
		NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		string[] result = new string[6];		
		result[0] = req.requiredLevel.ToString()+" "+lm.GetValue( "Simplelevel" );
		result[1] = req.requiredMaturity.ToString();
		result[2] = req.requiredPrice.ToString();
		int i = 3;
		for(; i < 5; i++)
		{
			int index = i - 3;
			if(index >= req.requiredMaterialList.Count)
			{
				result[i] = string.Empty;
			}
			else
			{
				NvPlayerBuildingProxy.NvBuildingRequirements.NvMaterialObj entry = req.requiredMaterialList[index];
				result[i] = (entry.materialName + "x" + entry.materialAmount);
			}
		}
		if(req.requiredBuildingList.Count > 0)
		{
			i = 0;
			for(; i < req.requiredBuildingList.Count; i++)
			{
				NvPlayerBuildingProxy.NvBuildingRequirements.NvBuidlingObj entry = req.requiredBuildingList[i];
				result[5] += (i > 0 ? " " : string.Empty) + entry.buildingName + " " + entry.buildingLevel.ToString() + " " + lm.GetValue( "Simplelevel" );
			}
		}
		return result;
	}

	/// <summary>
	/// Requires cached requirements for the id, because req is used without a null check. For
	/// example, 1 built with maxCount 3 shows "(1/3)", and the button is enabled only when
	/// CheckCondition passes and the count is below the maximum.
	/// </summary>
	private void ApplyProperty(int BuildingId)
	{
		ShowPanel(true);
		NvPlayerBuildingProxy.NvBuildingRequirements req = m_PlayerBuildingProxy.GetBuildingRequirements(BuildingId);
		NvPlayerBuildingProxy.NvBuildingInfo buildinginfo = m_PlayerBuildingProxy.FindBuildingInfo(BuildingId);
		int currentBuildCount = 0;
		if(buildinginfo != null) currentBuildCount = buildinginfo.count;
		mLblRequiredBuildCount.text = "[000000](" + currentBuildCount + "/" + req.maxCount + ")";
		// Passed to CheckCondition and then read per index as a met or unmet flag for each of the
		// six rows.
		bool[] reqChecks = new bool[6];
		string[] reqVals = GetRequireValsDescription(req);
		if(req.CheckCondition(reqChecks) == false || currentBuildCount >= req.maxCount)
		{
			mBtnBuild.setEnable(false);
		}
		else
		{
			mBtnBuild.setEnable(true);
		}
		// Counts the visible material rows: it starts at 2 and drops once for each hidden
		// material, and the material caption is hidden when the count reaches 0.
		int cnt = 2;
		for(int i = 0; i < reqChecks.Length; i++)
		{
			//Apply property
			NvUILabel mLabel = m_CondLabels[i];
			if(mLabel != null)
			{
				string res = string.Empty;
				// Black marks a met requirement and red an unmet one.
				if(reqChecks[i] == true)
				{
					res = "[000000]";
				}
				else
				{
					res = "[ff0000]";
				}

				if(reqVals[i] != null && reqVals[i] != string.Empty)
				{
					res += reqVals[i];
				}
				else
				{
					res = string.Empty;
				}
				// Empty rows are hidden, and so are met rows whose value starts with 0. For
				// example, requiredPrice 0 that passes its check gives "[000000]0", so the gold
				// row disappears, but an unmet value starting with 0 stays visible in red.
				if(res == string.Empty || res.Contains("[000000]0"))
				{
					res = string.Empty;
					if(i == 3)
					{
						mMat0Icon.setVisible(false);
						cnt--;
					}
					else if(i == 4)
					{
						mMat1Icon.setVisible(false);
						cnt--;
					}
					else
					{
						// The non-material indexes 0, 1, 2 and 5 are exactly the keys of
						// m_StaticControls.
						foreach(NvUIBase temp in m_StaticControls[i])
						{
							temp.setVisible(false);
						}
					}
				}
				else if(i == 3)
				{
					// A non-empty material string at index 3 means requiredMaterialList has at
					// least one entry, and index 4 means at least two, so these indexes are in
					// range.
					mMat0Icon.setVisible(true);
					if(req.requiredMaterialList[0].materialSpriteName != string.Empty)
					{
						mMat0Icon.spriteName = req.requiredMaterialList[0].materialSpriteName;
					}
				}
				else if(i == 4)
				{
					mMat1Icon.setVisible(true);
					if(req.requiredMaterialList[1].materialSpriteName != string.Empty)
					{
						mMat1Icon.spriteName = req.requiredMaterialList[1].materialSpriteName;
					}
				}
				else
				{
					foreach(NvUIBase temp in m_StaticControls[i])
					{
						temp.setVisible(true);
					}
				}
				mLabel.text = res;
			}
		}
		if(cnt <= 0)
		{
			mStaticLblMaterial.setVisible(false);
		}
		else
		{
			mStaticLblMaterial.setVisible(true);
		}
	}

	//建筑物建造事件
	private void ApplyConstruct(int BuildingId)
	{
		// Looks up the building info after the construct reply and passes it to the structure
		// selected on the map, then closes the dialog.
		NvPlayerBuildingProxy.NvBuildingInfo buildinginfo = m_PlayerBuildingProxy.FindBuildingInfo(BuildingId);
		if(m_PlayerDataXChangeProxy.LastSelectedStructure != null)
		{
			m_PlayerDataXChangeProxy.LastSelectedStructure.Build(buildinginfo);
		}
		//I need to close the dialog
		if(m_BuildingDlg != null)
		{
			m_BuildingDlg.OnDlgClose();
		}
	}

	/// <summary>
	/// Reverses the listener registration from InternalInit and clears the list items, so the next
	/// Apply rebuilds both.
	/// </summary>
	public void OnDlgClose()
	{
		//清除页数据事件和相关数据
		if(m_PlayerBuildingProxy != null)
		{
			m_PlayerBuildingProxy.UnregisterPlayerDataListener((uint)ENetworkCmd.eNC_MSG_BLDG_CONSTRUCT, this);
			m_PlayerBuildingProxy.UnregisterPlayerDataListener((uint)ENetworkCmd.eNC_MSG_GET_BLDG_REQUIREMENTS, this);
		}
		if(m_InventoryProxy != null)
		{
			m_InventoryProxy.UnregisterPlayerDataListener((uint)ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
		}
		//清除列表数据
		mListBuildings.ClearAllItem(false);

		// Tutorial Sign End
		if( null != mTutorial )
		{
			mTutorial.TutorialSignClose( "BuildingList" );
		}
	}
}
