// Shop and items: the shop, the item bag and its fuse tab, the reward box, the "you got" pop-up, the charge scene's
// premium purchases and top-up, stamina items and the weibo share, each through its screen's scripts placed as
// their scenes place them, the user's taps sent as NGUI sends them, and replies the test writes.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test logs in player 1001, opens a screen and taps it. It then checks labels, player fields
/// and the request text kept in ServerLog.
/// </summary>
public class ShopAndItemTests
{
	/// <summary>
	/// The pay types check three balances: gold 300, mcoin 50 and maturity 20. equip_slot 40 is the
	/// value that extendSlot raises to 45 further down.
	/// </summary>
	const string Owner = "\"owner\":{\"user_id\":7,\"player_id\":1001,\"lv\":12,\"gold\":300,\"mcoin\":50,\"maturity\":20,"
		+ "\"equip_slot\":40,\"energy_pve\":10,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";
	/// <summary>
	/// The dict maps ids to names, and resource gives sprite file names, such as "charm" for
	/// 203601. It is internal so that other test classes can reuse it.
	/// </summary>
	internal const string Dict = "\"dict\":{\"203501\":{\"name\":\"Rice\",\"description\":\"Stamina\"},\"200302\":{\"name\":\"Medicine\"},"
		+ "\"200101\":{\"name\":\"Iron\"},\"200102\":{\"name\":\"Wood\"},\"202501\":{\"name\":\"Scroll\"},\"203601\":{\"name\":\"Charm\"}},"
		+ "\"resource\":{\"203501\":{\"0\":{\"res_filename\":\"rice\"}},\"203601\":{\"0\":{\"res_filename\":\"charm\"}},\"200101\":{\"0\":{\"res_filename\":\"iron\"}}}";
	/// <summary>
	/// The bag holds Iron 5 (price 40), Wood 1 and Rice 3. The sell, fuse and use tests count down
	/// from these amounts.
	/// </summary>
	const string Inventory = "{\"success\":1," + Owner + "," + Dict + ",\"mlist\":[{\"material_id\":200101,\"amount\":5,\"price\":40},"
		+ "{\"material_id\":200102,\"amount\":1}],\"ilist\":[{\"item_id\":203501,\"amount\":3,\"if_multi\":1}]}";
	/// <summary>
	/// Rice costs 20 with pay_type 1, which is coins. Medicine costs 100 with pay_type 2, which is
	/// gold.
	/// </summary>
	const string ShopList = "{\"success\":1," + Owner + "," + Dict + ",\"shop_message\":\"Welcome\",\"common_item_list\":["
		+ "{\"good_id\":203501,\"present_price\":20,\"pay_type\":1},{\"good_id\":200302,\"present_price\":100,\"pay_type\":2}]}";

	/// <summary>
	/// Resolves a hierarchy path such as "ShopCamera/ShopDlg/BuyPanel" to its object.
	/// </summary>
	static GameObject Find(string path) { return Engine.FindByPath(path); }
	static T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }
	static string Text(string path) { return Get<UILabel>(path).text; }
	internal static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	static string Log(GameWorld world) { return world.ServerLog.ToString(); }
	/// <summary>
	/// The default is the item-use pop-up. Other names, such as the fuse dialog prefab, are read as
	/// the same type.
	/// </summary>
	internal static NvItemUseMessage Popup(string name = "mItemUseMsgPrefab") { return Get<NvItemUseMessage>("Singlton/NvCommonUIManager/SystemUICamera/" + name); }
	/// <summary>
	/// Returns the first open box, or null. Loops wait for null after sending OK.
	/// </summary>
	static NvMessageBox Box() { return All<NvMessageBox>().FirstOrDefault(b => b.isOpened); }

	// The shop as its listener opens it; the charge scene comes with it (the shop hooks the top-up).
	static NvShopDlgNew OpenShop()
	{
		Engine.PlaceOnLoad("Scene_ShopNew", typeof(NvShopDlgNew), "ShopCamera/ShopDlg");
		Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
		// Placing the listener in the scene is what opens the shop. The wait is for the two goods
		// of ShopList.
		Engine.PlaceInScene(typeof(NvShopDlgListener), "NvShopDlgListener");
		Assert.True(GameWorld.RunUntil(() => All<NvShopItemFrame>().Length == 2));
		return All<NvShopDlgNew>()[0];
	}

	/// <summary>
	/// The quantity starts at 1 and each OnAddTenNum adds ten. So more = 0 buys one, and more = 1
	/// buys 1 + 10 = 11.
	/// </summary>
	static NvShopSubDlg Choose(int payType, int more)
	{
		All<NvShopItemFrame>().First(f => f.mData.pay_type == payType).m_BtnBuy.SendMessage("OnClick");
		NvShopSubDlg sub = Get<NvShopSubDlg>("ShopCamera/ShopDlg/m_TrSubPop/BuyPanel");
		for (int i = 0; i < more; i++) sub.SendMessage("OnAddTenNum");
		sub.m_BtnConfirm.SendMessage("OnClick");
		return sub;
	}

	[Fact]
	public void Shop_ListsATab_BuysTheQuantityChosen_ShowsItAndLowersTheMoney()
	{
		using (GameWorld world = new GameWorld("getShopItemList", ShopList, "shopBuy", "{\"success\":1,\"purchased_id\":200302," + Dict + "}"))
		{
			NvPlayer player = GameWorld.LogIn(1001);
			OpenShop();
			Assert.Equal("[000000]Welcome", Text("ShopCamera/ShopDlg/m_LabShopShowText"));
			// The second tab's reply lists only the medicine, so one frame with pay_type 2 is
			// left.
			world.Reply("getShopItemList", ShopList.Replace("{\"good_id\":203501,\"present_price\":20,\"pay_type\":1},", ""));
			Find("ShopCamera/ShopDlg/m_TypeListCreateHelper/m_TypeItemPerfab_2/m_Sprite").SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => All<NvShopItemFrame>().Length == 1 && All<NvShopItemFrame>()[0].mData.pay_type == 2));
			// type = 3 is the request sent for the second tab.
			Assert.Contains("type = 3", Log(world));
			NvShopSubDlg sub = Get<NvShopSubDlg>("ShopCamera/ShopDlg/m_TrSubPop/BuyPanel");
			All<NvShopItemFrame>()[0].m_BtnBuy.SendMessage("OnClick");
			// OnAddNum raises the quantity to 2, and 2 × 100 gold is 200 of the 300 held.
			sub.SendMessage("OnAddNum");
			Assert.Equal("200/300", sub.m_LabelTotalMoney.text);
			sub.m_BtnConfirm.SendMessage("OnClick");
			// 300 gold − 200 = 100.
			Assert.True(GameWorld.RunUntil(() => player.money == 100));
			// The quantity follows good_id on its own line. "\r" is removed so the check holds for
			// either line ending.
			Assert.Contains("good_id = 200302\n  amount = 2", Log(world).Replace("\r", ""));
			Assert.Equal("Medicine", Popup().mItemName.text);
			Assert.Equal("+2", Popup().mItemNumber.text);
		}
	}

	[Fact]
	public void Shop_TooFewCoinsOpensTheTopUp_TooLittleMoneyOrMaturitySaysSo_NothingIsBought()
	{
		// A third good, Iron at 30, is added with pay_type 3 (maturity).
		string list = ShopList.Replace("]}", ",{\"good_id\":200101,\"present_price\":30,\"pay_type\":3}]}");
		using (GameWorld world = new GameWorld("getShopItemList", list))
		{
			GameWorld.LogIn(1001);
			Engine.PlaceOnLoad("Scene_ShopNew", typeof(NvShopDlgNew), "ShopCamera/ShopDlg");
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			Engine.PlaceInScene(typeof(NvShopDlgListener), "NvShopDlgListener");
			Assert.True(GameWorld.RunUntil(() => All<NvShopItemFrame>().Length == 3));
			Choose(1, 1);   // 11 x 20 coins, 50 held
			// 11 × 20 = 220 coins against 50, so the top-up panel opens and shows the 50 held.
			AndroidNCoinNotEnoughController topUp = All<ChargeSceneController>()[0].m_NCoinNotEnoughCtrl;
			Assert.True(GameWorld.RunUntil(() => topUp.m_HintLbl.text != ""));
			Assert.Equal("50", topUp.m_CoinLbl.text);
			NvLocalizationManager text = GameWorld.Manager<NvLocalizationManager>();
			foreach (int payType in new[] { 2, 3 })
			{
				// For gold, 11 × 100 = 1100 against 300. For maturity, 11 × 30 = 330 against 20.
				// Each shortfall gives its own localized message.
				Choose(payType, 1);
				Assert.True(GameWorld.RunUntil(() => Box() != null));
				Assert.Equal(text.GetValue(payType == 2 ? "MoneyNoEnough" : "MaturityNoEnough"), Box().m_LblText.text);
				Box().SendMessage("OnOkClicked");
				// The result is not checked. The wait only lets the box close before the next
				// round.
				GameWorld.RunUntil(() => Box() == null);
			}
			// None of the three shortfalls sent a shopBuy request.
			Assert.DoesNotContain("_slg_shopBuy", Log(world));
		}
	}

	[Fact]
	public void Shop_AfterABuyItsLabelsShowWhatIsLeft()
	{
		using (GameWorld world = new GameWorld("getShopItemList", ShopList, "shopBuy", "{\"success\":1,\"purchased_id\":203501," + Dict + "}"))
		{
			NvPlayer player = GameWorld.LogIn(1001);
			NvShopDlgNew shop = OpenShop();
			// The coin label is the white colour prefix followed by the amount.
			Assert.Equal(NvGlobalFunc.TextColorWhite + "50", shop.m_McoinLab.text);
			Choose(1, 0);   // one rice for 20 coins
			// 50 coins − 20 for one rice = 30.
			Assert.True(GameWorld.RunUntil(() => player.mCoin == 30));
			Assert.Equal(NvGlobalFunc.TextColorWhite + "30", shop.m_McoinLab.text);
			// Gold stays at 300 because rice is paid in coins.
			Assert.Equal(NvGlobalFunc.TextColorWhite + "300", shop.m_GlodLab.text);
		}
	}

	// The item dialog as the main menu opens it: Scene_Item holds the dialog, its animation and the animation's listener.
	internal static NvUIItemDialog OpenItems()
	{
		// The animation, its stop listener and the dialog are all placed on ItemDlg, the way
		// Scene_Item carries them.
		foreach (System.Type script in new[] { typeof(Animation), typeof(NvAnimListenStop), typeof(NvUIItemDialog) })
			Engine.PlaceOnLoad("Scene_Item", script, "ItemDlg");
		GameWorld.Manager<SceneManager>().AddScene("Scene_Item", null, true);
		// At least two slots with item data means the material list reply has been laid out.
		Assert.True(GameWorld.RunUntil(() => All<NvScrollItem>().Count(s => s.itemData != null) >= 2));
		return All<NvUIItemDialog>()[0];
	}

	[Fact]
	public void ItemBag_ListsTheInventory_UsesOneOrAll_ShowsWhatTheyGave_AndSells()
	{
		using (GameWorld world = new GameWorld("getMaterialList", Inventory, "getReward", "{\"success\":1,\"reward\":{\"energy_pve\":30,\"gold\":5}}",
			"getMultiReward", "{\"success\":1,\"use_num\":2,\"reward\":{\"energy_pve\":60}}", "sell", "{\"success\":1}"))
		{
			GameWorld.LogIn(1001);
			NvItemUISceneView view = OpenItems().m_ItemUISceneView;
			NvScrollItem rice = All<NvScrollItem>().First(s => s.mItemId == 203501);
			// The slot's game object is passed the way the list reports a selection.
			view.SendMessage("OnListItemSelected", rice.gameObject);
			Assert.Equal("Rice [-]X3", view.mItemDisplayGroup.mItemName.text);
			// Function button 1 uses one rice, so 3 becomes 2. The pop-up lists only its non-empty
			// numbers, gold +5 and energy +30.
			view.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => rice.mItemNumber.text == "2"));
			Assert.Equal(new[] { "+5", "+30" }, Popup().GetComponentsInChildren<NvItemUseUnit>().Select(u => u.mNumber.text).Where(t => t != "").ToArray());
			// Button 2 uses all of them after a confirm box. The reply's use_num 2 gives +60, and
			// the request carries amount 2.
			view.m_btnFunctionGroup[2].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Box() != null));
			Box().SendMessage("OnOkClicked");
			Assert.True(GameWorld.RunUntil(() => Popup().mItemNumber.text == "+60"));
			Assert.Contains("item_id = 203501\n  amount = 2", Log(world).Replace("\r", ""));

			view.SendMessage("OnListItemSelected", All<NvScrollItem>().First(s => s.mItemId == 200101).gameObject);
			view.m_btnFunctionGroup[0].SendMessage("OnClick");
			NvItemSellDlg sell = Get<NvItemSellDlg>("Singlton/NvCommonUIManager/SystemUICamera/mItemSellDlgPrefab");
			// The sell dialog starts at 1, and plus makes it 2. Two iron at half of 40 each gives
			// 40.
			sell.mBtnPlus.SendMessage("OnClick");
			Assert.Equal("40", sell.mLblCoinNum.text);   // half the price each
			sell.mBtnOk.SendMessage("OnClick");
			// 5 iron − 2 sold = 3.
			Assert.True(GameWorld.RunUntil(() => view.mItemDisplayGroup.mItemName.text == "Iron [-]X3"));
			// The sell request carries reg_date 0, since Inventory gives iron no reg_date.
			Assert.Contains("item_id = 200101\n  reg_date = 0\n  amount = 2", Log(world).Replace("\r", ""));
		}
	}

	[Fact]
	public void ItemBag_AfterTheAppCameBackFromTheBackground_AUseShowsWhatItGave_AndTheNextUseGoesOut()
	{
		using (GameWorld world = new GameWorld("getMaterialList", Inventory, "getReward", "{\"success\":1,\"reward\":{\"energy_pve\":30,\"gold\":5}}"))
		{
			GameWorld.LogIn(1001);
			NvItemUISceneView view = OpenItems().m_ItemUISceneView;
			view.SendMessage("OnApplicationPause", true);   // the player went to another app and came back
			view.SendMessage("OnApplicationPause", false);
			NvScrollItem rice = All<NvScrollItem>().First(s => s.mItemId == 203501);
			view.SendMessage("OnListItemSelected", rice.gameObject);
			view.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => rice.mItemNumber.text == "2"));
			Assert.Equal(new[] { "+5", "+30" }, Popup().GetComponentsInChildren<NvItemUseUnit>().Select(u => u.mNumber.text).Where(t => t != "").ToArray());
			// The second use is only sent once the use button is enabled again after the first.
			// Rice then goes from 2 to 1.
			Assert.True(GameWorld.RunUntil(() => view.m_btnFunctionGroup[1].enable));
			view.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => rice.mItemNumber.text == "1"));
		}
	}

	[Fact]
	public void ItemBag_ATapOnASlotSelectsThatItem()
	{
		using (new GameWorld("getMaterialList", Inventory))
		{
			GameWorld.LogIn(1001);
			// The command sets the view's mItemBagSlotPrefab to that prefab path before the dialog
			// opens. Assert.True checks that the command was accepted.
			Assert.True(Program.Command("set ItemDlg/m_ItemUISceneView NvItemUISceneView mItemBagSlotPrefab UI Prefabs/Prefabs/ItemUI/ScrollItem"));
			NvItemUISceneView view = OpenItems().m_ItemUISceneView;
			Assert.True(GameWorld.RunUntil(() => view.mItemDisplayGroup.mItemName.text == "Iron [-]X5"));   // the first slot, as the list opens
			// Here OnClick goes to the slot itself, not to the view through OnListItemSelected.
			All<NvScrollItem>().First(s => s.mItemId == 203501).SendMessage("OnClick");
			Assert.Equal("Rice [-]X3", view.mItemDisplayGroup.mItemName.text);
		}
	}

	[Fact]
	public void ItemBag_BackFromTheFuseTab_ListsTheInventoryAgain()
	{
		using (new GameWorld("getMaterialList", Inventory, "getScrollList", "{\"success\":1," + Dict + ",\"slist\":[]}"))
		{
			GameWorld.LogIn(1001);
			NvUIItemDialog dlg = OpenItems();
			NvItemUISceneView view = dlg.m_ItemUISceneView;
			// The count before the fuse tab is kept, so the item tab can be checked against it
			// later.
			int listed = view.m_BagList.m_AllItemDict.Count;
			Engine.Step(60);   // the tabs take no tap for two seconds
			dlg.SendMessage("OnFuseOk");
			Engine.Step(70);
			// The fuse tab's reply has an empty slist, and the bag list is emptied.
			Assert.Equal(0, view.m_BagList.m_AllItemDict.Count);
			dlg.SendMessage("OnItemOk");
			// Back on the item tab, the same number of entries is listed again, rice among them.
			Assert.True(GameWorld.RunUntil(() => view.m_BagList.m_AllItemDict.Count == listed));
			Assert.Contains(view.m_BagList.m_AllItemDict.Values, a => a.GetComponent<NvScrollItem>().mItemId == 203501);
		}
	}

	[Fact]
	public void Fuse_ShowsTheScrollsMaterials_FusesAndShowsTheItem_SellsAScroll_AndGoesToAMaterialsDungeon()
	{
		// Scroll 202501 needs 2 iron (dungeon 610101) and 1 wood. The player holds 3 of it, it
		// sells for 60, and it fuses into the charm 203601.
		string scrolls = "{\"success\":1," + Dict + ",\"slist\":[{\"scroll_id\":202501,\"scroll_type\":2,\"target_id\":203601,"
			+ "\"m1_id\":200101,\"m1_amount\":2,\"m1_dungeon\":610101,\"m2_id\":200102,\"m2_amount\":1,\"amount\":3,\"price\":60,\"cost\":100}]}";
		using (GameWorld world = new GameWorld("getMaterialList", Inventory, "getScrollList", scrolls, "sell", "{\"success\":1}",
			"useScroll", "{\"success\":1,\"target_item\":{\"item_id\":203601," + Owner + "}}", "isDungeonAvail", "{\"success\":1,\"dungeon_avail\":1}"))
		{
			GameWorld.LogIn(1001);
			// The forge effect is placed so the fuse's effect scene has its script.
			Engine.PlaceOnLoad("ForgeScene", typeof(AutoDestroyAfterAnim), "ForgeEffect");
			NvUIItemDialog dlg = OpenItems();
			Engine.Step(60);   // the tabs take no tap for two seconds
			dlg.SendMessage("OnFuseOk");
			ItemFuseUISceneView fuse = dlg.m_FuseUISceneView;
			Assert.True(GameWorld.RunUntil(() => fuse.m_btnFunctionGroup[2].enable));
			// Each label reads held/needed: 5/2 iron and 1/1 wood.
			Assert.Equal(new[] { "5/2", "1/1" }, fuse.mMaterialDisplayGroup.Take(2).Select(m => m.mMaterialItem.mMaterialNum.text).ToArray());
			Assert.Equal("charm", fuse.mEquipImg.spriteName);
			fuse.m_btnFunctionGroup[2].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Popup("mFuseItemDialogPrefab").mItemName.text == "Charm"));
			Popup("mFuseItemDialogPrefab").mBtnOk.SendMessage("OnClick");
			NvScrollItem scroll = All<NvScrollItem>().First(s => s.mItemId == 202501);
			// The fuse used one scroll, so 3 becomes 2.
			Assert.Equal("2", scroll.mItemNumber.text);

			fuse.m_btnFunctionGroup[0].SendMessage("OnClick");
			// OK on the visible sell dialog sells one scroll, so 2 becomes 1, and the request
			// carries item_id 202501.
			All<NvItemSellDlg>().First(d => d.visible).mBtnOk.SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => scroll.mItemNumber.text == "1"));
			Assert.Contains("item_id = 202501", Log(world));

			// Pressing the first material selects the iron. Button 1 then asks isDungeonAvail,
			// which answers 1, and loads Scene_UI_Area with m1_dungeon 610101.
			fuse.mMaterialDisplayGroup[0].mMaterialItem.SendMessage("OnPress", true);
			fuse.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene_UI_Area"));
			Assert.Contains("dungeon_id = 610101", Log(world));
		}
	}

	static string Gifts()
	{
		// end_date is one day (86400 s) after now, so both gifts are current whenever the test
		// runs.
		long end = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400;
		// Gift 203304 is listed in gift_list. Gift 203305 has gift_type 1 and is the one fetched
		// with a typed code further down.
		return "{\"success\":1,\"fetched_gift\":[],\"gift_list\":[{\"gift_id\":203304}],\"gift_master\":{"
			+ "\"203304\":{\"gift_id\":203304,\"start_date\":1400000000,\"end_date\":" + end + "},"
			+ "\"203305\":{\"gift_id\":203305,\"gift_type\":1,\"start_date\":1400000000,\"end_date\":" + end + "}},"
			+ "\"dict\":{\"203304\":{\"name\":\"Recharge gift\"},\"203305\":{\"name\":\"Code gift\"}}}";
	}

	// The reward box as the main menu's gift button opens it.
	static NvRewardGetDlg OpenRewards()
	{
		Engine.PlaceOnLoad("Scene_RewardGet", typeof(NvRewardGetDlg), "RewardCamera/RewardDlg");
		// Resetting the listener opens the reward box. The wait is for exactly one opened dialog.
		GameWorld.Manager<NvRewardGetListener>().Reset();
		Assert.True(GameWorld.RunUntil(() => All<NvRewardGetDlg>().Length == 1 && All<NvRewardGetDlg>()[0].IsOpened));
		return All<NvRewardGetDlg>()[0];
	}

	/// <summary>
	/// One daily reward, drop 701001, registered at 1400000000.
	/// </summary>
	const string RewardList = "{\"success\":1,\"daily_reward_num\":1,\"event_reward\":[],\"daily_reward\":[{\"drop_id\":701001,"
		+ "\"reg_date\":1400000000,\"expire\":86400}],\"dict\":{\"701001\":{\"name\":\"Daily chest\"}}}";

	[Fact]
	public void Rewards_DailyAndGiftTaken_AndAGiftCodeRedeemed()
	{
		using (GameWorld world = new GameWorld("getRewardList", RewardList, "useReward", "{\"success\":1,\"reward\":{\"gold\":100}}",
			"getGiftList", Gifts(), "giftFetch", "{\"success\":1,\"gift\":{\"gift_id\":203304},\"item\":{\"item_id\":203304," + Owner + "}}",
			"fetchCodeGift", "{\"success\":1,\"item\":{\"item_id\":203501,\"amount\":2}," + Dict + "}"))
		{
			GameWorld.LogIn(1001);
			NvRewardGetDlg dlg = OpenRewards();
			RewardFrame daily = All<RewardFrame>().Single();
			Assert.Equal("Daily chest", daily.mRewardTitle.text);
			daily.mBtnGet.SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Popup().mItemNumber.text == "+100"));
			// useReward carries the drop_id and reg_date of the frame that was taken.
			Assert.Contains("drop_id = 701001\n  reg_date = 1400000000", Log(world).Replace("\r", ""));

			dlg.SendMessage("OnGiftClicked");
			Assert.True(GameWorld.RunUntil(() => All<RewardFrame>().Length == 3));
			Engine.Step();   // the frames see which gifts can be fetched now
			// With 203304 selected, the shared reward button sends giftFetch, and the pop-up names
			// the gift.
			All<RewardFrame>().First(f => f.mData.mRewardID == 203304).SendMessage("OnClick");
			dlg.SendMessage("OnGiftRewerdBtnClick");
			Assert.True(GameWorld.RunUntil(() => Popup().mItemName.text == "Recharge gift"));
			// With 203305 selected, the typed code AB12 goes out in fetchCodeGift. No gift_id
			// 203305 is sent at any point.
			All<RewardFrame>().First(f => f.mData.mRewardID == 203305).SendMessage("OnClick");
			dlg.mGiftCodeInput.SendMessage("OnInput", "AB12");
			dlg.SendMessage("OnGiftRewerdBtnClick");
			Assert.True(GameWorld.RunUntil(() => Popup().mItemName.text == "Rice"));
			Assert.Equal("+2", Popup().mItemNumber.text);
			Assert.Contains("code = AB12", Log(world));
			Assert.DoesNotContain("gift_id = 203305", Log(world));
		}
	}

	[Fact]
	public void Codes_BadlyTypedOrWrongCodeRefused_InviteCodeTaken_InviteGiftsListed()
	{
		string invite = "{\"success\":1,\"system_time\":1400000000,\"reward_info\":{\"reward_interval_gift\":{\"gift_id\":203410},"
			+ "\"been_invite_reward\":{\"gift_id\":203400},\"reward_hash\":{\"1\":{\"gift_id\":203401},\"3\":{\"gift_id\":203403}}},"
			+ "\"player_invite_info\":{\"invite_num\":2,\"invite_code\":\"KAGE01\"},\"share_info\":{\"android\":\"Join me\"},"
			+ "\"dict\":{\"203400\":{\"name\":\"Welcome\"},\"203401\":{\"name\":\"First\"},\"203403\":{\"name\":\"Third\"},\"203410\":{\"name\":\"Fifth\"}}}";
		using (GameWorld world = new GameWorld("getRewardList", RewardList, "getGiftList", Gifts(), "getInviteInfo", invite,
			"fetchCodeGift", "{\"success\":0,\"err\":{\"code\":720300,\"message\":{\"title\":\"\",\"message\":\"No such code\"}}}",
			"enterInviteCode", "{\"success\":1,\"invite_player_nickname\":\"Hanzo\"}"))
		{
			GameWorld.LogIn(1001);
			NvRewardGetDlg dlg = OpenRewards();
			dlg.SendMessage("OnGiftClicked");
			Assert.True(GameWorld.RunUntil(() => All<RewardFrame>().Length == 3));
			Engine.Step();   // the frames see which gifts can be fetched now
			All<RewardFrame>().First(f => f.mData.mRewardID == 203305).SendMessage("OnClick");
			// "ab-1" is refused on the device with the input-error notice and is never sent.
			// "ZZ99" is sent, and the server's "No such code" is shown.
			foreach (string code in new[] { "ab-1", "ZZ99" })
			{
				dlg.mGiftCodeInput.text = code;
				dlg.SendMessage("OnGiftRewerdBtnClick");
				Assert.True(GameWorld.RunUntil(() => Box() != null));
				string expected = code == "ab-1" ? GameWorld.Manager<NvLocalizationManager>().GetValue("GiftCodeInputErrorNotice") : "No such code";
				Assert.Equal(expected, Box().m_LblText.text);
				Box().SendMessage("OnOkClicked");
				GameWorld.RunUntil(() => Box() == null);
			}
			Assert.DoesNotContain("code = ab-1", Log(world));

			dlg.SendMessage("OnInviteFriendClicked");
			Assert.True(GameWorld.RunUntil(() => All<InviteGiftFrame>().Length == 3));
			// The two reward_hash keys show as +1 and +3, and the third frame shows "...".
			Assert.Equal(new[] { "+1", "+3", "..." }, All<InviteGiftFrame>().Select(f => f.mLblInviteNumber.text).ToArray());
			Assert.Equal("KAGE01", dlg.mInviteFriendInfo.mLblPlayerInviteCode.text);
			dlg.mInviteFriendInfo.mInpInviteCodeInput.text = "HANZO7";
			dlg.SendMessage("OnInviteCodeInputClicked");
			// The typed code goes out in enterInviteCode. The request label then names the inviter
			// from the reply, Hanzo.
			Assert.True(GameWorld.RunUntil(() => dlg.mInviteFriendInfo.mLblInviteRequest.text.Contains("Hanzo")));
			Assert.Contains("invite_code = HANZO7", Log(world));
		}
	}

	[Fact]
	public void YouGot_ListsSixAPageWithPaging_AndShowsACharacterWithItsSchoolAndRank()
	{
		// The reply has six numeric rewards and one material. At six per page, the first page is
		// full and the second holds only the iron +7.
		string many = "{\"success\":1,\"reward\":{\"gold\":1,\"mcoin\":2,\"exp\":3,\"maturity\":4,\"energy_pve\":5,\"energy_pvp\":6,"
			+ "\"material_list\":{\"200101\":{\"amount\":7}}}," + Dict + "}";
		using (GameWorld world = new GameWorld("getMaterialList", Inventory, "getReward", many))
		{
			GameWorld.LogIn(1001);
			NvItemUISceneView view = OpenItems().m_ItemUISceneView;
			view.SendMessage("OnListItemSelected", All<NvScrollItem>().First(s => s.mItemId == 203501).gameObject);
			view.m_btnFunctionGroup[1].SendMessage("OnClick");
			NvItemUseMessage got = Popup();
			System.Func<string[]> shown = () => got.GetComponentsInChildren<NvItemUseUnit>().Select(u => u.mNumber.text).Where(t => t != "").ToArray();
			Assert.True(GameWorld.RunUntil(() => shown().Length == 6));
			// On the first page only the up button is visible. The up button goes to the later
			// page and the down button comes back.
			Assert.True(got.mBtnMultiPageUp.visible);
			Assert.False(got.mBtnMultiPageDown.visible);
			got.mBtnMultiPageUp.SendMessage("OnClick");
			Assert.Equal(new[] { "+7" }, shown());
			Assert.Equal("Iron", got.GetComponentsInChildren<NvItemUseUnit>().First(u => u.mNumber.text == "+7").mName.text);
			got.mBtnMultiPageDown.SendMessage("OnClick");
			Assert.Equal(6, shown().Length);

			// The next use returns character 551203, so the pop-up switches to its character view.
			world.Reply("getReward", "{\"success\":1,\"reward\":{\"chara_list\":{\"551203\":{\"amount\":1}}},\"dict\":{\"551203\":{\"name\":\"Wolf\"}}}");
			Engine.Step(40);   // the use button takes a tap again a second later
			view.SendMessage("OnListItemSelected", All<NvScrollItem>().First(s => s.mItemId == 203501).gameObject);
			view.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => got.mCharaName.text.EndsWith("Wolf[-]")));
			NvLocalizationManager text = GameWorld.Manager<NvLocalizationManager>();
			// The expected label joins the localized school of 103 and the localized rank 1 with
			// two spaces.
			Assert.Equal(text.GetValue(Utility.School2LocKey(103)) + "  " + text.GetValue(Utility.MonsterRank2LocKey(1)), got.mCharaSchool_Rank.text);
		}
	}

	/// <summary>
	/// 50 coins, 40 energy and 3 PVP energy. Replace("40", "30") turns the energy into 30 for the
	/// item reply.
	/// </summary>
	const string EnergyOwner = "\"owner\":{\"player_id\":1001,\"lv\":12,\"mcoin\":50,\"energy_pve\":40,\"energy_pvp\":3}";

	static ChargeSceneController PlaceCharge()
	{
		Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
		ChargeSceneController charge = null;
		// Waits until the player manager holds the charge controller and that controller accepts
		// input.
		Assert.True(GameWorld.RunUntil(() => (charge = NvPlayerManager.getInstance().ChargeController) != null && charge.CanInput));
		return charge;
	}

	[Fact]
	public void StaminaItems_UseOneOrBuyEnergy_EnergyUpdatedAndTheOpenerRefreshed()
	{
		using (GameWorld world = new GameWorld("getMaterialList", Inventory, "getReward", "{\"success\":1,\"reward\":{\"energy_pve\":30},"
			+ "\"item\":{\"item_id\":203501," + EnergyOwner.Replace("40", "30") + "}}", "recoverEnergy", "{\"success\":1,\"energy\":50,\"mcoin\":20," + EnergyOwner + "}"))
		{
			NvPlayer player = GameWorld.LogIn(1001);
			PlaceCharge();
			Engine.PlaceOnLoad("NotifyEnerge", typeof(NvEnergeItemBuy), "EnergeItemDlg");
			int refreshed = 0;
			// Opens the normal-energy dialog with a refresh callback that only counts its calls.
			// The counter shows whether the opener was refreshed after each step.
			NvEnergyItemBuyControler.Inst.Open(NvEnergeItemBuy.EnergyType.NOMAL_ENERGE, () => refreshed++);
			NvEnergeItemBuy dlg = null;
			// energy1 is the rice the player holds three of.
			Assert.True(GameWorld.RunUntil(() => (dlg = All<NvEnergeItemBuy>().FirstOrDefault()) != null && dlg.energy1.nameLabel.text.EndsWith("x3")));
			Assert.False(dlg.energy0.confirmBtn.isEnabled);   // none of the small rice held
			dlg.SendMessage("OnUseEnerge1");
			Assert.True(GameWorld.RunUntil(() => refreshed == 1));
			Assert.EndsWith("x2", dlg.energy1.nameLabel.text);
			// server_energy 30 comes from the owner inside getReward's item.
			Assert.Equal(30, player.server_energy);

			dlg.SendMessage("OnBuyEnerge");
			BuyEnergyController buy = NvPlayerManager.getInstance().ChargeController.m_BuyEnergyCtrl;
			// The cost label reads cost/held, 20 of 50 coins, for +50 energy.
			Assert.True(GameWorld.RunUntil(() => buy.m_CostLbl.text == "20/50"));
			Assert.Equal("+50", buy.m_EnergyNumLbl.text);
			buy.SendMessage("OnPressConfirmBuyEnergy");
			Assert.True(GameWorld.RunUntil(() => refreshed == 2));
			// 40 comes from the owner in the recoverEnergy reply.
			Assert.Equal(40, player.server_energy);
			// The energy purchase sends type = 1, then d = 0 on the next line.
			Assert.Contains("type = 1\n  d = 0", Log(world).Replace("\r", ""));
		}
	}

	[Fact]
	public void ChargePanels_ShowThePriceFromTheReply_PostTheConfirmedPurchase_TooFewCoinsGoToTheTopUp()
	{
		string trap = "{\"success\":1,\"trap\":{\"trap_id\":201001,\"mcoin\":15},\"dict\":{\"201001\":{\"name\":\"Spikes\"}},"
			+ "\"resource\":{\"201001\":{\"0\":{\"res_filename\":\"spikes\"}}}}";
		// Replace("40", "45") changes only equip_slot, since no other value in Owner contains
		// "40".
		using (GameWorld world = new GameWorld("buyTrap", trap, "extendSlot", "{\"success\":1,\"mcoin\":30," + Owner.Replace("40", "45") + "}",
			"clearBldgCD", "{\"success\":1,\"mcoin\":12}"))
		{
			NvPlayer player = GameWorld.LogIn(1001);
			// Coins are set to 50 directly, and every panel below reads its held amount from this
			// value.
			player.mCoin = 50;
			ChargeSceneController charge = PlaceCharge();

			charge.ShowBuyTrap();
			Assert.True(GameWorld.RunUntil(() => charge.m_BuyTrapCtrl.m_TrapCost.text == "15/50"));
			Assert.Equal("Spikes", charge.m_BuyTrapCtrl.m_TrapName.text);
			// Three plus-taps make 4 traps, and 4 × 15 = 60 is more than 50. The top-up panel
			// opens instead, and no purchase with d = 0 is sent.
			for (int i = 0; i < 3; i++) charge.m_BuyTrapCtrl.SendMessage("PlusTrap");   // 4 x 15
			charge.m_BuyTrapCtrl.SendMessage("OnPressConfirmBuyTrap");
			Assert.True(GameWorld.RunUntil(() => charge.m_NCoinNotEnoughCtrl.m_HintLbl.text != ""));
			Assert.DoesNotContain("d = 0", Log(world));
			charge.m_NCoinNotEnoughCtrl.SendMessage("OnPressCancelNCoin");

			charge.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_GEARS);
			// Extending costs 30 of the 50 coins held.
			Assert.True(GameWorld.RunUntil(() => charge.m_ExtendCtrl.m_CostLbl.text == "30/50"));
			charge.m_ExtendCtrl.SendMessage("OnPressConfirmExtend");
			Assert.True(GameWorld.RunUntil(() => player.equip_slot == 45));

			// The harvest cooldown costs 12. Its request lists d, then bldg_id and location, line
			// after line.
			charge.ShowHarvestCoolDown(new BuildingData { bldg_id = 600002, location = 3 }, 3600, "Farm");
			Assert.True(GameWorld.RunUntil(() => charge.m_BuyHarvestCtrl.m_CostLbl.text == "12/50"));
			Assert.Equal("Farm", charge.m_BuyHarvestCtrl.m_BldgNameLbl.text);
			charge.m_BuyHarvestCtrl.SendMessage("OnPressConfirmBuyHarvest");
			Assert.True(GameWorld.RunUntil(() => Log(world).Replace("\r", "").Contains("d = 0\n  bldg_id = 600002\n  location = 3")));
		}
	}

	// The top-up as the "not enough coins" panel leads to it: the quantity chosen, the platform's billing.
	static string TopUp(ChargeSceneController charge, int balance)
	{
		// Sets the balance that the billing reports, then opens the not-enough-coins panel.
		IxdalorManager.SetBalanceForTest(balance);
		charge.InsuffientNCoin();
		Assert.True(GameWorld.RunUntil(() => charge.m_NCoinNotEnoughCtrl.m_HintLbl.text != ""));
		charge.m_NCoinNotEnoughCtrl.SendMessage("OnPressBuyNCoin");
		AndroidBuyNCoinController buy = charge.m_AndroidBuyCtrl;
		// The quantity starts at 1, and PlusTenNum makes it 11 before confirming. The label text
		// is returned so callers can check the quantity.
		Assert.True(GameWorld.RunUntil(() => buy.m_NumLbl.text == "1"));
		buy.SendMessage("PlusTenNum");
		buy.SendMessage("OnPressConfirmBuyNCoin");
		return buy.m_NumLbl.text;
	}

	[Fact]
	public void TopUp_UnpaidIsRefusedAndShown_WithABalanceTheCoinsArePosted()
	{
		using (GameWorld world = new GameWorld("createSession", "{\"success\":1,\"session_id\":\"s-1\",\"world_list\":{}}",
			"createTransaction", "{\"success\":1,\"transactionId\":\"tx-1\"}", "commitTransaction", "{\"success\":1," + Owner.Replace("\"mcoin\":50", "\"mcoin\":61") + "}"))
		{
			NvPlayer player = GameWorld.LogIn(1001);
			ChargeSceneController charge = PlaceCharge();
			// The finally block puts the balance back to 0, so later tests start from an empty
			// balance.
			try
			{
				// With a balance of 0, the purchase of 11 is refused with "Insufficient balance.".
				// The quantity is posted, but no commitTransaction follows.
				Assert.Equal("11", TopUp(charge, 0));
				Assert.True(GameWorld.RunUntil(() => Box() != null));
				Assert.Equal("Insufficient balance.", Box().m_LblText.text);
				Assert.Contains("\"quantity\":11", Log(world));
				Assert.DoesNotContain("_slg_commitTransaction", Log(world));
				Box().SendMessage("OnOkClicked");

				// With a balance of 100, the commit goes through. The coins become 61 from the
				// commit reply, and the request carries transactionId tx-1.
				TopUp(charge, 100);
				Assert.True(GameWorld.RunUntil(() => player.mCoin == 61));
				Assert.Contains("transactionId = tx-1", Log(world));
			}
			finally { IxdalorManager.SetBalanceForTest(0); }
		}
	}

	[Fact]
	public void Weibo_ShareTextConfirmed_ThePluginsAnswerShown()
	{
		string invite = "{\"success\":1,\"reward_info\":{\"reward_interval_gift\":{\"gift_id\":203410},\"been_invite_reward\":{\"gift_id\":203400},"
			+ "\"reward_hash\":{}},\"player_invite_info\":{\"invite_code\":\"KAGE01\"},\"share_info\":{\"android\":\"Join me: KAGE01\"},"
			+ "\"dict\":{\"203400\":{\"name\":\"Welcome\"},\"203410\":{\"name\":\"Fifth\"}}}";
		System.Environment.SetEnvironmentVariable("GAME_PLATFORM", "Android");   // the share goes to the device's plugin
		try
		{
			using (GameWorld world = new GameWorld("getRewardList", RewardList, "getInviteInfo", invite))
			{
				GameWorld.LogIn(1001);
				NvRewardGetDlg dlg = OpenRewards();
				dlg.SendMessage("OnInviteFriendClicked");
				Assert.True(GameWorld.RunUntil(() => dlg.mInviteFriendInfo.mLblPlayerInviteCode.text == "KAGE01"));
				dlg.SendMessage("OnShareInvateCodeClicked");
				dlg.mWeibo.SendMessage("WeiboShareSina");
				Assert.True(GameWorld.RunUntil(() => Box() != null));
				// The box asks for confirmation with the share text from share_info.
				Assert.Equal("Join me: KAGE01", Box().m_LblText.text);
				// The Sina button stays disabled while the share is waiting for confirmation.
				Assert.False(dlg.mWeibo.mBtnSina.collider.enabled);
				Box().SendMessage("OnYesClicked");
				Assert.True(GameWorld.RunUntil(() => dlg.mWeibo.mBtnSina.collider.enabled));   // the plugin reported the post sent
				// The last post the plugin received is the confirmed share text.
				Assert.Equal("Join me: KAGE01", IxdalorNative.Posts[IxdalorNative.Posts.Count - 1]);
				Assert.True(GameWorld.RunUntil(() => Box() != null));
				// After the plugin reports the post as sent, a box shows the localized Sina
				// success message.
				Assert.Equal(GameWorld.Manager<NvLocalizationManager>().GetValue("WeiboSuccessSina"), Box().m_LblText.text);
			}
		}
		finally { System.Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
	}
}
