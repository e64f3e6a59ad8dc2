// Battles: a battle type set by its caller, the battle scene's NvFightSceneController, the script played round by round.
using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
	readonly ITestOutputHelper m_Out;
	public BattleTests(ITestOutputHelper output) { m_Out = output; }

	const string Actor = "{{\"chara_id\":500001,\"side\":{0},\"position\":{1},\"hp\":100,\"hp_max\":100,\"mp\":0,\"mp_max\":100}}";
	static string Dungeon()
	{
		string p1 = "{\"1\":" + string.Format(Actor, 1, 1) + "}";
		string p2 = "{\"1\":" + string.Format(Actor, 2, 1) + "}";
		string hit = "{\"action_type\":\"attack\",\"action_id\":5100010,\"actor\":{\"chara_id\":500001,\"side\":1,\"position\":1,\"hp_delta\":0,\"mp_delta\":10},"
			+ "\"others\":[{\"chara_id\":500001,\"side\":2,\"position\":1,\"hp_delta\":-100,\"mp_delta\":0,\"result\":\"hit\",\"battle_status\":{\"-1\":1}}]}";
		return "{\"success\":1,\"dungeon_battle\":{\"p1\":" + p1 + ",\"p2\":" + p2 + ",\"round\":{\"Round\":[{\"round_num\":1,\"action\":[" + hit + "]}]},\"result\":\"win\"},"
			+ "\"dict\":{\"500001\":{\"name\":\"Kage\"}}}";
	}

	[Fact]
	public void Scratch()
	{
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.IO.TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try
		{
			using (GameWorld world = new GameWorld("dungeonExplore", Dungeon()))
			{
				GameWorld.LogIn(1001);
				NvTutorialManager.getInstance().mPlayerLevel = 30;
				Engine.PlaceOnLoad("BattleScene - Arena", typeof(NvFightSceneController), "NvFightSceneControllerObj");
				Engine.PlaceOnLoad("BattleScene - Arena", typeof(Camera), "SceneCamera");
				Engine.PlaceOnLoad("BattleScene - Arena", typeof(FightCamAnimCtr), "FightCamera");
				Engine.PlaceOnLoad("Scene_UI_Fight", typeof(NvUIDialogManager), "FightUIRoot");
				GameWorld.Manager<NvBattleManager>().SetBattleType(BattleMode.DungeonBattle);
				GameWorld.Manager<SceneManager>().ChangeScene("BattleScene - Arena");
				GameWorld.RunUntil(() => false, 1500);
				Program.Command("tree");
				m_Out.WriteLine(world.ServerLog.ToString());
				NvUIBattleHudDlg hud = UnityEngine.Object.FindObjectOfType(typeof(NvUIBattleHudDlg)) as NvUIBattleHudDlg;
				m_Out.WriteLine("HUD " + (hud == null) + " " + (hud != null ? (hud.m_SkillIconGroup[0] == null) + " icon " + (hud.m_SkillIconGroup[0]?.m_Icon == null) + " go " + hud.gameObject.name + "/" + hud.transform.parent?.name : ""));
			}
		}
		catch (Exception e) { m_Out.WriteLine(e.ToString()); }
		finally { Console.SetOut(stdout); string s = log.ToString(); System.IO.File.WriteAllText("/tmp/b11/log.txt", s); }
	}
}
