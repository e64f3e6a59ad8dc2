// Battles: a caller sets the battle type and loads a battle scene; the scene's NvFightSceneController starts the fight
// (NvFightController/Model/View), which gets its script (or takes the one the caller handed over), creates the
// fighters, plays every action to the end and shows the result, the reward and the way back.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// A fighter of the script: chara 500001 (Combat Prefabs tables) on a side (1 ours, 2 theirs) at a box.
	static string Actor(int side, int pos, int hp = 100)
	{
		// The fighter is keyed by its box, so a side holds one fighter per box. Every fighter
		// starts at 100 of 100 HP unless hp is given.
		return "\"" + pos + "\":{\"chara_id\":500001,\"side\":" + side + ",\"position\":" + pos + ",\"hp\":" + hp + ",\"hp_max\":100,\"mp\":0,\"mp_max\":100}";
	}

	// An action: the actor (side, box) uses the skill on the target (side, box) with that result; dead: the target falls.
	internal static string Act(string type, int skill, int side, int pos, int tside, int tpos, int hp, string result, bool dead = false, string buffs = "")
	{
		// buffs goes inside the actor object and must start with a comma or be empty. dead adds
		// the battle status that makes the target fall.
		return "{\"action_type\":\"" + type + "\",\"action_id\":" + skill + ",\"actor\":{\"chara_id\":500001,\"side\":" + side + ",\"position\":" + pos
			+ ",\"mp_delta\":10" + buffs + "},\"others\":[{\"chara_id\":500001,\"side\":" + tside + ",\"position\":" + tpos + ",\"hp_delta\":" + hp
			+ ",\"result\":\"" + result + "\"" + (dead ? ",\"battle_status\":{\"-1\":1}" : "") + "}]}";
	}

	// The battle part of a reply: one fighter a side, the rounds (each a list of actions) and the result.
	internal static string Fight(string result, params string[] rounds)
	{
		// Rounds are numbered from 1 in the order given. Each argument is already a comma-joined
		// list of actions.
		string r = string.Join(",", rounds.Select((a, i) => "{\"round_num\":" + (i + 1) + ",\"action\":[" + a + "]}"));
		// Both sides have one fighter at box 1. Their gids are 1 for ours and -1 for theirs, the
		// names the views carry.
		return "\"p1\":{" + Actor(1, 1) + "},\"p2\":{" + Actor(2, 1) + "},\"round\":{\"Round\":[" + r + "]},\"result\":\"" + result + "\"";
	}

	/// <summary>
	/// The owner's gold of 150 is what the player's money must read after the battle. The reward's
	/// exp 10 and gold 50 are what the reward dialog shows.
	/// </summary>
	internal const string Win = "\"reward\":{\"exp\":10,\"gold\":50},\"owner\":{\"player_id\":1001,\"gold\":150},\"dict\":{\"500001\":{\"name\":\"Kage\"}}";
	/// <summary>
	/// This starts with a comma, so it goes straight after a Fight part that is not wrapped in a
	/// battle object.
	/// </summary>
	const string Rival = ",\"tgt_owner\":{\"player_id\":2002,\"nickname\":\"Rival\"}";

	// The game logged in, the battle scenes placing their scripts as the scenes hold them.
	internal static GameWorld World(params string[] replies)
	{
		// The replies pair each command with its reply.
		GameWorld world = new GameWorld(replies);
		GameWorld.LogIn(1001);
		NvTutorialManager.getInstance().mPlayerLevel = 30;   // past the tutorial, as the login sets it
		// Both arena scenes are prepared because some callers load Arena2.
		PlaceBattleScenes("BattleScene - Arena", "BattleScene - Arena2");
		return world;
	}

	internal static void PlaceBattleScenes(params string[] scenes)
	{
		foreach (string scene in scenes)
		{
			Engine.PlaceOnLoad(scene, typeof(NvFightSceneController), "NvFightSceneControllerObj");
			Engine.PlaceOnLoad(scene, typeof(Camera), "SceneCamera");
			// Camera and ShakeCamera share the SceneCamera object, so a shake moves the camera
			// that renders the scene.
			Engine.PlaceOnLoad(scene, typeof(ShakeCamera), "SceneCamera");
			Engine.PlaceOnLoad(scene, typeof(FightCamAnimCtr), "FightCamera");
			Engine.PlaceOnLoad(scene, typeof(NvSpeedLineController), "SpeedLine");
		}
		// The fight dialogs are placed in the fight UI scene, which is apart from the battle
		// scenes.
		Engine.PlaceOnLoad("Scene_UI_Fight", typeof(NvUIDialogManager), "FightUIRoot");
	}

	// What a caller does: the battle type (and the script it already has), then the battle scene.
	static void Enter(BattleMode mode, MsgBase msg = null, string scene = "BattleScene - Arena")
	{
		// The battle type and any script are set before the scene loads, since the scene's
		// controller starts the fight from them.
		GameWorld.Manager<NvBattleManager>().SetBattleType(mode, msg);
		GameWorld.Manager<SceneManager>().ChangeScene(scene);
	}

	internal static T Open<T>(int frames = 2000) where T : NvUIDialogBase
	{
		T dlg = null;
		// A dialog counts as open only once it exists and is running. Finding the object alone is
		// not enough.
		Assert.True(GameWorld.RunUntil(() => (dlg = UnityEngine.Object.FindObjectOfType(typeof(T)) as T) != null && dlg.isRun, frames), typeof(T).Name + " not open");
		return dlg;
	}

	static NvFightView View() { return UnityEngine.Object.FindObjectOfType(typeof(NvFightView)) as NvFightView; }

	[Fact]
	public void DungeonBattle_PlaysEveryActionShowsResultAndRewardAndOkGoesBackToTheArea()
	{
		// Round 1: a critical for 60 and a dodge for 0. Round 2: 40 that fells the target. 60 + 40
		// leaves them at 0/100, and ours stays at 100/100.
		string reply = "{\"success\":1,\"dungeon_battle\":{" + Fight("win", Act("attack", 0, 1, 1, 2, 1, -60, "critical") + "," + Act("attack", 0, 2, 1, 1, 1, 0, "dodge"),
			Act("attack", 0, 1, 1, 2, 1, -40, "hit", true)) + "}," + Win + "}";
		using (GameWorld world = World("dungeonExplore", reply))
		{
			// The area map is loaded first, so there is a scene before the battle for OK to return
			// to.
			GameWorld.Manager<SceneManager>().ChangeScene("Scene_UI_Area");   // the area map, where the dungeon is chosen
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene_UI_Area"));
			PlayerPrefs.SetInt("current_dungeon_id", 610101);
			PlayerPrefs.SetInt("current_maxbattle_id", 1);
			Enter(BattleMode.DungeonBattle);
			NvUIBattleReward reward = Open<NvUIBattleReward>();
			// Double spaces are folded so the match does not rest on the log's spacing.
			Assert.Contains("dungeon_id = 610101", world.ServerLog.ToString().Replace("  ", " "));
			Assert.Equal("win", View().m_BattleEndDlg.m_ResultSprite.spriteName);
			NvUIBattlePetShow teams = View().m_BattlePetShow;
			Assert.Equal("0/100", teams.m_OtherCharaDescs[0].mLabelHP.text);
			Assert.Equal("100/100", teams.m_OurCharaDescs[0].mLabelHP.text);
			Assert.Equal("10", reward.m_ExpLabel.text);
			Assert.Equal("50", reward.m_GoldLabel.text);
			Assert.Equal(150, NvPlayerManager.getInstance().CurrentPlayer.money);
			reward.SendMessage("OnOk");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene_UI_Area"));
			Assert.False(GameWorld.Manager<NvBattleManager>().IsFighting());
		}
	}

	// Each caller's battle type asks for its own script (or plays the one handed over) and OK leads back to its scene;
	// a train battle goes to the train scene only (not on to the scene before the battle).
	[Theory]
	[InlineData(BattleMode.FriendPk, "challengeBattle", "friend_pk = 1", "FriendsScene")]
	[InlineData(BattleMode.PkBattle, "challengeBattle", "tgt_player_id = 2002", "Scene_DailyChallenge")]
	[InlineData(BattleMode.ChanllegeInRaidBoss, "challengeBattle", "random_pk = 1", "Scene_RaidBoss")]
	[InlineData(BattleMode.TrainBattle, "rankupBattle", "dungeon_id = 619003", "Scene_Train")]
	[InlineData(BattleMode.HuntBattle, "hunteryardBattle", "phye_id = 7", "Scene - ConstructionSite")]
	[InlineData(BattleMode.TreasureHunt, null, null, "Scene_DailyChallenge")]
	public void EachBattleType_GetsItsScriptAndOkGoesBackToItsCaller(BattleMode mode, string command, string argument, string back)
	{
		string battle = Fight("win", Act("attack", 0, 1, 1, 2, 1, -100, "hit", true));
		// Train scripts come under dungeon_battle and hunt scripts under hy_battle. The other
		// types read the fight at the top level along with the rival.
		string reply = "{\"success\":1," + (mode == BattleMode.TrainBattle ? "\"dungeon_battle\":{" + battle + "}" : mode == BattleMode.HuntBattle ? "\"hy_battle\":{" + battle + "}" : battle + Rival) + "," + Win + "}";
		// A type that is handed its script registers no command, and "none" keeps the reply list
		// in pairs.
		using (GameWorld world = World(command ?? "none", reply))
		{
			NvBattleManager battles = GameWorld.Manager<NvBattleManager>();
			// All three ids are set for every row. Each row checks only the one its type sends.
			battles.SetPkTargetPlayerId(2002);
			battles.SetTrainDungeonId(619003);
			battles.SetHuntId(7);
			// For TreasureHunt the script is parsed and handed over, so no request may reach the
			// server.
			Enter(mode, command == null ? NvLitJson.JsonMapper.ToObject<MsgPKRound>(reply) : null, "BattleScene - Arena2");
			Open<NvUIBattleReward>().SendMessage("OnOk");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == back));
			// Five more frames pass to show that the return does not move on to yet another scene.
			GameWorld.RunUntil(() => false, 5);
			Assert.Equal(back, Application.loadedLevelName);
			if (argument != null) Assert.Contains(argument, world.ServerLog.ToString());
			else Assert.DoesNotContain("request", world.ServerLog.ToString());
		}
	}

	// One attack and a buff: a skill's name goes up over its user, the hit or critical damage over its target (its HP
	// follows), a dodge shows the dodge word, the buff it adds shows its name and takes effect in a later round (a
	// buff hit), then goes; the next action starts only when the last one is over.
	[Fact]
	public void Attack_ShowsSkillNameDamageDodgeAndBuffAsTheScriptSays()
	{
		string poison = ",\"buff_delta\":[{\"buff_id\":1,\"buff_ins\":5,\"status\":\"{0}\"}]";
		// The buff "add" is spliced into the target's entry, the only one with a result key.
		// Substring drops poison's leading comma, and one is put back before result.
		string craft = Act("craft", 5000011, 1, 1, 2, 1, -30, "critical").Replace("\"result\"", poison.Replace("{0}", "add").Substring(1) + ",\"result\"");
		// Round 2 opens with the buff acting on the target for -10 HP, then removing it.
		string effect = "{\"action_type\":\"buff\",\"action_id\":1,\"actor\":{\"chara_id\":500001,\"side\":2,\"position\":1,\"hp_delta\":-10"
			+ poison.Replace("{0}", "action") + "}}";
		string over = "{\"action_type\":\"buff\",\"action_id\":1,\"actor\":{\"chara_id\":500001,\"side\":2,\"position\":1" + poison.Replace("{0}", "remove") + "}}";
		string reply = "{\"success\":1,\"dungeon_battle\":{" + Fight("win", craft + "," + Act("attack", 0, 2, 1, 1, 1, 0, "dodge"), effect + "," + over) + "}," + Win + "}";
		using (World("dungeonExplore", reply))
		{
			Enter(BattleMode.DungeonBattle);
			NvUIBattlePetShow teams = null;
			Assert.True(GameWorld.RunUntil(() => (teams = View()?.m_BattlePetShow) != null && teams.isRun, 1000));
			// gid 1 is our fighter and -1 is theirs, side 2 at box 1.
			Func<int, string, Transform> board = (gid, path) => GameObject.Find("Character_id(500001) gid(" + gid + ")").transform.Find("FightBB2/hurtboardnode/" + path).GetComponent<NvBillboard>().Entity.transform;
			Func<int, string, string> label = (gid, path) => board(gid, path).GetComponentInChildren<UILabel>().text;
			Func<int, string, int> damage = (gid, path) => board(gid, path).GetComponentInChildren<NvUINumLabel>().Value;
			// 100 - 30 from the critical gives 70/100. The buff's -10 later brings it to 60/100.
			Assert.True(GameWorld.RunUntil(() => teams.m_OtherCharaDescs[0].mLabelHP.text == "70/100", 1000));
			Assert.Equal("火遁", label(1, "SkillName"));
			Assert.Equal(-30, damage(-1, "damage_hint_cri"));
			Assert.True(teams.m_OtherCharaDescs[0].mImgStatus[0].gameObject.activeSelf);   // the buff's mark
			Assert.True(GameWorld.RunUntil(() => label(1, "SkillName") == "闪避", 1000));
			Assert.Equal("100/100", teams.m_OurCharaDescs[0].mLabelHP.text);
			Assert.True(GameWorld.RunUntil(() => teams.m_OtherCharaDescs[0].mLabelHP.text == "60/100", 1000));
			Assert.Equal(-10, damage(-1, "damage_hint"));
			Assert.Contains("中毒", label(-1, "BuffCreateprafb"));
			Open<NvUIBattleReward>();
			// The buff was removed in round 2, so its mark is off by the time the reward shows.
			Assert.False(teams.m_OtherCharaDescs[0].mImgStatus[0].gameObject.activeSelf);
		}
	}

	// Skip and help: the skip button tells the server and jumps to the result; a raid boss that still stands lets the
	// player ask friends for help, and the helpers who answered are shown; OK goes back to the raid boss scene.
	[Fact]
	public void SkipJumpsToTheResultAndAskingForHelpShowsTheHelpers()
	{
		// Neither fighter falls, so the boss still stands and the player may ask for help.
		string boss = "{\"success\":1,\"instance_id\":33,\"raidboss_battle\":{" + Fight("lose", Act("attack", 0, 1, 1, 2, 1, -30, "hit"), Act("attack", 0, 2, 1, 1, 1, -30, "hit")) + "}}";
		string helpers = "{\"success\":1,\"player_list\":[{\"nickname\":\"Ally\",\"lv\":30}]}";
		using (GameWorld world = World("skipBattle", "{\"success\":1}", "askAssistance", helpers))
		{
			// The boss script is handed over, so only skip and ask for help reach the server.
			Enter(BattleMode.BossBattle, NvLitJson.JsonMapper.ToObject<MsgBossBattle>(boss));
			NvUIBattleSkip skip = Open<NvUIBattleSkip>();
			skip.SendMessage("OnSkip");
			NvUIBattleBossFightEnd end = Open<NvUIBattleBossFightEnd>();
			Assert.Contains("request _slg_skipBattle", world.ServerLog.ToString());
			Assert.Equal("lose", end.m_ResultSprite.spriteName);
			// After a skip no fighter views remain.
			Assert.Empty(GameWorld.Manager<NvCharacterController>().m_CharactersViewMap);
			end.SendMessage("OnAskFriendHelp");
			NvUIBattleBossHelperShowDlg shown = Open<NvUIBattleBossHelperShowDlg>();
			Assert.Contains("instance_id = 33", world.ServerLog.ToString());
			Assert.Contains("Ally", shown.GetComponentInChildren<NvRaidBossHelperItem>().m_NameLabel.text);
			shown.SendMessage("OnOk");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene_RaidBoss"));
		}
	}

	// A friend's help: the friend of the script (rf_ours, school 3: chara 500005, help skill 300003) is shown coming,
	// runs in from the side and attacks the other team before the script's actions play, which then play to the
	// result; the reward names the friend.
	[Fact]
	public void FriendHelp_ComesInAndAttacksBeforeTheRounds()
	{
		string reply = "{\"success\":1," + Fight("win", Act("attack", 0, 1, 1, 2, 1, -100, "hit", true)) + Rival
			+ ",\"rf_ours\":{\"nickname\":\"Friend\",\"lv\":25,\"school\":3,\"gender\":0,\"chara_id\":500005}," + Win + "}";
		using (World("challengeBattle", reply))
		{
			Enter(BattleMode.PkBattle, null, "BattleScene - Arena2");
			NvUIHelpAttackDlg banner = Open<NvUIHelpAttackDlg>();
			Assert.Equal("Friend", banner.m_LeftNameLabel.text);
			Assert.Equal("xiren01M", banner.m_LeftHeadSprite.spriteName);
			NvFightController fight = NvGlobalFunc.GetFightController();
			// The helper joins our team at gid 10 and runs to the place of box 8.
			Transform helper = fight.m_MyTeam[10].transform;
			Assert.Equal("Character_id(500005) gid(10)", helper.name);
			Assert.True(GameWorld.RunUntil(() => helper.position == NvGlobalFunc.GetFightPostionController().GetPostion(8), 1000));
			Transform name = helper.Find("FightBB2/hurtboardnode/SkillName").GetComponent<NvBillboard>().Entity.transform;
			Assert.True(GameWorld.RunUntil(() => name.GetComponentInChildren<UILabel>().text == "援护", 1000));
			// Their HP is still 100, so the script's first action has not yet run.
			Assert.Equal("100/100", View().m_BattlePetShow.m_OtherCharaDescs[0].mLabelHP.text);   // the script's actions have not begun
			Assert.Equal("Friend", Open<NvUIBattleReward>().m_FriendNameLabel.text);
			Assert.Equal("0/100", View().m_BattlePetShow.m_OtherCharaDescs[0].mLabelHP.text);
		}
	}

	// A dungeon monster (chara 510203) fights with its family's default skill (5100000): its plain attack hits, and the
	// battle plays on to the result.
	[Fact]
	public void MonsterBattle_TheMonstersAttackHitsAndTheBattleReachesItsResult()
	{
		string fight = Fight("win", Act("attack", 0, 2, 1, 1, 1, -30, "hit") + "," + Act("attack", 0, 1, 1, 2, 1, -100, "hit", true));
		// The replace swaps every side-2 chara id: the fighter and the actions naming it. Its
		// attack leaves ours at 70/100.
		string reply = "{\"success\":1,\"dungeon_battle\":{" + fight.Replace("\"chara_id\":500001,\"side\":2", "\"chara_id\":510203,\"side\":2") + "}," + Win + "}";
		using (World("dungeonExplore", reply))
		{
			Enter(BattleMode.DungeonBattle);
			NvUIBattlePetShow teams = null;
			Assert.True(GameWorld.RunUntil(() => (teams = View()?.m_BattlePetShow) != null && teams.isRun, 1000));
			Assert.True(GameWorld.RunUntil(() => teams.m_OurCharaDescs[0].mLabelHP.text == "70/100", 1000));
			Assert.Equal("win", Open<NvUIBattleEnd>().m_ResultSprite.spriteName);
			Assert.Equal("0/100", teams.m_OtherCharaDescs[0].mLabelHP.text);
		}
	}

	// A skill's effects: its go effect is created at the go event of the motion, aimed at the target, and hits it (its
	// art is blank, so it hits at once: the damage comes with it), then goes; the hit effect plays on the target at the
	// skill's hit effect speed and goes.
	[Fact]
	public void SkillEffects_AreCreatedHitAndAreDeletedInOrder()
	{
		string reply = "{\"success\":1,\"dungeon_battle\":{" + Fight("win", Act("craft", 5000012, 1, 1, 2, 1, -100, "hit", true)) + "}," + Win + "}";
		using (World("dungeonExplore", reply))
		{
			Enter(BattleMode.DungeonBattle);
			GameObject efxNode = GameWorld.Manager<NvEfxController>().GetEfxNode();
			// Effects are found by name prefix among the listeners under the effect node.
			Func<string, NvParticleListener> efx = name => efxNode.GetComponentsInChildren<NvParticleListener>().FirstOrDefault(l => l.name.StartsWith(name));
			NvParticleListener blade = null;
			Assert.True(GameWorld.RunUntil(() => (blade = efx("wind_blade")) != null, 1000));
			NvUIBattlePetShow teams = View().m_BattlePetShow;
			Assert.Equal("100/100", teams.m_OtherCharaDescs[0].mLabelHP.text);
			Assert.Equal("Character_id(500001) gid(-1)", blade.m_Hunt.transform.root.name);   // aimed at the target
			NvParticleListener hit = null;
			Assert.True(GameWorld.RunUntil(() => (hit = efx("wind_hit")) != null, 100));
			Assert.Equal(2f, hit.m_Efx.m_Speed);   // the skill's hit effect speed
			Assert.False(blade.gameObject.activeSelf);
			Assert.True(GameWorld.RunUntil(() => teams.m_OtherCharaDescs[0].mLabelHP.text == "0/100", 100));
			Assert.True(GameWorld.RunUntil(() => !hit.gameObject.activeSelf, 100));
			Open<NvUIBattleReward>();
		}
	}

	// Camera effects: a skill's camera effect tints the scene and hides the fighters it does not involve until the
	// skill hits, its camera shock shakes the scene camera; a won battle with the scene's team places plays the win
	// camera: the standing fighters go to their places and take the win pose before the result shows.
	[Fact]
	public void CameraEffects_HideOthersUntilTheHitShakeAndTheWinCameraPlacesTheWinners()
	{
		string reply = "{\"success\":1,\"dungeon_battle\":{" + Fight("win", Act("craft", 5000013, 1, 1, 2, 1, -100, "hit", true)) + "}," + Win + "}";
		using (World("dungeonExplore", reply))
		{
			Enter(BattleMode.DungeonBattle);
			FightCamAnimCtr cam = null;
			Assert.True(GameWorld.RunUntil(() => (cam = UnityEngine.Object.FindObjectOfType(typeof(FightCamAnimCtr)) as FightCamAnimCtr) != null));
			// Nine places per side. Our first place, (-30, 0, 5), is where the winner at gid 1
			// must end up.
			for (int i = 0; i < 9; i++)   // the scene's places of the teams for the win camera
			{
				cam.m_MyTeamPos.Add(new GameObject("MyPos" + i) { transform = { position = new Vector3(-30 - i, 0, 5) } }.transform);
				cam.m_OtherTeamPos.Add(new GameObject("OtherPos" + i) { transform = { position = new Vector3(30 + i, 0, 5) } }.transform);
			}
			NvCameraEfxController efx = GameWorld.Manager<NvCameraEfxController>();
			Assert.True(GameWorld.RunUntil(efx.IsInCameraEfx, 1000));
			NvCharacterController characters = GameWorld.Manager<NvCharacterController>();
			Assert.True(characters.GetCharacterView(1).m_IsVisable);
			Assert.False(characters.GetCharacterView(-1).m_IsVisable);
			Transform shake = (UnityEngine.Object.FindObjectOfType(typeof(ShakeCamera)) as ShakeCamera).transform;
			// The camera's rest position, kept so any shake shows as a change.
			Vector3 still = shake.localPosition;
			Assert.True(GameWorld.RunUntil(() => shake.localPosition != still, 100));   // the skill's shock
			Assert.False(efx.IsInCameraEfx());
			NvCharacterView winner = characters.GetCharacterView(1);
			Assert.True(GameWorld.RunUntil(() => winner.m_CurMotion.m_MotionId == (int)NvConst.RoleActionIndex.WinActionIndex, 300));
			Assert.Equal(new Vector3(-30, 0, 5), winner.transform.position);
			Open<NvUIBattleReward>();
		}
	}

	// A skill's camera effect that lasts a time (TimeOver) ends by itself after that time: the scene's tint goes and
	// the fighters it hid show again, though nothing else ends it.
	[Fact]
	public void CameraEffects_ATimedCameraEffectEndsAfterItsTime()
	{
		string reply = "{\"success\":1,\"dungeon_battle\":{" + Fight("win", Act("craft", 5000013, 1, 1, 2, 1, -100, "hit", true)) + "}," + Win + "}";
		using (World("dungeonExplore", reply))
		{
			// The skill's camera effect is changed before the battle starts, so this battle uses
			// the timed end.
			NvCameraEfx timed = GameWorld.Manager<NvSkillController>().GetSkillById(5000013).m_CameraEfx;
			timed.m_CameraEfxOverType = (int)CameraEfxOverType.TimeOver;
			timed.m_Passtime = 1;
			Enter(BattleMode.DungeonBattle);
			NvCameraEfxController efx = GameWorld.Manager<NvCameraEfxController>();
			Assert.True(GameWorld.RunUntil(efx.IsInCameraEfx, 1000));
			NvCharacterView other = GameWorld.Manager<NvCharacterController>().GetCharacterView(-1);
			Assert.False(other.m_IsVisable);
			Assert.True(GameWorld.RunUntil(() => !efx.IsInCameraEfx(), 45));   // a second at 30 frames a second
			Assert.True(other.m_IsVisable);
			Open<NvUIBattleReward>();
		}
	}

	// The overlays follow the battle: the banner shows which battle of the dungeon this is, the first-attack banner
	// who begins, the HUD the acting fighter and his skill queue; a lost dungeon battle offers to fight again, which
	// asks the server for the same battle once more (cont 1).
	[Fact]
	public void Overlays_FollowTheBattleAndALostDungeonBattleIsFoughtAgain()
	{
		string fight = Fight("lose", Act("attack", 0, 2, 1, 1, 1, -50, "hit") + "," + Act("craft", 5000011, 1, 1, 2, 1, -10, "hit") + ","
			+ Act("attack", 0, 2, 1, 1, 1, -50, "hit", true)).Replace("\"mp_max\":100}", "\"mp_max\":100,\"craft_list\":{\"1_id\":5000011}}");
		// The resource maps skill 5000011 to the icon the HUD must show.
		string reply = "{\"success\":1,\"dungeon_battle\":{" + fight + "},\"resource\":{\"5000011\":{\"0\":{\"res_filename\":\"skill_fire\"}}}," + Win + "}";
		using (GameWorld world = World("dungeonExplore", reply))
		{
			// With 3 battles in the dungeon and step 2 set, the banner reads "2/3".
			PlayerPrefs.SetInt("current_maxbattle_id", 3);
			GameWorld.Manager<NvBattleManager>().SetCurStep(2);
			Enter(BattleMode.DungeonBattle);
			Assert.Equal("2/3", Open<NvUIBattleBegin>().m_StepLabel.text);
			// The first action is by side 2, so the first-attack banner names the other side.
			Assert.Equal("adversary", Open<NvUIBattleFirstAttackShow>().m_ShowSprite.spriteName);
			Assert.True(GameWorld.RunUntil(() => View().m_BattleHudDlg.isRun && View().m_BattleHudDlg.m_SkillIconGroup[0].m_Icon.spriteName == "skill_fire", 1000));
			Assert.True(View().m_BattleHudDlg.m_SideNodePair[0].activeSelf);
			Assert.False(View().m_BattleHudDlg.m_SideNodePair[1].activeSelf);
			Assert.Equal("lose", Open<NvUIBattleEnd>().m_ResultSprite.spriteName);
			Open<NvUIBattleResurrection>().SendMessage("OnContinue");
			// Fighting again asks with cont 1 for the same step, 2.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("cont = 1"), 600));
			Assert.Contains("step = 2", world.ServerLog.ToString());
			Open<NvUIBattleBegin>();
		}
	}

	// A fighter is built from its appearance (its model, shadow and fade), runs in to its place and waits; the motion
	// of its skill plays on its model and the motion's events drive the action; a fallen fighter fades out and is gone.
	[Fact]
	public void Fighters_AreBuiltFromTheirAppearancePlayTheirMotionsAndFadeWhenTheyFall()
	{
		string reply = "{\"success\":1,\"dungeon_battle\":{" + Fight("win", Act("attack", 0, 1, 1, 2, 1, -100, "hit", true)) + "}," + Win + "}";
		using (World("dungeonExplore", reply))
		{
			Enter(BattleMode.DungeonBattle);
			NvCharacterController characters = GameWorld.Manager<NvCharacterController>();
			NvCharacterView runner = null;   // runs in to its place: Combat Prefabs/Motion 1004
			// Our fighter plays the run clip while it is still away from its place.
			Assert.True(GameWorld.RunUntil(() => (runner = characters.GetCharacterView(1)) != null && runner.m_CurMotion.m_ClipName == "fight_run_01", 1000));
			Assert.NotEqual(runner.GetTargetPos(), runner.transform.position);
			Assert.True(GameWorld.RunUntil(() => View()?.m_BattleFirstAtkShowDlg != null, 1000));   // all in place
			NvCharacterView ours = characters.GetCharacterView(1), theirs = characters.GetCharacterView(-1);
			Assert.Equal("yaksha_playerM", ours.GetResObj().name);   // Combat Prefabs/Appearance
			Assert.NotNull(ours.transform.Find("shadowperfab(Clone)"));
			Assert.NotNull(ours.GetComponent<NvCharacterFade>());
			Assert.Equal(NvGlobalFunc.GetFightPostionController().GetPostion(-1), theirs.transform.position);   // Combat Prefabs/FightPos
			Assert.Equal("fight_wait_01", ours.m_CurMotion.m_ClipName);   // Combat Prefabs/Motion 1000
			Assert.NotNull(ours.GetResObj().animation.GetClip("fight_wait_01"));
			Assert.True(GameWorld.RunUntil(() => ours.m_CurMotion.m_ClipName == "fight_attack_01", 500));
			Assert.True(GameWorld.RunUntil(() => theirs.m_CurMotion.m_ClipName == "fight_dead_01", 200));
			// A destroyed object compares equal to null here, as with Unity objects, so this waits
			// for the fade to end.
			Assert.True(GameWorld.RunUntil(() => theirs == null, 300));   // faded out and gone
			Assert.False(NvGlobalFunc.GetFightController().m_OtherTeam.ContainsKey(-1));
			Open<NvUIBattleReward>();
		}
	}

	// Dungeon availability: the proxy asks whether a dungeon may be entered and keeps the answer on the player for
	// the screen that asked (which then opens the area to enter it).
	[Fact]
	public void DungeonAvail_AsksTheServerAndKeepsTheAnswer()
	{
		using (GameWorld world = World("isDungeonAvail", "{\"success\":1,\"dungeon_avail\":1}"))
		{
			NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			NvDungeonAvailProxy proxy = player.GetProxy((int)NvProxy.EProxyType.ePT_DungeonAvail) as NvDungeonAvailProxy;
			// The listener is registered before the request so the reply's answer reaches it.
			Listener listener = new Listener();
			proxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_DUNGEON_AVAIL, listener);
			proxy.RequestDungeonAvail(610105);
			Assert.True(GameWorld.RunUntil(() => listener.OkId == (uint)NetworkUtils.ENetworkCmd.eNC_MSG_DUNGEON_AVAIL));
			Assert.Equal(1, player.dungeon_avail);
			Assert.Contains("dungeon_id = 610105", world.ServerLog.ToString());
		}
	}

	// Story lines of a dungeon step: the lines before the battle play one after the other (a tap goes on) and the
	// battle begins after the last; the lines after it play before the result.
	[Fact]
	public void ScenarioLines_PlayBeforeAndAfterTheBattleAndATapGoesOn()
	{
		// Lines with after 0 play before the battle and after 1 after it. Type 1 is an aside
		// without a speaker.
		string lines = "\"dialog\":[{\"after\":0,\"side\":1,\"type\":0,\"name\":\"Kakashi\",\"portrait\":\"kaka\",\"content\":\"Wolves ahead.\"},"
			+ "{\"after\":0,\"type\":1,\"content\":\"The forest is quiet.\"},{\"after\":1,\"side\":2,\"name\":\"Wolf\",\"content\":\"Grr.\"}]";
		string reply = "{\"success\":1,\"dungeon_battle\":{" + Fight("win", Act("attack", 0, 1, 1, 2, 1, -100, "hit", true)) + "}," + lines + "," + Win + "}";
		using (World("dungeonExplore", reply))
		{
			// The story controller is placed only in this test's battle scene.
			Engine.PlaceOnLoad("BattleScene - Arena", typeof(NvScenarioController), "NvScenarioController");
			Enter(BattleMode.DungeonBattle);
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "BattleScene - Arena"));
			NvScenarioController story = GameWorld.Manager<NvScenarioController>();
			Assert.True(GameWorld.RunUntil(() => !story.IsShowScenarioOver(), 1000));
			Assert.Equal("Kakashi", story.m_NameLabel.text);
			Assert.Equal("Wolves ahead.", story.m_ContentLabel.text);
			Assert.True(story.m_RightNode.activeSelf);
			story.SendMessage("OnClick");
			Assert.Equal("The forest is quiet.", story.m_ContentLabel.text);
			Assert.True(story.m_AsideNode.activeSelf);
			// No battle begin dialog exists while lines before the battle still show.
			Assert.Null(View().m_BattleBeginDlg);
			story.SendMessage("OnClick");
			Assert.False(story.m_ScenarioRoot.activeSelf);
			Open<NvUIBattleBegin>();
			Assert.True(GameWorld.RunUntil(() => story.m_ContentLabel.text == "Grr.", 1000));
			Assert.Null(View().m_BattleEndDlg);
			story.SendMessage("OnClick");
			Open<NvUIBattleEnd>();
		}
	}
}
