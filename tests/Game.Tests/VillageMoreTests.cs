// More of the village: the area map's patrol, a slot's hit-box billboard and the sign-in's dart effect, each through
// the scripts their scenes hold.
using UnityEngine;
using Xunit;

public class VillageMoreTests
{
	/// <summary>
	/// Wraps the given fields in a success reply, through the village tests' helper.
	/// </summary>
	static string Reply(string fields) { return VillageTests.Reply(fields); }

	[Fact]
	public void Patrol_TheChosenDungeonIsPatrolledForTheRoundsSetAndItsRewardsShow()
	{
		// The owner fragment ends with a comma, so the region fields can follow it inside one
		// reply.
		string owner = "\"owner\":{\"user_id\":7,\"player_id\":2014,\"lv\":20,\"gold\":3000,\"energy_pve\":30},";
		// The region holds one dungeon, 610101 named Gate, with status 1 and a 5-energy cost.
		string region = Reply(owner + "\"region_map\":{\"610101\":{\"dungeon_id\":610101,\"pos\":0,\"energy_cost\":5,\"reward\":{\"exp\":20},"
			+ "\"monster_info\":{\"monsters\":{}}}},\"player_dungeon\":{\"610101\":{\"dungeon_id\":610101,\"status\":1}},\"dict\":{\"610101\":{\"name\":\"Gate\"}},"
			+ "\"resource\":{\"610101\":{\"0\":{\"res_filename\":\"Wood1\"},\"1\":{\"res_filename\":\"gate\"}}}");
		// After the patrol, the owner's gold is 3100 and the reward is 40 experience and 100 gold,
		// for the two rounds asked.
		string explore = Reply(owner.Replace("3000", "3100") + "\"round\":2,\"reward\":{\"exp\":40,\"gold\":100}");
		using (GameWorld world = new GameWorld("regionMap", region, "autoExplore", explore))
		{
			NvPlayer player = GameWorld.LogIn(2014);
			// the patrol panel's model is the one the area hands the chosen dungeon to
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(PatrolModel), "AreaRoot");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(NvAreaController), "AreaRoot");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(PatrolController), "AreaRoot/mPatrolPanel");
			Engine.PlaceOnLoad("Scene_UI_Area", typeof(PatrolSelect), "AreaRoot/mPatrolPanel/mContent1");
			// Opens the area scene. The PlaceOnLoad calls above put its scripts in place as it
			// loads.
			GameWorld.Manager<AreaSceneSingltonControler>().Open();
			NvAreaController area = null;
			// The only dungeon, 610101, becomes the area's current icon. That is the one Patrol
			// hands to the panel.
			Assert.True(GameWorld.RunUntil(() => (area = VillageTests.Find<NvAreaController>("AreaRoot")) != null && area.mModel.mCurrentIconModel.mId == 610101));
			area.SendMessage("Patrol", area.gameObject);
			PatrolController patrol = VillageTests.Find<PatrolController>("AreaRoot/mPatrolPanel");
			// One step lets the panel show its first content before its buttons are pressed.
			Engine.Step();
			patrol.mContent1.SendMessage("OnPlus", patrol.mContent1);   // two rounds
			patrol.SendMessage("OnBegin", patrol.mButton);
			// The panel turns to its result state once the autoExplore reply arrives.
			Assert.True(GameWorld.RunUntil(() => patrol.meState == PatrolController.E_STATE.E_RESULT));
			// The request carries the dungeon and the round count on successive indented lines.
			// Carriage returns are dropped so the "\n" match holds.
			Assert.Contains("dungeon_id = 610101\n  round = 2", world.ServerLog.ToString().Replace("\r", ""));
			// The result page shows the reply's 40 experience.
			Assert.Equal("40", patrol.mContent2.GetComponent<PatrolResult>().mExp.text);
			// The owner in the explore reply sets the player's money to 3100.
			Assert.Equal(3100, player.money);
		}
	}

	[Fact]
	public void Billboards_ASlotsHitBoxShowsItsButtonThroughTheBillboardsMessageAndATapOpensTheSlot()
	{
		using (VillageTests.Village())
		{
			// The build list is placed so that a tap on the empty slot has a scene to open.
			Engine.PlaceOnLoad("Scene_BuildingList", typeof(NvUIDialogBuildList), "BuildList");
			VillageTests.Enter();
			// the slot's hit-box billboard as the site holds it: its prefab's button and the message that shows it
			NvUIButton part = (NvUIButton)Engine.PlaceInScene("Slot2/HitBox/m_billboardPrefab/UIButton", typeof(NvUIButton), typeof(BoxCollider))[0];
			((NvBillboardUIMessage)Engine.PlaceInScene(typeof(NvBillboardUIMessage), "Slot2/HitBox/m_billboardPrefab")).targets = new NvUIBase[] { part };
			// The billboard sits on slot 2's hit box, under which the prefab part and its message
			// were placed.
			NvBillboard hitBox = (NvBillboard)Engine.PlaceInScene(typeof(NvBillboard), "Slot2/HitBox");
			// Once its entity spawns, the billboard calls OnHitboxSpawned on slot 2, and the slot
			// then shows the button.
			hitBox.EventReceiver = VillageTests.Slot(2).gameObject;
			hitBox.EventFunc = "OnHitboxSpawned";
			NvUIButton button = null;
			Assert.True(GameWorld.RunUntil(() => hitBox.Entity != null && (button = hitBox.Entity.GetComponentInChildren<NvUIButton>()).visible));
			// Turning the billboard off hides its button at once, with no step needed.
			hitBox.activate = false;
			Assert.False(button.visible);
			// The billboard is turned back on so the tap goes to a shown button.
			hitBox.activate = true;
			button.SendMessage("OnClick");
			// The tap on the empty slot's button adds the build list scene.
			Assert.True(GameWorld.RunUntil(() => VillageTests.Added("Scene_BuildingList")));
		}
	}

	[Fact]
	public void SignIn_TodaysDartFliesInThroughItsEffectAndTheDialogGoesOn()
	{
		// Monday is signed and today can be signed, worth 100 gold. The billboard marks the signed
		// days by their keys.
		string week = "\"mon\":1,\"can_sign\":1,\"sign\":1,\"weekly_sign\":1,\"reward_list\":{},\"reward\":{\"gold\":100}";
		using (GameWorld world = new GameWorld("dailyLoginBillboard", Reply(week), "dailySign", Reply("\"reward\":{\"gold\":100}")))
		{
			GameWorld.LogIn(2014);
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			Engine.PlaceOnLoad("Scene_Sign", typeof(NvSignDlg), "SignUI/SignDlg");
			foreach (System.Type script in new[] { typeof(Animation), typeof(AutoDestroyAfterAnim), typeof(SignDailyEffect) })
				Engine.PlaceOnLoad("SignEffectScene", script, "SignEffect");
			// Opening the sign listener loads the sign scene, whose dialog was placed above.
			GameWorld.Manager<NvSignListener>().Open();
			NvSignDlg sign = null;
			Assert.True(GameWorld.RunUntil(() => (sign = VillageTests.Find<NvSignDlg>("SignUI/SignDlg")) != null && sign.isOpened()));
			sign.Sign();
			NvItemUseMessage gift = null;
			// The reward message shows the day's 100 gold as "+100".
			Assert.True(GameWorld.RunUntil(() => (gift = Object.FindObjectOfType(typeof(NvItemUseMessage)) as NvItemUseMessage) != null && gift.mItemNumber.text == "+100"));
			world.Reply("dailyLoginBillboard", Reply(week.Replace("\"mon\":1", "\"mon\":1,\"tues\":1")));   // today, Tuesday, signed
			gift.mBtnOk.SendMessage("OnClick");
			SignDailyEffect dart = null;
			// Closing the reward starts today's dart effect. The sign dialog stays closed while
			// the effect plays and opens again after it.
			Assert.True(GameWorld.RunUntil(() => (dart = Object.FindObjectOfType(typeof(SignDailyEffect)) as SignDailyEffect) != null && dart.animation.isPlaying));
			Assert.False(sign.isOpened());
			Assert.True(GameWorld.RunUntil(() => sign.isOpened()));
			// The dart ends on the dialog's second dart, the one for tues, which the refreshed
			// billboard marks as signed.
			Assert.Equal(sign.mDartS[1].transform.position, dart.transform.position);
		}
	}
}
