// The raid bosses: the raid area that the main menu's boss button opens (Scene_RaidBoss with its UI scene
// Scene_UI_RaidBoss), the boss list and its tabs, and giving up the bosses that fled.
using UnityEngine;
using Xunit;

public class RaidBossTests
{
	const string Owner = "\"owner\":{\"user_id\":7,\"player_id\":2014,\"lv\":30,\"energy_pve\":50,\"energy_pvp\":3,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";
	const string Area = "{\"success\":1,\"trigger_progress\":40,\"trigger_cost_pve\":5,\"remain_normal_rb_num\":3}";
	const string Bosses = "{\"success\":1,\"system_time\":1700000000,\"boss_list\":{"
		+ "\"11\":{\"chara_id\":550001,\"boss_lv\":20,\"boss_status\":0,\"boss_type\":1,\"remain_hp\":600,\"origin_hp\":1000,\"expire_date\":1700007200},"
		+ "\"12\":{\"chara_id\":550002,\"boss_lv\":25,\"boss_status\":2,\"remain_hp\":0,\"origin_hp\":2000,\"expire_date\":1700003600},"
		+ "\"13\":{\"chara_id\":550001,\"boss_lv\":18,\"boss_status\":3,\"remain_hp\":300,\"origin_hp\":900,\"expire_date\":1699990000}},"
		+ "\"dict\":{\"550001\":{\"name\":\"Oni\"},\"550002\":{\"name\":\"Tengu\"}}}";

	// The village's boss button: Scene_RaidBoss holds the controller, Scene_UI_RaidBoss the UI root; the area opens
	// with the reply of initBossWorldMap.
	static NvUIRaidAreaDlg EnterRaidArea(GameWorld world)
	{
		world.Reply("getUserStatus", "{\"success\":1," + Owner + "}");
		world.Reply("initBossWorldMap", Area);
		GameWorld.LogIn(2014);
		Engine.PlaceOnLoad("Scene_RaidBoss", typeof(NvRaidBossController), "RaidBoss");
		Engine.PlaceOnLoad("Scene_UI_RaidBoss", typeof(NvUIDialogManager), "RaidBossUIRoot");
		GameWorld.Manager<SceneManager>().ChangeScene("Scene_RaidBoss", null, true);
		NvRaidBossController raid = null;
		Assert.True(GameWorld.RunUntil(() => (raid = Object.FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController) != null && raid.IsInit()));
		NvUIRaidAreaDlg area = raid.m_RaidAreaView.m_RaidAreaDlg;
		Assert.True(GameWorld.RunUntil(() => area.isRun));
		return area;
	}

	[Fact]
	public void BossList_OpensFromTheAreaByTabAndGivesUpTheFledBosses()
	{
		using (GameWorld world = new GameWorld("getBossList", Bosses, "allGiveUp", "{\"success\":1}"))
		{
			NvUIRaidAreaDlg area = EnterRaidArea(world);
			Assert.Equal("剩余次数:3", area.m_RaidRemainNum.text);
			area.SendMessage("OnClickMulti");
			Assert.True(GameWorld.RunUntil(() => area.m_BossListBt.activeSelf));
			area.SendMessage("OnBossList");
			NvUIRaidBossListDlg list = null;
			Assert.True(GameWorld.RunUntil(() => (list = area.GetController().m_RaidAreaView.GetBossList()) != null && list.isRun));
			Assert.Contains("rb_type = 1", world.ServerLog.ToString());
			NvRaidBossListItem row = list.mGrid.GetComponentInChildren<NvRaidBossListItem>();
			Assert.Equal("[ffffff]Oni LV: 20", row.m_NameLvLab.text);   // the fight tab: neither beaten nor fled
			list.SendMessage("OnShiftDefeatList");
			Assert.Equal("[ffffff]Tengu LV: 25", row.m_NameLvLab.text);
			Assert.Equal("receive_on", row.m_ShowBossSprt.spriteName);

			list.SendMessage("OnDeleteAllFlee");
			NvMessageBox box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox;
			Assert.True(GameWorld.RunUntil(() => box.isRun));
			box.SendMessage("OnYesClicked");
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Contains("allGiveUp") && !list.m_FleeNumber.activeSelf));
			list.SendMessage("OnShiftFleeList");
			Assert.False(row.gameObject.activeSelf);
			Assert.Equal("[ffffff]首领数:2/2", list.m_BossNumLab.text);
		}
	}
}
