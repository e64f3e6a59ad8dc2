// The raid bosses: the raid area that the main menu's boss button opens (Scene_RaidBoss with its UI scene
// Scene_UI_RaidBoss), the boss list and its tabs, a boss's detail (fight, give up, score), the rewards of an
// encounter and the ranks.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a GameWorld with canned replies keyed by request name, walks the raid screens
/// by sending the messages their buttons send, and waits with RunUntil. It then checks the labels
/// and the text of the requests in ServerLog.
/// </summary>
public class RaidBossTests
{
	/// <summary>
	/// The owner holds 3 PVP energy while the strengthened fight costs 5. player_id 2014 is the id
	/// that Detail's requestor is compared against when the player tries to give up a boss.
	/// </summary>
	const string Owner = "{\"user_id\":7,\"player_id\":2014,\"lv\":30,\"mcoin\":30,\"energy_pve\":50,\"energy_pvp\":3,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";
	/// <summary>
	/// remain_normal_rb_num 3 is the count that the area's remaining-fights label shows.
	/// </summary>
	const string Area = "{\"success\":1,\"trigger_progress\":40,\"trigger_cost_pve\":5,\"remain_normal_rb_num\":3}";
	/// <summary>
	/// Boss 11 (status 0) is on the fight tab and boss 12 (status 2, hp 0) on the beaten tab. Boss
	/// 13 (status 3) is the one that giving up all fled bosses removes. The dict gives each row its
	/// name from chara_id.
	/// </summary>
	const string Bosses = "{\"success\":1,\"system_time\":1700000000,\"boss_list\":{"
		+ "\"11\":{\"chara_id\":500001,\"boss_lv\":20,\"boss_status\":0,\"boss_type\":1,\"remain_hp\":600,\"origin_hp\":1000,\"expire_date\":1700007200},"
		+ "\"12\":{\"chara_id\":550002,\"boss_lv\":25,\"boss_status\":2,\"remain_hp\":0,\"origin_hp\":2000,\"expire_date\":1700003600},"
		+ "\"13\":{\"chara_id\":500001,\"boss_lv\":18,\"boss_status\":3,\"remain_hp\":300,\"origin_hp\":900,\"expire_date\":1699990000}},"
		+ "\"dict\":{\"500001\":{\"name\":\"Oni\"},\"550002\":{\"name\":\"Tengu\"}}}";

	// A boss's detail: its state, who found it (and whether it was hurt), the PVP energy of the two fights.
	static string Detail(int status, int requestor) => "{\"success\":1,\"system_time\":1700000000,\"pvp_normal\":1,\"pvp_strengthen\":5,\"battle_mem_num\":2,"
		+ "\"boss_info\":{\"instance_id\":11,\"chara_id\":500001,\"boss_lv\":20,\"boss_status\":" + status + ",\"requestor_id\":" + requestor
		+ ",\"remain_hp\":600,\"origin_hp\":1000,\"expire_date\":1700007200,\"meet_player_id\":2015},"
		+ "\"player_info\":{\"2015\":{\"player_id\":2015,\"nickname\":\"Hana\",\"chara_id\":500002,\"lv\":22}},\"dict\":{\"500001\":{\"name\":\"Oni\"}}}";

	// An encounter (caseTrigger) of that case with the reply's own fields.
	static string Case(int type, string fields) => "{\"success\":1,\"remain_normal_rb_num\":2,\"progress_after\":60,\"case_type\":" + type
		+ ",\"system_time\":1700000000,\"checksum\":\"ck" + type + "\"," + fields + ",\"dict\":{\"200101\":{\"name\":\"Iron\",\"description\":\"Hard\"},\"500001\":{\"name\":\"Oni\"}}}";

	// The village (its building list gives the costs) and its boss button: Scene_RaidBoss holds the controller,
	// Scene_UI_RaidBoss the UI root; the area opens with the reply of initBossWorldMap.
	static NvUIRaidAreaDlg EnterRaidArea(GameWorld world)
	{
		// The area reply is queued before the scene change, so initBossWorldMap finds its answer
		// when the area asks for it.
		world.Reply("initBossWorldMap", Area);
		GameWorld.Manager<AssetBundleLoader>().Init();   // as the boot (PlatformRegister) starts it
		NvPlayer player = world.LogInWithCosts(Owner, "\"pvp_energy_normal\":1,\"pvp_energy_strengthen\":5,\"boss_list_max\":20");
		// Waiting for energy_pvp 3 makes sure the owner reply has been applied before the scene
		// loads. The energy checks in the detail and encounter dialogs compare against this value.
		Assert.True(GameWorld.RunUntil(() => player.energy_pvp == 3));
		// The energy-item and charge scenes are placed as well, because the strengthened fight and
		// the secret shop open them from inside the raid area.
		Engine.PlaceOnLoad("Scene_RaidBoss", typeof(NvRaidBossController), "RaidBoss");
		Engine.PlaceOnLoad("Scene_UI_RaidBoss", typeof(NvUIDialogManager), "RaidBossUIRoot");
		Engine.PlaceOnLoad("NotifyEnerge", typeof(NvEnergeItemBuy), "EnergeItemDlg");
		Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
		GameWorld.Manager<SceneManager>().ChangeScene("Scene_RaidBoss", null, true);
		NvRaidBossController raid = null;
		// The controller is looked up every frame because it only exists once Scene_RaidBoss has
		// loaded. m_RaidAreaView is read only after IsInit is true.
		Assert.True(GameWorld.RunUntil(() => (raid = Object.FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController) != null && raid.IsInit()));
		NvUIRaidAreaDlg area = raid.m_RaidAreaView.m_RaidAreaDlg;
		// isRun is the readiness check that every helper below waits on before it sends taps.
		Assert.True(GameWorld.RunUntil(() => area.isRun));
		return area;
	}

	static NvUIRaidBossListDlg OpenBossList(NvUIRaidAreaDlg area)
	{
		// The multi button first reveals the boss-list button. OnBossList is sent only once that
		// button is active.
		area.SendMessage("OnClickMulti");
		Assert.True(GameWorld.RunUntil(() => area.m_BossListBt.activeSelf));
		area.SendMessage("OnBossList");
		NvUIRaidBossListDlg list = null;
		// Opening the list sends getBossList. The dialog is read from the area view on each frame
		// until it exists and runs.
		Assert.True(GameWorld.RunUntil(() => (list = area.GetController().m_RaidAreaView.GetBossList()) != null && list.isRun));
		return list;
	}

	// A tap on the list's first row: the detail opens once the boss's card is loaded.
	static NvUIRaidBossDetailDlg OpenDetail(NvUIRaidBossListDlg list)
	{
		// Only the first row is tapped. On the fight tab that row is boss 11, the only boss that
		// is neither beaten nor fled.
		list.mGrid.GetComponentInChildren<NvRaidBossListItem>().SendMessage("OnPressShowBoss");
		NvUIRaidBossDetailDlg detail = null;
		Assert.True(GameWorld.RunUntil(() => (detail = Object.FindObjectOfType(typeof(NvUIRaidBossDetailDlg)) as NvUIRaidBossDetailDlg) != null && detail.isRun));
		return detail;
	}

	/// <summary>
	/// OnRaidBoss sends caseTrigger, and the reply's case_type decides which reward dialog opens.
	/// The tests use 0 for the base reward, 2 for the friend with its gift, 3 for the shop, 4 for a
	/// boss, 5 for a rival and 6 for the chief. T names the dialog each test expects.
	/// </summary>
	static T Encounter<T>(NvUIRaidAreaDlg area) where T : NvRaidRewardBase
	{
		area.SendMessage("OnRaidBoss");
		T dlg = null;
		// The wait here is given a frame limit of 300.
		Assert.True(GameWorld.RunUntil(() => (dlg = Object.FindObjectOfType(typeof(T)) as T) != null && dlg.isRun, 300));
		return dlg;
	}

	/// <summary>
	/// Waits for any running message box. Callers then answer it with OnOkClicked or OnYesClicked.
	/// </summary>
	static NvMessageBox MessageBox()
	{
		NvMessageBox box = null;
		Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null && box.isRun));
		return box;
	}

	/// <summary>
	/// Example: the normal fight from the detail passes "type = 0", and the boss met in an
	/// encounter passes "instance_id = 21". Both must land in BossBattle mode on a "BattleScene"
	/// level.
	/// </summary>
	static void AssertBossBattleStarts(GameWorld world, string argument)
	{
		Assert.True(GameWorld.RunUntil(() => GameWorld.Manager<SceneManager>().msNextLevel.StartsWith("BattleScene")));
		Assert.Equal(BattleMode.BossBattle, GameWorld.Manager<NvBattleManager>().GetBattleType());
		Assert.Contains(argument, world.ServerLog.ToString());
	}

	[Fact]
	public void BossList_OpensFromTheAreaByTabAndGivesUpTheFledBosses()
	{
		using (GameWorld world = new GameWorld("getBossList", Bosses, "allGiveUp", "{\"success\":1}"))
		{
			NvUIRaidAreaDlg area = EnterRaidArea(world);
			// The 3 comes from remain_normal_rb_num in Area.
			Assert.Equal("剩余次数:3", area.m_RaidRemainNum.text);
			NvUIRaidBossListDlg list = OpenBossList(area);
			// rb_type = 1 is the value the list sends when it opens on its first tab.
			Assert.Contains("rb_type = 1", world.ServerLog.ToString());
			NvRaidBossListItem row = list.mGrid.GetComponentInChildren<NvRaidBossListItem>();
			// The same row object is relabelled when the tab changes. That is why it is fetched
			// once and checked again after each tab switch.
			Assert.Equal("[ffffff]Oni LV: 20", row.m_NameLvLab.text);   // the fight tab: neither beaten nor fled
			list.SendMessage("OnShiftDefeatList");
			// On the beaten tab the row shows Tengu (status 2) with the "receive_on" sprite.
			Assert.Equal("[ffffff]Tengu LV: 25", row.m_NameLvLab.text);
			Assert.Equal("receive_on", row.m_ShowBossSprt.spriteName);

			// Giving up all fled bosses needs the Yes of a confirm box. The test then waits for
			// the allGiveUp request and for the fled-count marker to be hidden.
			list.SendMessage("OnDeleteAllFlee");
			MessageBox().SendMessage("OnYesClicked");
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("allGiveUp") && !list.m_FleeNumber.activeSelf));
			list.SendMessage("OnShiftFleeList");
			// The fled tab is now empty, so the reused row is hidden. The count falls from 3
			// bosses to 2, against boss_list_max 20.
			Assert.False(row.gameObject.activeSelf);
			Assert.Equal("[ffffff]首领数:2/20", list.m_BossNumLab.text);
		}
	}

	[Fact]
	public void BossDetail_StrengthenedFightWithoutTheEnergyOffersEnergyItems_NormalFightStartsTheBattle()
	{
		using (GameWorld world = new GameWorld("getBossList", Bosses, "getBossDetail", Detail(0, 0), "bossBattle", "{\"success\":1,\"instance_id\":11}"))
		{
			NvUIRaidBossDetailDlg detail = OpenDetail(OpenBossList(EnterRaidArea(world)));
			// The founder label comes from meet_player_id 2015, looked up in player_info, which
			// gives "Hana(2015)".
			Assert.Equal("[000000]Hana(2015)", detail.m_FounderNameLab.text);
			// The cost is red because pvp_strengthen 5 is more than the player's 3 energy.
			Assert.Equal("[ff0000]5", detail.mCanDisableBtnList[(int)NvUIRaidBossDetailDlg.BtnType.StrengthFight].m_Lab.text);
			detail.SendMessage("OnStrenghBattle");   // 5 PVP energy, the player has 3
			Assert.True(GameWorld.RunUntil(() => GameObject.Find("EnergeItemDlg") != null));
			// No bossBattle request goes out for the strengthened fight. The energy-item dialog
			// opens in its place.
			Assert.DoesNotContain("bossBattle", world.ServerLog.ToString());
			detail.SendMessage("OnCommonBattle");
			AssertBossBattleStarts(world, "type = 0");
		}
	}

	// Giving up: only a boss the player found and nobody hurt (or one that fled); then back to the list. A closed
	// boss gives its score, and OK goes back to the list too.
	[Fact]
	public void BossDetail_GiveUpOnlyTheBossFoundAndUnhurt_ScoreOfAClosedBoss()
	{
		using (GameWorld world = new GameWorld("getBossList", Bosses, "getBossDetail", Detail(0, 0), "giveUp", "{\"success\":1}",
			"gainScore", "{\"success\":1,\"raid_boss_score\":320,\"mvp_percent\":0.5,\"team_reward_percent\":0.3,\"team_reward_limit\":500}"))
		{
			NvUIRaidBossListDlg list = OpenBossList(EnterRaidArea(world));
			NvUIRaidBossDetailDlg detail = OpenDetail(list);
			// In Detail(0, 0) the requestor is 0, not the owner's 2014. The give-up therefore only
			// shows a box, and no giveUp request is sent.
			detail.SendMessage("OnGiveUp");   // found by another player
			MessageBox().SendMessage("OnOkClicked");
			Assert.DoesNotContain("giveUp", world.ServerLog.ToString());

			// The next detail reply names 2014 as the requestor, so this time the player is the
			// finder and the give-up goes through.
			world.Reply("getBossDetail", Detail(0, 2014));
			detail.SendMessage("OnPressQuit");
			OpenDetail(list).SendMessage("OnGiveUp");
			MessageBox().SendMessage("OnOkClicked");
			// Split gives one part more than the number of matches, so 3 parts means getBossList
			// was sent twice. The first was when the list opened, the second when the give-up
			// returned to the list.
			Assert.True(GameWorld.RunUntil(() => !detail.isOpened && world.ServerLog.ToString().Split("getBossList").Length == 3));
			Assert.Contains("giveUp", world.ServerLog.ToString());

			// Status 2 marks the boss as closed. OnGetReward then asks for gainScore and opens the
			// score dialog.
			world.Reply("getBossDetail", Detail(2, 2014));
			OpenDetail(list).SendMessage("OnGetReward");
			NvUIRaidBossScore score = null;
			Assert.True(GameWorld.RunUntil(() => (score = Object.FindObjectOfType(typeof(NvUIRaidBossScore)) as NvUIRaidBossScore) != null && score.isRun));
			Assert.Equal("320", score.m_ScoreLabel.text);
			// team_reward_percent 0.3 is shown as 30%, with team_reward_limit 500 in brackets.
			Assert.Equal("30% (500)", score.m_TeamRewardLabel.text);
			score.SendMessage("OnOk");
			// Four parts mean a third getBossList, sent when OK on the score returns to the list.
			Assert.True(GameWorld.RunUntil(() => !detail.isOpened && world.ServerLog.ToString().Split("getBossList").Length == 4));
		}
	}

	[Fact]
	public void BossDetail_ErrorReply_ShowsTheMessageAndReloadsTheList()
	{
		// An error reply (success 0). The box shows err.message.message, which is "Gone".
		using (GameWorld world = new GameWorld("getBossList", Bosses,
			"getBossDetail", "{\"success\":0,\"err\":{\"code\":720040,\"message\":{\"title\":\"T\",\"message\":\"Gone\"}}}"))
		{
			NvUIRaidBossListDlg list = OpenBossList(EnterRaidArea(world));
			list.mGrid.GetComponentInChildren<NvRaidBossListItem>().SendMessage("OnPressShowBoss");
			NvMessageBox box = MessageBox();
			Assert.Equal("Gone", box.m_LblText.text);
			box.SendMessage("OnOkClicked");
			// Three parts: the list was loaded on opening and loaded again after OK on the error
			// box.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Split("getBossList").Length == 3));
		}
	}

	[Fact]
	public void Encounter_TheBossMetIsFoughtFromItsRewardDialog()
	{
		// Case 4 carries a boss, instance 21, at level 15. Its strengthened fight costs 5 against
		// the player's 3 energy, which is why the label below is red.
		string boss = "\"pvp_energy_normal\":1,\"pvp_energy_strengthen\":5,\"strengthen_percent\":2,"
			+ "\"boss\":{\"instance_id\":21,\"chara_id\":500001,\"boss_lv\":15,\"boss_type\":1,\"remain_hp\":800,\"origin_hp\":800,\"expire_date\":1700003600}";
		using (GameWorld world = new GameWorld("caseTrigger", Case(4, boss), "bossBattle", "{\"success\":1,\"instance_id\":21}"))
		{
			NvRaidBossRewardBossDlg dlg = Encounter<NvRaidBossRewardBossDlg>(EnterRaidArea(world));
			// The name comes from the dict entry for chara_id 500001, followed by boss_lv 15.
			Assert.Equal("Oni LV:15", dlg.mLblBossName.text);
			Assert.Equal("[ff0000]5", dlg.mLblStrengthenBattleCost.text);
			dlg.SendMessage("OnNormalBattleClicked");
			AssertBossBattleStarts(world, "instance_id = 21");
		}
	}

	// A base reward rises its gold and experience and closes by itself. The progress reward comes first (the gift
	// dialog), then the case's own dialog; a friend's greeting sends the encounter's checksum.
	[Fact]
	public void Encounter_BaseRewardPlaysAndCloses_ProgressRewardBeforeTheCase_FriendGreetingSendsTheChecksum()
	{
		// greet_desc_id 200101 picks the dict description "Hard" for the greeting. progress_reward
		// adds 10 mcoin, which is shown before the friend dialog.
		string friend = "\"greet_desc_id\":200101,\"progress_reward\":{\"mcoin\":10},"
			+ "\"meet_friend\":{\"player_id\":2015,\"nickname\":\"Hana\",\"lv\":22,\"chara_id\":500002,\"school\":2,\"gender\":1}";
		using (GameWorld world = new GameWorld("caseTrigger", Case(0, "\"case_reward_0\":{\"gold\":120,\"exp\":30}"), "friendGreet", "{\"success\":1,\"greet_reward\":{\"gold\":50}}"))
		{
			NvUIRaidAreaDlg area = EnterRaidArea(world);
			NvRaidCommonRewardDlg common = Encounter<NvRaidCommonRewardDlg>(area);
			// The base-reward dialog closes by itself. The values read after it closes are the
			// final ones the counters rose to: gold 120 and exp 30.
			Assert.True(GameWorld.RunUntil(() => !common.isOpened));
			Assert.Equal(120, common.m_UpViewList[(int)NvRaidCommonRewardDlg.BaseRewardType.Money].m_NumLab.Value);
			Assert.Equal(30, common.m_UpViewList[(int)NvRaidCommonRewardDlg.BaseRewardType.Exp].m_NumLab.Value);

			// A new reply replaces the caseTrigger answer, so the next encounter is case 2.
			world.Reply("caseTrigger", Case(2, friend));
			NvRaidBossRewardGiftDlg gift = Encounter<NvRaidBossRewardGiftDlg>(area);
			gift.mBtnEnsure.SendMessage("OnClick");
			NvItemUseMessage shown = null;
			// The gift's OK shows the progress reward, +10, in the item pop-up. OK on that pop-up
			// leads on to the friend dialog.
			Assert.True(GameWorld.RunUntil(() => (shown = Object.FindObjectOfType(typeof(NvItemUseMessage)) as NvItemUseMessage) != null && shown.mItemNumber.text == "+10"));
			shown.mBtnOk.SendMessage("OnClick");

			NvRaidBossRewardFriendDlg greet = null;
			Assert.True(GameWorld.RunUntil(() => (greet = Object.FindObjectOfType(typeof(NvRaidBossRewardFriendDlg)) as NvRaidBossRewardFriendDlg) != null && greet.isRun));
			Assert.Equal("Hard", greet.mLblDesc.text);
			greet.SendMessage("OnFriendGreetClicked");
			// The greeting sends ck2, the checksum of Case(2).
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("checksum = ck2")));
		}
	}

	// A rival met: the dialog shows the rival and the PVP energy it costs; the fight is the raid challenge battle for
	// the rival, and its OK comes back to the raid area.
	[Fact]
	public void Encounter_TheRivalMetIsFoughtInTheRaidChallengeAndTheBattleReturnsToTheArea()
	{
		// random_pvp_energy 2 is the cost of this fight. The label is white because 2 is not more
		// than the player's 3 energy.
		string rival = "\"random_pvp_energy\":2,\"pvp_tgt\":{\"player_id\":2016,\"nickname\":\"Ren\",\"lv\":28,\"chara_id\":500001,\"school\":1}";
		// The battle reply uses BattleTests' builders for a won fight of one action, with its own
		// exp and gold reward.
		string battle = "{\"success\":1," + BattleTests.Fight("win", BattleTests.Act("attack", 0, 1, 1, 2, 1, -100, "hit", true)) + ",\"reward\":{\"exp\":10,\"gold\":50}}";
		using (GameWorld world = new GameWorld("caseTrigger", Case(5, rival), "challengeBattle", battle))
		{
			NvUIRaidAreaDlg area = EnterRaidArea(world);
			// The arena battle scene is placed before the fight, so the challenge battle has a
			// scene to load.
			BattleTests.PlaceBattleScenes("BattleScene - Arena2");
			NvRaidBossRewardPVPDlg dlg = Encounter<NvRaidBossRewardPVPDlg>(area);
			Assert.Equal("Ren", dlg.mPlayerFrame.mLblName.text);
			Assert.Equal("LV:28", dlg.mPlayerFrame.mLblLv.text);
			Assert.Equal("[ffffff]2", dlg.mLblBattleCost.text);
			dlg.SendMessage("OnPVPBattleClicked");
			BattleTests.Open<NvUIBattleReward>().SendMessage("OnOk");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene_RaidBoss"));
			string log = world.ServerLog.ToString();
			// challengeBattle carries the rival's id, random_pk 1 and the encounter's checksum
			// ck5.
			Assert.Contains("tgt_player_id = 2016", log);
			Assert.Contains("random_pk = 1", log);
			Assert.Contains("checksum = ck5", log);
		}
	}

	// The chief: the reply holds nothing to show, so its dialog closes at once and the area takes taps again.
	[Fact]
	public void Encounter_TheChiefReleasesTheArea()
	{
		using (GameWorld world = new GameWorld("caseTrigger", Case(6, "\"chara_id\":500001")))
		{
			NvUIRaidAreaDlg area = EnterRaidArea(world);
			area.SendMessage("OnRaidBoss");
			// The reply holds only chara_id. The test passes once the chief dialog exists and the
			// area's lock-down collider is off again.
			Assert.True(GameWorld.RunUntil(() => Object.FindObjectOfType(typeof(NvRaidBossRewardChiefDlg)) != null && !area.m_LockDownCollider.enabled, 300));
		}
	}

	// The secret shop sells for the player's coins; short of coins, OK opens the coin purchase, which the billing
	// stand-in leaves unpaid.
	[Fact]
	public void SecretShop_BuysWithCoins_ShortOfCoinsOpensTheCoinPurchase()
	{
		// The first item costs 20 coins, and the owner holds 30.
		using (GameWorld world = new GameWorld("caseTrigger", Case(3, "\"secret_item\":{\"item_id\":200101,\"present_price\":20,\"original_price\":50}"),
			"secretPurchase", "{\"success\":1}"))
		{
			NvUIRaidAreaDlg area = EnterRaidArea(world);
			NvRaidBossRewardShopDlg shop = Encounter<NvRaidBossRewardShopDlg>(area);
			Assert.Equal("Iron", shop.mLblItemName.text);
			shop.SendMessage("OnShopBuyClicked");
			// The purchase request carries ck3, the checksum of Case(3).
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("checksum = ck3")));

			// The second shop asks 90 coins against 30 held, so the price shows red.
			world.Reply("caseTrigger", Case(3, "\"secret_item\":{\"item_id\":200101,\"present_price\":90,\"original_price\":100}"));
			// OnOver closes the first shop, so the next encounter finds the new dialog.
			shop.SendMessage("OnOver");
			shop = Encounter<NvRaidBossRewardShopDlg>(area);
			Assert.Equal("[ff0000]90[-]", shop.mLblPresentPrice.text);
			shop.SendMessage("OnShopBuyClicked");
			MessageBox().SendMessage("OnOkClicked");
			ChargeSceneController charge = NvPlayerManager.getInstance().ChargeController;
			Assert.True(GameWorld.RunUntil(() => charge.m_AndroidBuyCtrl.m_GORoot.activeSelf));
			// Splitting and taking one away gives the number of secretPurchase requests. Only the
			// first purchase was ever sent.
			Assert.Equal(1, world.ServerLog.ToString().Split("secretPurchase").Length - 1);
		}
	}

	[Fact]
	public void Ranks_TheUnionRankAndTheMembersRankFillTheRankList()
	{
		// One union row at position 1 and one member row. max_page 2 gives the page label "1/2".
		// The player's position 0 with max_position 100 gives the rank text checked at the end.
		string ranks = "{\"success\":1,\"page\":1,\"max_page\":2,"
			+ "\"guild_score_list\":[{\"guild_name\":\"Leaf\",\"nickname\":\"Kage\",\"raid_boss_score\":900,\"reward\":{\"mcoin\":20,\"gold\":100}}],"
			+ "\"guild_event\":{\"position\":1,\"raid_boss_score\":900,\"get_info_flag\":1},"
			+ "\"player_score_list\":[{\"player_id\":2015,\"nickname\":\"Hana\",\"guild_name\":\"Leaf\",\"raid_boss_score\":700,\"reward\":{\"gold\":5}}],"
			+ "\"player_event\":{\"position\":0,\"raid_boss_score\":10,\"max_position\":100,\"get_info_flag\":1}}";
		using (GameWorld world = new GameWorld("getRaidbossScoreList", ranks))
		{
			NvUIRaidAreaDlg area = EnterRaidArea(world);
			area.SendMessage("OnClickUnion");
			Assert.True(GameWorld.RunUntil(() => area.m_UnionRank.activeSelf));
			area.SendMessage("OnUnionRank");
			NvRaidBossUnionRank rank = null;
			Assert.True(GameWorld.RunUntil(() => (rank = area.GetController().m_RaidAreaView.GetUnionRankList()) != null && rank.isRun));
			NvRaidBossRankItem first = rank.mTrans[0].GetComponentInChildren<NvRaidBossRankItem>();
			Assert.Equal("Leaf", first.union_2.text);
			Assert.Equal("no1", first.rank_icon.spriteName);
			Assert.Equal("mcoin", first.reward_icon1.spriteName);
			Assert.Equal("1/2", rank.mLblPage.text);
			Assert.Contains("score_type = 2", world.ServerLog.ToString());

			area.SendMessage("OnPersonalRank");
			// The personal tab reuses the first row object, which now shows the member Hana.
			Assert.True(GameWorld.RunUntil(() => first.master_4.text == "Hana"));
			Assert.Equal("100名以外", rank.mLabelRank.text);
			// The second row, which has no rank, shows the fixed no-rank text.
			Assert.Equal("未上榜", rank.mTrans[1].GetComponentInChildren<NvRaidBossRankItem>().noRank_6.text);
			Assert.Contains("score_type = 1", world.ServerLog.ToString());
		}
	}
}
