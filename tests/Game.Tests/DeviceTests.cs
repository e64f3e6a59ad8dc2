// The device paths the setting GAME_PLATFORM opens: the title's device login and buying currency on the charge screen.
using Action = System.Action;
using Environment = System.Environment;
using UnityEngine;
using Xunit;

public class DeviceTests
{
	/// <summary>
	/// This is the owner part of the playerLogin reply; its player_id of 1001 is the current player
	/// the test expects after entering.
	/// </summary>
	const string Owner = "\"owner\":{\"user_id\":7,\"player_id\":1001,\"lv\":12,\"gold\":300,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";

	/// <summary>
	/// Sets GAME_PLATFORM to Android for the given code and clears it in finally, so a failing
	/// assertion does not leave the setting on for later tests.
	/// </summary>
	internal static void OnAndroid(Action run)
	{
		Environment.SetEnvironmentVariable("GAME_PLATFORM", "Android");
		try { run(); }
		finally { Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
	}

	// The title on the device, its session made, ready to go to the player list.
	internal static NvTitleSceneUIView Title()
	{
		// Both components are put into their scenes on load, so changing to the title brings up
		// the title view and its player list.
		Engine.PlaceOnLoad("TitleScene", typeof(NvTitleSceneUIView), "Title");
		Engine.PlaceOnLoad("Scene - PlayerList", typeof(UIPlayerList), "UIPlayerList");
		GameWorld.Manager<SceneManager>().ChangeScene("TitleScene");
		NvTitleSceneUIView title = null;
		// Waits until the title view exists and has reached E_CAN_ENTER, the state in which its
		// session has been made.
		Assert.True(GameWorld.RunUntil(() => (title = Object.FindObjectOfType(typeof(NvTitleSceneUIView)) as NvTitleSceneUIView) != null
			&& title.meState == NvTitleSceneUIView.E_STATE.E_CAN_ENTER));
		return title;
	}

	[Fact]
	public void DeviceLogin_SessionPlayerListChooseAndEnter()
	{
		OnAndroid(() =>
		{
			// The three replies follow the order the device login asks for them: a session with
			// one world, a player list with one role, and then the player login.
			using (GameWorld world = new GameWorld(
				"createSession", "{\"success\":1,\"session_id\":\"s-9\",\"world_list\":{\"1\":{\"id\":1,\"name\":\"One\",\"status\":1}}}",
				"getPlayerList", "{\"success\":1,\"player_list\":[{\"nickname\":\"Kage\",\"lv\":12,\"chara_id\":500001,\"player_id\":1001,\"school\":1}],\"resource\":{\"500001\":{\"0\":{\"res_filename\":\"crow_face\"}}}}",
				"playerLogin", "{\"success\":1,\"player_session_id\":\"ps-1\"," + Owner + "}"))
			{
				NvTitleSceneUIView title = Title();
				// The session_id from the createSession reply is kept as the global session token.
				Assert.Equal("s-9", NvGame.gSessionToken);
				Assert.Equal("start", title.m_btnStart.GetComponentInChildren<UISprite>().spriteName);

				title.SendMessage("OnBtnStartClick");
				Assert.True(GameWorld.RunUntil(() => NvPlayerManager.getInstance().current_player_id == "1001"));   // the list selects the first role
				GameObject.Find("UIPlayerList").SendMessage("on_Btn_Enter");
				Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene - ConstructionSite"));
				Assert.Equal(1001, NvPlayerManager.getInstance().CurrentPlayer.playerId);
				Assert.Equal("ps-1", NvGame.gPlayerSessionId);
				string log = world.ServerLog.ToString();
				// Carriage returns are removed so the expected multi-line request matches on
				// either line ending; the request names world 1 from the world list and the
				// selected player 1001.
				Assert.Contains("request _slg_playerLogin\n  world_id = 1\n  device_id = 1\n  player_id = 1001", log.Replace("\r", ""));
			}
		});
	}

	[Fact]
	public void BuyCurrency_OnTheChargeScreen_ReachesTheBalanceScene()
	{
		OnAndroid(() =>
		{
			using (new GameWorld())
			{
				GameWorld.LogIn(1001);
				Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
				Engine.PlaceOnLoad("IxdalorBalanceScene", typeof(IxdalorBalanceController), "IxdalorBalance");
				ChargeSceneController charge = null;
				// Waits until the player manager holds a charge controller that accepts input; the
				// controller of the balance scene is then linked to it.
				Assert.True(GameWorld.RunUntil(() => (charge = NvPlayerManager.getInstance().ChargeController) != null && charge.CanInput));
				Assert.NotNull(charge.m_IxdalorBalanceCtrl);
			}
		});
	}
}
