// Equipment, ninjutsu, forge, compound and training screens, placed as their scenes hold them (the Player's
// add/set/place lines) against the server stand-in with the replies each test writes.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a GameWorld that answers named server commands with the JSON the test
/// registers. It places a screen's components with Program.Command lines and drives it with
/// SendMessage the way the UI would. It then checks both the screen's fields and the request text
/// recorded in world.ServerLog.
/// </summary>
public class EquipCraftTests
{
	/// <summary>
	/// The "owner" member is spliced into replies. Tests derive variants with string Replace: gold
	/// 5000 becomes 4950 after a 50-gold strengthen, 4900 after a 100-gold enchant, or 40 to fail
	/// the gold check. equip_slot 5 gives five bag slots, so bag index 5 is the first locked one.
	/// </summary>
	const string Owner = "\"owner\":{\"user_id\":7,\"player_id\":2014,\"lv\":30,\"gold\":5000,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1,\"equip_slot\":5,\"craft_slot\":5}";
	/// <summary>
	/// "%s" here is a plain marker, not a format string. Callers replace it with extra members
	/// (equip, craft, mp) or with "" for none. It follows "training":{}, so any inserted text must
	/// begin with a comma.
	/// </summary>
	const string Chara = "{\"chara_id\":500001,\"reg_date\":100,\"chara_lv\":20,\"school\":1,\"rank\":2,\"position\":1,\"training\":{}%s}";
	/// <summary>
	/// equip_type 1 matches mEquipOnField0's mEquipType 1, so this is the item worn in the first
	/// field slot. Its cost 50 is the figure the strengthen tests expect in the gold message and in
	/// the 5000→4950 drop.
	/// </summary>
	const string Kunai = "{\"equip_id\":100001,\"reg_date\":201,\"equip_type\":1,\"equip_lv\":3,\"rank\":2,\"cost\":50,\"sell_price\":30}";
	/// <summary>
	/// equip_type 2 fits only mEquipOnField1. The sell test expects sell_price 20 as the sell
	/// dialog's mItemPrice.
	/// </summary>
	const string Vest = "{\"equip_id\":100101,\"reg_date\":202,\"equip_type\":2,\"equip_lv\":1,\"rank\":1,\"cost\":40,\"sell_price\":20}";
	/// <summary>
	/// Bag list items are clones whose names end in their index, so Bag + "0/Slot" is the
	/// NvEquipSlot of the first bag entry.
	/// </summary>
	const string Bag = "EquipCraft/m_EquipView/listPage/mStoreListItemPrefab(Clone)";

	// Scene_Equipment: the tab with its animation, the equipment view's prefab values and parts.
	static readonly string[] EquipScene =
	{
		"set EquipCraft/m_EquipView NvEquipmentUISceneView mCharaheadPrefabName UI Prefabs/Prefabs/CharaHead",
		"set EquipCraft/m_EquipView NvEquipmentUISceneView mEquipSellDlgPrefabName UI Prefabs/Prefabs/EquipSellDlg",
		"set EquipCraft/m_EquipView/mAvatarShow NvAvatarShow mAvatarConverPrefabName UI Prefabs/Prefabs/CardProtrait/CardConver",
		"add NvEquipDeployingSlot EquipCraft/m_EquipView/Field/mEquipOnField0",
		"set EquipCraft/m_EquipView/Field/mEquipOnField0 NvEquipDeployingSlot mEquipType 1",
		"add NvEquipDeployingSlot EquipCraft/m_EquipView/Field/mEquipOnField1",
		"set EquipCraft/m_EquipView/Field/mEquipOnField1 NvEquipDeployingSlot mEquipType 2",
		"add NvUIStoreListItemBase EquipCraft/m_EquipView/mStoreListItemPrefab",
		"add NvEquipSlot EquipCraft/m_EquipView/mStoreListItemPrefab/Slot",
		"set EquipCraft/m_EquipView/mEquipmentStrengthenDialogPrefab NvEquipmentStrengthenDialog mImgCurLv 2",
		"set EquipCraft/m_EquipView/mEquipmentStrengthenDialogPrefab NvEquipmentStrengthenDialog mImgNewLv 2",
		"set EquipCraft/m_EquipView/mEquipmentStrengthenDialogPrefab NvEquipmentStrengthenDialog mImgMaxLv 3",
		"add NvEquipmentStrengthenDialog EquipCraft/m_EquipView/mEquipmentStrengthenDialogPrefab",
		"set Singlton/NvCommonUIManager/SystemUICamera/EquipSellDlg NvEquipCraftSellDialog mRankStar 3",
		"place AutoDestroyAfterAnim EnchantAni EnchantScene",
		"place ChargeSceneController ChargeUI_Root ChargeScene",
		"set EquipCraft/m_EnchantUIview NvEnchantUISceneView mScrollSlotNumber 9",
		"set EquipCraft/m_EnchantUIview NvEnchantUISceneView mMaterialDisplayGroup 3",
		"set EquipCraft/m_EnchantUIview NvEnchantUISceneView mEquipBaseDisplayGroup 1",
		"set EquipCraft/m_EnchantUIview NvEnchantUISceneView mScrollDisplayGroup 1",
		"set EquipCraft/m_EnchantUIview NvEnchantUISceneView mMaterialAniImg 3",
		"set EquipCraft/m_EnchantUIview/mMaterialDisplayGroup0/mMaterialItem NvUIMaterialItem index 0",
		"add NvScrollItem EquipCraft/m_EnchantUIview/mScrollBagSlotPrefab",
		"set EquipCraft/m_EnchantUIview/mEquipSmithDialogPrefab NvEquipSmithDialog mItemBaseInfo 3",
		"set EquipCraft/m_EnchantUIview/mEquipSmithDialogPrefab NvEquipSmithDialog mAttrShowList 8",
		"add NvEquipSmithDialog EquipCraft/m_EnchantUIview/mEquipSmithDialogPrefab",
		"place AutoDestroyAfterAnim ForgeAni ForgeScene",
		"place PatrolModel AreaRoot Scene_UI_Area",
		"place NvAreaController AreaRoot Scene_UI_Area",
		"place PatrolController AreaRoot/mPatrolPanel Scene_UI_Area",
		"place PatrolSelect AreaRoot/mPatrolPanel/mContent1 Scene_UI_Area",
		"add Animation EquipCraft",
		"add NvAnimListenStop EquipCraft",
		"add NvEquipCraftUITab2 EquipCraft",
	};

	/// <summary>
	/// chara_slot 1 puts it on mCraftOnField0, whose mCharaSlot is 1. Its mp_cost 10 fits under the
	/// character's mp of 50.
	/// </summary>
	const string Fireball = "{\"craft_id\":300010,\"reg_date\":301,\"chara_slot\":1,\"craft_lv\":2,\"mp_cost\":10,\"cost\":30,\"sell_price\":15}";
	/// <summary>
	/// Has no chara_slot, so it starts in the craft bag under key "302", its reg_date. Its cost 20
	/// explains the 5000→4980 gold after its strengthen.
	/// </summary>
	const string WaterWall = "{\"craft_id\":300020,\"reg_date\":302,\"craft_lv\":1,\"mp_cost\":20,\"cost\":20,\"sell_price\":10}";
	const string Jutsu = "Ninjutsu/m_NinjutsuView";

	// Scene_Ninjutsu: the ninjutsu dialog with its animation, the ninjutsu view's prefab values and parts.
	static readonly string[] NinjutsuScene =
	{
		"set Ninjutsu/m_NinjutsuView NvNinjutsuUISceneView m_CharaHeadPrefabName UI Prefabs/Prefabs/CharaHead",
		"set Ninjutsu/m_NinjutsuView/mAvatarShow NvAvatarShow mAvatarConverPrefabName UI Prefabs/Prefabs/CardProtrait/CardConver",
		"add NvCraftDeployingSlot Ninjutsu/m_NinjutsuView/Field/mCraftOnField0",
		"set Ninjutsu/m_NinjutsuView/Field/mCraftOnField0 NvCraftDeployingSlot mCharaSlot 1",
		"add NvCraftDeployingSlot Ninjutsu/m_NinjutsuView/Field/mCraftOnField1",
		"set Ninjutsu/m_NinjutsuView/Field/mCraftOnField1 NvCraftDeployingSlot mCharaSlot 2",
		"add NvCraftDeployingSlot Ninjutsu/m_NinjutsuView/Field/mCraftOnField2",
		"set Ninjutsu/m_NinjutsuView/Field/mCraftOnField2 NvCraftDeployingSlot mCharaSlot 3",
		"add NvUIStoreListItemBase Ninjutsu/m_NinjutsuView/mStoreListItemPrefab",
		"add NvCraftSlot Ninjutsu/m_NinjutsuView/mStoreListItemPrefab/Slot",
		"set Ninjutsu/m_NinjutsuView/mNinjutsuStrengthDlgPrefab NvNinjutsuStrengthenDialog mImgCurLv 2",
		"set Ninjutsu/m_NinjutsuView/mNinjutsuStrengthDlgPrefab NvNinjutsuStrengthenDialog mImgNewLv 2",
		"set Ninjutsu/m_NinjutsuView/mNinjutsuStrengthDlgPrefab NvNinjutsuStrengthenDialog mImgMaxLv 3",
		"set Ninjutsu/m_NinjutsuView/mNinjutsuStrengthDlgPrefab NvNinjutsuStrengthenDialog mRankStar 3",
		"add NvNinjutsuStrengthenDialog Ninjutsu/m_NinjutsuView/mNinjutsuStrengthDlgPrefab",
		"set Ninjutsu/m_NinjutsuView/mCraftSellDlgPrefab NvEquipCraftSellDialog mRankStar 3",
		"add NvEquipCraftSellDialog Ninjutsu/m_NinjutsuView/mCraftSellDlgPrefab",
		"place AutoDestroyAfterAnim EnchantAni EnchantScene",
		"set Ninjutsu/m_CompoundUIview NvCompoundUISceneView mScrollSlotNumber 9",
		"set Ninjutsu/m_CompoundUIview NvCompoundUISceneView mMaterialDisplayGroup 3",
		"set Ninjutsu/m_CompoundUIview NvCompoundUISceneView mCraftBaseDisplayGroup 1",
		"set Ninjutsu/m_CompoundUIview NvCompoundUISceneView mScrollDisplayGroup 1",
		"set Ninjutsu/m_CompoundUIview NvCompoundUISceneView mMaterAniBase 3",
		"set Ninjutsu/m_CompoundUIview NvCompoundUISceneView mRankStar 3",
		"set Ninjutsu/m_CompoundUIview/mMaterAniBase0 NvMaterialAniBase mRankStar 3",
		"set Ninjutsu/m_CompoundUIview/mMaterialDisplayGroup0/mMaterialItem NvUIMaterialItem index 0",
		"add NvScrollItem Ninjutsu/m_CompoundUIview/mScrollBagSlotPrefab",
		"set Ninjutsu/m_CompoundUIview/mCraftCompoundDlgPrefab NvCraftCompoundDialog mRankStar 3",
		"set Ninjutsu/m_CompoundUIview/mCraftCompoundDlgPrefab NvCraftCompoundDialog mItemBaseInfo 5",
		"add NvCraftCompoundDialog Ninjutsu/m_CompoundUIview/mCraftCompoundDlgPrefab",
		"place AutoDestroyAfterAnim MergeAni MergeScene",
		"place PatrolModel AreaRoot Scene_UI_Area",
		"place NvAreaController AreaRoot Scene_UI_Area",
		"place PatrolController AreaRoot/mPatrolPanel Scene_UI_Area",
		"place PatrolSelect AreaRoot/mPatrolPanel/mContent1 Scene_UI_Area",
		"add Animation Ninjutsu",
		"add NvAnimListenStop Ninjutsu",
		"add NvNinjutsuUISceneDialog Ninjutsu",
	};

	/// <summary>
	/// Uses the default owner; the tests that need other gold or slot counts call OwnedWorld or
	/// EquipWorld directly.
	/// </summary>
	static GameWorld World(params string[] replies) { return OwnedWorld(Owner, replies); }

	/// <summary>
	/// Builds the world and logs player 2014 in, with the replies every screen here asks for. The
	/// order matters: the three default replies must exist before the status command is posted, and
	/// the status must have come back before LogIn.
	/// </summary>
	static GameWorld OwnedWorld(string owner, params string[] replies)
	{
		// Replies come as alternating command names and JSON bodies, in the order each caller
		// lists them.
		GameWorld world = new GameWorld(replies);
		// The default scroll and material lists are empty. The forge and compound tests call Reply
		// again for these commands before placing their scene, to give their own lists.
		world.Reply("getUserStatus", "{\"success\":1," + owner + "}");
		world.Reply("getScrollList", "{\"success\":1,\"slist\":[]}");
		world.Reply("getMaterialList", "{\"success\":1,\"mlist\":[],\"ilist\":[],\"tlist\":[]}");
		// the title's desktop path: the player's status, then the login
		NvPlayerManager.getInstance().current_player_id = "2014";
		NvPlayerManager.getInstance().CreateDefaultPlayer("2014");
		bool status = false;
		// The error callback is left empty, so a failed status reply shows up only as the RunUntil
		// below timing out.
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => status = true, (id, err, user) => { });
		// RunUntil pumps frames until the success callback has set status; a false result fails
		// the test here rather than at login.
		Assert.True(GameWorld.RunUntil(() => status));
		NvPlayer player = GameWorld.LogIn(2014);
		NvTutorialManager.getInstance().mPlayerLevel = player.level;   // as the title's CreateTutorial sets it: no tutorial
		// A default CostConst is enough for these screens. The forming tests set real values
		// instead because their gold sums use them.
		player.CostSettings = new CostConst();   // as the village's building list gives it
		// The caller owns the world and disposes it with using.
		return world;
	}

	static void Place(string[] lines)
	{
		// Each line must be accepted by Program.Command, in the array's order. A rejected line
		// fails at once, so no test runs on a half-placed scene.
		foreach (string line in lines) Assert.True(Program.Command(line));
	}

	/// <summary>
	/// Unity's GetComponent gives null when the object lacks T, so a wrong path or type surfaces as
	/// a null dereference in the caller.
	/// </summary>
	static T Part<T>(string path) where T : Component { return Engine.FindByPath(path).GetComponent<T>(); }

	/// <summary>
	/// arg defaults to null, which SendMessage passes to handlers that take no parameter.
	/// </summary>
	static void Send(string path, string method, object arg = null) { Engine.FindByPath(path).SendMessage(method, arg); }

	/// <summary>
	/// Mirrors the NGUI order: the source is dragged first, then the target gets OnDrop with the
	/// dragged GameObject, which its drop test inspects. No OnPress(false) follows, unlike the
	/// forming tests' Drag.
	/// </summary>
	static void Drag(string from, string to)
	{
		Send(from, "OnDrag", Vector2.zero);
		Send(to, "OnDrop", Engine.FindByPath(from));
	}

	// a dialog the screen made from its prefab (not the prefab the screen holds)
	static T Shown<T>() where T : Component
	{
		// Screens keep their dialog prefabs under their own views, while the dialogs they show are
		// rooted under "Singlton". Matching on the root name picks the live dialog. Null means
		// none is shown yet, which the RunUntil callers keep polling on.
		foreach (T c in Object.FindObjectsOfType(typeof(T))) if (c.transform.root.name == "Singlton") return c;
		return null;
	}

	static bool Asked(GameWorld world, string text, int times = 1)
	{
		// Splitting on n occurrences yields n + 1 pieces, so Length > times means the text was
		// logged at least `times` times. For example, times 2 for " type = 1" needs a second cost
		// query after the first.
		return GameWorld.RunUntil(() => world.ServerLog.ToString().Split(text).Length > times, 400);
	}

	/// <summary>
	/// owner can be swapped for a poorer player, as the gold-check test does.
	/// </summary>
	static GameWorld EquipWorld(string owner = Owner)
	{
		// The character wears the Kunai under slot key "1", and the Vest lies in the bag under its
		// reg_date "202". Each item's res_filename ("kunai", "vest") is what the slot icons'
		// spriteName is checked against.
		GameWorld world = OwnedWorld(owner, "getCharaList", "{\"success\":1,\"chara_list\":[" + Chara.Replace("%s", ",\"equip\":{\"1\":" + Kunai + "}")
			+ "],\"pet_list\":[],\"craft_list\":{},\"equip_list\":{\"202\":" + Vest + "},\"dict\":{\"100001\":{\"name\":\"Kunai\"},\"100101\":{\"name\":\"Vest\"}},"
			+ "\"resource\":{\"100001\":{\"0\":{\"res_filename\":\"kunai\"}},\"100101\":{\"0\":{\"res_filename\":\"vest\"}}}}");
		// The scene is placed only after the replies exist, since its views request the lists as
		// soon as they start.
		Place(EquipScene);
		// Waits up to 1000 frames for the bag's first entry to be filled. That shows the chara
		// list reply has reached the view.
		Assert.True(GameWorld.RunUntil(() => Part<NvEquipmentUISceneView>("EquipCraft/m_EquipView").newEquipInBag[0].mData != null, 1000));
		return world;
	}

	[Fact]
	public void Equipment_ShowsBagPutsOnTakesOffStrengthensAndSells()
	{
		using (GameWorld world = EquipWorld())
		{
			// The worn item's icon comes from its resource entry's res_filename.
			Assert.Equal("kunai", Part<NvEquipDeployingSlot>("EquipCraft/m_EquipView/Field/mEquipOnField0").ImgItemIcon.spriteName);
			// Only the Vest is unworn, so it is the bag's first entry.
			Assert.Equal(100101, Part<NvEquipSlot>(Bag + "0/Slot").mData.equip_id);

			// Each reply is registered before the action that asks for it, so the request is
			// answered when it arrives.
			world.Reply("equipPutOn", "{\"success\":1,\"equip\":" + Vest + "}");
			// Field slot 1 takes equip_type 2, so the Vest passes its drop test.
			Drag(Bag + "0/Slot", "EquipCraft/m_EquipView/Field/mEquipOnField1");
			Assert.True(Asked(world, "equip_id = 100101"));
			Assert.True(GameWorld.RunUntil(() => Part<NvEquipDeployingSlot>("EquipCraft/m_EquipView/Field/mEquipOnField1").mData != null));
			// Putting the Vest on empties the bag entry it came from.
			Assert.Null(Part<NvEquipSlot>(Bag + "0/Slot").mData);
			world.Reply("equipTakeOff", "{\"success\":1,\"equip\":" + Vest + "}");
			Drag("EquipCraft/m_EquipView/Field/mEquipOnField1", Bag + "0/Slot");
			Assert.True(Asked(world, "request _slg_equipTakeOff"));
			// The Vest is back in the bag and field slot 1 is empty again.
			Assert.True(GameWorld.RunUntil(() => Part<NvEquipSlot>(Bag + "0/Slot").mData != null && Part<NvEquipDeployingSlot>("EquipCraft/m_EquipView/Field/mEquipOnField1").mData == null));

			// The reply is the Kunai at level 4 with cost 60. The Replace on "}" puts the owner,
			// with gold 4950 (5000 minus the cost 50), inside the equip object before its only
			// closing brace.
			world.Reply("equipStrengthen", "{\"success\":1,\"rate\":1,\"chara\":{\"chara_id\":500001},\"equip\":" + Kunai.Replace("\"equip_lv\":3", "\"equip_lv\":4").Replace("\"cost\":50", "\"cost\":60").Replace("}", "," + Owner.Replace("\"gold\":5000", "\"gold\":4950") + "}") + "}");
			// The field slot is clicked first so that OnEnchant works on the Kunai.
			Send("EquipCraft/m_EquipView/Field/mEquipOnField0", "OnClick");
			Send("EquipCraft/m_EquipView", "OnEnchant");
			// Opening the strengthen asks with type = 1 before the dialog appears; confirming
			// sends type = 0.
			Assert.True(Asked(world, " type = 1"));
			NvEquipmentStrengthenDialog strengthen = null;
			Assert.True(GameWorld.RunUntil(() => (strengthen = Shown<NvEquipmentStrengthenDialog>()) != null && strengthen.isOpened));
			// The new-level digit is the current level 3 plus one.
			Assert.Equal("4", strengthen.mImgNewLv[0].spriteName);
			strengthen.mBtnOk.SendMessage("OnClick");
			Assert.True(Asked(world, " type = 0"));
			// Money is taken from the owner in the reply.
			Assert.True(GameWorld.RunUntil(() => NvPlayerManager.getInstance().CurrentPlayer.money == 4950));
			// after the forge animation the dialog asks the next level's cost
			Assert.True(GameWorld.RunUntil(() => Part<NvEquipDeployingSlot>("EquipCraft/m_EquipView/Field/mEquipOnField0").mData.equip_lv == 4
				&& strengthen.mLblCoinName.text.EndsWith("60"), 400));
			// Closing the dialog here leaves the view free for the sell step.
			strengthen.mBtnCancel.SendMessage("OnClick");

			world.Reply("sell", "{\"success\":1}");
			// The Vest is back in bag entry 0 after the take-off above.
			Send(Bag + "0/Slot", "OnClick");
			Send("EquipCraft/m_EquipView", "OnSell");
			NvEquipCraftSellDialog sell = null;
			Assert.True(GameWorld.RunUntil(() => (sell = Shown<NvEquipCraftSellDialog>()) != null));
			// 20 is the Vest's sell_price.
			Assert.Equal(20, sell.mItemPrice);
			sell.mBtnOk.SendMessage("OnClick");
			Assert.True(Asked(world, "item_id = 100101"));
			// The sold Vest leaves the bag.
			Assert.True(GameWorld.RunUntil(() => Part<NvEquipSlot>(Bag + "0/Slot").mData == null));
		}
	}

	[Fact]
	public void Equipment_OpenedFromTheMenuBehindAMessage_IsLeftForTheNextScene()
	{
		// Level 9 is below the shop's level, so its button only raises a message. The character
		// wears nothing.
		using (VillageTests.Village("getUserStatus", "{\"success\":1," + Owner.Replace("\"lv\":30", "\"lv\":9") + "}", "getCharaList", "{\"success\":1,\"chara_list\":[" + Chara.Replace("%s", "") + "]}",
			"getScrollList", "{\"success\":1,\"slist\":[]}", "getMaterialList", "{\"success\":1,\"mlist\":[]}"))
		{
			// Scene_Equipment as the README places it
			Place(new[] { "set EquipCraft/m_EquipView NvEquipmentUISceneView mCharaheadPrefabName UI Prefabs/Prefabs/CharaHead",
				"set EquipCraft/m_EquipView/mAvatarShow NvAvatarShow mAvatarConverPrefabName UI Prefabs/Prefabs/CardProtrait/CardConver",
				"set EquipCraft/m_EnchantUIview NvEnchantUISceneView mEquipBaseDisplayGroup 1", "set EquipCraft/m_EnchantUIview NvEnchantUISceneView mScrollDisplayGroup 1",
				"place Animation EquipCraft Scene_Equipment", "place NvAnimListenStop EquipCraft Scene_Equipment", "place NvEquipCraftUITab2 EquipCraft Scene_Equipment" });
			// Enters the village with the screen's parts already placed.
			VillageTests.Enter();
			VillageTests.Tap("MainMenuSceneView/m_btnFunctionGroup11");   // the shop is closed below level 11: a message
			Engine.Step(6);
			VillageTests.Tap("MainMenuSceneView/m_btnFunctionGroup2");   // the Player's tap reaches the equipment button behind it
			// The avatar turning visible shows the equipment view opened though a message box was
			// up.
			Assert.True(GameWorld.RunUntil(() => Part<NvAvatarShow>("EquipCraft/m_EquipView/mAvatarShow").m_Avatarvis));
			// The message came from the shop tap; the helper reads it and closes it with OK.
			Assert.Equal("等级不足，商店尚未开放", MessageBox());
			VillageTests.Tap("MainMenuSceneView/m_btnFunctionGroup8");   // the friends, another scene
			// Another menu button still loads a different scene, so the equipment screen does not
			// keep the menu.
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "FriendsScene"));
		}
	}

	[Fact]
	public void Ninjutsu_ArrangesStrengthensAndSells()
	{
		// The character has 50 mp and wears Fireball in slot "1"; Water Wall lies in the bag.
		using (GameWorld world = World("getCharaList", "{\"success\":1,\"chara_list\":[" + Chara.Replace("%s", ",\"mp\":50,\"craft\":{\"1\":" + Fireball + "}")
			+ "],\"pet_list\":[],\"equip_list\":{},\"craft_list\":{\"302\":" + WaterWall + "},\"dict\":{\"300010\":{\"name\":\"Fireball\"},\"300020\":{\"name\":\"Water Wall\"}},"
			+ "\"resource\":{\"300010\":{\"0\":{\"res_filename\":\"fireball\"}},\"300020\":{\"0\":{\"res_filename\":\"waterwall\"}}}}"))
		{
			Place(NinjutsuScene);
			// Field names end in 0..2 and hold character slots 1..3, so field + "1" is slot 2.
			string bag0 = Jutsu + "/listPage/mStoreListItemPrefab(Clone)0/Slot", field = Jutsu + "/Field/mCraftOnField";
			// Waits for both the bag entry and the worn Fireball (craft_id above 0) before
			// dragging.
			Assert.True(GameWorld.RunUntil(() => Part<NvNinjutsuUISceneView>(Jutsu).newCraftInBag[0].mData != null && Part<NvCraftDeployingSlot>(field + "0").mData.craft_id > 0, 1000));
			Assert.Equal("fireball", Part<NvCraftDeployingSlot>(field + "0").ImgItemIcon.spriteName);

			// The reply hands back Water Wall with chara_slot 2 added before its closing brace,
			// the slot it was dropped on.
			world.Reply("craftPutOn", "{\"success\":1,\"craft\":" + WaterWall.Replace("}", ",\"chara_slot\":2}") + "}");
			Drag(bag0, field + "1");
			Assert.True(Asked(world, "slot = 2"));
			// Registered ahead of the next drag, which moves Water Wall from slot 2 to the empty
			// slot 3.
			world.Reply("craftChangeSlot", "{\"success\":1,\"craft\":" + WaterWall.Replace("}", ",\"chara_slot\":3}") + "}");
			// The drag below needs Water Wall already shown on field 1.
			Assert.True(GameWorld.RunUntil(() => Part<NvCraftDeployingSlot>(field + "1").mData.craft_id > 0));
			Drag(field + "1", field + "2");
			Assert.True(Asked(world, "slot = 3"));
			// Fireball on slot 1 dropped on Water Wall in slot 3 swaps them. The reply names both:
			// the moved craft now in slot 1 and the target (t_craft) Fireball now in slot 3.
			world.Reply("craftExchange", "{\"success\":1,\"craft\":" + WaterWall.Replace("}", ",\"chara_slot\":1}") + ",\"t_craft\":" + Fireball.Replace("\"chara_slot\":1", "\"chara_slot\":3") + "}");
			Assert.True(GameWorld.RunUntil(() => Part<NvCraftDeployingSlot>(field + "2").mData.craft_id > 0));
			// Dropping on an occupied field asks for an exchange naming the target's craft id.
			Drag(field + "0", field + "2");
			Assert.True(Asked(world, "t_craft_id = 300010"));
			// After the swap field 0 holds Water Wall.
			Assert.True(GameWorld.RunUntil(() => Part<NvCraftDeployingSlot>(field + "0").mData.craft_id == 300020));

			// Water Wall comes back at level 2 on slot 1. The owner's gold of 4980 is 5000 less
			// its cost 20.
			world.Reply("craftStrengthen", "{\"success\":1,\"rate\":1,\"craft\":" + WaterWall.Replace("\"craft_lv\":1", "\"craft_lv\":2,\"chara_slot\":1").Replace("}", "," + Owner.Replace("\"gold\":5000", "\"gold\":4980") + "}") + "}");
			// Field 0 now holds Water Wall, so that is what gets strengthened.
			Send(field + "0", "OnClick");
			Send(Jutsu, "OnEnchant");
			NvNinjutsuStrengthenDialog strengthen = null;
			Assert.True(GameWorld.RunUntil(() => (strengthen = Shown<NvNinjutsuStrengthenDialog>()) != null && strengthen.isOpened));
			strengthen.mBtnOk.SendMessage("OnClick");
			Assert.True(Asked(world, " type = 0"));
			Assert.True(GameWorld.RunUntil(() => NvPlayerManager.getInstance().CurrentPlayer.money == 4980 && Part<NvCraftDeployingSlot>(field + "0").mData.craft_lv == 2));
			Assert.True(Asked(world, " type = 1", 2));   // after the forge animation: the next level's cost
			// The view must be unlocked again before the dialog can be cancelled.
			Assert.True(GameWorld.RunUntil(() => strengthen.isOpened && !Part<NvNinjutsuUISceneView>(Jutsu).IsLock()));
			strengthen.mBtnCancel.SendMessage("OnClick");

			world.Reply("sell", "{\"success\":1}");
			// The earlier click on field 0 still selects Water Wall, so the sell request names
			// 300020.
			Send(Jutsu, "OnSell");
			Shown<NvEquipCraftSellDialog>().mBtnOk.SendMessage("OnClick");
			Assert.True(Asked(world, "item_id = 300020"));
			// The sold craft leaves the field.
			Assert.True(GameWorld.RunUntil(() => Part<NvCraftDeployingSlot>(field + "0").mData == null));
		}
	}

	[Fact]
	public void Forge_ShowsMaterialsEnchantsSellsAndGoesToTheMaterialsDungeon()
	{
		// scroll_type 0 makes an equipment (target 100201). It needs 2 of material 200101 from
		// dungeon 610101 and costs 100 gold.
		string scrolls = "{\"success\":1,\"slist\":[{\"scroll_id\":201001,\"scroll_type\":0,\"target_id\":100201,\"m1_id\":200101,\"m1_amount\":2,"
			+ "\"m1_dungeon\":610101,\"cost\":100,\"amount\":3,\"price\":60,\"reg_date\":401}],\"dict\":{\"201001\":{\"name\":\"Blade Scroll\"},"
			+ "\"100201\":{\"name\":\"Blade\"},\"200101\":{\"name\":\"Iron Ore\"}},\"resource\":{\"100201\":{\"0\":{\"res_filename\":\"blade\"}},\"200101\":{\"0\":{\"res_filename\":\"ore\"}}}}";
		// The character wears nothing; only the forge's lists matter here.
		using (GameWorld world = World("getCharaList", "{\"success\":1,\"chara_list\":[" + Chara.Replace("%s", "") + "]}"))
		{
			world.Reply("getScrollList", scrolls);
			// Three of the ore are owned against the two needed.
			world.Reply("getMaterialList", "{\"success\":1,\"mlist\":[{\"material_id\":200101,\"material_type\":1,\"amount\":3}]}");
			Place(EquipScene);
			NvEnchantUISceneView forge = Part<NvEnchantUISceneView>("EquipCraft/m_EnchantUIview");
			GameWorld.RunUntil(() => false, 70);   // the tabs take no tap in their first two seconds
			// Switches the equipment tabs to the forge view.
			Send("EquipCraft", "OnEnchantOk");
			// Reads as owned/needed: 3 of material 200101 against m1_amount 2.
			Assert.True(GameWorld.RunUntil(() => forge.mMaterialDisplayGroup[0].mMaterialItem.mMaterialNum.text == "3/2"));
			// The scroll's cost of 100 is shown as the gold needed.
			Assert.Equal("100", forge.mEquipBaseDisplayGroup[0].mGoldNumber.text);
			// The third button is the enchant, enabled because the materials suffice.
			Assert.True(forge.m_btnFunctionGroup[2].enable);

			// The made blade has str 30. Gold falls from 5000 to 4900 by the scroll's cost.
			world.Reply("useScroll", "{\"success\":1,\"target_item\":{\"equip_id\":100201,\"equip_lv\":1,\"str\":30," + Owner.Replace("\"gold\":5000", "\"gold\":4900") + "}}");
			forge.m_btnFunctionGroup[2].SendMessage("OnClick");
			Assert.True(Asked(world, "scroll_id = 201001"));
			NvEquipSmithDialog smith = null;
			// The smith dialog's second attribute line shows the made item's str.
			Assert.True(GameWorld.RunUntil(() => (smith = Shown<NvEquipSmithDialog>()) != null && smith.mAttrShowList[1].m_Valuelb.text == "30", 400));
			Assert.Equal("blade", smith.mItemIcon.spriteName);
			// 3 owned less 2 used leaves 1 of 2. The colour markup around the count is stripped
			// before comparing.
			Assert.Equal("1/2", forge.mMaterialDisplayGroup[0].mMaterialItem.mMaterialNum.text.Replace("[ff0000]", "").Replace("[-]", ""));
			smith.mBtnOk.SendMessage("OnClick");

			world.Reply("sell", "{\"success\":1}");
			// The first button sells the selected scroll through an item sell dialog.
			forge.m_btnFunctionGroup[0].SendMessage("OnClick");
			Shown<NvItemSellDlg>().mBtnOk.SendMessage("OnClick");
			Assert.True(Asked(world, "item_id = 201001"));

			world.Reply("isDungeonAvail", "{\"success\":1,\"dungeon_avail\":1}");
			// Pressing the material item selects it for the dungeon button.
			Send("EquipCraft/m_EnchantUIview/mMaterialDisplayGroup0/mMaterialItem", "OnPress", true);
			// The second button goes to the selected material's dungeon, which must be reported
			// available first.
			forge.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(Asked(world, "dungeon_id = 610101"));
			Assert.True(Asked(world, "region_id = 610100"));   // the area map of the material's dungeon starts
		}
	}

	[Fact]
	public void Compound_MakesACraftFromAScrollSellsAScrollAndGoesToTheMaterialsDungeon()
	{
		// scroll_type 1 makes a craft (target 300030) from one ore and costs 80 gold. Its
		// description is what the compound dialog shows.
		string scrolls = "{\"success\":1,\"slist\":[{\"scroll_id\":202001,\"scroll_type\":1,\"target_id\":300030,\"m1_id\":200101,\"m1_amount\":1,"
			+ "\"m1_dungeon\":610101,\"cost\":80,\"amount\":3,\"price\":40,\"reg_date\":402}],\"dict\":{\"202001\":{\"name\":\"Thunder Scroll\"},"
			+ "\"300030\":{\"name\":\"Thunder\",\"description\":\"A bolt\"},\"200101\":{\"name\":\"Iron Ore\"}},"
			+ "\"resource\":{\"300030\":{\"0\":{\"res_filename\":\"thunder\"}},\"200101\":{\"0\":{\"res_filename\":\"ore\"}}}}";
		using (GameWorld world = World("getCharaList", "{\"success\":1,\"chara_list\":[" + Chara.Replace("%s", "") + "]}"))
		{
			world.Reply("getScrollList", scrolls);
			world.Reply("getMaterialList", "{\"success\":1,\"mlist\":[{\"material_id\":200101,\"material_type\":1,\"amount\":3}]}");
			Place(NinjutsuScene);
			NvCompoundUISceneView compound = Part<NvCompoundUISceneView>("Ninjutsu/m_CompoundUIview");
			GameWorld.RunUntil(() => false, 70);   // the tabs take no tap in their first two seconds
			// Switches the ninjutsu tabs to the compound view.
			Send("Ninjutsu", "OnCompoundOk");
			// 3 owned against m1_amount 1.
			Assert.True(GameWorld.RunUntil(() => compound.mMaterialDisplayGroup[0].mMaterialItem.mMaterialNum.text == "3/1"));
			// The craft to be made shows its resource image before any compound.
			Assert.Equal("thunder", compound.mCraftImg.spriteName);

			// Gold falls from 5000 to 4920 by the scroll's cost of 80.
			world.Reply("useScroll", "{\"success\":1,\"target_item\":{\"craft_id\":300030,\"req_lv\":8," + Owner.Replace("\"gold\":5000", "\"gold\":4920") + "}}");
			compound.m_btnFunctionGroup[2].SendMessage("OnClick");
			Assert.True(Asked(world, "scroll_id = 202001"));
			NvCraftCompoundDialog made = null;
			// mItemBaseInfo has five labels in the scene, and the fifth shows the description.
			Assert.True(GameWorld.RunUntil(() => (made = Shown<NvCraftCompoundDialog>()) != null && made.mItemBaseInfo[4].text == "A bolt", 400));
			Assert.Equal("thunder", made.mItemIcon.spriteName);
			// Money is taken from the reply's owner.
			Assert.Equal(4920, NvPlayerManager.getInstance().CurrentPlayer.money);
			made.mBtnOk.SendMessage("OnClick");

			world.Reply("sell", "{\"success\":1}");
			// The first button sells the scroll, as on the forge.
			compound.m_btnFunctionGroup[0].SendMessage("OnClick");
			Shown<NvItemSellDlg>().mBtnOk.SendMessage("OnClick");
			Assert.True(Asked(world, "item_id = 202001"));

			world.Reply("isDungeonAvail", "{\"success\":1,\"dungeon_avail\":1}");
			Send("Ninjutsu/m_CompoundUIview/mMaterialDisplayGroup0/mMaterialItem", "OnPress", true);
			// The second button takes the selected material to its dungeon's area.
			compound.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(Asked(world, "region_id = 610100"));   // the material's dungeon on the area map
		}
	}

	// Scene_Train: the training controller with its model and view, the seals' buttons (the third one's background
	// under "Seal_2", whose number the screen reads back) and the auto rank-up effect's scene.
	static readonly string[] TrainScene =
	{
		"set Train/m_TrainDlg NvUITrainDlg m_SealUILiList 5",
		"add SealUIItem Train/m_TrainDlg/m_SealUILiList2",
		"add UISprite Train/m_TrainDlg/m_SealUILiList2/Seal_2/m_BackGroudSprite",
		"place AutoDestroyAfterAnim TrainingComp TrainingComp2",
		"add NvTrainModel,NvTrainView,NvTrainController Train",
	};

	// A rank's five seals (regions 619x01..619x05), the first `finished` of them won, `opened` of them opened.
	static string Seals(int rank, int finished, int opened)
	{
		// Each builder collects entries with a leading comma, and the comma is cut with
		// Substring(1) below. map always has five entries; done and log may stay empty.
		string map = "", done = "", log = "", dict = "";
		for (int i = 0; i < 5; i++)
		{
			// Rank 0 gives seals 619001..619005, rank 1 gives 619101..619105.
			string id = (619001 + rank * 100 + i).ToString();
			// pos counts from 1, and each seal has its own item id 200301 + i.
			map += ",\"" + id + "\":{\"pos\":" + (i + 1) + ",\"item_id\":" + (200301 + i) + ",\"max_battle\":3}";
			dict += ",\"" + id + "\":{\"name\":\"Seal " + (i + 1) + "\",\"description\":\"Rule|Defeat the guard\"}";
			// Only opened seals get a status: 1 for the first `finished`, 0 for the rest. Seals(0,
			// 2, 3) gives 619001 and 619002 status 1, 619003 status 0, and no entry for the last
			// two.
			if (i < opened) done += ",\"" + id + "\":{\"status\":" + (i < finished ? 1 : 0) + "}";
			// The battle log gives 3 for a won seal and 1 for one opened but not won.
			if (i < opened) log += ",\"" + id + "\":" + (i < finished ? 3 : 1);
		}
		// The empty-string checks keep Seals(1, 0, 0), with nothing opened, from cutting a missing
		// comma. The resource keyed by the rank's first seal names "Forest", which the seal
		// battle's scene name is built from.
		return "{\"success\":1,\"cur_require_lv\":10,\"can_auto_rankup\":1,\"auto_rankup_num\":2,\"auto_rankup_cost\":500,\"region_map\":{" + map.Substring(1)
			+ "},\"player_dungeon\":{" + (done == "" ? "" : done.Substring(1)) + "},\"battle_log\":{" + (log == "" ? "" : log.Substring(1))
			+ "},\"dict\":{\"200301\":{\"name\":\"Pill\"}" + dict + "},\"resource\":{\"200301\":{\"0\":{\"res_filename\":\"pill\"}},\""
			+ (619001 + rank * 100) + "\":{\"0\":{\"res_filename\":\"Forest\"}}}}";
	}

	[Fact]
	public void Training_ShowsSealsAutoRanksUpRanksUpAndBeginsASealBattle()
	{
		// Rank 0 with two of five seals won and three opened.
		using (GameWorld world = World("initDungeonRankup", Seals(0, 2, 3)))
		{
			Place(TrainScene);
			NvUITrainDlg train = Part<NvUITrainDlg>("Train/m_TrainDlg");
			// The first seal is selected when the list arrives.
			Assert.True(GameWorld.RunUntil(() => train.m_SealPanel.m_SealNameLab.text == "[000000]Seal 1"));
			// Checks the icon sprite of the third seal's list item.
			Assert.Equal("fig_2", train.m_SealUILiList[2].m_IconSprite.spriteName);
			Assert.False(train.m_RankUpBtn.gameObject.activeSelf);   // two of five seals won: the auto rank-up only
			Assert.True(train.m_AutoRankBtn.gameObject.activeSelf);
			// The handler gets the background sprite under "Seal_2", whose number selects the
			// third seal.
			train.SendMessage("OnSeal", Engine.FindByPath("Train/m_TrainDlg/m_SealUILiList2/Seal_2/m_BackGroudSprite"));
			Assert.Equal("[000000]Seal 3", train.m_SealPanel.m_SealNameLab.text);

			world.Reply("autoRankupBattle", "{\"success\":1,\"item_id\":200301,\"num\":2,\"dict\":{\"200301\":{\"name\":\"Pill\"}}}");
			// Registered before the auto rank-up, so the list requested after it shows all five
			// seals won.
			world.Reply("initDungeonRankup", Seals(0, 5, 5));
			train.SendMessage("OnChooseAutoRank");
			// The cost label shows auto_rankup_cost.
			Assert.Equal("500", Part<NvUITrainAutoShowDlg>("Train/m_TrainAutoDlg").m_CostLbl.text);
			Engine.FindByPath("Train/m_TrainAutoDlg").SendMessage("OnAutoShowOk");
			Assert.True(Asked(world, "request _slg_autoRankupBattle"));
			NvItemUseMessage reward = null;
			// The reward message shows the reply's num of 2.
			Assert.True(GameWorld.RunUntil(() => (reward = Shown<NvItemUseMessage>()) != null && reward.mItemNumber.text == "+2"));
			Assert.True(GameWorld.RunUntil(() => train.m_RankUpBtn.spriteName == "up"));   // the refreshed list: all five won

			// The rank-up reply is the next rank's list with no seal opened.
			world.Reply("heroRankUp", Seals(1, 0, 0));
			train.SendMessage("OnRankUp");
			// The player's rank rises from the reply, and the new rank's name sprite is shown.
			Assert.True(GameWorld.RunUntil(() => NvPlayerManager.getInstance().CurrentPlayer.rank == 1 && train.m_NewRankNameSprite.spriteName == "shang"));

			// Starts the selected seal, now 619101, the first of rank 1.
			train.SendMessage("OnBeginSeal");
			// The scene name is "BattleScene - " plus the seal's resource name.
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "BattleScene - Forest"));
			NvBattleManager battle = GameWorld.Manager<NvBattleManager>();
			Assert.Equal(BattleMode.TrainBattle, battle.GetBattleType());
			// The battle keeps the seal it was started from.
			Assert.Equal(619101, battle.GetTrainDungeonId());
		}
	}

	// the text of the message box the screen opened, which is then closed with its OK
	static string MessageBox()
	{
		// Waits for a box to exist and for the UI manager to report it open.
		NvMessageBox box = null;
		GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null && GameWorld.Manager<NvCommonUIManager>().IsMessageBoxOpen);
		// No box within the wait returns null, which fails an Assert.Equal on the text.
		if (box == null) return null;
		string text = box.m_LblText.text;
		// The box is closed with OK, and the wait below lets a second box be found by the next
		// call, as the strengthen test needs.
		box.SendMessage("OnOkClicked");
		GameWorld.RunUntil(() => !GameWorld.Manager<NvCommonUIManager>().IsMessageBoxOpen);
		return text;
	}

	[Fact]
	public void Slots_TakeOnlyWhatTheCharacterMayWear()
	{
		// A bare world with no replies: only the slots' drop tests run.
		using (new GameWorld())
		{
			GameWorld.LogIn(2014);
			// Both slots are placed directly, without any screen.
			NvEquipDeployingSlot field = Engine.PlaceInScene(typeof(NvEquipDeployingSlot), "Field") as NvEquipDeployingSlot;
			NvEquipSlot bag = Engine.PlaceInScene(typeof(NvEquipSlot), "Bag") as NvEquipSlot;
			field.mEquipType = 2; field.mCharaLv = 20; field.mCharaSchool = 1;
			bag.SlotAvailable = true;
			// Every requirement equals the character's values, so the first drop passes; a req_lv
			// equal to the level is accepted.
			bag.mData = new NvPlayerData.NvEquipAttrData { equip_type = 2, req_lv = 20, req_school = 1 };
			Assert.True(field.DropTest(bag));
			// Each following step changes one condition and resets the one before, so each refusal
			// has a single cause.
			bag.mData.equip_type = 1;
			Assert.False(field.DropTest(bag));   // a weapon in the armour's slot
			bag.mData.equip_type = 2; bag.mData.req_lv = 21;
			Assert.False(field.DropTest(bag));   // above the character's level
			bag.mData.req_lv = 0; bag.mData.req_school = 2;
			Assert.False(field.DropTest(bag));   // another school's
			// req_school 0 is reset first, so only the locked bag slot refuses this drop.
			bag.mData.req_school = 0; bag.SlotAvailable = false;
			Assert.False(field.DropTest(bag));   // from a locked bag slot

			NvCraftDeployingSlot craftField = Engine.PlaceInScene(typeof(NvCraftDeployingSlot), "CraftField") as NvCraftDeployingSlot;
			NvCraftSlot craftBag = Engine.PlaceInScene(typeof(NvCraftSlot), "CraftBag") as NvCraftSlot;
			// An empty field with 15 mp: a craft costing exactly 15 fits, 16 does not.
			craftField.mData = null; craftField.mCharaLv = 20; craftField.mCharaMP = 15;
			craftBag.SlotAvailable = true;
			craftBag.mData = new NvPlayerData.NvCraftAttrData { mp_cost = 15 };
			Assert.True(craftField.DropTest(craftBag));
			craftBag.mData.mp_cost = 16;
			Assert.False(craftField.DropTest(craftBag));
			// Only the mp refusal raises a message box.
			Assert.Equal("查克拉不足", MessageBox());
		}
	}

	[Fact]
	public void Strengthen_WithTooLittleGoldOrRefused_TellsThePlayer()
	{
		// 40 gold is under the Kunai's strengthen cost of 50.
		using (GameWorld world = EquipWorld(Owner.Replace("\"gold\":5000", "\"gold\":40")))
		{
			Send("EquipCraft/m_EquipView/Field/mEquipOnField0", "OnClick");
			Send("EquipCraft/m_EquipView", "OnEnchant");
			// The message ends with the Kunai's cost of 50.
			Assert.Equal("金币不足，需要金币:50", MessageBox());
			// The local gold check stops the request from being sent.
			Assert.DoesNotContain("_slg_equipStrengthen", world.ServerLog.ToString());

			// Enough money now passes the local check, so the request reaches the server, which
			// refuses it.
			NvPlayerManager.getInstance().CurrentPlayer.money = 5000;
			world.Reply("equipStrengthen", "{\"success\":0,\"err\":{\"code\":720033,\"message\":{\"title\":\"T\",\"message\":\"No gold\"}}}");
			Send("EquipCraft/m_EquipView", "OnEnchant");
			// The refusal answers the type = 1 cost query, so the dialog never opens.
			Assert.True(Asked(world, " type = 1"));
			Assert.Equal("No gold", MessageBox());   // the server's refusal, then the screen's own word on it
			Assert.Equal("金币不足，需要金币:50", MessageBox());
			// The dialog made from the prefab exists but stays closed.
			Assert.False(Shown<NvEquipmentStrengthenDialog>().isOpened);
		}
	}

	[Fact]
	public void ExtendBag_ShowsThePriceAndIsRefusedWithoutCoins()
	{
		using (GameWorld world = EquipWorld())
		{
			// The price query's reply asks 20 mcoin.
			world.Reply("extendSlot", "{\"success\":1,\"mcoin\":20}");
			Send(Bag + "5/Slot", "OnClick");   // beyond the player's five slots
			// The price query carries d = 1; a confirmed purchase would carry d = 0, which the end
			// of the test checks was never sent.
			Assert.True(Asked(world, "  d = 1"));
			ExtendSlotController extend = null;
			Assert.True(GameWorld.RunUntil(() => (extend = Object.FindObjectOfType(typeof(ExtendSlotController)) as ExtendSlotController) != null
				&& extend.m_CostLbl.text == "[ff0000]20[-]/0"));
			extend.SendMessage("OnPressConfirmExtend");
			// The not-enough dialog is looked up right after the confirm. Its label is then waited
			// on.
			AndroidNCoinNotEnoughController notEnough = Object.FindObjectOfType(typeof(AndroidNCoinNotEnoughController)) as AndroidNCoinNotEnoughController;
			Assert.True(GameWorld.RunUntil(() => notEnough.m_HintLbl.text == "元宝不足"));
			Assert.DoesNotContain("  d = 0", world.ServerLog.ToString());
			// The slot count stays at the owner's 5.
			Assert.Equal(5, NvPlayerManager.getInstance().CurrentPlayer.equip_slot);
		}
	}

	[Fact]
	public void SealBattle_BelowTheLevelOrAlreadyWon_IsRefused()
	{
		// Two cases share one flow. Each pair is a required level and the message expected: 40 is
		// above the player's 30, while 10 passes the level check and reaches the check on a seal
		// already won.
		foreach (string[] seals in new[] { new[] { "40", "等级不足，无法修炼" }, new[] { "10", "该封印已经修炼完成" } })
			using (World("initDungeonRankup", Seals(0, 1, 2).Replace("\"cur_require_lv\":10", "\"cur_require_lv\":" + seals[0])))
			{
				// Each case gets a fresh world, disposed before the next.
				Place(TrainScene);
				NvUITrainDlg train = Part<NvUITrainDlg>("Train/m_TrainDlg");
				Assert.True(GameWorld.RunUntil(() => train.m_SealPanel.m_SealNameLab.text == "[000000]Seal 1"));
				train.SendMessage("OnBeginSeal");   // the first seal, won already; the player is at level 30
				Assert.Equal(seals[1], MessageBox());
				// False after 10 frames means the battle scene never loaded.
				Assert.False(GameWorld.RunUntil(() => Application.loadedLevelName == "BattleScene - Forest", 10));
			}
	}
}
