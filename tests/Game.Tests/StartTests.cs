// Starting the game, posting a command and using its reply, logging in: NvGame, NvNetworkHandler,
// NvNetworkMsgRoutine and NvPlayerManager against the game server stand-in.
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// The owner block for player 1001 with 300 gold. Tests change the gold with Replace, which
	/// touches only the gold because no other value here holds "300". For example, Replace("300",
	/// "450") gives an owner with 450 gold.
	/// </summary>
	const string Owner = "\"owner\":{\"user_id\":7,\"player_id\":1001,\"lv\":12,\"gold\":300,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";

	[Fact]
	public void Start_CreatesManagersLoadsLocalizationAndRegistersCommands()
	{
		// With no replies given, the world only starts the game. Disposing it at the end of the
		// using block ends the run, so the next test starts fresh.
		using (new GameWorld())
		{
			foreach (string name in new[] { "NvCommonUIManager", "NvLocalizationManager", "NvSoundController", "NvGameUIManager", "SceneManager" })
				Assert.NotNull(Engine.FindByPath("Singlton/" + name));
			// The localization manager answers a known key with its table value.
			Assert.Equal("网络连接失败，请检查网络后重试", GameWorld.Manager<NvLocalizationManager>().GetValue("ConnectionFailed"));
			// An unknown key comes back as the key itself, so a missing entry shows its key on
			// screen instead of failing.
			Assert.Equal("NoSuchKey", GameWorld.Manager<NvLocalizationManager>().GetValue("NoSuchKey"));
			// The network handler maps each command number to its message class name. The login
			// command resolves to MsgWorldPlayerLogin.
			Assert.Equal("MsgWorldPlayerLogin", NvNetworkHandler.getInstance().queryRuntimeClass((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PLAYER_LOGIN));
		}
	}

	[Fact]
	public void PostCommand_ReplyReachesCallbackAndOwnerUpdatesPlayer()
	{
		using (GameWorld world = new GameWorld("getUserStatus", "{\"success\":1," + Owner.Replace("300", "450") + "}"))
		{
			// The login makes 1001 the current player, whose money the owner in the status reply
			// must then reach.
			NvPlayer player = GameWorld.LogIn(1001);
			object reply = null;
			// postCommand takes the command, its argument (none here), a callback for a parsed
			// reply and one for a failed request. The reply object is caught in reply.
			NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => reply = obj, (id, err, user) => { });
			// RunUntil steps the game until the condition holds and returns false if it never
			// does, so every wait sits inside Assert.True.
			Assert.True(GameWorld.RunUntil(() => reply != null));
			// The reply parses as MsgUserStatus, and its owner carries the replaced gold: 300
			// became 450.
			Assert.Equal(450, Assert.IsType<MsgUserStatus>(reply).owner.gold);
			Assert.Equal(450, player.money);
			// The server log writes each request's fields as "name = value", so the logged-in
			// player's id is seen to travel with the request.
			Assert.Contains("player_id = 1001", world.ServerLog.ToString());
		}
	}

	[Fact]
	public void ErrorReply_GoesToCallbackAsMsgErrorAndShowsTheMessage()
	{
		using (new GameWorld("getUserStatus", "{\"success\":0,\"err\":{\"code\":720100,\"message\":{\"title\":\"T\",\"message\":\"Not now\"}}}"))
		{
			GameWorld.LogIn(1001);
			object reply = null;
			NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => reply = obj, (id, err, user) => { });
			Assert.True(GameWorld.RunUntil(() => reply != null));
			// A reply with success 0 still reaches the reply callback, as a MsgError that carries
			// the server's code. The game opens its message box as well.
			Assert.Equal(720100, Assert.IsType<MsgError>(reply).err.code);
			Assert.True(GameWorld.Manager<NvCommonUIManager>().IsMessageBoxOpen);
		}
	}

	[Fact]
	public void UnreachableServer_ShowsConnectionFailedAndOkGoesBackToTitle()
	{
		using (GameWorld world = new GameWorld())
		{
			// With the server gone, the request cannot connect, which drives the connection-failed
			// path.
			world.Server.Dispose();
			string error = null;
			NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => { }, (id, err, user) => error = err);
			NvMessageBox box = null;
			// The assignment inside the lambda keeps the box found on the step where the wait
			// ends.
			Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null));
			Assert.NotNull(error);
			// The box shows the same localized ConnectionFailed text that the first test reads.
			Assert.Equal("网络连接失败，请检查网络后重试", box.m_LblText.text);
			// OK on the connection-failed box sends the game back to the title scene.
			box.SendMessage("OnOkClicked");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene"));
		}
	}

	[Fact]
	public void UnreadableReply_GoesToTheErrorCallbackAndShowsConnectionFailed()
	{
		// A reply that is not JSON takes the same path as a failed connection: error callback and
		// connection-failed box.
		using (new GameWorld("getUserStatus", "<html>busy</html>"))
		{
			GameWorld.LogIn(1001);
			string error = null;
			NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => { }, (id, err, user) => error = err);
			NvMessageBox box = null;
			Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null));
			Assert.NotNull(error);
			Assert.Equal("网络连接失败，请检查网络后重试", box.m_LblText.text);
			// The failed request's routine is removed after it fails, so none is left working.
			Assert.True(GameWorld.RunUntil(() => NvNetworkHandler.getInstance().WorkingRoutineCount == 0));
		}
	}

	/// <summary>
	/// Two roles, Kage (1001) and Mizu (1002), plus a resource table that maps chara 500001 to its
	/// face file.
	/// </summary>
	const string Roles = "{\"success\":1,\"player_list\":[{\"nickname\":\"Kage\",\"lv\":12,\"chara_id\":500001,\"player_id\":1001,\"school\":1},"
		+ "{\"nickname\":\"Mizu\",\"lv\":3,\"chara_id\":500001,\"player_id\":1002,\"school\":2}],\"resource\":{\"500001\":{\"0\":{\"res_filename\":\"crow_face\"}}}}";

	// The roles of getPlayerList in the player list as its scene places it: Start lists them and selects the first.
	static UIPlayerList RoleList()
	{
		object roles = null;
		// postCommandSafe, with an empty argument, fetches the role list that the list scene
		// shows.
		NvNetworkHandler.getInstance().postCommandSafe((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PLAYER_LIST, new NetworkUtils.NetworkArgument(), (id, obj, user) => roles = obj, (id, err, user) => { });
		Assert.True(GameWorld.RunUntil(() => roles != null));
		// The list must be on the player manager before UIPlayerList's Start runs, which happens
		// on the Step after placing it.
		NvPlayerManager.getInstance().mPlayerRoleMsg = (MsgPlayerList)roles;
		UIPlayerList roleList = (UIPlayerList)Engine.PlaceInScene(typeof(UIPlayerList), "PlayerList");
		Engine.Step();
		return roleList;
	}

	[Fact]
	public void LogIn_FromPlayerList_CreatesPlayerAndGoesToVillage()
	{
		using (GameWorld world = new GameWorld("getPlayerList", Roles, "playerLogin", "{\"success\":1,\"player_session_id\":\"ps-1\"," + Owner + "}"))
		{
			UIPlayerList roleList = RoleList();
			// Rows follow the reply's order, so items[1] is Mizu.
			UIPlayerItem[] items = roleList.TableTrans.GetComponentsInChildren<UIPlayerItem>();
			Assert.Equal("Mizu", items[1].NickName.text);
			roleList.SendMessage("on_Click", items[1].light);   // the second role's button, under its row
			roleList.SendMessage("on_Btn_Enter");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Scene - ConstructionSite"));
			// The login is sent for the tapped role, 1002. The player built afterwards takes its
			// id and gold from the reply's owner (1001 and 300), as the lines below check.
			Assert.Contains("player_id = 1002", world.ServerLog.ToString());
			NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			Assert.Equal(1001, player.playerId);
			Assert.Equal(300, player.money);
			// Logging in also gives the new player its proxies, the shop proxy among them.
			Assert.IsType<NvShopProxy>(player.GetProxy((int)NvProxy.EProxyType.ePT_Shop));
			// The session id from the login reply is kept in a static field on NvGame.
			Assert.Equal("ps-1", NvGame.gPlayerSessionId);
		}
	}

	[Fact]
	public void LogIn_RefusedByTheServer_ShowsItsMessageAndStaysOnTheList()
	{
		string refused = "{\"success\":0,\"err\":{\"code\":720101,\"message\":{\"title\":\"\",\"message\":\"Role locked\"}}}";
		using (new GameWorld("getPlayerList", Roles, "playerLogin", refused))
		{
			// No role is tapped, so Enter uses the role that Start selected, the first one.
			RoleList().SendMessage("on_Btn_Enter");
			NvMessageBox box = null;
			Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null));
			Assert.Equal("Role locked", box.m_LblText.text);
			// This wait is bounded to 30 steps and is expected to fail: no level is loaded, so the
			// player stays on the list.
			Assert.False(GameWorld.RunUntil(() => Application.loadedLevelName != "", 30));
		}
	}
}

public class PlayerTests
{
	[Fact]
	public void Player_StartsTheGameToTheTitleAndShowsTheTree()
	{
		// Resets the engine and the static initializer flag that an earlier test in the same
		// process may have left set, so Program.Start begins from scratch.
		Engine.Reset();
		NetworkUtils.NvNetworkUtilsInitializer.s_bDone = false;
		// Console output is captured so the tree command's printout can be checked. The finally
		// block puts the real writer back even when a step throws.
		System.IO.TextWriter stdout = System.Console.Out;
		System.IO.StringWriter output = new System.IO.StringWriter();
		System.Console.SetOut(output);
		try
		{
			Program.Start();
			// The wait's result is not asserted here; the scene line in the printed tree shows
			// where the game ended up.
			GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene");
			// The tree printout is expected to show a Role object with a Level child, as the last
			// check reads it.
			Program.Command("add UIPlayerItem Role");
			Program.Command("tree");
		}
		finally { System.Console.SetOut(stdout); }
		// Carriage returns are dropped so the "\n" checks hold whatever line ending the console
		// writes.
		string tree = output.ToString().Replace("\r", "");
		Assert.Contains("scene: TitleScene", tree);
		Assert.Contains("  NvCommonUIManager", tree);
		// The tree indents a child two spaces under its parent, so "Role\n  Level" means Level
		// sits directly under Role.
		Assert.Contains("Role\n  Level", tree);
	}
}
