// The union and its village through the game's own screens: NvUnion's dialogs in Scene_Union and the village's
// dialogs in their scenes, placed on each load as the Player's `place` does, against replies the tests write.
using System;
using UnityEngine;
using Xunit;

public class UnionTests
{
	/// <summary>
	/// Not a whole reply: it is a reply's opening with the player's position left open, so callers
	/// write "{" before it and a position after it, then "}" or a comma and more fields; "{" + Base
	/// + "9," + Members gives a full reply for the leader of union 77.
	/// </summary>
	const string Base = "\"success\":1,\"player_guild_id\":77,\"player_guild_position\":";
	/// <summary>
	/// guild_num says 8 unions while guild_list holds only Leaf, so the list's first slot shows
	/// Leaf and the page count follows guild_num rather than the list's length; player_guild_id 0
	/// matches a player outside any union.
	/// </summary>
	const string List = "{\"success\":1,\"guild_num\":8,\"player_guild_id\":0,\"create_limit_lv\":10,\"guild_list\":["
		+ "{\"guild_id\":31,\"guild_name\":\"Leaf\",\"guild_lv\":3,\"ceo_nick\":\"Hashi\",\"current_member\":12,\"max_member\":30}]}";
	/// <summary>
	/// Begins after a comma and ends with the brace that closes the reply Base opens; member 1001
	/// is the logged-in player at position 9, and 2003 is the second member at position 1.
	/// </summary>
	const string Members = "\"current_time\":1700000000,\"guild\":{\"guild_id\":77,\"guild_name\":\"Konoha\",\"guild_lv\":2,\"in_message\":\"In\",\"out_message\":\"Out\"},"
		+ "\"members\":[{\"player_id\":1001,\"nickname\":\"Kage\",\"position\":9},{\"player_id\":2003,\"nickname\":\"Tobi\",\"position\":1}]}";

	// A player of level 20 in the village; the union's and the charge dialog's scenes hold their scripts.
	static NvPlayer Enter(int guild, int coins = 500)
	{
		// Each union dialog goes under UnionCamera/ followed by its own type name, so Scene_Union
		// holds one of each when it loads.
		foreach (Type t in new[] { typeof(NvUnionListDlg), typeof(NvUnionCreateDlg), typeof(NvUnionMainDlg), typeof(NvUnionConfirmDlg), typeof(NvUnionBuildDlg), typeof(NvUnionManageDlg) })
			Engine.PlaceOnLoad("Scene_Union", t, "UnionCamera/" + t.Name);
		// These are registered before the login and the level load below, so they are in place
		// whenever one of these scenes first loads.
		Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
		Engine.PlaceOnLoad("CongratulateScene", typeof(CongratulateController), "Congratulation");
		Engine.PlaceOnLoad("LevelupScene", typeof(LevelUpLine), "LvNode/levelup/line");
		// Id 1001 is the member Kage in Members, and it is the tgt_player_id that the player's own
		// leave request carries.
		NvPlayer player = GameWorld.LogIn(1001);
		player.level = 20;
		// A guild_id of 0 is a player outside any union: the tests that pass 0 open the list, and
		// those that pass 77 open the main page.
		player.guild_id = guild;
		player.mCoin = coins;
		Application.LoadLevel("Scene - ConstructionSite");
		// One frame lets the construction site's level load before the caller goes on.
		Engine.Step();
		return player;
	}

	// The union button of the main menu: the list, or the main page of the player's union.
	static T OpenUnion<T>() where T : NvUIBase
	{
		GameWorld.Manager<NvUnion>().Open();
		T dlg = null;
		// isOpened is reached by reflection on T, so T must have a public parameterless isOpened
		// that returns bool, or the Invoke or the cast throws; dlg is set inside the lambda, so
		// the instance found last is returned.
		Assert.True(GameWorld.RunUntil(() => (dlg = Find<T>()) != null && (bool)typeof(T).GetMethod("isOpened").Invoke(dlg, null)));
		Engine.Step();   // NvUnion sees it open
		return dlg;
	}

	// runs frames until the condition holds, then one more for the union's own state to follow
	static void Until(Func<bool> done)
	{
		Assert.True(GameWorld.RunUntil(done));
		Engine.Step();
	}

	/// <summary>
	/// Splitting on the full marker, newline included, counts exact commands: a log with two
	/// "request _slg_getGuildInfo\n" entries splits into three pieces, giving 2, and a longer
	/// command sharing the prefix is not counted.
	/// </summary>
	static int Count(GameWorld world, string command) { return world.ServerLog.ToString().Split("request _slg_" + command + "\n").Length - 1; }

	/// <summary>
	/// Returns the first loaded object of T, or null when none is loaded.
	/// </summary>
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType(typeof(T)) as T; }

	/// <summary>
	/// Expected texts come from the same localization the game reads, so the asserts do not depend
	/// on any one wording.
	/// </summary>
	static string Text(string key) { return GameWorld.Manager<NvLocalizationManager>().GetValue(key); }

	// The open message box's text, answered with OK (or Yes).
	static string Answer(string button = "OnOkClicked")
	{
		NvMessageBox box = null;
		// Every message box is searched and only an opened one is taken, so a box closed by an
		// earlier answer is skipped.
		Assert.True(GameWorld.RunUntil(() => (box = Array.Find(UnityEngine.Object.FindObjectsOfType(typeof(NvMessageBox)), b => ((NvMessageBox)b).isOpened) as NvMessageBox) != null));
		// The text is read before the button is sent, since answering closes the box.
		string text = box.m_LblText.text;
		box.SendMessage(button);
		// Waiting for the box to close keeps the next Answer from finding this same box.
		Assert.True(GameWorld.RunUntil(() => !box.isOpened));
		return text;
	}

	// whether a request of that command carried that field
	static bool Asked(GameWorld world, string command, string field)
	{
		// Splitting on "request " leaves each request's text in its own piece, and the field is a
		// substring test on that piece; a trailing "\n" in the field pins the whole value, so
		// "amount = 2\n" does not match "amount = 20".
		foreach (string request in world.ServerLog.ToString().Split("request "))
			if (request.StartsWith("_slg_" + command) && request.Contains(field)) return true;
		return false;
	}

	/// <summary>
	/// The charge controller exists only once ChargeScene has loaded, so null means no coin dialog;
	/// otherwise the active flag of the not-enough-coins root decides.
	/// </summary>
	static bool CoinDialogOpen() { ChargeSceneController c = Find<ChargeSceneController>(); return c != null && c.m_NCoinNotEnoughCtrl.m_GORoot.activeSelf; }

	[Fact]
	public void UnionList_ListsUnionsAppliesToJoinAndViewsOne()
	{
		// The world is built from pairs of a server command and the reply written for it; the
		// getGuildInfo reply names Konoha whichever union is asked for.
		using (GameWorld world = new GameWorld("getGuildList", List, "applyJoinGuild", "{\"success\":1}", "getGuildInfo", "{" + Base + "9," + Members))
		{
			Enter(0);
			NvUnionListDlg list = OpenUnion<NvUnionListDlg>();
			// mTrans[0] is the list's first slot, filled from the only entry in guild_list.
			NvUnionListItem leaf = list.mTrans[0].GetComponentInChildren<NvUnionListItem>();
			Assert.Equal("Leaf", leaf.mName.text);
			// Leaf's current_member 12 and max_member 30, joined with a slash.
			Assert.Equal("12/30", leaf.mNum.text);
			Assert.Equal("1/2", list.mLblPage.text);   // 8 unions, 6 to a page
			// An item's operator button opens the confirm dialog for that union rather than
			// applying at once.
			leaf.SendMessage("OnOperator");
			NvUnionConfirmDlg confirm = Find<NvUnionConfirmDlg>();
			Assert.True(GameWorld.RunUntil(confirm.isOpened));
			confirm.SendMessage("OnApply");
			Assert.Equal(Text("GuildApplyJoinOK"), Answer());
			// guild_id 31 is Leaf's, not the 77 of the info reply, so the application went to the
			// chosen item.
			Assert.True(Asked(world, "applyJoinGuild", "guild_id = 31"));
			confirm.SendMessage("OnViewGuild");
			NvUnionMainDlg main = Find<NvUnionMainDlg>();
			// Konoha in the first brief label shows that the info reply reached the page; the next
			// check shows it was asked for Leaf's id.
			Assert.True(GameWorld.RunUntil(() => main.isOpened() && main.mBrief[0].text == "Konoha"));
			Assert.True(Asked(world, "getGuildInfo", "guild_id = 31"));
		}
	}

	[Fact]
	public void CreateUnion_ChecksCoinsNameAndWordsThenCreatesItAndShowsItsMainPage()
	{
		using (GameWorld world = new GameWorld("getGuildList", List, "createMyGuild", "{\"success\":1,\"guild_id\":77}", "getGuildInfo", "{" + Base + "9," + Members))
		{
			NvPlayer player = Enter(0, 100);
			// CreateUnion on the list opens the create dialog.
			OpenUnion<NvUnionListDlg>().CreateUnion();
			NvUnionCreateDlg create = Find<NvUnionCreateDlg>();
			Assert.True(GameWorld.RunUntil(create.isOpened));
			create.OnOK();   // 100 coins, 200 needed
			// With too few coins the charge scene's coin dialog opens instead of a message box.
			Assert.True(GameWorld.RunUntil(CoinDialogOpen));
			// 500 coins pass the coin check, so the next refusal is the empty name.
			player.mCoin = 500;
			create.OnOK();
			Assert.Equal(Text("GuildCreateNoName"), Answer());
			// A UIInput on the name label lets the test type through messages; it is selected
			// first, as a player tapping the field would.
			UIInput input = create.mName.gameObject.AddComponent<UIInput>();
			input.SendMessage("OnSelect", true);
			// A word the game's text check rejects.
			input.SendMessage("OnInput", "shit");
			create.OnOK();
			Assert.Equal(Text("GuildCreateTextCheckError"), Answer());
			// Four backspaces erase the four letters typed before, leaving only Konoha.
			input.SendMessage("OnInput", "\b\b\b\bKonoha");
			create.OnOK();
			Assert.Equal(Text("GuildCreateSuccess"), Answer());
			Assert.True(Asked(world, "createMyGuild", "guild_name = Konoha"));
			// The new id comes from the guild_id of the createMyGuild reply.
			Assert.Equal(77, player.guild_id);
			NvUnionMainDlg main = Find<NvUnionMainDlg>();
			Assert.True(GameWorld.RunUntil(() => main.isOpened() && main.mBrief[0].text == "Konoha"));
			Assert.True(Asked(world, "getGuildInfo", "guild_id = 77"));
		}
	}

	[Fact]
	public void MainPage_ShowsMembersAndBulletinsAssignsKicksShowsAMemberAndLeaves()
	{
		// success 0 with an error body: the refusal that the kick below meets.
		string kicked = "{\"success\":0,\"err\":{\"code\":720174,\"message\":{\"title\":\"Union\",\"message\":\"No longer a member\"}}}";
		// changeMemberPosition answers with Base alone, closed at position 9.
		using (GameWorld world = new GameWorld("getGuildInfo", "{" + Base + "9," + Members, "changeMemberPosition", "{" + Base + "9}", "quitGuild", kicked, "getGuildList", List))
		{
			NvPlayer player = Enter(77);
			NvUnionMainDlg main = OpenUnion<NvUnionMainDlg>();
			// Two rows, one for each entry of members.
			Assert.True(GameWorld.RunUntil(() => main.mMemberGrid.childCount == 2));
			// out_message shows first; OnBulIn switches the board to in_message.
			Assert.Equal("Out", main.mBulletContent.text);
			main.OnBulIn();
			Assert.Equal("In", main.mBulletContent.text);
			Assert.True(main.mButton[(int)NvUnionMainDlg.NvUnionMainButton.btnManage].gameObject.activeSelf);   // the leader manages
			// The second row is Tobi, player 2003 at position 1.
			NvUnionMainMemberItem tobi = main.mMemberGrid.GetChild(1).GetComponent<NvUnionMainMemberItem>();
			tobi.SendMessage("OnOperator");
			NvUnionConfirmDlg confirm = Find<NvUnionConfirmDlg>();
			Assert.True(GameWorld.RunUntil(confirm.isOpened));
			// Making Tobi vice leader sends position 8, one below the leader's 9.
			confirm.OnAssignToVP();
			Assert.True(GameWorld.RunUntil(() => Asked(world, "changeMemberPosition", "new_position = 8")));
			Assert.True(Asked(world, "changeMemberPosition", "tgt_player_id = 2003"));
			// A second getGuildInfo shows the page loaded again after the change.
			Until(() => Count(world, "getGuildInfo") == 2 && main.isOpened());
			Engine.Step(2);   // the members are made again
			// The row is fetched again because the grid was rebuilt; the earlier reference belongs
			// to the old row.
			tobi = main.mMemberGrid.GetChild(1).GetComponent<NvUnionMainMemberItem>();
			tobi.SendMessage("OnOperator");
			Assert.True(GameWorld.RunUntil(confirm.isOpened));
			confirm.OnKick();
			// The kick asks first; Yes sends quitGuild for Tobi.
			Assert.Equal(Text("GuildManageKickConfirm"), Answer("OnYesClicked"));
			Assert.Equal("No longer a member", Answer());   // the server refuses (the network's box and the page's): the page loads again
			Assert.Equal("No longer a member", Answer());
			// Kicking uses the same quitGuild command as leaving, told apart by tgt_player_id.
			Assert.True(Asked(world, "quitGuild", "tgt_player_id = 2003"));
			// The third info load follows the refused kick.
			Until(() => Count(world, "getGuildInfo") == 3 && main.isOpened());
			Engine.Step(2);
			tobi = main.mMemberGrid.GetChild(1).GetComponent<NvUnionMainMemberItem>();
			tobi.SendMessage("OnView");
			// OnView loads the member as the rival and adds the rival scene over the page.
			Assert.Equal(2003, NvRivalSceneView.mRival.player_id);
			Assert.True(GameWorld.Manager<SceneManager>().IsSceneIsAdd("Scene_Rival"));
			// From here quitGuild succeeds with player_guild_id 0, which the player's own leave
			// needs.
			world.Reply("quitGuild", "{\"success\":1,\"player_guild_id\":0}");
			main.OnExit();
			Assert.Equal(Text("GuildManageQuitConfirm"), Answer("OnYesClicked"));
			Assert.True(GameWorld.RunUntil(() => Find<NvUnionListDlg>().isOpened()));
			// 1001 is the player's own id, so this request is the leave and not the earlier kick.
			Assert.True(Asked(world, "quitGuild", "tgt_player_id = 1001"));
			// The 0 comes from player_guild_id in the success reply.
			Assert.Equal(0, player.guild_id);
		}
	}

	[Fact]
	public void Manage_AgreesRejectsAndLevelsTheUnionUp()
	{
		// exp 3500 over max_exp 3000 leaves the union able to level up; the two applicants fill
		// the grid.
		string manage = "{" + Base + "9,\"guild_max_lv\":10,\"guild_info\":{\"guild_id\":77,\"guild_name\":\"Konoha\",\"guild_lv\":2,\"exp\":3500,\"max_exp\":3000},"
			+ "\"apply_list\":[{\"player_id\":3001,\"nickname\":\"Naru\"},{\"player_id\":3002,\"nickname\":\"Sasu\"}]}";
		// The same handleGuildApply reply serves both agree and reject; guildLevelUp returns level
		// 3 with 500 exp of 5000.
		using (GameWorld world = new GameWorld("getGuildInfo", "{" + Base + "9," + Members, "guildManageBillboard", manage, "handleGuildApply", "{" + Base + "9}",
			"guildLevelUp", "{" + Base + "9,\"status\":1,\"lv\":3,\"exp\":500,\"max_exp\":5000}"))
		{
			Enter(77);
			OpenUnion<NvUnionMainDlg>().OnManage();
			NvUnionManageDlg manageDlg = Find<NvUnionManageDlg>();
			Until(() => manageDlg.isOpened() && manageDlg.mMemberGrid.childCount == 2);
			// The third brief label shows exp over max_exp.
			Assert.Equal("3500/3000", manageDlg.mBrief[2].text);
			NvUnionConfirmDlg confirm = Find<NvUnionConfirmDlg>();
			// Row 0 is Naru, player 3001.
			manageDlg.mMemberGrid.GetChild(0).SendMessage("OnOperator");
			Assert.True(GameWorld.RunUntil(confirm.isOpened));
			confirm.OnAgree();
			// decision 1 is agree; the reject below sends 0.
			Assert.True(GameWorld.RunUntil(() => Asked(world, "handleGuildApply", "decision = 1")));
			// The billboard loads again after each decision; the fixed reply keeps both
			// applicants, so row 1 after the reload is Sasu.
			Until(() => Count(world, "guildManageBillboard") == 2 && manageDlg.isOpened());
			Engine.Step(2);
			Assert.True(Asked(world, "handleGuildApply", "tgt_player_id = 3001"));
			manageDlg.mMemberGrid.GetChild(1).SendMessage("OnOperator");
			Assert.True(GameWorld.RunUntil(confirm.isOpened));
			confirm.OnReject();
			// A third billboard follows the reject.
			Until(() => Count(world, "guildManageBillboard") == 3 && manageDlg.isOpened());
			Assert.True(Asked(world, "handleGuildApply", "decision = 0"));
			manageDlg.OnUpgrade();
			Assert.Equal(Text("GuildManageLevelupSuccess").Replace("XXX", "3"), Answer());   // after the congratulation
			// The label now shows exp and max_exp from the level-up reply.
			Assert.Equal("500/5000", manageDlg.mBrief[2].text);
		}
	}

	[Theory]
	[InlineData(8, 3500, "GuildManageAuthorityError")]   // only the leader (9) manages
	[InlineData(9, 100, "GuildManageLevelupFail")]       // too little wealth for the next level
	public void Manage_RefusesTheViceLeaderAndALevelUpShortOfWealth(int position, int wealth, string refusal)
	{
		// Base takes the theory's position, and exp takes its wealth against max_exp 3000.
		string manage = "{" + Base + position + ",\"guild_max_lv\":10,\"guild_info\":{\"guild_id\":77,\"guild_lv\":2,\"exp\":" + wealth + ",\"max_exp\":3000},\"apply_list\":[]}";
		using (GameWorld world = new GameWorld("getGuildInfo", "{" + Base + "9," + Members, "guildManageBillboard", manage))
		{
			Enter(77);
			OpenUnion<NvUnionMainDlg>().OnManage();
			NvUnionManageDlg manageDlg = Find<NvUnionManageDlg>();
			// Either the dialog opens or a message box shows, so both rows wait on one condition.
			Assert.True(GameWorld.RunUntil(() => manageDlg.isOpened() || GameWorld.Manager<NvCommonUIManager>().IsMessageBoxOpen));
			manageDlg.OnUpgrade();
			// For 100 wealth against 3000, 2900 is the amount short; a refusal text with no XXX is
			// left as it is by Replace.
			Assert.Equal(Text(refusal).Replace("XXX", "2900"), Answer());
			// The world has no guildLevelUp reply, and no such request was sent.
			Assert.False(Asked(world, "guildLevelUp", "guild_id"));
		}
	}

	[Fact]
	public void Build_SignsInAndDonatesOrOpensTheCoinDialog()
	{
		// A donation costs 50 coins; can_sign 1 leaves signing open.
		string board = "{" + Base + "9,\"guild_donate_mcoin\":50,\"can_sign\":1,\"can_donate\":1,\"sign_desc\":\"Daily\",\"members\":[{\"player_id\":1001,\"nickname\":\"Kage\",\"contribution\":900}]}";
		using (GameWorld world = new GameWorld("getGuildInfo", "{" + Base + "9," + Members, "guildBuildBillboard", board,
			"dailyGuildSign", "{" + Base + "9,\"guild_exp\":20,\"reward\":{\"gold\":300}}", "guildDonate", "{" + Base + "9,\"guild_exp\":50,\"contribution\":50}"))
		{
			NvPlayer player = Enter(77);
			OpenUnion<NvUnionMainDlg>().OnBuild();
			NvUnionBuildDlg build = Find<NvUnionBuildDlg>();
			Assert.True(GameWorld.RunUntil(() => build.isOpened() && build.mLblCDonate.text == "50"));
			// qiandao_on is the sprite shown while signing is open.
			Assert.Equal("qiandao_on", build.mImgSign.spriteName);
			build.OnSign();
			// The 300 gold of the sign reply shows in the reward label.
			Assert.True(GameWorld.RunUntil(() => build.mLblCSignGold.text == "300" && build.isOpened()));
			// Yes answers the sign reward before the donation starts.
			build.OnConfirmYes();
			Assert.True(GameWorld.RunUntil(build.isOpened));
			build.OnDonate();
			Assert.True(GameWorld.RunUntil(build.isOpened));
			// OK confirms the donation and sends guildDonate; the reply's contribution of 50 shows
			// as +50.
			build.OnConfirmOK();
			Assert.True(GameWorld.RunUntil(() => build.mLblCDonateWealth.text == "+50"));
			Assert.True(Asked(world, "guildDonate", "guild_id = 77"));
			build.OnConfirmYes();
			Assert.True(GameWorld.RunUntil(build.isOpened));
			// 10 coins are below the 50 a donation costs.
			player.mCoin = 10;
			build.OnDonate();
			Assert.True(GameWorld.RunUntil(build.isOpened));
			build.OnConfirmOK();
			// Short coins open the coin dialog in place of the donation.
			Assert.True(GameWorld.RunUntil(CoinDialogOpen));
		}
	}

	// The village's scenes hold their dialogs under the roots the controllers name.
	static NvPlayer EnterVillage(int coins = 500)
	{
		// Each village scene gets its dialog under the root name its controller looks for;
		// registering before Enter places them before any village scene loads.
		Engine.PlaceOnLoad("Scene_UnionVillage", typeof(NvVillageMainDlg), "VillageMain");
		Engine.PlaceOnLoad("Scene_UnionVillageShop", typeof(NvVillageShopDlg), "Village Shop UI Root");
		Engine.PlaceOnLoad("Scene_UnionVillageShopLvUp", typeof(NvVillageShopLvUpDlg), "Village ShopLvUp UI Root");
		Engine.PlaceOnLoad("Scene_UnionTechnology", typeof(NvVillageTechnologyDlg), "ViliageTechnology");
		Engine.PlaceOnLoad("Scene_UnionTechnologyLvUp", typeof(NvVillageTechnologyLvUpDlg), "ViliageTechnologyLvUp");
		Engine.PlaceOnLoad("Scene_UnionHuntGround", typeof(NvVillageHuntDlg), "HuntGroundRoot");
		Engine.PlaceOnLoad("Scene_UnionStatue", typeof(NvVillageStatueDlg), "VillageStatue");
		// 77 puts the player in the union whose id the village requests carry.
		return Enter(77, coins);
	}

	// A building's scene, opened as the village's building menu does, once its dialog shows its board.
	static T OpenBuilding<T>(NvUnionVillageBaseController controller, Func<T, bool> shown) where T : NvVillageBaseDlg
	{
		// false and two nulls open the scene as the building menu does.
		controller.Open(false, null, null);
		T dlg = null;
		// The predicate waits for the board's data, not only for the dialog to exist.
		Assert.True(GameWorld.RunUntil(() => (dlg = Find<T>()) != null && shown(dlg)));
		Engine.Step();
		return dlg;
	}

	/// <summary>
	/// Only shop_lv varies; hy_lv stays 3, and the shop's icon comes from the resource entry.
	/// </summary>
	static string Yard(int shopLv) { return "{\"success\":1,\"resource_info\":{\"shop\":810001},\"guild_info\":{\"shop_lv\":" + shopLv + ",\"hy_lv\":3},\"resource\":{\"810001\":{\"0\":{\"res_filename\":\"cangbaoge_2\"}}}}"; }

	[Fact]
	public void Village_OpensFromTheMainPageLoadsItsBuildingsShowsALevelUpAndEntersABuilding()
	{
		using (GameWorld world = new GameWorld("getGuildInfo", "{" + Base + "9," + Members, "yardScene", Yard(2)))
		{
			EnterVillage();
			// OnLobby on the main page opens the village.
			OpenUnion<NvUnionMainDlg>().OnLobby();
			NvVillageMainDlg village = null;
			UnionBuildingData data = GameWorld.Manager<NvUnionVillageMainController>().m_BuildingData;
			// The hunteryard's level 3 is the reply's hy_lv, so the data has been read once it
			// shows.
			Assert.True(GameWorld.RunUntil(() => (village = Find<NvVillageMainDlg>()) != null && data.hunteryard.lv == 3));
			Engine.Step();
			Assert.True(Asked(world, "yardScene", "guild_id = 77"));
			Assert.Equal("cangbaoge_2", data.shop.icon);
			// The hunteryard's icon is not in the reply, unlike the shop's.
			Assert.Equal("liechang_1", data.hunteryard.icon);
			// The shop level is kept in player prefs under the union id; here it is 2, from the
			// first reply.
			Assert.Equal(2, PlayerPrefs.GetInt("77_NV_SHOP_LV"));
			// The next yard reply raises shop_lv to 3, above the stored 2.
			world.Reply("yardScene", Yard(3));
			village.UpdateVillageData();
			Assert.True(GameWorld.RunUntil(() => village.m_BuildingList[3].m_LvUpEffect.activeSelf));   // the shop went up a level
			// Building 1 keeps its level, so it shows no effect.
			Assert.False(village.m_BuildingList[1].m_LvUpEffect.activeSelf);
			village.m_BuildingList[3].SendMessage("OnClick");
			// A click opens the building's menu; Enter then loads its scene.
			Assert.True(village.m_BuildingList[3].m_Menu.activeSelf);
			village.m_BuildingList[3].SendMessage("OnEnterClick");
			Assert.True(GameWorld.RunUntil(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("Scene_UnionVillageShop")));
		}
	}

	[Fact]
	public void Shop_ListsGoodsAndBuysTheChosenOnes()
	{
		// current_buy 1 of buy_limit 5 leaves 4 buys; the owner has 500 wealth and 100 gold; item
		// 1 needs shop level 3, and item 3 costs 400 gold.
		string goods = "{\"success\":1,\"shop_lv\":2,\"contribution\":120,\"left_time\":3600,\"current_buy\":1,\"buy_limit\":5,\"owner\":{\"wealth_dot\":500,\"gold\":100},"
			+ "\"item_list\":[{\"item_id\":203501,\"remain_num\":10,\"wealth_cost\":100,\"contribution_require\":50,\"shop_level_require\":1},"
			+ "{\"item_id\":203502,\"remain_num\":3,\"wealth_cost\":300,\"shop_level_require\":3},"
			+ "{\"item_id\":203503,\"remain_num\":10,\"gold_cost\":40,\"shop_level_require\":1},{\"item_id\":203504,\"remain_num\":1,\"gold_cost\":400}],\"dict\":{\"203501\":{\"name\":\"Pill\"}}}";
		using (GameWorld world = new GameWorld("guildShopBillboard", goods, "guildShopBuyItem", "{\"success\":1}"))
		{
			EnterVillage();
			NvVillageShopDlg shop = OpenBuilding<NvVillageShopDlg>(GameWorld.Manager<NvUnionVillageShopController>(), d => d.m_lblItemName.text == "Pill");
			// The owner's wealth_dot of 500.
			Assert.Equal("500", shop.m_lblWealthOwn.text);
			// 5 − 1 = 4 buys left.
			Assert.Equal(Text("UnionShopTime") + "4", shop.m_PurchaseTime.text);
			shop.OnItemClick(1);   // the shop is below the level it needs
			Assert.False(shop.m_btnBuy.enable);
			// Item 0 needs shop level 1 and 50 contribution, both met by level 2 and 120.
			shop.OnItemClick(0);
			Assert.True(shop.m_btnBuy.enable);
			shop.m_btnBuy.SendMessage("OnClick");
			// The buy panel opens at a count of 1.
			Assert.True(GameWorld.RunUntil(() => shop.m_B_LblItemNum.text == "1"));
			GameWorld.RunUntil(() => false, 20);   // the buy panel comes in (its animation: half a second)
			shop.m_B_btnPlus.SendMessage("OnClick");
			// One plus makes the count 2, and 2 × 100 wealth = 200.
			Assert.Equal("200", shop.m_B_lblWealthAmount.text);
			shop.OnBuyOK();
			// MMM is the item's name from dict, and NNN the count bought.
			Assert.Equal(Text("VillageShopBuySuccess").Replace("MMM", "Pill").Replace("NNN", "2"), Answer());
			Assert.True(Asked(world, "guildShopBuyItem", "item_id = 203501") && Asked(world, "guildShopBuyItem", "buy_num = 2"));
			// Waiting for the board to load again, with no network routine left, keeps the next
			// clicks on the reloaded goods.
			Assert.True(GameWorld.RunUntil(() => Count(world, "guildShopBillboard") == 2 && NvNetworkHandler.getInstance().WorkingRoutineCount == 0));

			shop.OnItemClick(3);   // more gold than the player has
			Assert.False(shop.m_btnBuy.enable);
			shop.OnItemClick(2);   // priced in gold: the player's 100 buy two
			shop.m_btnBuy.SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => shop.m_B_LblItemNum.text == "1"));
			GameWorld.RunUntil(() => false, 20);
			shop.m_B_btnMax.SendMessage("OnClick");
			// Max takes the count as high as the gold allows: 100 / 40 gives 2, and 2 × 40 = 80.
			Assert.Equal("80", shop.m_B_lblWealthAmount.text);
		}
	}

	[Fact]
	public void ShopLevelUp_ShowsThisAndTheNextLevelsGoodsAndLevelsTheShopUp()
	{
		// 900 points against the 400 required; next_shop_items adds 203502 with new_flag 1.
		string board = "{\"success\":1,\"shop_lv\":2,\"dot_require\":400,\"yard_dot\":900,\"can_level_up\":0,\"shop_items\":[{\"item_id\":203501,\"init_hold_num\":10}],"
			+ "\"next_shop_items\":[{\"item_id\":203501,\"init_hold_num\":12},{\"item_id\":203502,\"init_hold_num\":3,\"new_flag\":1}]}";
		using (GameWorld world = new GameWorld("guildShopLevelUpBillboard", board, "guildShopLevelUp", "{\"success\":1}"))
		{
			EnterVillage();
			NvVillageShopLvUpDlg dlg = OpenBuilding<NvVillageShopLvUpDlg>(GameWorld.Manager<NvUnionVillageShopLvUpController>(), d => d.m_lblDotOwn.text == "900");
			// The next level is shop_lv 2 plus one.
			Assert.Equal(Text("VillageShopLvUpLevel").Replace("XXX", "3"), dlg.m_lblLevelNext.text);
			Assert.True(dlg.mTrans[7].GetComponentInChildren<NvVillageShopLvUpItem>().mNew.activeSelf);   // a new good of the next level
			Assert.True(dlg.m_btnLevelUp.enable);
			// Levelling up plays the level-up line before the board loads again.
			dlg.m_btnLevelUp.SendMessage("OnClick");
			LevelUpLine line = null;
			Assert.True(GameWorld.RunUntil(() => (line = Find<LevelUpLine>()) != null));
			line.mLevelupObj = line.transform.root.gameObject;   // the effect the scene's line removes when it is over
			// The longer frame limit covers the effect and the reload that follows it.
			Assert.True(GameWorld.RunUntil(() => Count(world, "guildShopLevelUpBillboard") == 2, 300));
		}
	}

	[Fact]
	public void Technology_ListsSciencesAndDonatesMaterials()
	{
		// The buff of 5 fills the description's %s.
		string sciences = "{\"success\":1,\"sm_lv\":2,\"science_list\":[{\"science_id\":710926,\"science_lv\":1,\"buff\":5,\"next_buff\":8,\"science_exp\":30,\"max_exp\":99}],"
			+ "\"dict\":{\"710926\":{\"description\":\"Maturity +%s\"}}}";
		string donation = "{\"success\":1,\"sm_lv\":2,\"science_info\":{\"science_id\":710926,\"science_lv\":1,\"science_exp\":30,\"max_exp\":99},"
			+ "\"material_list\":[{\"material_id\":200101,\"amount\":5},{\"material_id\":200102,\"amount\":3}]}";
		using (GameWorld world = new GameWorld("scienceMuseum", sciences, "getSmDonateBillboard", donation,
			"scienceDonate", "{\"success\":1,\"sm_lv\":2,\"science_info\":{\"science_lv\":1,\"science_exp\":32,\"max_exp\":99}}"))
		{
			EnterVillage();
			NvVillageTechnologyDlg tech = OpenBuilding<NvVillageTechnologyDlg>(GameWorld.Manager<NvUnionVillageTechnologyController>(), d => d.m_LevelLabels[(int)TechnologyType.MATURITY_PROMOTION].text == "LV.1");
			// The percent sign follows the buff's 5.
			Assert.Equal("Maturity +5%", tech.m_CurrentLevelDiscLabel.text);
			Assert.Equal("30/100", tech.m_ExperienceProgressBarLabel.text);
			tech.OnDonate();
			// The donate panel is a component on the technology dialog's donate object.
			NvTechnologyDonateDlg donate = tech.m_DonateDlg.GetComponent<NvTechnologyDonateDlg>();
			// Waits until the second material of the donation reply is in the inventory.
			Assert.True(GameWorld.RunUntil(() => donate.m_MaterialsInventory[1].HasMaterial));
			// The first material, 200101 with 5 in hand, is dragged and dropped on the first
			// donate slot.
			donate.m_MaterialsInventory[0].SendMessage("OnDrag", Vector2.zero);
			donate.m_MaterialsInDonateList[0].SendMessage("OnDrop", donate.m_MaterialsInventory[0].gameObject);
			// Two increases give an amount of 2.
			donate.OnIncreaseMaterialNum();
			donate.OnIncreaseMaterialNum();
			donate.OnDonateOk();
			Assert.Equal("32/100", donate.m_ExperienceProgressBarLabel.text);   // 30 and the 2 given
			donate.OnDonateComplete();
			Assert.Equal(Text("VillageTechnologyDonateConfirm"), Answer("OnYesClicked"));
			// The newline ends each value, so 200101 is matched whole.
			Assert.True(GameWorld.RunUntil(() => Asked(world, "scienceDonate", "material_id = 200101\n")));
			Assert.True(Asked(world, "scienceDonate", "amount = 2\n"));
		}
	}

	[Fact]
	public void TechnologyLevelUp_ShowsThisAndTheNextLevelsSciencesAndLevelsTheHallUp()
	{
		// 800 village points cover the 500 cost; level 3's list holds 710926 again and adds
		// 710928, which level 2 lacks.
		string board = "{\"success\":1,\"can_upgrade\":1,\"village_point\":800,\"next_lv_cost\":500,\"sm_lv\":2,\"sm_lvup_info\":{\"2\":[{\"science_id\":710926,\"science_lv\":1}],"
			+ "\"3\":[{\"science_id\":710926,\"science_lv\":1},{\"science_id\":710928}]}}";
		using (GameWorld world = new GameWorld("smLvUpBillboard", board, "scienceMuseumLvUp", "{\"success\":1}"))
		{
			EnterVillage();
			NvVillageTechnologyLvUpDlg dlg = OpenBuilding<NvVillageTechnologyLvUpDlg>(GameWorld.Manager<NvUnionVillageTechnologyLvUpController>(), d => d.m_PointLabel.text == "800");
			Assert.Equal("pve_recovery", dlg.m_NextLevelItems[1].m_ItemTitle.spriteName);
			Assert.True(dlg.m_NextLevelItems[1].m_ItemNewIcon.activeSelf);   // a science the next level opens
			// Like the shop's, the level-up plays the level-up line before the reload.
			dlg.OnLevelUp();
			LevelUpLine line = null;
			Assert.True(GameWorld.RunUntil(() => (line = Find<LevelUpLine>()) != null));
			line.mLevelupObj = line.transform.root.gameObject;
			// The board loads a second time after the level-up.
			Assert.True(GameWorld.RunUntil(() => Count(world, "smLvUpBillboard") == 2, 300));
			Assert.True(Asked(world, "scienceMuseumLvUp", "guild_id = 77"));
		}
	}

	[Fact]
	public void HuntingGround_ShowsItsLevelAndMonstersFightsOneAndComesBackFromTheBattle()
	{
		// next_flush − system_time = 600 s, ten minutes; enemy 502 has a battle_cd of 3600, and
		// 501 has none.
		string ground = "{\"success\":1,\"next_flush\":1700000600,\"system_time\":1700000000,\"hy_enemy_list\":[{\"enemy_id\":1,\"phye_id\":501},{\"enemy_id\":1,\"phye_id\":502,\"battle_cd\":3600}],"
			+ "\"hy_info\":{\"hy_lv\":3,\"hy_exp\":40,\"exp_require\":100},\"buff_info\":{\"hp_rate\":5,\"str_rate\":3},\"next_buff_info\":{\"hp_rate\":8}}";
		// The battle reply is built with BattleTests' helpers inside hy_battle and ends in a win.
		string battle = "{\"success\":1,\"hy_battle\":{" + BattleTests.Fight("win", BattleTests.Act("attack", 0, 1, 1, 2, 1, -100, "hit", true)) + "}," + BattleTests.Win + "}";
		using (GameWorld world = new GameWorld("initHunteryard", ground, "yardScene", Yard(2), "hunteryardBattle", battle))
		{
			// The battle scenes are placed before the village is entered.
			BattleTests.PlaceBattleScenes("BattleScene - Barrack");
			EnterVillage();
			AssetBundleLoader loader = GameWorld.Manager<AssetBundleLoader>();
			loader.Init();   // as the boot does: the monsters' pictures come through it
			Assert.True(GameWorld.RunUntil(() => loader.bStart));
			NvVillageHuntDlg hunt = OpenBuilding<NvVillageHuntDlg>(GameWorld.Manager<NvUnionVillageHuntGroundController>(), d => d.barLable.text == "40/100");
			Assert.Equal("09:5", hunt.timeLabel.text.Substring(0, 4));   // ten minutes to the next refresh
			// Two children, one each for hp_rate and str_rate.
			Assert.Equal(2, hunt.grid1.transform.childCount);
			Assert.Equal("+5%", hunt.grid1.transform.GetChild(0).GetComponent<NvUnionHuntPorpertyItem>().propertyLabel.text);
			NvMonsterBtnSpirit resting = null, ready = null;
			// One button for each enemy in hy_enemy_list.
			Assert.True(GameWorld.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(NvMonsterBtnSpirit)).Length == 2));
			Engine.Step(2);
			foreach (NvMonsterBtnSpirit m in UnityEngine.Object.FindObjectsOfType(typeof(NvMonsterBtnSpirit)))
				if (m.countDownLabel.gameObject.activeSelf) resting = m; else ready = m;   // 502 rests an hour
			resting.SendMessage("OnClick");
			Assert.Equal(Text("VillageHuntBattleCD"), Answer());
			ready.SendMessage("OnClick");
			// The fight loads the barrack battle scene.
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "BattleScene - Barrack"));
			NvBattleManager battles = GameWorld.Manager<NvBattleManager>();
			Assert.Equal(BattleMode.HuntBattle, battles.GetBattleType());
			// The hunt id is the ready monster's phye_id, 501.
			Assert.Equal(501, battles.GetHuntId());
			// OK on the reward goes back to the construction site.
			BattleTests.Open<NvUIBattleReward>().SendMessage("OnOk");
			// Both village dialogs are back, and initHunteryard has been asked a second time.
			Assert.True(GameWorld.RunUntil(() => Find<NvVillageHuntDlg>() != null && Find<NvVillageMainDlg>() != null && Count(world, "initHunteryard") == 2));
			Assert.Equal("Scene - ConstructionSite", Application.loadedLevelName);
		}
	}

	[Fact]
	public void HuntingGround_AMonsterRestingTwoHoursCountsDownItsMinutes()
	{
		// battle_cd 7200 s is two hours.
		string ground = "{\"success\":1,\"next_flush\":1700000600,\"system_time\":1700000000,\"hy_enemy_list\":[{\"enemy_id\":1,\"phye_id\":502,\"battle_cd\":7200}],"
			+ "\"hy_info\":{\"hy_lv\":3,\"hy_exp\":40,\"exp_require\":100},\"buff_info\":{\"hp_rate\":5},\"next_buff_info\":{\"hp_rate\":8}}";
		using (GameWorld world = new GameWorld("initHunteryard", ground, "yardScene", Yard(2)))
		{
			EnterVillage();
			AssetBundleLoader loader = GameWorld.Manager<AssetBundleLoader>();
			loader.Init();   // as the boot does: the monsters' pictures come through it
			Assert.True(GameWorld.RunUntil(() => loader.bStart));
			OpenBuilding<NvVillageHuntDlg>(GameWorld.Manager<NvUnionVillageHuntGroundController>(), d => d.barLable.text == "40/100");
			NvMonsterBtnSpirit resting = null;
			// The countdown label stays empty until the resting monster's time is set.
			Assert.True(GameWorld.RunUntil(() => (resting = Array.Find(UnityEngine.Object.FindObjectsOfType(typeof(NvMonsterBtnSpirit)),
				m => ((NvMonsterBtnSpirit)m).countDownLabel.text != "") as NvMonsterBtnSpirit) != null));
			// 7200 s less a moment shows as 119 minutes and 5x seconds; minutes are not carried
			// into hours.
			Assert.StartsWith("119:5", resting.countDownLabel.text);
		}
	}

	[Fact]
	public void Statue_ShowsItsLevelVisitsAndRewardsVisitsAndOpensTheCoinDialogWhenShort()
	{
		string visit = "\"cost_type\":1,\"limit_num\":2,\"exp\":";
		string statue = "{\"success\":1,\"statue\":{\"exp\":60,\"lv\":2,\"exp_require\":200},\"normal_visit\":{\"cost_num\":100,\"exp\":10},"
			+ "\"advanced_visit\":{\"cost_num\":20,\"available\":1," + visit + "30},\"extreme_visit\":{\"cost_num\":900," + visit + "80},\"half_reward\":{\"gold\":500},\"full_reward\":{\"mcoin\":10}}";
		using (GameWorld world = new GameWorld("yardStatueBillboard", statue, "yardStatueVisit", "{\"success\":1}"))
		{
			EnterVillage(500);
			NvVillageStatueDlg dlg = OpenBuilding<NvVillageStatueDlg>(GameWorld.Manager<NvUnionVillageStatueController>(), d => d.barLable.text == "60/200");
			// btn1 shows the 900 cost_num of extreme_visit.
			Assert.Equal("900", dlg.btn1.GetComponent<NvVisitButton>().useNum.text);
			Assert.True(dlg.btn3.GetComponent<UIButton>().isEnabled);   // available 0: the visit can be made
			Assert.False(dlg.btn2.GetComponent<UIButton>().isEnabled);   // available 1: its cost is short
			NvVillageStatueRewardItem half = dlg.mRewardPos[0].GetComponentInChildren<NvVillageStatueRewardItem>();
			// The 500 gold of half_reward.
			Assert.Equal("+500", half.m_Num.text);
			// Slot 4 holds the mcoin of full_reward.
			Assert.Equal(Text("MCoin"), dlg.mRewardPos[4].GetComponentInChildren<NvVillageStatueRewardItem>().m_NameLab.text);
			dlg.SendMessage("OnClickBtn", dlg.btn3);
			// The statue board loads again after a visit.
			Assert.True(GameWorld.RunUntil(() => Count(world, "yardStatueBillboard") == 2));
			Assert.True(Asked(world, "yardStatueVisit", "type = 1"));
			dlg.SendMessage("OnClickBtn", dlg.btn1);   // 900 coins, the player has 500
			Assert.True(GameWorld.RunUntil(CoinDialogOpen));
			// The coin check stops the visit before any type 3 request is sent.
			Assert.False(Asked(world, "yardStatueVisit", "type = 3"));
		}
	}
}
