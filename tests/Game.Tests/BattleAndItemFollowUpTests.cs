// Follow-ups of the battles and the item bag: a dungeon chosen on the area map is fought and the map comes back; the
// item bag lists what is left once a use's pop-up is closed.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleAndItemFollowUpTests
{
	// The area map as the house's facility opens it (Scene_UI_Area: the area's controller, the patrol panel holding its
	// model): a tap on a dungeon shows it, "carry out" fights its battle, whose OK brings the map back for that region.
	[Fact]
	public void AreaMap_TheChosenDungeonIsFoughtAndTheMapComesBack()
	{
		// dungeon(pos) gives an id of 61080 followed by pos + 1, so pos 0 is 610801 and pos 1 is
		// 610802. This only holds while pos + 1 is one digit.
		System.Func<int, string> dungeon = pos => "{\"dungeon_id\":61080" + (pos + 1) + ",\"pos\":" + pos + ",\"energy_cost\":5,\"max_battle\":1,\"reward\":{}}";
		// Two dungeons of region 610800: Gate (610801, status 1) and Pool (610802, status 0). The
		// test picks the second so the request cannot match by being first.
		string region = "{\"success\":1,\"owner\":{\"player_id\":1001,\"energy_pve\":30,\"craft_slot\":50,\"equip_slot\":50},\"region_map\":{\"610801\":"
			+ dungeon(0) + ",\"610802\":" + dungeon(1) + "},\"player_dungeon\":{\"610801\":{\"dungeon_id\":610801,"
			+ "\"status\":1},\"610802\":{\"dungeon_id\":610802,\"status\":0}},\"dict\":{\"610801\":{\"name\":\"Gate\"},\"610802\":{\"name\":\"Pool\"}},\"resource\":"
			+ "{\"610801\":{\"0\":{\"res_filename\":\"Arena\"},\"1\":{\"res_filename\":\"gate\"}},\"610802\":{\"0\":{\"res_filename\":\"Arena\"},\"1\":{\"res_filename\":\"pool\"}}}}";
		string battle = "{\"success\":1,\"dungeon_battle\":{" + BattleTests.Fight("win", BattleTests.Act("attack", 0, 1, 1, 2, 1, -100, "hit", true)) + "}," + BattleTests.Win + "}";
		using (GameWorld world = BattleTests.World("regionMap", region, "dungeonExplore", battle))
		{
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(NvAreaController), "AreaRoot");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(PatrolController), "AreaRoot/mPatrolModel");
			// The region id is set before Open, so the map asks for the region whose dungeons the
			// reply lists.
			PlayerPrefs.SetInt("WorldMap_RegionId", 610800);
			GameWorld.Manager<AreaSceneSingltonControler>().Open();
			IconModel pool = null;
			// The lambda assigns pool as it polls, so the found icon is at hand once RunUntil
			// returns true.
			Assert.True(GameWorld.RunUntil(() => (pool = ShopAndItemTests.All<IconModel>().FirstOrDefault(m => m.mId == 610802)) != null));
			pool.SendMessage("OnClick");   // the icon's button message
			Assert.Equal("Pool", GameObject.Find("AreaRoot/mName").GetComponent<UILabel>().text);
			// The carry button's object goes along as the argument, as the button would send it.
			GameObject.Find("AreaRoot").SendMessage("Carry", GameObject.Find("AreaRoot/mCarry"));
			BattleTests.Open<NvUIBattleReward>().SendMessage("OnOk");
			// The request must name the tapped dungeon, 610802, not the first one listed.
			Assert.Contains("dungeon_id = 610802", world.ServerLog.ToString());
			// Three parts after the split means two region map requests: one on opening and one
			// after OK brings the map back.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Split("_slg_regionMap").Length == 3
				&& ShopAndItemTests.All<IconModel>().Any(m => m.mId == 610802)));
			Assert.Equal("Scene_UI_Area", Application.loadedLevelName);
		}
	}

	// A use's pop-up closed, the bag asks for the inventory again and lists every item the server has left, each on a
	// slot of its own (the bag shows the slots within its panel's clip area).
	[Fact]
	public void ItemBag_AUsesOkReloadsTheBagWithWhatIsLeft()
	{
		// Seven materials, two of each, are what the bag must list after the reload.
		int[] kept = { 200101, 200102, 200103, 200104, 200105, 200106, 200107 };
		// The reply is left unclosed so the first reply can add the usable item's ilist and the
		// later one can close it without.
		string items = "{\"success\":1," + ShopAndItemTests.Dict + ",\"mlist\":[" + string.Join(",", kept.Select(id => "{\"material_id\":" + id + ",\"amount\":2}")) + "]";
		using (GameWorld world = new GameWorld("getMaterialList", items + ",\"ilist\":[{\"item_id\":203501,\"amount\":1,\"if_multi\":1}]}",
			"getReward", "{\"success\":1,\"reward\":{\"energy_pve\":30,\"gold\":5}}"))
		{
			GameWorld.LogIn(1001);
			NvItemUISceneView view = ShopAndItemTests.OpenItems().m_ItemUISceneView;
			view.SendMessage("OnListItemSelected", ShopAndItemTests.All<NvScrollItem>().First(s => s.mItemId == 203501).gameObject);
			view.m_btnFunctionGroup[1].SendMessage("OnClick");
			Assert.True(GameWorld.RunUntil(() => ShopAndItemTests.Popup().mBtnMultiOK.visible));
			// The reply is changed before OK, so the reload after the use sees the inventory
			// without item 203501.
			world.Reply("getMaterialList", items + "}");
			ShopAndItemTests.Popup().mBtnMultiOK.SendMessage("OnClick");
			// Slots without itemData are left out and the ids are sorted, so the compare ignores
			// empty slots and slot order.
			System.Func<int[]> listed = () => ShopAndItemTests.All<NvScrollItem>().Where(s => s.itemData != null)
				.Select(s => s.mItemId).OrderBy(i => i).ToArray();
			// Three parts means the inventory was asked for twice: on opening and after the use.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Split("_slg_getMaterialList").Length == 3 && listed().Length == kept.Length));
			Assert.Equal(kept, listed());
		}
	}
}
