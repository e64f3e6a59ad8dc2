// The daily challenge screen (Scene_DailyChallenge, which the main menu's arena button adds): its tab strip
// (TreasureHuntTab) opens the daily challenge, the repute ranking, the treasure list and the treasure battle history
// pages by name; the arena billboard's challenge log; the activity dialog's bonus items.
using System.Reflection;
using UnityEngine;
using Xunit;

public class ArenaTests
{
	/// <summary>
	/// The login reply every test's Open uses: player 2014 with 3 PVP energy, the value Open waits
	/// for and that the energy checks subtract from.
	/// </summary>
	const string Player = "{\"user_id\":7,\"player_id\":2014,\"lv\":30,\"energy_pvp\":3,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";
	/// <summary>
	/// The default costs fragment: a daily challenge costs 2 of the player's 3 PVP energy, a
	/// treasure battle 1; a test passes its own fragment to leave the player short.
	/// </summary>
	const string Costs = "\"challenge_cost_energy_pvp\":2,\"battle_cost_energy_pvp\":1,\"max_energy_pvp\":10";

	// The logged-in player with the village's costs, then the screen as its scene places it, on the tab g_TabIndex
	// names (as a battle's end brings it back).
	static T Open<T>(GameWorld world, int tab, string costs = Costs) where T : NvUIDialogBase
	{
		// The costs string replaces the whole default fragment, so a test that overrides one cost
		// also drops the other two defaults.
		NvPlayer player = world.LogInWithCosts(Player, costs);
		// Waits until the login reply has been applied before any scene is added, so the pages
		// read the player's real energy.
		Assert.True(GameWorld.RunUntil(() => player.energy_pvp == 3));
		// Registers the objects each named scene gets when it loads: the charge scene's root, and
		// the daily challenge scene's camera, battle list model and tab strip, which opens the
		// pages.
		Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
		Engine.PlaceOnLoad("Scene_DailyChallenge", typeof(Camera), "DailyChallengeCamera");
		Engine.PlaceOnLoad("Scene_DailyChallenge", typeof(TreasureBattleListModel), "TreasureBattleListModel");
		Engine.PlaceOnLoad("Scene_DailyChallenge", typeof(TreasureHuntTab), "TreasureHuntTab");
		// Set before the scene is added so the tab strip starts on that page: 0 daily challenge, 1
		// repute ranking, 2 treasure list, 3 treasure battle history.
		TreasureHuntTab.g_TabIndex = tab;
		GameWorld.Manager<SceneManager>().AddScene("Scene_DailyChallenge", null, true);
		T page = null;
		// The lambda both stores the page it finds and waits for isRun, so the caller gets a page
		// that has started, not one only placed.
		Assert.True(GameWorld.RunUntil(() => (page = Object.FindObjectOfType(typeof(T)) as T) != null && page.isRun));
		return page;
	}

	/// <summary>
	/// The as-cast gives null when no object of that type exists, which the RunUntil loops poll
	/// for.
	/// </summary>
	static T Find<T>() where T : Object { return Object.FindObjectOfType(typeof(T)) as T; }

	static NvMessageBox MessageBox()
	{
		NvMessageBox box = null;
		// Waits until the box is running, since its text is read straight after.
		Assert.True(GameWorld.RunUntil(() => (box = Find<NvMessageBox>()) != null && box.isRun));
		return box;
	}

	static void AssertBattle(BattleMode mode)
	{
		// Both PvP and treasure battles show up as the same queued arena battle scene; only the
		// battle manager's type tells them apart.
		Assert.True(GameWorld.RunUntil(() => GameWorld.Manager<SceneManager>().msNextLevel == "BattleScene - Arena2"));
		Assert.Equal(mode, GameWorld.Manager<NvBattleManager>().GetBattleType());
	}

	/// <summary>
	/// Ranking reply: today's top two and the player's repute 120 (rank 7), yesterday's single row
	/// and repute 60, and bonus tiers at 50, 100 and 200 repute; for example 120 has reached the
	/// 100 tier (Silver) but not 200 (Gold), while 60 has reached 50 (Iron) with Silver next.
	/// </summary>
	const string Ranking = "{\"success\":1,\"current_maturity_top10\":[{\"player_id\":3001,\"nickname\":\"Hana\",\"lv\":40,\"maturity\":900,\"chara_rank\":3,\"chara_id\":500002,\"school\":2},"
		+ "{\"player_id\":3002,\"nickname\":\"Ren\",\"lv\":35,\"maturity\":700}],\"current_maturity\":120,\"current_rank\":7,"
		+ "\"last_maturity_top10\":[{\"player_id\":3003,\"nickname\":\"Sora\",\"lv\":28,\"maturity\":500}],\"last_maturity\":60,\"last_rank\":12,"
		+ "\"bonus_list\":[{\"drop_id\":200101,\"maturity\":50},{\"drop_id\":200102,\"maturity\":100},{\"drop_id\":200103,\"maturity\":200}],\"description_id\":800001,"
		+ "\"dict\":{\"200101\":{\"name\":\"Iron\"},\"200102\":{\"name\":\"Silver\"},\"200103\":{\"name\":\"Gold\"},\"800001\":{\"description\":\"Top prizes\"}},"
		+ "\"resource\":{\"500002\":{\"0\":{\"res_filename\":\"hana_head\"}}}}";

	// The repute ranking's tab: today's top ten and the bonus tier the player's repute has reached, then yesterday's;
	// a row opens that rival's team (Scene_Rival).
	[Fact]
	public void ReputeRanking_TodayAndYesterdayTopTenAndBonusTier_ARowOpensTheRivalsTeam()
	{
		// Each pair is a request name and its canned reply; the challenge list reply is needed
		// because the screen first opens on tab 0.
		using (GameWorld world = new GameWorld("maturityBillboard", Ranking, "initChallenge", Challengers(12, TwoPlayers)))
		{
			NvDailyChallengeUISceneView daily = Open<NvDailyChallengeUISceneView>(world, 0);
			// Tab button 1 is the repute ranking.
			Find<TreasureHuntTab>().m_TabButtons[1].SendMessage("OnClick");
			NvArenaRankingUISceneView ranking = Find<NvArenaRankingUISceneView>();
			NvRankBonusView got = ranking.BonusController.BonusView1, next = ranking.BonusController.BonusView2;
			// The views choose from this pair, the first for a tier already reached and the second
			// for one still ahead, as the checks below show.
			got.BaseImageNames = next.BaseImageNames = new[] { "bonus_got", "bonus_wait" };
			// The repute label showing 120 marks the ranking reply as applied.
			Assert.True(GameWorld.RunUntil(() => ranking.RankLable.text == "120"));
			// Switching tabs closes the daily challenge page.
			Assert.False(daily.isOpened);
			NvRankCharaItemView[] rows = ranking.CharaItemController.RankCharaList;
			// Hana's chara_rank 3 gives the same colour prefix as the billboard's rank-3
			// challenger.
			Assert.Equal("[800080]Hana", rows[0].NameLable.text);
			Assert.Equal("hana_head", rows[0].FriendHeadImage.spriteName);
			Assert.Equal("gold", rows[0].Side1.spriteName);
			Assert.Equal("silver", rows[1].Side1.spriteName);
			// The reply holds only two rows, so the third row is hidden.
			Assert.False(rows[2].gameObject.activeSelf);
			Assert.Equal("Top prizes", ranking.DiscLable.text);
			// Repute 120 lies between the 100 and 200 tiers: the reached view shows Silver, the
			// next one Gold.
			Assert.Equal(new[] { "Silver", "bonus_got", "Gold", "bonus_wait" }, new[] { got.RewardLable.text, got.BaseImage.spriteName, next.RewardLable.text, next.BaseImage.spriteName });

			// Switches every list and label to the last_ fields of the same reply; no new request
			// is sent.
			ranking.SendMessage("OnClickYesterdayBtn");
			Assert.Equal("LV: 28", rows[0].LvLable.text);
			// Yesterday's list has one entry, so the second row is hidden.
			Assert.False(rows[1].gameObject.activeSelf);
			Assert.Equal(new[] { "60", "yesterdayranking", "Iron", "Silver" }, new[] { ranking.RankLable.text, ranking.RankTitle.spriteName, got.RewardLable.text, next.RewardLable.text });

			// A row's click opens that rival's team; after the yesterday switch row 0 holds player
			// 3003.
			rows[0].SendMessage("OnBtnClick");
			Assert.True(GameWorld.RunUntil(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("Scene_Rival")));
			Assert.Equal(3003, NvRivalSceneView.mRival.player_id);
		}
	}

	/// <summary>
	/// Challenge list reply: wins is stored as challenge_num out of a maximum of 30, with win
	/// bonuses at 1, 5, 10, 15 and 25 wins; for example 12 wins reaches the first three tiers but
	/// not 15.
	/// </summary>
	static string Challengers(int wins, string players) => "{\"success\":1,\"challenge_num\":" + wins + ",\"max_challenge_num\":30,\"player_list\":[" + players + "],"
		+ "\"bonus_list\":[{\"win_num\":1,\"maturity_min\":5},{\"win_num\":5,\"maturity_min\":20},{\"win_num\":10,\"maturity_min\":50},{\"win_num\":15,\"maturity_min\":80},{\"win_num\":25,\"maturity_min\":150}]}";
	/// <summary>
	/// Two challengers: Hana (3001) fills frame 0 and Ren (3002) frame 1.
	/// </summary>
	const string TwoPlayers = "{\"player_id\":3001,\"nickname\":\"Hana\",\"lv\":40,\"school\":2,\"gender\":1},{\"player_id\":3002,\"nickname\":\"Ren\",\"lv\":35,\"school\":1}";

	[Fact]
	public void DailyChallenge_ListsChallengersAndWinBonuses_AChallengeStartsThePvpFightWithThatPlayer()
	{
		using (GameWorld world = new GameWorld("initChallenge", Challengers(12, TwoPlayers)))
		{
			NvDailyChallengeUISceneView daily = Open<NvDailyChallengeUISceneView>(world, 0);
			Assert.True(GameWorld.RunUntil(() => daily.mChallengeCharaFrame[1].mPlayerName.text == "Ren"));
			Assert.Equal(new[] { "shark_f", "ID:3001" }, new[] { daily.mChallengeCharaFrame[0].mPlayerPortrait.spriteName, daily.mChallengeCharaFrame[0].mPlayerID.text });
			Assert.Equal(new[] { "b2", "b10" }, new[] { daily.mCutTimesImg[0].spriteName, daily.mCutTimesImg[1].spriteName });   // 12 wins
			// 12 wins has passed the 10-win tier (item 2) but not 15 (item 3).
			Assert.True(daily.mDailyChallItems[2].BonusStatus);
			Assert.False(daily.mDailyChallItems[3].BonusStatus);
			// Item 4 is the 25-win tier, worth 150 repute.
			Assert.Equal(new[] { "+150", "10", "2" }, new[] { daily.mDailyChallItems[4].mBonus.text, daily.mDailyChallItems[4].mWinNum[0].spriteName, daily.mDailyChallItems[4].mWinNum[1].spriteName });

			NvUIButton challenge = daily.mChallengeCharaFrame[1].BtnChallenge;
			challenge.index = 2;   // as the scene numbers the challenge buttons
			challenge.SendMessage("OnClick");
			// 3 energy minus the challenge cost of 2 leaves the 1 shown.
			Assert.Equal("1/100", daily.LblEnergyNumber.text);
			AssertBattle(BattleMode.PkBattle);
			// The target id sits in a private field, read by reflection; 3002 is Ren, the
			// challenger of the button with index 2.
			Assert.Equal(3002, typeof(NvBattleManager).GetField("m_PkTargetPlayerId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameWorld.Manager<NvBattleManager>()));
		}
	}

	// No fight once the day's wins are used up; without the PVP energy the challenge offers to buy it instead.
	[Fact]
	public void DailyChallenge_WinsUsedUpRefuses_ShortOfEnergyOffersToBuyIt()
	{
		// 30 wins equals max_challenge_num, so the day's wins are used up.
		using (GameWorld world = new GameWorld("initChallenge", Challengers(30, TwoPlayers)))
		{
			NvDailyChallengeUISceneView daily = Open<NvDailyChallengeUISceneView>(world, 0);
			Assert.True(GameWorld.RunUntil(() => daily.mCutTimesImg[1].spriteName == "b3"));   // 30 wins
			daily.mChallengeCharaFrame[0].BtnChallenge.index = 1;
			daily.mChallengeCharaFrame[0].BtnChallenge.SendMessage("OnClick");
			Assert.Equal("今日挑战胜利次数已达上限", MessageBox().m_LblText.text);
			// An empty next level shows no battle scene was queued.
			Assert.Equal(string.Empty, GameWorld.Manager<SceneManager>().msNextLevel);
		}
		using (GameWorld world = new GameWorld("initChallenge", Challengers(12, TwoPlayers), "recoverEnergy", "{\"success\":1}"))
		{
			// This fragment leaves a challenge costing 5, more than the 3 energy the player holds.
			NvDailyChallengeUISceneView daily = Open<NvDailyChallengeUISceneView>(world, 0, "\"challenge_cost_energy_pvp\":5");
			// Waits until the reply has filled the frame, so the click acts on a challenger.
			Assert.True(GameWorld.RunUntil(() => daily.mChallengeCharaFrame[0].mData != null));
			daily.mChallengeCharaFrame[0].BtnChallenge.index = 1;
			daily.mChallengeCharaFrame[0].BtnChallenge.SendMessage("OnClick");
			// The buy offer shows as a recoverEnergy request in the server log.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("_slg_recoverEnergy")));
			Assert.Contains("type = 2", world.ServerLog.ToString());
			Assert.NotEqual(BattleMode.PkBattle, GameWorld.Manager<NvBattleManager>().GetBattleType());
		}
	}

	// A series of five treasures: the player's amounts and traps, and each series' gift; log: the battles they were lost in.
	static string Treasures(string log) => "{\"success\":1,\"reveal_series\":{\"203000\":{\"series_id\":203000}},\"series_reward\":{\"203000\":300001},\"defeated_log\":[" + log + "],"
		+ "\"series_master\":{\"230001\":{},\"230002\":{},\"230003\":{},\"230004\":{},\"230005\":{}},"
		+ "\"series_player_data\":{\"230001\":{\"amount\":2,\"trap_num\":1},\"230002\":{\"amount\":1},\"230003\":{\"amount\":1},\"230004\":{\"amount\":3},\"230005\":{\"amount\":1}},"
		+ "\"dict\":{\"203000\":{\"name\":\"Five Blades\",\"description\":\"Gather all blades\"},\"300001\":{\"name\":\"Blade Chest\"}},"
		+ "\"resource\":{\"203000\":{\"0\":{\"res_filename\":\"blades\"}},\"230001\":{\"0\":{\"res_filename\":\"red_blade\"}},\"230002\":{\"0\":{\"res_filename\":\"blue_blade\"}}}}";
	/// <summary>
	/// Trap reply: 3 traps of one kind, the count the treasure list's trap label shows.
	/// </summary>
	const string Traps = "{\"success\":1,\"tlist\":[{\"trap_id\":201001,\"amount\":3,\"stack_max\":99}],\"dict\":{\"201001\":{\"description\":\"Catches a robber\"}}}";

	static TreasureListTabPage OpenTreasureList(GameWorld world)
	{
		TreasureListTabPage list = Open<TreasureListTabPage>(world, 2);
		// The trap label reaching 3 marks the material list reply as applied.
		Assert.True(GameWorld.RunUntil(() => list.m_ShowCurTrapNumLab.text == "3"));
		return list;
	}

	[Fact]
	public void TreasureList_ShowsTheSeriesAndItsTreasures_SetsATrap_TheCompleteSeriesGivesItsGift()
	{
		using (GameWorld world = new GameWorld("getCollectionList", Treasures(""), "getMaterialList", Traps, "setTrap", "{\"success\":1}",
			"getCompReward", "{\"success\":1,\"reward\":{\"gold\":500,\"item_list\":{\"1\":{\"item_id\":200101,\"amount\":2}}},\"dict\":{\"200101\":{\"name\":\"Iron\"}}}"))
		{
			TreasureListTabPage list = OpenTreasureList(world);
			Assert.Equal("Five Blades", Find<TreasureSet>().m_LblSeriesName.text);
			Assert.Equal(new[] { "Blade Chest", "red_blade", "1", "blue_blade" }, new[] { list.m_LblTreasureName.text, list.m_slots[0].m_ImgTreasureIcon.spriteName,
				list.m_slots[0].m_LblTrapCount.text, list.m_slots[1].m_ImgTreasureIcon.spriteName });
			// Each of the five treasures is held at least once, and the draw button is enabled.
			Assert.True(list.m_BtnDraw.enable);

			// Selects slot 1 (treasure 230002) by passing its hit box object.
			list.SendMessage("OnTreasureSlotClick", list.m_slots[1].m_HitBox.gameObject);
			list.m_BtnSetTrap.SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => list.m_TrapSetView.visible));
			Assert.Equal(new[] { "3", "999", "Catches a robber" }, new[] { list.m_TrapSetView.m_RemainTrapCount.text, list.m_TrapSetView.m_RemainTrapSlot.text, list.m_TrapSetView.m_TrapDesc.text });
			list.m_TrapSetView.SendMessage("OnConfirmClick");
			// Setting the trap raises slot 1's trap count, sends collection_id 230002 and leaves 2
			// of the 3 traps.
			Assert.True(GameWorld.RunUntil(() => list.m_slots[1].m_LblTrapCount.text == "1"));
			Assert.Contains("collection_id = 230002", world.ServerLog.ToString());
			Assert.Equal("2", list.m_ShowCurTrapNumLab.text);

			list.m_BtnDraw.SendMessage("OnClick");
			NvMessageBox box = MessageBox();
			Assert.Equal("恭喜集齐Five Blades，获得Blade Chest！", box.m_LblText.text);
			Assert.Equal("wenhao1", list.m_slots[1].m_ImgTreasureIcon.spriteName);   // the last one of it went into the gift
			// OK on the box opens the gift result, which shows the reward's gold first, then each
			// item; a further confirm closes it.
			box.SendMessage("OnOkClicked");
			Assert.True(GameWorld.RunUntil(() => list.m_GiftResult.visible));
			Assert.Equal("+500", list.m_GiftResult.m_GiftAmount.text);
			list.m_GiftResult.SendMessage("OnConfirm");
			Assert.Equal(new[] { "Iron", "+2" }, new[] { list.m_GiftResult.m_GiftName.text, list.m_GiftResult.m_GiftAmount.text });
			list.m_GiftResult.SendMessage("OnConfirm");
			Assert.False(list.m_GiftResult.visible);
		}
	}

	// A list reply without a log of lost battles: each treasure shows the count the player holds.
	[Fact]
	public void TreasureList_WithoutALostBattlesLog_ShowsTheCounts()
	{
		// Drops the log key by exact text, so the Replace only works while Treasures("") writes
		// "defeated_log":[], in exactly this form.
		using (GameWorld world = new GameWorld("getCollectionList", Treasures("").Replace("\"defeated_log\":[],", ""), "getMaterialList", Traps))
		{
			TreasureListTabPage list = OpenTreasureList(world);
			// Slot 3 is treasure 230004, held 3 times.
			Assert.True(GameWorld.RunUntil(() => list.m_slots[3].m_Collection != null && list.m_slots[3].m_LblTreasureCount.m_NumLab.text == "3", 300));
			Assert.Equal("2", list.m_slots[0].m_LblTreasureCount.m_NumLab.text);
		}
	}

	/// <summary>
	/// One holder of the treasure, Goro (4001), with a portrait for chara 500002.
	/// </summary>
	const string Holders = "{\"success\":1,\"collection_holders\":[{\"player_id\":4001,\"nickname\":\"Goro\",\"lv\":33,\"rank\":2,\"chara_id\":500002,\"school\":2}],\"resource\":{\"500002\":{\"0\":{\"res_filename\":\"goro_head\"}}}}";

	// Rob: the treasure's holders; the one robbed had set a trap, which goes off (the bomb scene) before the fight.
	[Fact]
	public void TreasureRob_ListsTheHolders_TheirTrapGoesOffBeforeTheFight()
	{
		// The rob reply carries a trap on 230001, which makes the bomb scene load, and gives the
		// treasure's amount as 3.
		using (GameWorld world = new GameWorld("getCollectionList", Treasures(""), "getMaterialList", Traps,
			"getCollectionHolders", Holders,
			"collectionBattle", "{\"success\":1,\"result\":\"w\",\"collection\":{\"collection_id\":230001,\"series_id\":203000,\"amount\":3,\"owner\":" + Player + "},\"trap\":{\"collection_id\":230001},\"reward\":{\"gold\":100}}"))
		{
			Engine.PlaceOnLoad("BombScene", typeof(AutoDestroyAfterAnim), "Bomb");
			TreasureListTabPage list = OpenTreasureList(world);
			list.m_BtnRob.SendMessage("OnClick");
			FighterFrame holder = null;
			Assert.True(GameWorld.RunUntil(() => (holder = Find<FighterFrame>()) != null));
			// red_blade is the icon the treasure list reply gives treasure 230001.
			Assert.Equal(new[] { "ID:4001", "goro_head", "red_blade", "rob" }, new[] { holder.m_PlayerId.text, holder.m_PlayerIcon.spriteName, holder.m_ItemSprite.spriteName, holder.m_ButtonRob.spriteName });

			holder.SendMessage("Fight");
			Assert.True(GameWorld.RunUntil(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("BombScene")));
			AssertBattle(BattleMode.TreasureHunt);
			Assert.Contains("tgt_player_id = 4001", world.ServerLog.ToString());
			Assert.Equal(2, TreasureHuntTab.g_TabIndex);   // the screen comes back on the treasure list
			// Slot 0's amount takes the battle reply's 3 in place of the list's 2.
			Assert.Equal(3, list.m_slots[0].m_Collection.Amount);
		}
	}

	// The rob's reply is the fight's round script: the fight plays to its reward, which holds the robbed treasure, and OK
	// comes back to the treasure list.
	[Fact]
	public void TreasureRob_TheFightPlaysToItsRewardAndOkComesBackToTheTreasureList()
	{
		// A one-round fight script wrapped in the rob reply, with the robbed collection and the
		// name the reward line uses for 230001.
		string battle = "{\"success\":1," + BattleTests.Fight("win", BattleTests.Act("attack", 0, 1, 1, 2, 1, -100, "hit", true))
			+ ",\"collection\":{\"collection_id\":230001,\"series_id\":203000,\"amount\":3,\"owner\":" + Player + "},\"reward\":{\"gold\":100},\"dict\":{\"230001\":{\"name\":\"Red Blade\"}}}";
		using (GameWorld world = new GameWorld("getCollectionList", Treasures(""), "getMaterialList", Traps, "getCollectionHolders", Holders, "collectionBattle", battle))
		{
			// Places the battle scene's objects so the fight can play to its reward.
			BattleTests.PlaceBattleScenes("BattleScene - Arena2");
			TreasureListTabPage list = OpenTreasureList(world);
			list.m_BtnRob.SendMessage("OnClick");
			FighterFrame holder = null;
			Assert.True(GameWorld.RunUntil(() => (holder = Find<FighterFrame>()) != null));
			holder.SendMessage("Fight");
			NvUIBattleReward reward = BattleTests.Open<NvUIBattleReward>();
			Assert.Equal("0/100", Find<NvFightView>().m_BattlePetShow.m_OtherCharaDescs[0].mLabelHP.text);
			Assert.Equal(new[] { "100", "Red Blade x1" }, new[] { reward.m_GoldLabel.text, reward.m_ItemLabels[0].text });
			reward.SendMessage("OnOk");
			// OK loads the daily challenge scene again, and since the tab index stayed on 2 the
			// treasure list page reopens.
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene_DailyChallenge" && Find<TreasureListTabPage>() != null && Find<TreasureListTabPage>().isRun));
		}
	}

	// Opening the list after treasures were robbed plays the rob effect over their slots; robbing needs the PVP energy.
	[Fact]
	public void TreasureList_RobbedTreasuresPlayTheRobEffect_RobbingWithoutEnergyIsRefused()
	{
		// The log holds one loss: player 4003 took treasure 230001.
		using (GameWorld world = new GameWorld("getCollectionList", Treasures("{\"player_id\":4003,\"collection_id\":230001,\"result\":1}"), "getMaterialList", Traps))
		{
			Engine.PlaceOnLoad("ArrowScene", typeof(AutoDestroyAfterAnim), "Arrow");
			Engine.PlaceOnLoad("Scene_TreasureRob", typeof(TreasureRobEffect), "RobEffect");
			// A treasure battle costing 5 is more than the player's 3 energy, which the rob click
			// below relies on.
			TreasureListTabPage list = Open<TreasureListTabPage>(world, 2, "\"battle_cost_energy_pvp\":5,\"max_energy_pvp\":10");
			TreasureRobEffect effect = null;
			// Only slot 0 (230001, the robbed treasure) turns red.
			Assert.True(GameWorld.RunUntil(() => (effect = Find<TreasureRobEffect>()) != null && effect.slots[0].bg.material.color == Color.red));
			Assert.NotEqual(Color.red, effect.slots[1].bg.material.color);
			Assert.True(GameWorld.RunUntil(() => effect == null && list.m_slots[0].m_LblTreasureCount.m_NumLab.text == "2"));   // from 3 to 2

			list.m_BtnRob.SendMessage("OnClick");
			Assert.Equal("斗志不足，无法挑战", MessageBox().m_LblText.text);
			// No holder list appears, so the refusal comes before any holder request.
			Assert.Null(Find<TreasureHoldersFrameController>());
		}
	}

	// The battles for the player's treasures: a rival's details, and revenge on the one who took it.
	[Fact]
	public void TreasureHistory_ShowsTheBattles_ARivalsDetails_RevengeStartsTheFight()
	{
		// History: one battle with Taro (4003) over 230001, plus the revenge reply.
		using (GameWorld world = new GameWorld("collectionBattleHistory", "{\"success\":1,\"battle_history\":[{\"player_id\":4003,\"nickname\":\"Taro\",\"lv\":25,\"rank\":1,\"collection_id\":230001,\"result\":1}]}",
			"revengeBattle", "{\"success\":1,\"result\":\"l\",\"collection\":{\"collection_id\":230001,\"series_id\":203000,\"owner\":" + Player + "}}"))
		{
			Open<TreasureBattleListTabPage>(world, 3);
			FighterFrame frame = null;
			Assert.True(GameWorld.RunUntil(() => (frame = Find<FighterFrame>()) != null));
			Assert.Equal(new[] { "[00ff00]Taro", "success" }, new[] { frame.m_PlayerName.text, frame.m_PlayerBattleSucc.spriteName });
			Assert.True(frame.m_ExamineBtn.activeSelf);

			frame.SendMessage("ShowDetail");
			Assert.True(GameWorld.RunUntil(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("Scene_Rival")));
			Assert.Equal(4003, NvRivalSceneView.mRival.player_id);
			frame.SendMessage("Fight");
			AssertBattle(BattleMode.TreasureHunt);
			Assert.Contains("_slg_revengeBattle", world.ServerLog.ToString());
			// The trailing newline keeps collectionBattleHistory, which shares the prefix, from
			// matching.
			Assert.DoesNotContain("_slg_collectionBattle\n", world.ServerLog.ToString());
			// The tab index records the history page for the return after the fight.
			Assert.Equal(3, TreasureHuntTab.g_TabIndex);
		}
	}

	// The arena billboard's log of who challenged the player: a line for each, won or lost, in the challenger's rank colour.
	[Fact]
	public void ChallengeBillboard_BuildsTheChallengeLog()
	{
		// Billboard reply with two log entries, status "w" for Hana and "l" for Ren, and a
		// portrait resource for chara 500001.
		using (GameWorld world = new GameWorld("challengeBillboard", "{\"success\":1,\"rank\":5,\"opponents\":[],\"top10\":[{\"player_id\":3002,\"chara_id\":500001}],"
			+ "\"challenge_log\":[{\"status\":\"w\",\"nickname\":\"Hana\",\"chara_rank\":3,\"rank\":5},{\"status\":\"l\",\"nickname\":\"Ren\",\"chara_rank\":1,\"rank\":6}],"
			+ "\"resource\":{\"500001\":{\"0\":{\"res_filename\":\"ren_head\"}}}}"))
		{
			// The billboard proxy is fetched from the logged-in player by its proxy type.
			NvChallengeBillboardProxy billboard = GameWorld.LogIn(2014).GetProxy((int)NvProxy.EProxyType.ePT_ChallengeBillboard) as NvChallengeBillboardProxy;
			billboard.RequestChallengeBillboard();
			Assert.True(GameWorld.RunUntil(() => billboard.PlayerRank == 5));
			// One line per log entry, each ending in a newline: the colour prefix follows
			// chara_rank (3 and 1 here), the wording follows status, and the number is the entry's
			// rank.
			Assert.Equal("[800080]Hana[-]挑战了你，你赢了，保住了第5名\n[32CD32]Ren[-]挑战了你，你输了，排名降至第6名\n", billboard.ChallengeLogStr);
			// The portrait name comes from the resource of the top entry's chara_id 500001.
			Assert.Equal("ren_head", billboard.Top10List[0].portraitName);
		}
	}

	// The activity dialog's bonus tab: an item for each score step, reached or not; an item shows what it gives.
	[Fact]
	public void ActivityBonus_ItemsForTheScoreSteps_AnItemShowsItsGift()
	{
		// One event with score 150 and reward steps at 100 and 200 points; only the first step's
		// item 800101 has a name in dict.
		using (GameWorld world = new GameWorld("eventsBillboard", "{\"success\":1,\"events\":[{\"event_id\":700001,\"status\":1,\"type\":1,\"req_version\":\"1.0.0.0.0\",\"score\":150,"
			+ "\"step_reward\":{\"100\":800101,\"200\":800102}}],\"dict\":{\"700001\":{\"name\":\"Moon Festival\"},\"800101\":{\"name\":\"Silver Box\",\"description\":\"A box of silver\"}}}"))
		{
			GameWorld.LogIn(2014);
			ActivityDlg dlg = Engine.PlaceInScene(typeof(ActivityDlg), "ActivityDlg") as ActivityDlg;
			dlg.Open();
			// The page label 1/1 marks the single event as loaded.
			Assert.True(GameWorld.RunUntil(() => dlg.m_page.text == "1/1"));
			dlg.SendMessage("on_Btn_Bonus");
			ActivityBonusItem[] items = dlg.m_GridBonus.GetComponentsInChildren<ActivityBonusItem>();
			// Score 150 has reached step 100 (on) but not 200 (off); item 800102 has no dict
			// entry, so its name shows the placeholder text.
			Assert.Equal(new[] { "Silver Box", "100分", "ranking_on", "name no assign", "ranking_off" },
				new[] { items[0].m_NvName.text, items[0].m_Scrore.text, items[0].m_Base.spriteName, items[1].m_NvName.text, items[1].m_Base.spriteName });
			Assert.Equal("150分", dlg.m_selfScoreBonus.text);
			// Clicking an item opens the item message with the gift's description from dict.
			items[0].OnItemClick();
			NvItemUseMessage gift = Find<NvItemUseMessage>();
			Assert.Equal("A box of silver", gift.mGiftDescription.text);
		}
	}
}
