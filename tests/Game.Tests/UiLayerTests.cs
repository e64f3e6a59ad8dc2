// The game's UI layer under its own screens: a message box's button reaching the caller, a dialog's lifecycle
// through NvUIDialogManager, and a list of slots filled from a reply and reporting the selected one.
using UnityEngine;
using Xunit;

public class UiLayerTests
{
	[Fact]
	public void MessageBox_CancelOnTheReconnectQuestionQuitsTheGame()
	{
		using (new GameWorld())
		{
			// Loads the title and steps once, so its scripts have started before the game is sent
			// back to it.
			Application.LoadLevel("TitleScene");
			Engine.Step();
			// The box shows the localized CreateSessionIxdalorError text rather than the "lost"
			// passed in, as the next assertion checks.
			NvGame.getInstance().ForceBackToTitle("lost");
			NvMessageBox box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox;
			Assert.True(GameWorld.RunUntil(() => box.isOpened));
			Assert.Equal(GameWorld.Manager<NvLocalizationManager>().GetValue("CreateSessionIxdalorError"), box.m_LblText.text);
			box.SendMessage("OnCancelClicked");   // NvGame.Reconnet(2): quit
			// Cancel sets the box's result to 2.
			Assert.Equal(2, (int)box.result);
			// Cancel then ends the game, so the NvGame instance goes away.
			Assert.True(GameWorld.RunUntil(() => NvGame.getInstance() == null));
		}
	}

	[Fact]
	public void Dialog_CreatedAndOpenedThroughTheManager_RunsItsLifecycleAndCloses()
	{
		using (new GameWorld())
		{
			// The manager is placed under FightUIRoot and stepped once, so it has started before
			// any dialog is asked of it.
			NvUIDialogManager dialogs = Engine.PlaceInScene(typeof(NvUIDialogManager), "FightUIRoot") as NvUIDialogManager;
			Engine.Step();
			NvUIBattleFirstAttackShow show = null;
			// Creation is asynchronous: the callback hands over the dialog once it exists.
			dialogs.CreateDialog("BattleFirstAttackShow", dlg => show = dlg as NvUIBattleFirstAttackShow);
			Assert.True(GameWorld.RunUntil(() => show != null));
			bool closed = false;
			// Subscribed before opening, so the close that follows on its own is not missed.
			show.EventOnCloseAnimEnd += () => closed = true;
			// Marked as not the player's first attack, so the opened dialog shows the "adversary"
			// sprite.
			show.SetIsMyFirst(false);
			dialogs.OpenDialog("BattleFirstAttackShow");
			Assert.True(GameWorld.RunUntil(() => show.isOpened));
			Assert.Equal("adversary", show.m_ShowSprite.spriteName);
			Assert.True(GameWorld.RunUntil(() => closed, 90));   // it closes itself a second after it opened
			Assert.False(show.isOpened);
		}
	}

	[Fact]
	public void DonationSlots_FillFromTheReplyAndReportTheSelectedMaterial()
	{
		// Two materials, Iron (5) and Wood (3). Only Wood's dictionary entry has a description.
		string reply = "{\"success\":1,\"sm_lv\":2,\"is_max_lv\":0,\"next_lv_need\":100,\"science_info\":{\"science_id\":710926,\"science_lv\":1},"
			+ "\"material_list\":[{\"material_id\":200101,\"amount\":5},{\"material_id\":200102,\"amount\":3}],"
			+ "\"dict\":{\"200101\":{\"name\":\"Iron\"},\"200102\":{\"name\":\"Wood\",\"description\":\"Light\"}}}";
		using (new GameWorld("getSmDonateBillboard", reply))
		{
			GameWorld.LogIn(1001);
			NvTechnologyDonateDlg dlg = Engine.PlaceInScene(typeof(NvTechnologyDonateDlg), "TechnologyDonate") as NvTechnologyDonateDlg;
			Engine.Step();
			dlg.RequestDonateData(710926);
			// Slots fill in list order, so slot 1 holds Wood, and slot 2, past the two materials,
			// stays empty.
			Assert.True(GameWorld.RunUntil(() => dlg.m_MaterialsInventory[1].HasMaterial));
			Assert.False(dlg.m_MaterialsInventory[2].HasMaterial);
			dlg.m_MaterialsInventory[1].SendMessage("OnClick");
			// The name and amount are joined with "  X  ": Wood with amount 3 gives "Wood  X  3".
			Assert.Equal("Wood  X  3", dlg.m_MaterialName.text);
			Assert.Equal("Light", dlg.m_MaterialDisc.text);
		}
	}
}
