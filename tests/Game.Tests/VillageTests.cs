// The village ("Scene - ConstructionSite") as the login leaves the player there: the main menu and its openers, the
// building slots, build list, harvest, construction dialog, camera, billboards, login pop-ups, sign-in, help, money
// tree and the maps, each driven through the game's own scripts placed as the scenes hold them.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class VillageTests
{
	/// <summary>
	/// The village scene's name, as SceneManager and PlaceOnLoad take it.
	/// </summary>
	const string Site = "Scene - ConstructionSite";
	/// <summary>
	/// The owner as the village replies carry it. Tests change one field with Replace. For example,
	/// Replace("3000", "2500") changes only the gold, since no other value here holds "3000".
	/// </summary>
	const string Owner = "{\"user_id\":7,\"player_id\":2014,\"lv\":20,\"gold\":3000,\"mcoin\":20,\"nickname\":\"Kage\",\"chara_id\":500001,"
		+ "\"school\":1,\"energy_pve\":30,\"energy_pvp\":5,\"maturity\":40,\"reg_date\":1600000000,\"login_date\":1600000000}";
	// the mine at slot 0 (ready to harvest), the village house at slot 1 with a finished and a new quest, slot 2 empty
	const string Buildings = "{\"success\":1,\"building_list\":[{\"bldg_id\":600002,\"location\":0,\"bldg_lv\":2,\"max_num\":3,\"reward_id\":200100,"
		+ "\"harvest_cd\":60},{\"bldg_id\":600001,\"location\":1,\"bldg_lv\":1,\"max_num\":1,\"reward_id\":-1}],\"max_exp\":100,\"chara_id\":500001,"
		+ "\"const_value\":{\"max_energy_pve\":50,\"max_energy_pvp\":10},\"system_notice\":[],\"player_notice\":[],"
		+ "\"avail_quest_list\":[{\"quest_id\":400100,\"relate_id\":600001,\"quest_type\":0}],"
		+ "\"current_quest_list\":[{\"quest_id\":400200,\"relate_id\":600001,\"quest_type\":1,\"status\":1,\"gold\":300}],"
		+ "\"dict\":{\"600001\":{\"name\":\"House\"},\"600002\":{\"name\":\"Mine\"},\"400100\":{\"name\":\"Iron\",\"description\":\"Bring iron\"},"
		+ "\"400200\":{\"name\":\"Visit\",\"description\":\"Go to the mine\"}}}";

	// the mine cooling down: a tap opens its dialog
	static readonly string Cooling = Buildings.Replace("\"harvest_cd\":60", "\"harvest_cd\":3600,\"last_harvest\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds());

	/// <summary>
	/// Every reply built here is a success: the fields go after "success":1 in one object.
	/// </summary>
	internal static string Reply(string fields) { return "{\"success\":1," + fields + "}"; }

	/// <summary>
	/// The fields must end with a comma because the owner follows them. For example,
	/// WithOwner("\"reward\":{\"gold\":100},", 3100) gives a success reply with that reward and an
	/// owner holding 3100 gold.
	/// </summary>
	static string WithOwner(string fields, int gold) { return Reply(fields + "\"owner\":" + Owner.Replace("\"gold\":3000", "\"gold\":" + gold)); }

	// The server knows the player and the village; the site, its slots and the main menu's root are placed as the scenes
	// hold them. The replies given last win.
	internal static GameWorld Village(params string[] replies)
	{
		// The base replies come first, so a caller's later pair for getUserStatus or getBldgList
		// replaces them.
		GameWorld world = new GameWorld(new[] { "getUserStatus", Reply("\"owner\":" + Owner), "getBldgList", Buildings }.Concat(replies).ToArray());
		GameWorld.LogIn(2014);
		bool status = false;
		// The status request puts the owner's level, gold and energy on the logged-in player
		// before the village loads.
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => status = true, (id, err, user) => { });
		Assert.True(GameWorld.RunUntil(() => status));
		NvTutorialManager.getInstance().mPlayerLevel = NvPlayerManager.getInstance().CurrentPlayer.level;   // as the title does
		// Each PlaceOnLoad attaches a script at the named path when its scene loads. The loop
		// below makes the three building slots, Slot0 to Slot2.
		Engine.PlaceOnLoad(Site, typeof(NvConstructionController), "Construction Controller");
		Engine.PlaceOnLoad(Site, typeof(Camera), "VillageCamera/cameraControllerTr/cameraTr");   // the view's camera, the scene's main one
		for (int i = 0; i < 3; i++) Engine.PlaceOnLoad(Site, typeof(NvStructure), "Slot" + i);
		Engine.PlaceOnLoad("Scene_UI_MainMenu", typeof(NvUIDialogManager), "MainMenuUIRoot");
		// The caller owns the world and disposes it with using.
		return world;
	}

	internal static NvMainMenuSceneUIView Enter()
	{
		// Entering loads the site, and with it the main menu scene placed above.
		GameWorld.Manager<SceneManager>().ChangeScene(Site);
		NvMainMenuSceneUIView menu = null;
		// The wait also covers slot 1's building object and billboard, which later tests read
		// straight after Enter.
		Assert.True(GameWorld.RunUntil(() => (menu = Find<NvMainMenuSceneUIView>("MainMenuSceneView")) != null && menu.isInited
			&& Slot(1).GetResObj() != null && Slot(1).billboardPrepared));
		return menu;
	}

	/// <summary>
	/// Returns null when nothing is at the path, so it can be polled inside RunUntil.
	/// </summary>
	internal static T Find<T>(string path) where T : Component { GameObject go = GameObject.Find(path); return go != null ? go.GetComponent<T>() : null; }

	internal static NvStructure Slot(int i) { return Find<NvStructure>("Slot" + i); }

	/// <summary>
	/// One step after the click lets the handler's work show before the next check.
	/// </summary>
	internal static void Tap(string path) { GameObject.Find(path).SendMessage("OnClick"); Engine.Step(); }

	// the building's title billboard on the game UI
	static Transform Billboard(int slot) { return Slot(slot).GetResObj().transform.Find("title").GetComponent<NvBillboard>().Entity.transform; }

	static string Money(NvMainMenuSceneUIView menu) { return menu.m_Money.m_NumLab.text; }

	/// <summary>
	/// True once SceneManager has added the named scene.
	/// </summary>
	internal static bool Added(string scene) { return GameWorld.Manager<SceneManager>().IsSceneIsAdd(scene); }

	/// <summary>
	/// Looks a dialog up by name through the main menu's dialog manager.
	/// </summary>
	static NvUIDialogBase Dialog(string name) { return GameObject.Find("MainMenuUIRoot").GetComponent<NvUIDialogManager>().FindDialog(name); }

	[Fact]
	public void MainMenu_ShowsThePlayersStatusAndItsButtonsOpenTheirFeatures()
	{
		using (Village())
		{
			// The scenes that the tapped buttons open get their scripts before entering.
			Engine.PlaceOnLoad("Scene_ShopNew", typeof(NvShopDlgNew), "ShopUI/Shop");
			Engine.PlaceOnLoad("Scene_NGUI_Map", typeof(NvMapSceneController), "MapSceneController");
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			NvMainMenuSceneUIView menu = Enter();
			// Money shows once the owner is on the view. Coins (20), level (20) and energy (30,
			// the owner's energy_pve) come from the same owner.
			Assert.True(GameWorld.RunUntil(() => Money(menu) == "3000"));
			Assert.Equal("20", menu.m_MCoin.m_NumLab.text);
			Assert.Equal("20", menu.m_lblLevel.m_NumLab.text);
			Assert.Equal("30", menu.m_Energy.m_NumLab.text);

			foreach (int button in new[] { 11, 5, 2, 3, 9, 0 })   // shop, item, equipment, ninjutsu, sign-in, map
			{
				Tap("MainMenuSceneView/m_btnFunctionGroup" + button);
				Engine.Step(6);   // the menu's tap cool-down
			}
			// The map opens last, so once it is added, the earlier scenes are checked without
			// further waiting.
			Assert.True(GameWorld.RunUntil(() => Added("Scene_NGUI_Map")));
			foreach (string scene in new[] { "Scene_ShopNew", "Scene_Item", "Scene_Equipment", "Scene_Ninjutsu", "Scene_Sign" })
				Assert.True(Added(scene), scene);
			// The shop scene's dialog script is live, not only its scene added.
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(NvShopDlgNew)));
		}
	}

	[Fact]
	public void MainMenu_ShowsThePlayersExperienceAsItCame()
	{
		// Adds exp 60 out of max_exp 100 to the building list reply.
		using (Village("getBldgList", Buildings.Replace("\"max_exp\":100", "\"exp\":60,\"max_exp\":100")))
		{
			NvMainMenuSceneUIView menu = Enter();
			// Sixty steps pass before the bar is read.
			Engine.Step(60);
			// The experience reaches the player from the building list reply, and the bar shows
			// the same 60.
			Assert.Equal(60, NvPlayerManager.getInstance().CurrentPlayer.exp);
			Assert.Equal(60f, menu.m_ExpPB.Value);
		}
	}

	[Fact]
	public void MainMenu_ALockedButtonSaysWhyAndOpensNothing()
	{
		// The owner's level drops to 9, below the shop's level.
		using (Village("getUserStatus", Reply("\"owner\":" + Owner.Replace("\"lv\":20", "\"lv\":9"))))
		{
			Enter();
			Tap("MainMenuSceneView/m_btnFunctionGroup11");   // the shop opens at level 11
			Engine.Step(2);
			NvMessageBox box = UnityEngine.Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox;
			// The box says why, with the localized CanNotEnterShop text, and the shop scene is
			// never added.
			Assert.Equal(GameWorld.Manager<NvLocalizationManager>().GetValue("CanNotEnterShop"), box.m_LblText.text);
			Assert.False(Added("Scene_ShopNew"));
		}
	}

	[Fact]
	public void MainMenu_OpenedBeforeTheBuildingList_CountsTheEnergyOnceItCame()
	{
		// The first building list is refused, so the menu starts without the energy limits the
		// list carries.
		using (GameWorld world = Village("getBldgList", "{\"success\":0,\"err\":{\"code\":1,\"message\":{\"title\":\"\",\"message\":\"Busy\"}}}"))
		{
			GameWorld.Manager<SceneManager>().ChangeScene(Site);
			NvMainMenuSceneUIView menu = null;
			// Waits until the refused request has gone out, so the reply replaced below serves
			// only the new request.
			Assert.True(GameWorld.RunUntil(() => (menu = Find<NvMainMenuSceneUIView>("MainMenuSceneView")) != null && menu.isInited && world.ServerLog.ToString().Contains("getBldgList")));
			Engine.Step(10);   // the menu runs, the list refused: no costs yet
			world.Reply("getBldgList", Buildings);
			(NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy).RequestBuildinglist();
			Assert.True(GameWorld.RunUntil(() => menu.m_PVEEnergyCounter.text != ""));
			// Once the list arrives, the PVE energy counter gets its text, ending with the
			// localized Minutes word.
			Assert.EndsWith(GameWorld.Manager<NvLocalizationManager>().GetValue("Minutes"), menu.m_PVEEnergyCounter.text);
		}
	}

	[Fact]
	public void Site_PlacesEachListedBuildingInItsSlotWithItsBillboard()
	{
		using (Village())
		{
			Enter();
			// Objects are named by resource, not by the reply's dictionary: the mine's object is
			// Mine, the house's is MasterRoom.
			Assert.Equal("Mine", Slot(0).GetResObj().name);
			Assert.Equal("MasterRoom", Slot(1).GetResObj().name);
			Assert.True(Slot(2).IsEmpty);
			// Three billboards for each of the two buildings gives six.
			Assert.Equal(6, GameObject.Find("GameUICamera/GameUILayout Camera/Billboard").transform.childCount);   // title, harvest bar, flying icon
		}
	}

	[Fact]
	public void BuildList_ListsWhatCanBeBuiltAsksItsConditionsAndBuildsOnTheTappedSlot()
	{
		// Price 500, level 5 and a level-1 house required. The player at level 20, with the house
		// in slot 1, meets every one.
		string cond = Reply("\"cond\":{\"price\":500,\"maturity\":10,\"req_lv\":5,\"max_num\":3,\"req_mList\":[],\"req_bList\":[{\"bldg_id\":600001,\"bldg_lv\":1}]}");
		// The farm is built at slot 2, and the owner's gold drops by the price: 3000 - 500 = 2500.
		string built = Reply("\"building\":{\"bldg_id\":600004,\"location\":2,\"bldg_lv\":1,\"max_num\":3,\"owner\":" + Owner.Replace("3000", "2500") + "}");
		using (GameWorld world = Village("getBldgCond", cond, "bldgConstruct", built))
		{
			Engine.PlaceOnLoad("Scene_BuildingList", typeof(NvUIDialogBuildList), "BuildList");
			Enter();
			// Interacting with the empty slot opens the build list for that slot.
			Slot(2).SendMessage("onInteract");
			NvBuildinglistTabPage page = null;
			// The required-money label fills once the first conditions arrive.
			Assert.True(GameWorld.RunUntil(() => (page = Find<NvBuildinglistTabPage>("BuildList/m_TabPage")) != null && page.mLblRequiredMoney.text != string.Empty));
			// The grid's items, in order, read by their icon sprite.
			string[] listed = page.mListBuildings.m_Grid.transform.Cast<Transform>().Select(t => t.GetComponent<NvBuildingItem>().mBuildingIcon.spriteName).ToArray();
			Assert.Equal(new[] { "Mine", "Farm", "Spring" }, listed);

			Tap("mBuildingItemPrefab_1");   // the farm
			// Tapping the farm asks for its conditions with its id, 600004.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("bldg_id = 600004")));
			// No farm is built yet, out of max_num 3.
			Assert.True(GameWorld.RunUntil(() => page.mLblRequiredBuildCount.text.Contains("(0/3)")));
			Assert.True(page.mBtnBuild.enable);
			NvAnimationMessage effectEnd = (NvAnimationMessage)Engine.PlaceInScene(typeof(NvAnimationMessage), "Slot2/buildingAnim");   // the build effect's end goes to its slot
			effectEnd.target = Slot(2).gameObject;
			effectEnd.functionName = "OnAnimationEvent";
			Tap("BuildList/m_TabPage/mBtnBuild");
			// The slot takes the new building's id from the reply first. Its object shows, and the
			// build effect hides, once the effect's end reaches the slot.
			Assert.True(GameWorld.RunUntil(() => Slot(2).buildingId == 600004));
			Assert.True(GameWorld.RunUntil(() => Slot(2).GetResObj() != null && Slot(2).GetResObj().activeSelf && !Slot(2).buildingAnim.gameObject.activeSelf));
			// The build request names the slot that was tapped.
			Assert.Contains("location = 2", world.ServerLog.ToString());
			Assert.Equal(2500, NvPlayerManager.getInstance().CurrentPlayer.money);
		}
	}

	[Fact]
	public void BuildList_AConditionNotMetDisablesTheBuildButton()
	{
		// req_lv 30 is above the player's level 20.
		string cond = Reply("\"cond\":{\"price\":500,\"maturity\":10,\"req_lv\":30,\"max_num\":3,\"req_mList\":[],\"req_bList\":[]}");
		using (GameWorld world = Village("getBldgCond", cond))
		{
			Engine.PlaceOnLoad("Scene_BuildingList", typeof(NvUIDialogBuildList), "BuildList");
			Enter();
			Slot(2).SendMessage("onInteract");
			NvBuildinglistTabPage page = null;
			Assert.True(GameWorld.RunUntil(() => (page = Find<NvBuildinglistTabPage>("BuildList/m_TabPage")) != null && page.mLblRequiredLevel.text != string.Empty));
			// The unmet level shows in red: "[ff0000]30 " followed by the localized Simplelevel
			// word.
			Assert.Equal("[ff0000]30 " + GameWorld.Manager<NvLocalizationManager>().GetValue("Simplelevel"), page.mLblRequiredLevel.text);
			Assert.False(page.mBtnBuild.enable);
			// Tapping the disabled button sends nothing: ten steps later, no construct request is
			// logged.
			Tap("BuildList/m_TabPage/mBtnBuild");
			Engine.Step(10);
			Assert.DoesNotContain("_slg_bldgConstruct", world.ServerLog.ToString());
		}
	}

	[Fact]
	public void TapABuilding_ReadyHarvestIsGatheredIntoTheInventoryAndThePlayer()
	{
		// The harvest reply raises the gold to 3050 and gives 5 of material 200100.
		string harvest = Reply("\"building\":{\"bldg_id\":600002,\"location\":0,\"reward_id\":200100,\"harvest_cd\":60,\"last_harvest\":"
			+ DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"owner\":" + Owner.Replace("3000", "3050") + "},\"reward\":{\"gold\":50,"
			+ "\"material_list\":{\"200100\":{\"item_id\":200100,\"amount\":5}}},\"resource\":{\"200100\":{\"0\":{\"res_filename\":\"iron\"}}}");
		using (Village("bldgHarvest", harvest))
		{
			NvMainMenuSceneUIView menu = Enter();
			// The mine's harvest button sits on its title billboard, under Collectable_Ore.
			NvUIButton ore = Billboard(0).Find("Collectable_Ore").GetComponent<NvUIButton>();
			Assert.True(GameWorld.RunUntil(() => ore.visible));   // ready to gather
			ore.SendMessage("OnClick");
			// The owner in the harvest reply reaches the menu's money label.
			Assert.True(GameWorld.RunUntil(() => Money(menu) == "3050"));
			NvInventoryProxy inventory = NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
			// The harvested amount reaches the inventory as the material's count.
			Assert.Equal(5, inventory.FindMaterial(200100).overlappedCount);
			Assert.True(Slot(0).GatherCounter > 50f);
		}
	}

	[Fact]
	public void ConstructionDialog_ListsTheBuildingsQuestsAndHandsInAFinishedOne()
	{
		// The house's detail, with no conditions.
		string detail = Reply("\"building\":{\"bldg_id\":600001,\"location\":1,\"bldg_lv\":1,\"reward_id\":0},\"cond\":{\"no_data\":1},"
			+ "\"dict\":{\"600001\":{\"name\":\"House\",\"description\":\"The leader's house\"}}");
		// After the finished quest is handed in, only 400100 is left, now current.
		string quests = Reply("\"avail_quest_list\":[],\"current_quest_list\":[{\"quest_id\":400100,\"relate_id\":600001,\"quest_type\":0,\"status\":0}]");
		using (GameWorld world = Village("getBldgDetail", detail, "finishQuest", Reply("\"owner\":" + Owner.Replace("3000", "3300")), "getQuestList", quests))
		{
			NvMainMenuSceneUIView menu = Enter();
			Slot(1).SendMessage("onInteract");
			NvUIConstructionDialog dlg = null;
			// The dialog counts as ready once it reaches its construction state.
			Assert.True(GameWorld.RunUntil(() => (dlg = Dialog("ConstructionUI") as NvUIConstructionDialog) != null && dlg.Status == NvUIConstructionDialog.CD_STAT.STAT_CONS));
			// The current quest is listed before the available one.
			Assert.Contains("Visit", dlg.m_QuestList[0].GetComponentInChildren<UILabel>().text);
			Assert.Contains("Iron", dlg.m_QuestList[1].GetComponentInChildren<UILabel>().text);
			// The text shown is the first quest's description.
			Assert.Equal("Go to the mine", dlg.m_DialogContents.text);

			dlg.SendMessage("OnFinishQuest");
			// Handing in refetches the quest list, and the owner in the finish reply raises the
			// gold to 3300.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("_slg_getQuestList") && Money(menu) == "3300"));
			// The quest handed in is 400200, the one with status 1.
			Assert.Contains("quest_id = 400200", world.ServerLog.ToString());
			// After the refetch, the first row holds the remaining quest.
			Assert.True(GameWorld.RunUntil(() => dlg.m_QuestList[0].GetComponentInChildren<UILabel>().text.Contains("Iron")));
		}
	}

	[Fact]
	public void ConstructionDialog_UpgradesWhenItsConditionsAreMetAndSellsAfterConfirming()
	{
		// A removable mine, with conditions the player meets: price 400, level 3.
		string detail = Reply("\"building\":{\"bldg_id\":600002,\"location\":0,\"bldg_lv\":2,\"reward_id\":200100,\"is_removable\":1},"
			+ "\"cond\":{\"price\":400,\"maturity\":5,\"req_lv\":3,\"req_mList\":[],\"req_bList\":[]},\"dict\":{\"600002\":{\"name\":\"Mine\"}}");
		// The upgrade takes the 400 price: 3000 - 400 = 2600.
		string upgraded = Reply("\"building\":{\"bldg_id\":600002,\"location\":0,\"bldg_lv\":3,\"reward_id\":200100,\"harvest_cd\":3600,\"last_harvest\":"
			+ DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"owner\":" + Owner.Replace("3000", "2600") + "}");
		// The sell reply sets the gold to 2800.
		string sold = Reply("\"building\":{\"bldg_id\":600002,\"location\":0,\"owner\":" + Owner.Replace("3000", "2800") + "}");
		// The cooling list makes a tap open the mine's dialog instead of harvesting.
		using (GameWorld world = Village("getBldgList", Cooling, "getBldgDetail", detail, "bldgUpgrade", upgraded, "bldgSell", sold))
		{
			NvMainMenuSceneUIView menu = Enter();
			Slot(0).SendMessage("onInteract");
			NvUIConstructionDialog dlg = null;
			Assert.True(GameWorld.RunUntil(() => (dlg = Dialog("ConstructionUI") as NvUIConstructionDialog) != null && dlg.Status == NvUIConstructionDialog.CD_STAT.STAT_CONS));
			dlg.SendMessage("OnEnterUpgradeFrame");
			Assert.True(GameWorld.RunUntil(() => dlg.Status == NvUIConstructionDialog.CD_STAT.STAT_UPGRADE));
			// The next level is one above bldg_lv 2.
			Assert.Equal("Lv.3", dlg.m_NextLevelValue.text);
			// The confirm button's own handler name is sent, so the test follows whatever the
			// button calls.
			dlg.SendMessage(dlg.m_UpgradeConfirmBtn.GetComponent<UIButtonMessage>().functionName);
			// A finished upgrade closes the dialog.
			Assert.True(GameWorld.RunUntil(() => Money(menu) == "2600" && !dlg.isOpened));

			Slot(0).SendMessage("onInteract");
			Assert.True(GameWorld.RunUntil(() => dlg.isOpened && dlg.Status == NvUIConstructionDialog.CD_STAT.STAT_CONS));
			dlg.SendMessage("OnConfirmDestroy");   // not asked yet: nothing is sold
			dlg.SendMessage("OnEnterDestroyFrame");
			Assert.True(GameWorld.RunUntil(() => dlg.Status == NvUIConstructionDialog.CD_STAT.STAT_DESTROY));
			// Nothing is sold before the destroy frame is opened.
			Assert.DoesNotContain("_slg_bldgSell", world.ServerLog.ToString());
			dlg.SendMessage(dlg.m_DestroyConfirmBtn.GetComponent<UIButtonMessage>().functionName);
			// Selling empties the slot, and the reply's owner sets the money.
			Assert.True(GameWorld.RunUntil(() => Slot(0).IsEmpty && Money(menu) == "2800"));
		}
	}

	[Fact]
	public void ConstructionDialog_BuyingTheHarvestCoolDownWithTooFewCoinsGoesToTheRefusedTopUp()
	{
		// The mine has just harvested, with a 3600-second cool-down.
		string detail = Reply("\"building\":{\"bldg_id\":600002,\"location\":0,\"bldg_lv\":2,\"reward_id\":200100,\"harvest_cd\":3600,\"last_harvest\":"
			+ DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "},\"cond\":{\"no_data\":1},\"dict\":{\"600002\":{\"name\":\"Mine\"}}");
		// The cool-down reply asks 30 coins, while the owner holds 20.
		using (GameWorld world = Village("getBldgList", Cooling, "getBldgDetail", detail, "clearBldgCD", Reply("\"mcoin\":30")))
		{
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			Enter();
			Slot(0).SendMessage("onInteract");
			NvUIConstructionDialog dlg = null;
			Assert.True(GameWorld.RunUntil(() => (dlg = Dialog("ConstructionUI") as NvUIConstructionDialog) != null && dlg.Status == NvUIConstructionDialog.CD_STAT.STAT_CONS));
			// While cooling, the gather button opens the purchase instead of harvesting.
			Assert.Equal("ShowBuyHarvestCD", dlg.m_GatherBtn.GetComponent<UIButtonMessage>().functionName);
			dlg.SendMessage("ShowBuyHarvestCD");
			BuyHarvestController panel = null;
			Assert.True(GameWorld.RunUntil(() => (panel = Find<BuyHarvestController>("ChargeUI_Root/m_BuyHarvestCtrl")) != null && panel.m_CostLbl.text != string.Empty));
			// The price shows in red when it is above the coins held, here 30 against 20.
			Assert.Equal("[ff0000]30[-]/20", panel.m_CostLbl.text);
			// Showing the price sends a request with d = 1.
			Assert.Contains("d = 1", world.ServerLog.ToString());
			panel.SendMessage("OnPressConfirmBuyHarvest");
			Assert.True(GameWorld.RunUntil(() => Find<AndroidNCoinNotEnoughController>("ChargeUI_Root/m_NCoinNotEnoughCtrl").m_GORoot.activeSelf));
			// Confirming with too few coins opens the top-up panel and sends no request with d =
			// 0.
			Assert.DoesNotContain("d = 0", world.ServerLog.ToString());
		}
	}

	[Fact]
	public void Camera_DragPinchAndRotateMoveItWithinItsBounds()
	{
		using (Village())
		{
			// The camera script and the gesture source go into the site as it loads.
			Engine.PlaceOnLoad(Site, typeof(NvCameraController), "VillageCamera");
			Engine.PlaceOnLoad(Site, typeof(FingerGestures), "FingerGestures");
			Enter();
			Transform rig = GameObject.Find("VillageCamera/cameraControllerTr").transform;
			// Drag takes screen points "x,y" separated by spaces.
			GameObject.Find("FingerGestures").SendMessage("Drag", "300,300 200,300 100,300");
			Engine.Step(30);
			Assert.True(rig.localPosition.x > 40f);   // dragged to the left: the camera goes right
			// Three longer drags push the rig further than its limit allows.
			for (int i = 0; i < 3; i++) { GameObject.Find("FingerGestures").SendMessage("Drag", "300,300 200,300 100,300 0,300"); Engine.Step(30); }
			Assert.Equal(60f, rig.localPosition.x, 1);   // kinematicsRadius
			GameObject.Find("VillageCamera/pinchGesture").SendMessage("Pinch", 5f);
			Engine.Step(30);
			// Pinching moves the rig forward along z.
			Assert.True(rig.localPosition.z > 0f);
			// A rotate of 10 turns the rig by 8, not by 10.
			GameObject.Find("VillageCamera/rotationGesture").SendMessage("Rotate", 10f);
			Engine.Step(30);
			Assert.Equal(8f, rig.localRotation.eulerAngles.y, 1);   // angleDelta

			// With rotation turned off, a further rotate leaves the yaw at 8.
			GameObject.Find("VillageCamera").GetComponent<NvCameraController>().CameraRotate = false;
			GameObject.Find("VillageCamera/rotationGesture").SendMessage("Rotate", 10f);
			Engine.Step(30);
			Assert.Equal(8f, rig.localRotation.eulerAngles.y, 1);
		}
	}

	[Fact]
	public void Billboards_AreSpawnedOnTheGameUIAndFollowTheirBuilding()
	{
		using (Village())
		{
			Engine.PlaceOnLoad(Site, typeof(NvCameraController), "VillageCamera");
			Engine.PlaceOnLoad(Site, typeof(FingerGestures), "FingerGestures");
			Enter();
			Transform entity = Billboard(0);
			// The entity lives under the game UI camera's Billboard object, not under the
			// building.
			Assert.Same(GameObject.Find("GameUICamera/GameUILayout Camera/Billboard").transform, entity.parent);
			Vector3 before = entity.localPosition;
			GameObject.Find("FingerGestures").SendMessage("Drag", "300,300 200,300");   // the view moves
			Engine.Step(30);
			// After the view moves, the entity's local x changes with the building's place on
			// screen.
			Assert.NotEqual(before.x, entity.localPosition.x);
			UnityEngine.Object.Destroy(Slot(0).GetResObj());
			Engine.Step(2);
			// Unity's == reports a destroyed object as null, so the check uses ==. Destroying the
			// building takes its billboard entity with it.
			Assert.True(entity == null);
		}
	}

	[Fact]
	public void LoginPopUps_NoticesThenSignInThenTheDailyReward()
	{
		// One system notice, with first_login set.
		string notices = Buildings.Replace("\"system_notice\":[]", "\"system_notice\":[{\"title\":\"Rest\",\"message\":\"Servers rest at 3:00\"}],\"first_login\":1");
		using (Village("getBldgList", notices, "dailyLoginBillboard", Reply("\"can_sign\":1,\"reward_list\":{},\"reward\":{}")))
		{
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			// The notice monitor runs on the site's controller object.
			Engine.PlaceOnLoad(Site, typeof(NvNoticeMonitor), "Construction Controller");
			Engine.PlaceOnLoad("Scene - NoticeDlg", typeof(NoticeDlg), "NoticeDlg");
			Engine.PlaceOnLoad("Scene_Sign", typeof(NvSignDlg), "SignUI/SignDlg");
			Engine.PlaceOnLoad("Scene_RewardGet", typeof(NvRewardGetDlg), "RewardUI/RewardGetDlg");
			Enter();
			NoticeDlg notice = null;
			Assert.True(GameWorld.RunUntil(() => (notice = Find<NoticeDlg>("NoticeDlg")) != null && notice.IsOpened));
			Assert.Equal("Servers rest at 3:00", notice.mMsg.text);
			// The sign-in waits behind the open notice.
			Assert.False(Added("Scene_Sign"));
			notice.SendMessage("OnClose");
			NvSignDlg sign = null;
			Assert.True(GameWorld.RunUntil(() => (sign = Find<NvSignDlg>("SignUI/SignDlg")) != null && sign.isOpened()));
			// The daily reward waits until the sign-in closes.
			Assert.False(Added("Scene_RewardGet"));
			Engine.Step(2);
			sign.Close();
			// Allows up to 400 steps for the reward scene to be added.
			Assert.True(GameWorld.RunUntil(() => Added("Scene_RewardGet"), 400));
		}
	}

	[Fact]
	public void SignIn_ShowsTheWeekSignsTodayAndReSignsAfterConfirming()
	{
		// Monday and Wednesday are signed, today can be signed, and re-signing costs 5 coins.
		string data = Reply("\"mon\":1,\"wed\":1,\"can_sign\":1,\"can_resign\":1,\"sign\":2,\"weekly_sign\":1,\"resign_consume\":5,"
			+ "\"current_item_id\":200302,\"reward_list\":{\"2\":200302},\"reward\":{\"gold\":100},\"dict\":{\"200302\":{\"name\":\"Medicine\"}}");
		// Signing sets the gold to 3100. Re-signing sets the gold to 3200 and the coins to 20 - 5
		// = 15.
		using (GameWorld world = Village("dailyLoginBillboard", data, "dailySign", WithOwner("\"reward\":{\"gold\":100},", 3100),
			"reSign", WithOwner("\"reward\":{\"gold\":100},", 3200).Replace("\"mcoin\":20", "\"mcoin\":15")))
		{
			Engine.PlaceOnLoad("Scene_Sign", typeof(NvSignDlg), "SignUI/SignDlg");
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			NvMainMenuSceneUIView menu = Enter();
			// Button 9 opens the sign-in.
			Tap("MainMenuSceneView/m_btnFunctionGroup9");
			NvSignDlg sign = null;
			Assert.True(GameWorld.RunUntil(() => (sign = Find<NvSignDlg>("SignUI/SignDlg")) != null && sign.isOpened()));
			// The week label matches the reply's weekly_sign 1 and sign 2.
			Assert.Equal("1/2", sign.mLblSignWeek.text);
			// The re-sign price comes from resign_consume.
			Assert.Equal("5", sign.mLblResignCoin.text);

			sign.Sign();
			Assert.True(GameWorld.RunUntil(() => Money(menu) == "3100"));
			// Resign opens the confirmation and sends nothing yet.
			sign.Resign();
			SignConfirm confirm = sign.mConfirm.GetComponent<SignConfirm>();
			Assert.True(GameWorld.RunUntil(() => confirm.mLblResignTitle.text.Contains("5")));
			Assert.DoesNotContain("_slg_reSign", world.ServerLog.ToString());
			Engine.Step(3);   // its open effect
			// Confirming sends the re-sign, and the coins drop to 15.
			confirm.OnResignOK();
			Assert.True(GameWorld.RunUntil(() => menu.m_MCoin.m_NumLab.text == "15"));
		}
	}

	[Fact]
	public void SignIn_ReSignWithTooFewCoinsGoesToTheTopUp()
	{
		// Re-signing costs 50 coins, more than the owner's 20.
		using (GameWorld world = Village("dailyLoginBillboard", Reply("\"can_resign\":1,\"resign_consume\":50,\"reward_list\":{},\"reward\":{}")))
		{
			Engine.PlaceOnLoad("Scene_Sign", typeof(NvSignDlg), "SignUI/SignDlg");
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			Enter();
			Tap("MainMenuSceneView/m_btnFunctionGroup9");
			NvSignDlg sign = null;
			Assert.True(GameWorld.RunUntil(() => (sign = Find<NvSignDlg>("SignUI/SignDlg")) != null && sign.isOpened()));
			// With too few coins, the re-sign goes to the top-up panel without a request.
			sign.Resign();
			Assert.True(GameWorld.RunUntil(() => Find<AndroidNCoinNotEnoughController>("ChargeUI_Root/m_NCoinNotEnoughCtrl") != null
				&& Find<AndroidNCoinNotEnoughController>("ChargeUI_Root/m_NCoinNotEnoughCtrl").m_GORoot.activeSelf));
			Assert.DoesNotContain("_slg_reSign", world.ServerLog.ToString());
		}
	}

	[Fact]
	public void Help_ListsTheTopicsPagesFromItsCommandAndFetchesTheirPictures()
	{
		using (GameWorld world = Village())
		{
			// base_url points at the server's help folder. Topic 620010 has the pages 630001 and
			// 630002.
			world.Reply("getGuideList", Reply("\"base_url\":\"" + world.Server.Url + "/help/\",\"list\":{\"620010\":{\"detail\":[630001,630002]}},"
				+ "\"dict\":{\"630001\":{\"description\":\"Shake once a day\"},\"630002\":{\"description\":\"Water a friend\"}}"));
			// Both pages' pictures are written to the data directory's help folder, as files named
			// by page id.
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(world.DataDir, "help"));
			foreach (string page in new[] { "630001", "630002" }) System.IO.File.WriteAllBytes(System.IO.Path.Combine(world.DataDir, "help", page + ".png"), new byte[] { 137, 80 });
			Engine.PlaceOnLoad("Scene - HelpUI", typeof(UIHelpManager), "HelpUI");
			// The help screen's MoneyTree button.
			Engine.PlaceOnLoad("Scene - HelpUI", typeof(UIHelpItem), "HelpButtons/MoneyTree");
			Enter();
			GameWorld.Manager<HelpSystem>().Open();
			// The guide list reaches the help manager before a topic is chosen.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("_slg_getGuideList") && Find<UIHelpManager>("HelpUI").HelpInfo != null));
			// OnClickButton takes the button's object to pick the topic.
			GameObject.Find("HelpUI").SendMessage("OnClickButton", GameObject.Find("HelpButtons/MoneyTree"));
			UIHelpContent[] pages = GameObject.Find("HelpUI/ContentList").GetComponentsInChildren<UIHelpContent>();
			// The pages follow the guide's detail order.
			Assert.Equal(new[] { "Shake once a day", "Water a friend" }, pages.Select(c => c.ItemLabel.text).ToArray());
			// the pictures, from the player's cache or the guide's base address
			Assert.True(GameWorld.RunUntil(() => pages.All(c => c.ItemSprite.mainTexture != CommonUITexture.TransparentTex)));
		}
	}

	[Fact]
	public void Help_ATopicOfOnePageAfterOneOfTwo_ShowsOnlyItsOwnPage()
	{
		using (GameWorld world = Village())
		{
			// Two topics. The second has a single page, 630003.
			world.Reply("getGuideList", Reply("\"base_url\":\"" + world.Server.Url + "/help/\",\"list\":{\"620010\":{\"detail\":[630001,630002]},\"620011\":{\"detail\":[630003]}},"
				+ "\"dict\":{\"630001\":{\"description\":\"Shake once a day\"},\"630002\":{\"description\":\"Water a friend\"},\"630003\":{\"description\":\"Finish a quest\"}}"));
			Engine.PlaceOnLoad("Scene - HelpUI", typeof(UIHelpManager), "HelpUI");
			foreach (string topic in new[] { "MoneyTree", "Task" }) Engine.PlaceOnLoad("Scene - HelpUI", typeof(UIHelpItem), "HelpButtons/" + topic);
			Enter();
			GameWorld.Manager<HelpSystem>().Open();
			Assert.True(GameWorld.RunUntil(() => Find<UIHelpManager>("HelpUI") != null && Find<UIHelpManager>("HelpUI").HelpInfo != null));
			GameObject.Find("HelpUI").SendMessage("OnClickButton", GameObject.Find("HelpButtons/MoneyTree"));
			Engine.Step();
			// The earlier topic's two pages are cleared when the next topic fills the list.
			GameObject.Find("HelpUI").SendMessage("OnClickButton", GameObject.Find("HelpButtons/Task"));
			Engine.Step();
			// Only the Task topic's page remains.
			Assert.Equal(new[] { "Finish a quest" }, GameObject.Find("HelpUI/ContentList").GetComponentsInChildren<UIHelpContent>().Select(c => c.ItemLabel.text).ToArray());
		}
	}

	[Fact]
	public void Help_ATopicTheGuideHasNoPagesFor_LeavesTheScreenFreeToTap()
	{
		using (GameWorld world = Village())
		{
			// Only topic 620010 has pages, and the Friend button's topic has none.
			world.Reply("getGuideList", Reply("\"base_url\":\"" + world.Server.Url + "/help/\",\"list\":{\"620010\":{\"detail\":[630001]}},"
				+ "\"dict\":{\"630001\":{\"description\":\"Shake once a day\"}}"));
			Engine.PlaceOnLoad("Scene - HelpUI", typeof(UIHelpManager), "HelpUI");
			Engine.PlaceOnLoad("Scene - HelpUI", typeof(UIHelpItem), "HelpButtons/Friend");
			Enter();
			GameWorld.Manager<HelpSystem>().Open();
			Assert.True(GameWorld.RunUntil(() => Find<UIHelpManager>("HelpUI") != null && Find<UIHelpManager>("HelpUI").HelpInfo != null));
			GameObject.Find("HelpUI").SendMessage("OnClickButton", GameObject.Find("HelpButtons/Friend"));
			Engine.Step();
			// Choosing it leaves no request in progress, and the baffle that blocks taps stays
			// hidden.
			Assert.False(GameWorld.Manager<NvCommonUIManager>().m_IsRequestingPlatform);
			Assert.False(Engine.FindByPath("Singlton/NvCommonUIManager/SystemUICamera/Baffle").activeSelf);
		}
	}

	[Fact]
	public void MoneyTree_OpensFromItsBuildingListsFriendsAndShakesTheTree()
	{
		// Adds the money tree, 600011, at slot 2, ahead of the house.
		string list = Buildings.Replace("{\"bldg_id\":600001", "{\"bldg_id\":600011,\"location\":2,\"bldg_lv\":1,\"max_num\":1},{\"bldg_id\":600001");
		string detail = Reply("\"building\":{\"bldg_id\":600011,\"location\":2,\"bldg_lv\":1,\"reward_id\":0},\"cond\":{\"no_data\":1}");
		// Two free shakes, two waterings left, and one friend who can be watered.
		string tree = Reply("\"free_shake_num\":2,\"watered_num\":3,\"remained_water_num\":2,\"mcoin\":10,\"friend_list\":[{\"player_id\":3001,"
			+ "\"nickname\":\"Ame\",\"lv\":15,\"school\":2,\"can_water\":1}]");
		using (GameWorld world = Village("getBldgList", list, "getBldgDetail", detail, "initMoneytree", tree,
			"shakeMoneytree", Reply("\"reward\":{\"gold\":500,\"drop_id\":762001,\"owner\":" + Owner.Replace("3000", "3500") + "}"),
			"waterMoneytree", Reply("\"reward\":{\"gold\":200}")))
		{
			foreach (string button in new[] { "mBtnHelp", "mBtnHelpBack" })   // a friend's frame holds its buttons in a group
				Engine.PlaceOnLoad("Scene_MoneyTree", typeof(NvUIButton), "MoneyTreeUI/mFriendFramePerfab/Buttons/" + button);
			Engine.PlaceOnLoad("Scene_MoneyTree", typeof(MoneyTreeFriendFrame), "MoneyTreeUI/mFriendFramePerfab");
			Engine.PlaceOnLoad("Scene_MoneyTree", typeof(NvMoneyTreeSceneView), "MoneyTreeUI");   // after the frame it clones
			Engine.PlaceOnLoad("Scene_MoneyTree", typeof(Camera), "MoneyTreeRoot/MoneyTreeCamera");
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			NvMainMenuSceneUIView menu = Enter();
			// The new building must be in slot 2, with its billboard, before it can be tapped.
			Assert.True(GameWorld.RunUntil(() => Slot(2).buildingId == 600011 && Slot(2).billboardPrepared));
			Slot(2).SendMessage("onInteract");
			NvUIConstructionDialog dlg = null;
			Assert.True(GameWorld.RunUntil(() => (dlg = Dialog("ConstructionUI") as NvUIConstructionDialog) != null && dlg.Status == NvUIConstructionDialog.CD_STAT.STAT_CONS));
			// The dialog's enter button opens the money tree scene.
			dlg.SendMessage(dlg.m_EnterBtn.GetComponent<UIButtonMessage>().functionName);
			NvMoneyTreeSceneView view = null;
			Assert.True(GameWorld.RunUntil(() => (view = Find<NvMoneyTreeSceneView>("MoneyTreeUI")) != null && view.mLblRemainHelpTimes.text != string.Empty));
			// The free-shake label ends with the reply's 2.
			Assert.EndsWith("2", view.mLblFreeShakeTimes.text);
			Transform friends = GameObject.Find("MoneyTreeUI/mFriendsTab").transform;
			// One frame per friend, cloned from the frame prefab.
			Assert.True(GameWorld.RunUntil(() => friends.childCount == 1));
			Assert.Equal("Ame", friends.GetChild(0).GetComponent<MoneyTreeFriendFrame>().mLblName.text);

			// The next shake is refused.
			world.Reply("shakeMoneytree", "{\"success\":0,\"err\":{\"code\":1,\"message\":{\"title\":\"\",\"message\":\"Busy\"}}}");
			view.mBtnFreeShake.SendMessage("OnClick");   // the server turns a shake down: the next one may go
			NvMessageBox box = null;
			Assert.True(GameWorld.RunUntil(() => (box = UnityEngine.Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null && box.isOpened));
			box.SendMessage("OnOkClicked");
			// After the refusal, the button is free again.
			Engine.Step(30);
			world.Reply("shakeMoneytree", Reply("\"reward\":{\"gold\":500,\"drop_id\":762001,\"owner\":" + Owner.Replace("3000", "3500") + "}"));
			view.mBtnFreeShake.SendMessage("OnClick");
			// The shake's owner raises the gold to 3500, and the free shakes drop to 1.
			Assert.True(GameWorld.RunUntil(() => Money(menu) == "3500"));
			Assert.EndsWith("1", view.mLblFreeShakeTimes.text);
			// A free shake goes out with type = 0.
			Assert.Contains("type = 0", world.ServerLog.ToString());

			MoneyTreeFriendFrame ame = friends.GetChild(0).GetComponent<MoneyTreeFriendFrame>();
			ame.mBtnHelp.SendMessage("OnClick");
			// Watering hides the friend's help button, and the request names the friend.
			Assert.True(GameWorld.RunUntil(() => !ame.mBtnHelp.visible));
			Assert.Contains("tgt_player_id = 3001", world.ServerLog.ToString());
			// After one watering, the remaining-help label holds 1 of the reply's 2.
			Assert.Contains("1", view.mLblRemainHelpTimes.text);
		}
	}

	[Fact]
	public void Maps_TheWorldMapNamesItsOpenRegionsAndTheChosenOneOpensItsAreaMap()
	{
		// Region 610101 has status 2 and its resources.
		string region = Reply("\"owner\":" + Owner + ",\"region_map\":{\"610101\":{\"dungeon_id\":610101,\"pos\":0,\"energy_cost\":5}},"
			+ "\"player_dungeon\":{\"610101\":{\"dungeon_id\":610101,\"status\":2}},\"dict\":{\"610101\":{\"name\":\"Gate\"}},"
			+ "\"resource\":{\"610101\":{\"0\":{\"res_filename\":\"gate\"},\"1\":{\"res_filename\":\"Wood1\"}}}");
		// The world map lists region 610800, Swirl, with its description.
		using (GameWorld world = Village("worldMap", Reply("\"region_ids\":[610800],\"dict\":{\"610800\":{\"name\":\"Swirl\",\"description\":\"Whirlpool\"}}"),
			"getBattleScene", Reply("\"scene\":{\"res_filename\":\"Wood1\"}"), "regionMap", region))
		{
			Engine.PlaceOnLoad("Scene_NGUI_Map", typeof(NvMapSceneView), "WorldMapRoot/MapView");
			Engine.PlaceOnLoad("Scene_NGUI_Map", typeof(NvMapSceneController), "MapSceneController");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(PatrolModel), "AreaRoot");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(NvAreaController), "AreaRoot");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(PatrolController), "AreaRoot/mPatrolPanel");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(PatrolSelect), "AreaRoot/mPatrolPanel/mContent1");
			Enter();
			NvPlayerManager.getInstance().SetCurrentArea("Swirl");   // as the house's "Swirl" facility chooses it
			// Button 0 opens the map.
			Tap("MainMenuSceneView/m_btnFunctionGroup0");
			NvMapSceneModel map = null;
			// Swirl, the chosen area, has status 0.
			Assert.True(GameWorld.RunUntil(() => (map = Find<NvMapSceneModel>("MapSceneController/mModel")) != null && map.GetMapInfo("Swirl").Status == 0));
			Assert.Equal("Whirlpool", map.GetMapInfo("Swirl").Description);
			Assert.Equal(1, map.GetMapInfo("Wood").Status);   // not open yet

			// Asking for the battle scene leads on to the region map request.
			map.requestBattleScene();
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("_slg_regionMap")));
			// The region map request names the chosen region.
			Assert.Contains("region_id = 610800", world.ServerLog.ToString());
			// The area map builds its first icon column.
			Assert.True(GameWorld.RunUntil(() => GameObject.Find("AreaRoot/mGroup/IconColumn0") != null));
		}
	}
}
