// The game as the Player starts it: a fresh engine world holding the root object NvGame, and the game server
// stand-in on a free loopback port answering from the replies a test writes.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

sealed class GameWorld : IDisposable
{
	public readonly string DataDir = Directory.CreateTempSubdirectory("game-data").FullName;
	readonly string DeviceDir = Directory.CreateTempSubdirectory("game-device").FullName;
	public readonly StringWriter ServerLog = new StringWriter();
	public readonly GameServer.Server Server;

	public GameWorld(params string[] replies)
	{
		// Reset comes first so no object or recorded exception from an earlier test's world
		// carries into this one.
		Engine.Reset();
		// The flag is static, so it outlives the previous world; clearing it lets the network
		// utils initializer run again here.
		NetworkUtils.NvNetworkUtilsInitializer.s_bDone = false;
		// Replies come in (command, json) pairs, so with an odd count the last string is ignored.
		for (int i = 0; i + 1 < replies.Length; i += 2) Reply(replies[i], replies[i + 1]);
		// Port 0 lets the server take a free port; Server.Url then carries the one it got.
		Server = new GameServer.Server(DataDir, 0, ServerLog);
		NvConst.kUrlRelease = NvConst.kUrlAssets = Server.Url;   // what the setting GAME_SERVER_URL gives the Player
		System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", DeviceDir);   // a fresh device
		Engine.PlaceOnLoad("FadeUIScene", typeof(FadeController), "FadeController");   // the fade scene NvGame's FadeManage adds
		Engine.PlaceOnLoad("Scene_Tutorial", typeof(NvTutorial), "TutorialBase");   // the tutorial scene a login adds
		Engine.PlaceInScene(typeof(NvGame), "NvGame");
		// One frame, so the objects just placed run their first frame before the test goes on.
		Engine.Step();
	}

	// The reply to /_slg_<command>.
	public void Reply(string command, string json) { File.WriteAllText(Path.Combine(DataDir, "_slg_" + command + ".json"), json); }

	// A plain file the server gives at that path (the version file, the asset root's files).
	public void Serve(string path, string text)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(DataDir, path)));
		File.WriteAllText(Path.Combine(DataDir, path), text);
	}

	public static T Manager<T>() where T : Component { return Singlton.getInstance(typeof(T).Name) as T; }

	// Runs frames until the condition holds, giving the server time to answer between them.
	public static bool RunUntil(Func<bool> done, int frames = 600)
	{
		// The condition is checked before each frame. The final check decides the result, so
		// running out of frames gives false for the caller to assert.
		for (int i = 0; i < frames && !done(); i++)
		{
			Engine.Step();
			Thread.Sleep(2);
		}
		return done();
	}

	// The PC path of the title screen: NvPlayerManager.Login with a player id, no server round trip.
	public static NvPlayer LogIn(int playerId)
	{
		NvPlayerManager.getInstance().Login(playerId.ToString(), string.Empty, null, false);
		return NvPlayerManager.getInstance().CurrentPlayer;
	}

	// Logged in with the status of that owner and the village's costs (the building list's const_value), as the village leaves them.
	public NvPlayer LogInWithCosts(string owner, string costs)
	{
		Reply("getUserStatus", "{\"success\":1,\"owner\":" + owner + "}");
		Reply("getBldgList", "{\"success\":1,\"building_list\":[],\"const_value\":{" + costs + "}}");
		NvPlayer player = LogIn(2014);
		// The callbacks are empty: the user status reply only has to reach the player.
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => { }, (id, err, user) => { });
		(player.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy).RequestBuildinglist();
		RunUntil(() => player.CostSettings != null);
		return player;
	}

	public void Dispose()
	{
		Server.Dispose();
		// A directory that can't be deleted is left behind so Dispose still goes on.
		foreach (string dir in new[] { DataDir, DeviceDir }) try { Directory.Delete(dir, true); } catch (IOException) { }
		// Thrown last, after the server and directories are gone; only the first script exception
		// is reported.
		if (Engine.Exceptions.Count > 0) throw new Xunit.Sdk.XunitException("script exception in the frames: " + Engine.Exceptions[0]);
	}
}

// Records what a proxy notifies.
sealed class Listener : IPlayerDataListener
{
	public uint OkId, FailedId;
	public object Msg;
	public string Error;
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj) { OkId = msgId; Msg = msgObj; }
	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj) { FailedId = msgId; Error = errMessage; }
}
