// More of the way in: a refused role login on the device's player list.
using UnityEngine;
using Xunit;

public class WayInMoreTests
{
	[Fact]
	public void PlayerList_ARefusedLoginShowsTheServersMessageAndStays_CloseGoesBackToTheTitle()
	{
		// The whole check runs through DeviceTests.OnAndroid, with GameWorld answering
		// createSession, getPlayerList and playerLogin from the canned replies below.
		DeviceTests.OnAndroid(() =>
		{
			using (GameWorld world = new GameWorld(
				"createSession", "{\"success\":1,\"session_id\":\"s-9\",\"world_list\":{\"1\":{\"id\":1,\"name\":\"One\",\"status\":1}}}",
				"getPlayerList", "{\"success\":1,\"player_list\":[{\"nickname\":\"Kage\",\"lv\":12,\"chara_id\":500001,\"player_id\":1001,\"school\":1}],\"resource\":{\"500001\":{\"0\":{\"res_filename\":\"crow_face\"}}}}",
				"playerLogin", "{\"success\":0,\"err\":{\"code\":720005,\"message\":{\"title\":\"Login\",\"message\":\"The server is full\"}}}"))
			{
				DeviceTests.Title().SendMessage("OnBtnStartClick");
				Assert.True(GameWorld.RunUntil(() => GameObject.Find("UIPlayerList") != null));
				// Entering with the one listed player posts playerLogin, whose reply refuses it
				// with success 0 and an err object.
				GameObject.Find("UIPlayerList").SendMessage("on_Btn_Enter");
				NvMessageBox box = null;
				// The box's label shows the message text from inside err, not err's title.
				Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null));
				Assert.Equal("The server is full", box.m_LblText.text);
				// The refusal leaves the player list loaded, and only its close button takes the
				// game back to TitleScene.
				Assert.Equal("Scene - PlayerList", Application.loadedLevelName);

				GameObject.Find("UIPlayerList").SendMessage("on_Btn_Close");
				Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "TitleScene"));
			}
		});
	}
}
