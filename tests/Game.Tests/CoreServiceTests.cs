// The core services under the game's own code: the MVC model's data requests, scene changes with their callbacks
// and listeners, and a reply's dictionary and resource lookups (the shop's purchase).
using UnityEngine;
using Xunit;

public class CoreServiceTests
{
	[Fact]
	public void Model_RequestsNetworkDataAndNotifiesItsListeners()
	{
		// The getUserStatus command is paired with its reply, so the model's request for the user
		// status message is answered with an owner whose gold is 80.
		using (new GameWorld("getUserStatus", "{\"success\":1,\"owner\":{\"player_id\":1001,\"gold\":80}}"))
		{
			ModelBase model = new GameObject("Model").AddComponent<ModelBase>();
			ModelBase.DataContext got = null;
			// The listener stores the data context it receives, which is how the test reads both
			// the parsed reply and the request it answers.
			model.registerDataListener(ctx => got = ctx);
			model.requestNetworkMessage((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS);
			// The listener is not called during requestNetworkMessage itself, so the test runs
			// frames until it has been called.
			Assert.True(GameWorld.RunUntil(() => got != null));
			Assert.Equal(80, Assert.IsType<MsgUserStatus>(got.m_obj).owner.gold);
			// The context also carries the request's message id, so a listener can tell which
			// request a reply belongs to.
			Assert.Equal((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, got.m_requestContext.msgId);
		}
	}

	/// <summary>
	/// Each listener call is appended to one string with its scene name, so a single comparison
	/// checks both which calls came and their order.
	/// </summary>
	class SwitchLog : SceneSwitchListener
	{
		public string Log = "";
		public void OnPreSceneSwitch(string levelName) { Log += "pre:" + levelName + " "; }
		public void OnSceneSwitch(string levelName) { Log += "switch:" + levelName + " "; }
	}

	[Fact]
	public void ChangeScene_RunsListenersThenCallback()
	{
		using (new GameWorld())
		{
			SwitchLog listener = new SwitchLog();
			SceneManager scenes = GameWorld.Manager<SceneManager>();
			scenes.registerCallbackListener(listener);
			// The callback writes to the same log, so the expected string shows the pre-switch
			// listener, then the switch listener, then the callback.
			scenes.ChangeScene("TitleScene", name => listener.Log += "callback:" + name, true);
			// Loading is already under way when ChangeScene returns; the new scene is only in
			// place once IsLoading turns false.
			Assert.True(scenes.IsLoading());
			Assert.True(GameWorld.RunUntil(() => !scenes.IsLoading()));
			Assert.Equal("pre:TitleScene switch:TitleScene callback:TitleScene", listener.Log);
			Assert.Equal("TitleScene", Application.loadedLevelName);
			Assert.Equal("TitleScene", scenes.msNextLevel);
		}
	}

	[Fact]
	public void AddScene_KeepsTheCurrentSceneAndRunsCallback()
	{
		using (new GameWorld())
		{
			// This object exists before the scene is added; if it still exists afterwards,
			// AddScene did not unload the current scene.
			GameObject kept = new GameObject("Village");
			string added = null;
			GameWorld.Manager<SceneManager>().AddScene("Scene_ShopNew", name => added = name, true);
			Assert.True(GameWorld.RunUntil(() => added != null));
			Assert.True(GameWorld.Manager<SceneManager>().IsSceneIsAdd("Scene_ShopNew"));
			Assert.True(kept != null);
		}
	}

	[Fact]
	public void ShopBuy_NamesThePurchaseFromTheReplysDictionaryAndResources()
	{
		// The purchased id 200302 has a dictionary entry holding its name and a resource entry
		// holding its icon file, and the owner's gold becomes 250.
		string reply = "{\"success\":1,\"purchased_id\":200302,\"dict\":{\"200302\":{\"name\":\"Medicine\",\"description\":\"Heals\"}},"
			+ "\"resource\":{\"200302\":{\"0\":{\"res_filename\":\"medicine_icon\"}}},\"owner\":{\"player_id\":1001,\"gold\":250}}";
		using (GameWorld world = new GameWorld("shopBuy", reply))
		{
			NvPlayer player = GameWorld.LogIn(1001);
			NvShopProxy shop = (NvShopProxy)player.GetProxy((int)NvProxy.EProxyType.ePT_Shop);
			Listener listener = new Listener();
			shop.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_IN_SHOP_BUY, listener);
			// 200302 is the good id and 2 the amount, as the server log checks below confirm.
			shop.RequestInShopBuy(200302, 2, 0);
			Assert.True(GameWorld.RunUntil(() => listener.OkId == (uint)NetworkUtils.ENetworkCmd.eNC_MSG_IN_SHOP_BUY));
			Assert.Equal("Medicine", shop.mItemGotten.itemName);
			Assert.Equal("medicine_icon", shop.mItemGotten.iconName);
			Assert.Equal(250, player.money);
			Assert.Contains("good_id = 200302", world.ServerLog.ToString());
			Assert.Contains("amount = 2", world.ServerLog.ToString());
		}
	}
}
