// Shop and items: the shop, the item bag and its fuse tab, the reward box, the "you got" pop-up, the charge scene's
// premium purchases and top-up, stamina items and the weibo share, each through its screen's scripts placed as
// their scenes place them, the user's taps sent as NGUI sends them, and replies the test writes.
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopAndItemTests
{
	const string Owner = "\"owner\":{\"user_id\":7,\"player_id\":1001,\"lv\":12,\"gold\":300,\"mcoin\":50,\"maturity\":20,"
		+ "\"equip_slot\":40,\"energy_pve\":10,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";
	const string Dict = "\"dict\":{\"203501\":{\"name\":\"Rice\",\"description\":\"Stamina\"},\"200302\":{\"name\":\"Medicine\"},"
		+ "\"200101\":{\"name\":\"Iron\"},\"200102\":{\"name\":\"Wood\"},\"202501\":{\"name\":\"Scroll\"},\"203601\":{\"name\":\"Charm\"}},"
		+ "\"resource\":{\"203501\":{\"0\":{\"res_filename\":\"rice\"}},\"203601\":{\"0\":{\"res_filename\":\"charm\"}},\"200101\":{\"0\":{\"res_filename\":\"iron\"}}}";
	const string Inventory = "{\"success\":1," + Owner + "," + Dict + ",\"mlist\":[{\"material_id\":200101,\"amount\":5,\"price\":40},"
		+ "{\"material_id\":200102,\"amount\":1}],\"ilist\":[{\"item_id\":203501,\"amount\":3,\"if_multi\":1}]}";
	const string ShopList = "{\"success\":1," + Owner + "," + Dict + ",\"shop_message\":\"Welcome\",\"common_item_list\":["
		+ "{\"good_id\":203501,\"present_price\":20,\"pay_type\":1},{\"good_id\":200302,\"present_price\":100,\"pay_type\":2}]}";

	static GameObject Find(string path) { return Engine.FindByPath(path); }
	static T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }
	static string Text(string path) { return Get<UILabel>(path).text; }
	static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	static string Log(GameWorld world) { return world.ServerLog.ToString(); }
	static NvItemUseMessage Popup(string name = "mItemUseMsgPrefab") { return Get<NvItemUseMessage>("Singlton/NvCommonUIManager/SystemUICamera/" + name); }
	static NvMessageBox Box() { return All<NvMessageBox>().FirstOrDefault(b => b.isOpened); }

	// The shop as its listener opens it; the charge scene comes with it (the shop hooks the top-up).
	static NvShopDlgNew OpenShop()
	{
		Engine.PlaceOnLoad("Scene_ShopNew", typeof(NvShopDlgNew), "ShopCamera/ShopDlg");
		Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
		Engine.PlaceInScene(typeof(NvShopDlgListener), "NvShopDlgListener");
		Assert.True(GameWorld.RunUntil(() => All<NvShopItemFrame>().Length == 2));
		return All<NvShopDlgNew>()[0];
	}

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
			Find("ShopCamera/ShopDlg/m_TypeListCreateHelper/m_TypeItemPerfab_2/m_Sprite").SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Log(world).Contains("type = 3") && All<NvShopItemFrame>().Count(f => f.gameObject.activeSelf) == 2));
			NvShopSubDlg sub = Get<NvShopSubDlg>("ShopCamera/ShopDlg/m_TrSubPop/BuyPanel");
			All<NvShopItemFrame>().First(f => f.mData.pay_type == 2).m_BtnBuy.SendMessage("OnClick");
			sub.SendMessage("OnAddNum");
			Assert.Equal("200/300", sub.m_LabelTotalMoney.text);
			sub.m_BtnConfirm.SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => player.money == 100));
			Assert.Contains("good_id = 200302\n  amount = 2", Log(world).Replace("\r", ""));
			Assert.Equal("Medicine", Popup().mItemName.text);
			Assert.Equal("+2", Popup().mItemNumber.text);
		}
	}

	[Fact]
	public void Shop_TooFewCoinsOpensTheTopUp_TooLittleMoneyOrMaturitySaysSo_NothingIsBought()
	{
		string list = ShopList.Replace("]}", ",{\"good_id\":200101,\"present_price\":30,\"pay_type\":3}]}");
		using (GameWorld world = new GameWorld("getShopItemList", list))
		{
			GameWorld.LogIn(1001);
			Engine.PlaceOnLoad("Scene_ShopNew", typeof(NvShopDlgNew), "ShopCamera/ShopDlg");
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			Engine.PlaceInScene(typeof(NvShopDlgListener), "NvShopDlgListener");
			Assert.True(GameWorld.RunUntil(() => All<NvShopItemFrame>().Length == 3));
			Choose(1, 1);   // 11 x 20 coins, 50 held
			AndroidNCoinNotEnoughController topUp = All<ChargeSceneController>()[0].m_NCoinNotEnoughCtrl;
			Assert.True(GameWorld.RunUntil(() => topUp.m_GORoot.activeSelf));
			Assert.Equal("50", topUp.m_CoinLbl.text);
			NvLocalizationManager text = GameWorld.Manager<NvLocalizationManager>();
			foreach (int payType in new[] { 2, 3 })
			{
				Choose(payType, 1);
				Assert.True(GameWorld.RunUntil(() => Box() != null));
				Assert.Equal(text.GetValue(payType == 2 ? "MoneyNoEnough" : "MaturityNoEnough"), Box().m_LblText.text);
				Box().SendMessage("OnOkClicked");
				GameWorld.RunUntil(() => Box() == null);
			}
			Assert.DoesNotContain("_slg_shopBuy", Log(world));
		}
	}

	// The item dialog as the main menu opens it: Scene_Item holds the dialog, its animation and the animation's listener.
	static NvUIItemDialog OpenItems()
	{
		foreach (System.Type script in new[] { typeof(Animation), typeof(NvAnimListenStop), typeof(NvUIItemDialog) })
			Engine.PlaceOnLoad("Scene_Item", script, "ItemDlg");
		GameWorld.Manager<SceneManager>().AddScene("Scene_Item", null, true);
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
			view.SendMessage("OnListItemSelected", rice.gameObject);
			Assert.Equal("Rice [-]X3", view.mItemDisplayGroup.mItemName.text);
			view.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => rice.mItemNumber.text == "2"));
			Assert.Equal(new[] { "+5", "+30" }, Popup().GetComponentsInChildren<NvItemUseUnit>().Select(u => u.mNumber.text).Where(t => t != "").ToArray());
			view.m_btnFunctionGroup[2].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Box() != null));
			Box().SendMessage("OnOkClicked");
			Assert.True(GameWorld.RunUntil(() => Popup().mItemNumber.text == "+60"));
			Assert.Contains("item_id = 203501\n  amount = 2", Log(world).Replace("\r", ""));

			view.SendMessage("OnListItemSelected", All<NvScrollItem>().First(s => s.mItemId == 200101).gameObject);
			view.m_btnFunctionGroup[0].SendMessage("OnClick");
			NvItemSellDlg sell = Get<NvItemSellDlg>("Singlton/NvCommonUIManager/SystemUICamera/mItemSellDlgPrefab");
			sell.mBtnPlus.SendMessage("OnClick");
			Assert.Equal("40", sell.mLblCoinNum.text);   // half the price each
			sell.mBtnOk.SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => view.mItemDisplayGroup.mItemName.text == "Iron [-]X3"));
			Assert.Contains("item_id = 200101\n  reg_date = 0\n  amount = 2", Log(world).Replace("\r", ""));
		}
	}

	[Fact]
	public void Fuse_ShowsTheScrollsMaterials_FusesAndShowsTheItem_SellsAScroll_AndGoesToAMaterialsDungeon()
	{
		string scrolls = "{\"success\":1," + Dict + ",\"slist\":[{\"scroll_id\":202501,\"scroll_type\":2,\"target_id\":203601,"
			+ "\"m1_id\":200101,\"m1_amount\":2,\"m1_dungeon\":610101,\"m2_id\":200102,\"m2_amount\":1,\"amount\":3,\"price\":60,\"cost\":100}]}";
		using (GameWorld world = new GameWorld("getMaterialList", Inventory, "getScrollList", scrolls, "sell", "{\"success\":1}",
			"useScroll", "{\"success\":1,\"target_item\":{\"item_id\":203601," + Owner + "}}", "isDungeonAvail", "{\"success\":1,\"dungeon_avail\":1}"))
		{
			GameWorld.LogIn(1001);
			Engine.PlaceOnLoad("ForgeScene", typeof(AutoDestroyAfterAnim), "ForgeEffect");
			NvUIItemDialog dlg = OpenItems();
			Engine.Step(60);   // the tabs take no tap for two seconds
			dlg.SendMessage("OnFuseOk");
			ItemFuseUISceneView fuse = dlg.m_FuseUISceneView;
			Assert.True(GameWorld.RunUntil(() => fuse.m_btnFunctionGroup[2].enable));
			Assert.Equal(new[] { "5/2", "1/1" }, fuse.mMaterialDisplayGroup.Take(2).Select(m => m.mMaterialItem.mMaterialNum.text).ToArray());
			Assert.Equal("charm", fuse.mEquipImg.spriteName);
			fuse.m_btnFunctionGroup[2].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Popup("mFuseItemDialogPrefab").mItemName.text == "Charm"));
			Popup("mFuseItemDialogPrefab").mBtnOk.SendMessage("OnClick");
			NvScrollItem scroll = All<NvScrollItem>().First(s => s.mItemId == 202501);
			Assert.Equal("2", scroll.mItemNumber.text);

			fuse.m_btnFunctionGroup[0].SendMessage("OnClick");
			All<NvItemSellDlg>().First(d => d.visible).mBtnOk.SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => scroll.mItemNumber.text == "1"));
			Assert.Contains("item_id = 202501", Log(world));

			fuse.mMaterialDisplayGroup[0].mMaterialItem.SendMessage("OnPress", true);
			fuse.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene_UI_Area"));
			Assert.Contains("dungeon_id = 610101", Log(world));
		}
	}
}
