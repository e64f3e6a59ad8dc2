// The way into the game: boot and version check (PlatformRegister), the asset download (UIDownloadManager), the
// title's PC login (NvTitleSceneUIView), the server choice, registration, the story board, the tutorial, scene
// changes and fades, the reply effects, command polling and the sound test, each as its scene places its scripts.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a GameWorld from command names paired with their JSON replies. Serve puts a
/// plain file at a path, and Reply sets a command's reply during the test. RunUntil steps the game
/// until its condition holds. Given a second number, it returns false when the condition still
/// fails after that limit, which is how these tests show that something does not happen.
/// </summary>
public class WayInTests
{
	/// <summary>
	/// A getUserStatus reply for player 1001 at level 12. Tests change the level by replacing its
	/// "lv":12 text, and the effects test adds keys by replacing the closing "}}".
	/// </summary>
	const string Status = "{\"success\":1,\"owner\":{\"user_id\":7,\"player_id\":1001,\"lv\":12,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}}";
	/// <summary>
	/// Path prefix on the test server under which VERSION.html, the version record and the listed
	/// asset files are served.
	/// </summary>
	const string Root = "game/android_cn_V107/";

	static GameObject Find(string path) { return Engine.FindByPath(path); }

	/// <summary>
	/// Places a new component of type T on an object of the given name in the scene and returns it
	/// typed.
	/// </summary>
	static T Placed<T>(string name) where T : Component { return (T)Engine.PlaceInScene(typeof(T), name); }

	[Fact]
	public void Boot_NewerServerVersion_TakesTheProductionCheckToTheTestServer()
	{
		// A goto_test_prod of 1 in the gotoTestProd reply is what sends the production check to
		// the test server.
		using (GameWorld world = new GameWorld("gotoTestProd", "{\"success\":1,\"goto_test_prod\":1}"))
		{
			world.Serve("static/game_version", "1.0.8.0.0");
			NvConst.kUrlSandbox = "http://localhost:" + world.Server.Port;
			Placed<PlatformRegister>("PlatformRegister");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene"));
			// The release URL now points at the sandbox, and the log shows the client sent its own
			// version, 1.0.7.0.2, in the check.
			Assert.Equal(NvConst.kUrlSandbox, NvConst.kUrlRelease);
			Assert.Contains("client_version = 1.0.7.0.2", world.ServerLog.ToString());
		}
	}

	[Fact]
	public void Boot_VersionTooLowShowsTheMessageAndStays_OlderServerGoesToTheTestServerUnchecked()
	{
		// Against server version 2.0.0, the check answers goto_test_prod 0 with a download_url,
		// and the boot stops on the VersionError box.
		using (GameWorld world = new GameWorld("gotoTestProd", "{\"success\":1,\"goto_test_prod\":0,\"download_url\":\"http://x/new.apk\"}"))
		{
			world.Serve("static/game_version", "2.0.0");
			Placed<PlatformRegister>("PlatformRegister");
			NvMessageBox box = null;
			Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null));
			Assert.Equal(GameWorld.Manager<NvLocalizationManager>().GetValue("VersionError"), box.m_LblText.text);
			// The title never loads within 60 runs while the box is up.
			Assert.False(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene", 60));
		}
		using (GameWorld world = new GameWorld())
		{
			// An older server version, 1.0.6, skips the check: the release URL still becomes the
			// sandbox, but gotoTestProd never reaches the server log.
			world.Serve("static/game_version", "1.0.6");
			NvConst.kUrlSandbox = "http://localhost:" + world.Server.Port;
			Placed<PlatformRegister>("PlatformRegister");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene"));
			Assert.Equal(NvConst.kUrlSandbox, NvConst.kUrlRelease);
			Assert.DoesNotContain("gotoTestProd", world.ServerLog.ToString());
		}
	}

	// The asset root names version 3; its record lists two files to download before the title.
	static UIDownloadManager BootToDownload(GameWorld world)
	{
		// VERSION.html names 3, so the boot fetches verRec3 for that version's file list.
		world.Serve(Root + "VERSION.html", "3");
		// Each verDic key becomes a file name built from its ext and Ver. Config/motion with ext
		// cn and Ver 2 is fetched as Config/motion_cn.v2, and Config/skill with Ver 1 as
		// Config/skill.v1. Only skill is served here, and each caller decides about motion.
		world.Serve(Root + "verRec3", "{\"ver\":3,\"verDic\":{\"Config/skill\":{\"Level\":0,\"Ver\":1,\"Size\":3000},"
			+ "\"Config/motion\":{\"Level\":0,\"Ver\":2,\"ext\":\"cn\",\"Size\":2000000}}}");
		world.Serve(Root + "Config/skill.v1", "skill");
		Engine.PlaceOnLoad("Scene - Download", typeof(UIDownloadManager), "Download");
		Placed<PlatformRegister>("PlatformRegister");
		Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene - Download"));
		// One more step lets the placed manager start before the caller reads its labels.
		Engine.Step();
		return Object.FindObjectOfType(typeof(UIDownloadManager)) as UIDownloadManager;
	}

	[Fact]
	public void Download_ListedFilesComeFromTheAssetRootAreSavedAndRecorded_ThenTheTitle()
	{
		using (GameWorld world = new GameWorld())
		{
			// Serving motion makes both listed files reachable, so the download can finish.
			world.Serve(Root + "Config/motion_cn.v2", "motion");
			UIDownloadManager download = BootToDownload(world);
			// The sizes 3000 and 2000000 total 2003000 bytes, which is 1956 in units of 1024, the
			// figure the label shows.
			Assert.Equal("需要下载1956K的资源", download.ntfCountLabel.text);
			download.SendMessage("OnBeginClick", null);
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene"));
			Assert.Equal("motion", File.ReadAllText(AssetConst.LOCAL_FILE_PATH + "Config/motion_cn.v2"));
			// hasList.txt records saved files by their full local path, one per line.
			Assert.Contains(AssetConst.LOCAL_FILE_PATH + "Config/skill.v1", File.ReadAllLines(AssetConst.LOCAL_FILE_PATH + "hasList.txt"));
			Assert.False(GameWorld.Manager<AssetBundleLoader>().IsNeedPreload());
		}
	}

	[Fact]
	public void Download_UnreachableFileIsRetriedAndReported_YesDownloadsAgain()
	{
		using (GameWorld world = new GameWorld())
		{
			// Motion is never served at first, so each of its requests fails.
			UIDownloadManager download = BootToDownload(world);
			download.SendMessage("OnBeginClick", null);
			NvMessageBox box = null;
			Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null));
			Assert.Equal(GameWorld.Manager<NvLocalizationManager>().GetValue("DownloadError"), box.m_LblText.text);
			// Splitting the log on the file name gives one more piece than there are requests, so
			// the -1 counts the requests. More than LOADING_TRY_COUNT shows the file was retried
			// before the box came up.
			Assert.True(world.ServerLog.ToString().Split("Config/motion_cn.v2").Length - 1 > AssetConst.LOADING_TRY_COUNT);
			Assert.Equal("Scene - Download", Application.loadedLevelName);
			// The file is served only now, so the download that Yes starts succeeds and goes on to
			// the title.
			world.Serve(Root + "Config/motion_cn.v2", "motion");
			box.SendMessage("OnYesClicked");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene"));
		}
	}

	[Fact]
	public void Boot_UnreachableRecordOfTheNewVersion_StillGoesOnToTheTitle()
	{
		using (GameWorld world = new GameWorld())
		{
			world.Serve(Root + "VERSION.html", "3");   // no verRec3 on the asset root
			Placed<PlatformRegister>("PlatformRegister");
			// A missing version record does not stop the boot, and the log shows it was asked for.
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene"));
			Assert.Contains("verRec3", world.ServerLog.ToString());
		}
	}

	// The title as TitleScene places it, with the player id typed into its input.
	static NvTitleSceneUIView Title(string typedId)
	{
		NvTitleSceneUIView title = Placed<NvTitleSceneUIView>("Title");
		title.m_InputKey.text = typedId;
		// The start button's sprite turning to "start" is taken as the title being ready for a
		// start click.
		Assert.True(GameWorld.RunUntil(() => title.m_btnStart.GetComponentInChildren<UISprite>().spriteName == "start"));
		return title;
	}

	[Fact]
	public void Title_TypedIdGetsItsStatus_StartLogsInLoadsTheTutorialAndEntersTheVillage()
	{
		using (GameWorld world = new GameWorld("getUserStatus", Status))
		{
			NvTitleSceneUIView title = Title("1001");
			title.SendMessage("OnBtnStartClick");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene - ConstructionSite"));
			// The typed id 1001 is what the login posts as player_id.
			Assert.Contains("player_id = 1001", world.ServerLog.ToString());
			// Level 12 from Status becomes the current player's level, and that player gets a
			// tutorial with the tutorial flag set.
			Assert.Equal(12, NvPlayerManager.getInstance().CurrentPlayer.level);
			Assert.NotNull(NvTutorialManager.getInstance().CurrentTutorial);
			Assert.True(NvTutorialManager.TUTORIAL_FLAG);
		}
	}

	[Fact]
	public void Title_RefusedIdTakesTheDefault_StoryNotSeenGoesToTheStory_EndLevelSkipsTheTutorial()
	{
		// At level 18 the same login loads no NvTutorial, and the tutorial flag ends up cleared.
		using (GameWorld world = new GameWorld("getUserStatus", Status.Replace("\"lv\":12", "\"lv\":18")))
		{
			// A story end of 0 marks the story as unseen, so start goes to StoryBoardScene rather
			// than the village.
			PlayerPrefs.SetInt("NV_STORY_END", 0);
			// "ab1" is not taken as an id, so the login posts the default player_id 155009061
			// instead.
			NvTitleSceneUIView title = Title("ab1");
			title.SendMessage("OnBtnStartClick");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "StoryBoardScene"));
			Assert.Contains("player_id = 155009061", world.ServerLog.ToString());
			Assert.Null(Object.FindObjectOfType(typeof(NvTutorial)));
			Assert.True(GameWorld.RunUntil(() => !NvTutorialManager.TUTORIAL_FLAG));
		}
	}

	[Fact]
	public void ServerChoice_ListsTheWorldsWithTheLastTwoUsed_TheChosenOneIsTheTitlesWorld()
	{
		using (GameWorld world = new GameWorld("getUserStatus", Status))
		{
			// Four worlds are listed. Mist is closed (open_flag 0) with status 4, Sand has the
			// largest display_weight and a picture URL in its description, and Leaf and Cloud are
			// open.
			world.Reply("getWorldList", "{\"success\":1,\"world_list\":{\"1\":{\"id\":1,\"name\":\"Leaf\",\"status\":3,\"open_flag\":1,\"display_weight\":1},"
				+ "\"2\":{\"id\":2,\"name\":\"Sand\",\"status\":2,\"open_flag\":1,\"display_weight\":999,\"description\":\"" + world.Server.Url + "/sand.png\"},"
				+ "\"3\":{\"id\":3,\"name\":\"Mist\",\"status\":4,\"open_flag\":0,\"display_weight\":5},"
				+ "\"4\":{\"id\":4,\"name\":\"Cloud\",\"status\":3,\"open_flag\":1,\"display_weight\":5}}}");
			world.Serve("sand.png", "picture");   // the recommended world's picture
			// The two last-used worlds are Mist (3), then Leaf (1), and they fill the first grid
			// row in that order.
			PlayerPrefs.SetInt("NV_PLAYER_WORLD_ID_1", 3);
			PlayerPrefs.SetInt("NV_PLAYER_WORLD_ID_2", 1);
			Engine.PlaceOnLoad("Scene_ServerDivide", typeof(NvServerDivideDlg), "ServerCamera/ServerDivide");
			NvTitleSceneUIView title = Title("1001");
			title.SendMessage("OnGetWorldListClicked");
			// Three server groups are built: the last-used row frame00, then frame01 with Sand,
			// then frame02 with Cloud.
			Assert.True(GameWorld.RunUntil(() => Object.FindObjectsOfType(typeof(NvServerGroupBase)).Length == 3));
			string grid = "ServerCamera/ServerDivide/m_ServerGrid/";
			Assert.Equal("Mist", Find(grid + "frame00/m_Frame1/m_ServerName").GetComponent<UILabel>().text);
			Assert.Equal("Leaf", Find(grid + "frame00/m_Frame2/m_ServerName").GetComponent<UILabel>().text);
			Assert.Equal("Sand", Find(grid + "frame01/m_Frame1/m_ServerName").GetComponent<UILabel>().text);
			Assert.Equal("Cloud", Find(grid + "frame02/m_Frame1/m_ServerName").GetComponent<UILabel>().text);
			Find(grid + "frame00/m_Frame1").SendMessage("OnSelectServer");   // Mist is in maintenance
			Find(grid + "frame02/m_Frame1").SendMessage("OnSelectServer");
			// The title's selected server reads Cloud, and ServerCamera is gone, so the dialog
			// closed on that choice.
			Assert.True(GameWorld.RunUntil(() => title.m_SelectedServer.m_ServerName.text == "Cloud"));
			Assert.Null(Find("ServerCamera"));
			// A user-status post with empty handlers only shows which world the requests now
			// carry, and Cloud's id 4 appears as world_id.
			NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => { }, (id, err, user) => { });
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("world_id = 4")));
			title.SendMessage("OnBtnStartClick");
			// Start shifts the last-used worlds: Cloud (4) goes first, and Mist (3), the previous
			// first, moves to second.
			Assert.Equal(4, PlayerPrefs.GetInt("NV_PLAYER_WORLD_ID_1"));
			Assert.Equal(3, PlayerPrefs.GetInt("NV_PLAYER_WORLD_ID_2"));
		}
	}

	// The register UI as RegisterScene_UI holds it: its animation on its own object and the six character buttons.
	static RegisterSceneController RegisterScreen()
	{
		RegisterSceneController register = Placed<RegisterSceneController>("Register");
		register.m_Ani = register.gameObject.AddComponent<Animation>();
		// Buttons are added in school order 2, 1, 3, each male then female. Index 0 is a school 2
		// boy, and index 3 is a school 1 girl.
		foreach (int school in new[] { 2, 1, 3 })
			foreach (bool male in new[] { true, false })
			{
				RegisterDataComponent chara = Placed<RegisterDataComponent>("Chara" + school + male);
				chara.m_NinjaSchool = school;
				chara.m_NinjaGender = male;
				register.m_RegData.Add(chara);
			}
		return register;
	}

	[Fact]
	public void Register_ChooseSchoolAndGender_RollAName_SubmitGoesToTheStoryBoard()
	{
		string owner = "\"owner\":{\"user_id\":7,\"player_id\":3001,\"lv\":1,\"nickname\":\"Rin\",\"chara_id\":500004,\"school\":1}";
		using (GameWorld world = new GameWorld("regUser", "{\"success\":1," + owner + "}", "playerLogin", "{\"success\":1,\"player_session_id\":\"ps-3\"," + owner + "}"))
		{
			GameWorld.Manager<AssetBundleLoader>().FakeInit();   // the boot's asset loader, for the ninja shown
			RegisterSceneController register = RegisterScreen();
			Placed<SelectCharacterController>("SelectCharacter");
			Assert.True(GameWorld.RunUntil(() => register.m_SchoolDesc.text != "" && register.m_CharaterPanel.gameObject.activeSelf));   // in once the ninja is shown
			register.SendMessage("OnClickCharacter", register.m_RegData[3].gameObject);   // a crow girl
			// Index 3 is school 1, which shows the crow school name background.
			Assert.Equal("crow", register.m_SchoolNameBg.spriteName);
			register.SendMessage("GetRandomName");
			// A condition that never holds just runs 20 steps, giving the random name time to
			// arrive.
			GameWorld.RunUntil(() => false, 20);
			Assert.Matches("^(林|王|李)(小雪|明)$", register.m_NameLbl.text);
			register.SendMessage("OnPressStart");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "StoryBoardScene"));
			// Carriage returns are dropped so the posted fields match line by line. The girl at
			// index 3 is posted as school 1 and gender 1, with the rolled name.
			Assert.Contains("school = 1\n  gender = 1\n  nickname = " + register.m_NameLbl.text, world.ServerLog.ToString().Replace("\r", ""));
			Assert.Contains("player_id = 3001", world.ServerLog.ToString());
			// The playerLogin reply's player_session_id becomes the game's player session.
			Assert.Equal("ps-3", NvGame.gPlayerSessionId);
			// Registering writes a story end of 0, and the default of -1 would show the key was
			// never written.
			Assert.Equal(0, PlayerPrefs.GetInt("NV_STORY_END", -1));
		}
	}

	/// <summary>
	/// A regUser refusal with success 0. The box shows its err message text, not its empty title.
	/// </summary>
	const string NameTaken = "{\"success\":0,\"err\":{\"code\":720110,\"message\":{\"title\":\"\",\"message\":\"Name taken\"}}}";

	// The register screen's start with a name the server refuses: its message box.
	static NvMessageBox StartRefused(RegisterSceneController register)
	{
		// One step lets the placed register screen start before it takes clicks, and index 0 picks
		// a school 2 boy.
		Engine.Step();
		register.SendMessage("OnClickCharacter", register.m_RegData[0].gameObject);
		register.SendMessage("OnPressStart");
		NvMessageBox box = null;
		Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null));
		return box;
	}

	[Fact]
	public void Register_RefusedName_ShowsTheServersMessageAndStays()
	{
		using (new GameWorld("regUser", NameTaken))
		{
			Assert.Equal("Name taken", StartRefused(RegisterScreen()).m_LblText.text);
			// The loaded level name stays empty for 30 runs, so no scene is loaded after the
			// refusal.
			Assert.False(GameWorld.RunUntil(() => Application.loadedLevelName != "", 30));
		}
	}

	[Fact]
	public void Register_AfterARefusedName_AnotherNameIsPosted()
	{
		using (GameWorld world = new GameWorld("regUser", NameTaken))
		{
			RegisterSceneController register = RegisterScreen();
			// OK closes the box and leaves the loading indicator hidden.
			StartRefused(register).SendMessage("OnOkClicked");
			Assert.False(Find("Singlton/NvCommonUIManager/SystemUICamera/LoadingIndicator").activeSelf);
			register.m_NameLbl.text = "Rin";   // the name typed anew
			register.SendMessage("OnPressStart");
			// The server still answers NameTaken here, and only the posted nickname is checked.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("nickname = Rin")));
		}
	}

	[Fact]
	public void StoryBoard_PagesInContinueAndOut_MarksTheStorySeenAndEntersTheVillage()
	{
		using (new GameWorld())
		{
			PlayerPrefs.SetInt("NV_STORY_END", 0);
			StoryBoardSceneController story = Placed<StoryBoardSceneController>("Story");   // two pages in turn, four pictures
			// The two pages take turns: step i uses page i % 2, so pages 1, 2, 1, 2 show
			// StoryText1 to StoryText4.
			for (int i = 1; i <= 2; i++) story.m_Textures.Add(Find("Story/Page" + i).AddComponent<StoryBoardTexture>());
			story.m_AnimPanels = new System.Collections.Generic.List<UIPanel>();
			story.m_StoryAnims = new System.Collections.Generic.List<Animation>();
			for (int i = 1; i <= 4; i++)
			{
				story.m_AnimPanels.Add(Find("Story/Panel" + i).AddComponent<UIPanel>());
				story.m_StoryAnims.Add(Find("Story/Panel" + i).AddComponent<Animation>());
			}
			for (int i = 0; i < 4; i++)
			{
				StoryBoardTexture page = story.m_Textures[i % 2];
				// Each page must reach its normal state with its continue label shown before
				// OnContinue is sent.
				Assert.True(GameWorld.RunUntil(() => page.m_Stat == StoryBoardTexture.E_STORY_TEXTURE_STAT.STAT_NORMAL && page.m_ContinueLbl.gameObject.activeSelf));
				Assert.Equal(GameWorld.Manager<NvLocalizationManager>().GetValue("StoryText" + (i + 1)), page.m_Lbl.text);
				page.SendMessage("OnContinue");
			}
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene - ConstructionSite"));
			Assert.Equal("重建你的忍者村吧！", story.m_LastLabel.text);
			// The story end flag goes from 0 to 1 once the story has played through.
			Assert.Equal(1, PlayerPrefs.GetInt("NV_STORY_END"));
		}
	}

	[Fact]
	public void Tutorial_TheVillageLoadingItsMenuResumesTheRecordedStepPointingAtTheMenu()
	{
		using (new GameWorld("getUserStatus", Status.Replace("\"lv\":12", "\"lv\":1")))
		{
			// A recorded tutorial step of 10 is what the village resumes, as STEP_1_MISSION.
			PlayerPrefs.SetInt("NV_PLAYER_TUTORIAL_STEP", 10);
			Title("1001").SendMessage("OnBtnStartClick");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene - ConstructionSite"));
			NvPlayerManager.getInstance().CurrentPlayer.main_quest_id = 400002;
			NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
			tutorial.OnNeedWait();   // as NvConstructionController does around loading its main menu
			// The menu only has to exist under the game UI's Link node with this name, and the
			// tutorial then aims its summary tap at it.
			GameObject menu = new GameObject("MainMenuSceneView");
			menu.transform.parent = Find("Singlton/NvGameUIManager/GameUICamera/GameUILayout Camera/Link").transform;
			tutorial.OnWaitFinished();
			Assert.True(GameWorld.RunUntil(() => tutorial.mStepTree[0].activeSelf));
			Assert.Equal(E_TUTORIAL_STEP.STEP_1_MISSION, tutorial.mStep);
			Assert.Same(menu, Find("TutorialBase/TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_0_SUMMARY/Collider1")
				.GetComponent<NvTutorialMessage>().target);
		}
	}

	[Fact]
	public void Tutorial_ANewPlayerOfferedTheFirstQuestStartsTheFirstMission_TheTapPointsOnToTheLeadersHouse()
	{
		// The building list offers quest 400001 as both an available quest and the main quest,
		// with no buildings.
		string list = "{\"success\":1,\"building_list\":[],\"avail_quest_list\":[{\"quest_id\":400001,\"relate_id\":600001}],\"main_quest_id\":400001,\"const_value\":{},\"player_notice\":[]}";
		using (new GameWorld("getUserStatus", Status.Replace("\"lv\":12", "\"lv\":1"), "getBldgList", list))
		{
			const string Summary = "TutorialBase/TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_0_SUMMARY/Collider1";
			Engine.SetSerialized(Summary, typeof(NvTutorialMessage), "mStep", "STEP_1_MISSION");   // the summary's tap, as the tutorial scene holds it
			Engine.SetSerialized(Summary, typeof(NvTutorialMessage), "subStep", "-1");
			// The construction controller and the main menu's dialog manager are placed as their
			// scenes load, so the village builds its own menu view.
			Engine.PlaceOnLoad("Scene - ConstructionSite", typeof(NvConstructionController), "Construction Controller");
			Engine.PlaceOnLoad("Scene_UI_MainMenu", typeof(NvUIDialogManager), "MainMenuUIRoot");
			Title("1001").SendMessage("OnBtnStartClick");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene - ConstructionSite"));
			NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
			Assert.True(GameWorld.RunUntil(() => tutorial.mStepTree[0].activeSelf && VillageTests.Find<NvMainMenuSceneUIView>("MainMenuSceneView").isInited));
			Assert.Equal(E_TUTORIAL_STEP.STEP_1_MISSION, tutorial.mStep);
			Find(Summary).GetComponent<NvTutorialMessage>().mTree = Find(Summary).transform.parent.gameObject;   // as the scene holds it
			Find(Summary).SendMessage("OnClick");
			// The tap closes step tree 0, opens step tree 1 and records tutorial step 11.
			Assert.False(tutorial.mStepTree[0].activeSelf);
			Assert.True(tutorial.mStepTree[1].activeSelf);
			Assert.Equal(11, PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP"));
		}
	}

	[Fact]
	public void Fade_InWithTextAndOutCallBack_LoadingBarShowsWhileASceneLoads()
	{
		using (new GameWorld())
		{
			FadeManage fade = GameWorld.Manager<FadeManage>();
			Assert.True(GameWorld.RunUntil(() => fade.IsFinishLoad()));
			FadeReceiver receiver = Placed<FadeReceiver>("Receiver");
			// FadeIn calls OnFaded on the receiver's object once the fade is full, and the fade
			// then waits.
			fade.FadeIn(0.2f, FadeController.E_TYPE.E_WHITE, "Loading", receiver.gameObject, "OnFaded");
			Assert.True(GameWorld.RunUntil(() => fade.IsFadeWait()));
			Assert.Equal(1, receiver.Calls);
			Assert.Equal("Loading", fade.mController.mText.text);
			Assert.Equal(new Color(1, 1, 1, 1), fade.mController.mFadeSpr.color);
			fade.FadeOut(0.2f, receiver.gameObject, "OnFaded");
			// FadeOut makes the second call and hides the fade controller's object.
			Assert.True(GameWorld.RunUntil(() => !fade.mController.gameObject.activeSelf));
			Assert.Equal(2, receiver.Calls);

			GameObject loading = Find("Singlton/NvCommonUIManager/SystemUICamera/LoadingBg");
			SceneManager scenes = GameWorld.Manager<SceneManager>();
			// The loading background is up as soon as ChangeScene starts and goes once the new
			// scene has loaded.
			scenes.ChangeScene("TitleScene", null, true);
			Assert.True(loading.activeSelf);
			Assert.True(GameWorld.RunUntil(() => !loading.activeSelf));
			Assert.Equal("TitleScene", Application.loadedLevelName);
			scenes.SetShouldFadeOutPgBar(false);   // a scene that fades the bar out itself (the fight scene)
			scenes.ChangeScene("Scene_UI_Fight", null, true);
			// With fade-out turned off, the bar stays up for 60 runs after the scene loads, until
			// SetFadeOutPgBar takes it down.
			Assert.False(GameWorld.RunUntil(() => !loading.activeSelf, 60));
			scenes.SetFadeOutPgBar();
			Assert.True(GameWorld.RunUntil(() => !loading.activeSelf));
		}
	}

	[Fact]
	public void Effects_AReplyWithAQuestDoneALevelUpAndAnEventScore_PlaysTheirScenesInTurn()
	{
		using (GameWorld world = new GameWorld("getUserStatus", Status))
		{
			// Each effect scene gets its script placed as it loads, on the object path that scene
			// uses.
			Engine.PlaceOnLoad("QuestFinishScene", typeof(QuestFinishEffect), "Quest Finish Node");
			Engine.PlaceOnLoad("LevelupScene", typeof(LevelUpLine), "LvNode/levelup/line");
			Engine.PlaceOnLoad("ScoreGotScene", typeof(EventScoreUpScene), "ScoreGotRoot");
			NvPlayerManager players = NvPlayerManager.getInstance();
			NvPlayer player = GameWorld.LogIn(1001);
			bool quest = false, levelup = false, score = false;
			players.eventQuestFinish += (o, e) => quest = true;
			players.eventLevelupFinish += (o, e) => levelup = true;
			players.m_OnEventScorePlayEnd += (o, e) => score = true;
			NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => { }, (id, err, user) => { });
			// The first post only sets the baseline level of 12, so the next reply shows a rise.
			Assert.True(GameWorld.RunUntil(() => player.level == 12));
			// The level goes to 13, and replacing the trailing "}}" closes owner but keeps the
			// outer object open, so quest_comp, event_diff and dict follow as top-level keys.
			world.Reply("getUserStatus", Status.Replace("\"lv\":12", "\"lv\":13").Replace("}}", "},\"quest_comp\":{\"400001\":1},"
				+ "\"event_diff\":{\"700001\":{\"diff_score\":40}},\"dict\":{\"400001\":{\"name\":\"First steps\"},\"700001\":{\"name\":\"Summer\"}}}"));
			NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => { }, (id, err, user) => { });
			QuestFinishEffect effect = null;
			Assert.True(GameWorld.RunUntil(() => (effect = Object.FindObjectOfType(typeof(QuestFinishEffect)) as QuestFinishEffect) != null && effect.lblQuestName.text != ""));
			// The quest name is looked up in dict by the completed quest's id and carries a
			// [000000] prefix.
			Assert.Equal("[000000]First steps", effect.lblQuestName.text);
			// All three scenes must play to their end. The event title and the score of 40 come
			// from the 700001 entries of dict and event_diff.
			Assert.True(GameWorld.RunUntil(() => quest && levelup && score));
			Assert.Equal("Summer", players.m_EventTitle);
			Assert.Equal(40, players.m_EventUpScore);
		}
	}

	[Fact]
	public void Polling_TheTesterTaskPostsOnItsPeriodAndHandsRepliesToListeners_UntilRemoved()
	{
		using (GameWorld world = new GameWorld("getUserStatus", Status))
		{
			GameWorld.LogIn(1001);
			PollListener listener = new PollListener();
			// The listener counts user-status replies whoever posted them, so only the tester's
			// polls can raise it here.
			NvNetworkSchedular.getInstance().registerListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, listener);
			TesterNetworkSchedular tester = Placed<TesterNetworkSchedular>("Poller");
			Assert.False(GameWorld.RunUntil(() => listener.Replies > 0, 140));   // nothing before its 5 seconds
			// Once the period has passed, two polled replies arrive.
			Assert.True(GameWorld.RunUntil(() => listener.Replies == 2));
			// Destroying the tester's object stops the polling and removes its testTask from the
			// schedular.
			Object.Destroy(tester.gameObject);
			Assert.False(GameWorld.RunUntil(() => listener.Replies > 2, 200));
			Assert.Null(NvNetworkSchedular.getInstance().findTask("testTask"));
		}
	}

	[Fact]
	public void SoundTest_PlaysAndStopsItsList_AndGoesBackToTheTitle()
	{
		using (new GameWorld())
		{
			NvSoundController sound = GameWorld.Manager<NvSoundController>();
			SoundTestSceneController test = Placed<SoundTestSceneController>("SoundTest");
			// One step lets the sound test start and show its first BGM name.
			Engine.Step();
			Assert.StartsWith("bgm_", test.m_BgmLabel.text);
			test.SendMessage("NextBgm");
			test.SendMessage("PlayBgm");
			// The BGM counts as playing once its play time passes half a second, and the status
			// reports a volume of 0.2.
			Assert.True(GameWorld.RunUntil(() => sound.GetBgmPlayTime() > 0.5f));
			Assert.Contains("vol is 0.2", test.m_BgmStat.text);
			test.SendMessage("StopAll");
			Engine.Step();
			// After StopAll and one step, the real BGM volume is 0.
			Assert.Equal(0f, sound.GetRealBGMVol());
			test.SendMessage("Quit");
			// Quit loads the title and destroys the test object, which Unity's overloaded == then
			// reports as null.
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene" && test == null));
		}
	}
}

// A game part that listens to a polled command's replies (NvNetworkSchedular.registerListener).
public class PollListener : NetworkUtils.INetworkListener
{
	/// <summary>
	/// Counts each OK reply and ignores errors, so Replies counts only successful polls.
	/// </summary>
	public int Replies;
	public void OnOk(object obj) { Replies++; }
	public void OnError(string errMessage) { }
}

// The object a fade calls back (FadeManage's cbObj/cbFunc), as a fight controller is.
public class FadeReceiver : MonoBehaviour
{
	/// <summary>
	/// Counts OnFaded calls, one for each finished FadeIn or FadeOut that names this object.
	/// </summary>
	public int Calls;
	void OnFaded(GameObject fader) { Calls++; }
}
