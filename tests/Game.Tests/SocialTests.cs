// Social and events: the chat (Scene - Chat), the friends screen (FriendsScene) and its friend pop-up, the mail box
// and the shout box the village's building list fills, and the events board (Scene - ActivityDlg), each placed as
// its scene holds it and driven through the game's own openers and buttons.
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
	/// <summary>
	/// Profile merged into the getUserStatus reply by World. Player id 2014 matches GameWorld.LogIn
	/// and the sender id in the commitChat replies. The nickname is what the player's own chat
	/// lines show.
	/// </summary>
	const string Owner = "{\"user_id\":7,\"player_id\":2014,\"lv\":20,\"nickname\":\"Kage\",\"chara_id\":500001,\"school\":1}";
	/// <summary>
	/// Two world messages, listed newer first by reg_date. Only the first has a receiver_id (the
	/// owner's id) and can_chat_flag 1. So the tests can check the display order, the private
	/// wording for messages sent to the owner, and the reply button that is hidden for player 3002.
	/// </summary>
	const string Chats = "{\"success\":1,\"next_request_time\":5,\"chat\":{\"message_type\":1,\"chat_list\":["
		+ "{\"sender_id\":3001,\"nickname\":\"Hana\",\"receiver_id\":2014,\"message\":\"hello\",\"reg_date\":1700000100,\"can_chat_flag\":1},"
		+ "{\"sender_id\":3002,\"nickname\":\"Sora\",\"message\":\"yo\",\"reg_date\":1700000050,\"can_chat_flag\":0}]}}";
	/// <summary>
	/// The searchByPlayerId reply, which the chat and the friend pop-up use to turn id 3001 into a
	/// nickname.
	/// </summary>
	const string Hana = "{\"success\":1,\"tgt_player\":{\"player_id\":3001,\"nickname\":\"Hana\",\"chara_id\":500002,\"lv\":22,\"school\":2}}";
	// in application: Ren; asking me: Yui; friends: Hana and Sora
	const string Friends = "{\"success\":1,\"max_friend_num\":30,\"remain_friend_challenge\":2,\"max_friend_challenge\":5,\"friend_list\":{"
		+ "\"1\":[{\"player_id\":3003,\"nickname\":\"Ren\",\"chara_id\":500002,\"lv\":9,\"school\":2}],"
		+ "\"2\":[{\"player_id\":3004,\"nickname\":\"Yui\",\"chara_id\":500001,\"lv\":15,\"school\":1}],"
		+ "\"3\":[{\"player_id\":3001,\"nickname\":\"Hana\",\"chara_id\":500002,\"lv\":22,\"school\":2,\"rank_up_rank\":1,\"battle_step\":3},"
		+ "{\"player_id\":3002,\"nickname\":\"Sora\",\"chara_id\":500001,\"lv\":18,\"school\":3}]},"
		+ "\"resource\":{\"500002\":{\"0\":{\"res_filename\":\"head_hana\"}}}}";
	/// <summary>
	/// A bare success reply for the friend actions, which carry no list of their own; the tests
	/// wait for the friend list to be rebuilt afterwards.
	/// </summary>
	const string Done = "{\"success\":1}";
	/// <summary>
	/// One system notice and two player notices. The broadcast_num values 2 and 1 are the repeat
	/// counts the shout-box test expects. The first player notice's player_id is what FetchNotice
	/// reports as srcPlayerId.
	/// </summary>
	const string Notices = "{\"success\":1,\"building_list\":[],\"const_value\":{},\"system_notice\":[{\"title\":\"Rest\",\"message\":\"Servers rest at 3:00\"}],"
		+ "\"player_notice\":[{\"player_id\":3001,\"title\":\"Hana\",\"message\":\"Welcome\",\"broadcast_num\":2},"
		+ "{\"title\":\"Event\",\"message\":\"Double gold\",\"broadcast_num\":1}]}";

	// Scene - Chat as the README places it: the player tab's sprite, then the chat with the references its scene holds.
	static readonly string[] ChatScene =
	{
		"place UISprite UIChat/Player/Background \"Scene - Chat\"",
		"place UIChatManager UIChat \"Scene - Chat\"",
		"set UIChat UIChatManager UIRootGameObject UIChat",
		"set UIChat UIChatManager Tab_Player UIChat/Player",
		"set UIChat UIChatManager PlayerTab UIChat/Player",
	};

	// The player logged in with his status, as the title leaves him.
	static GameWorld World(params string[] replies)
	{
		// Replies are given as pairs of a command name and its JSON reply, with getUserStatus put
		// first so every test starts from the same owner.
		GameWorld world = new GameWorld(new[] { "getUserStatus", "{\"success\":1,\"owner\":" + Owner + "}" }.Concat(replies).ToArray());
		// Logs in as the owner's id, then waits for the status command's success callback so the
		// current player exists before any scene is placed.
		GameWorld.LogIn(2014);
		bool status = false;
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_STATUS, null, (id, obj, user) => status = true, (id, err, user) => { });
		Assert.True(GameWorld.RunUntil(() => status));
		// Each placement or reference command must succeed, or the test stops here.
		foreach (string line in ChatScene) Assert.True(Program.Command(line));
		// The last friendly-fight target is static and lasts across tests in a run, so it is reset
		// for the fight test to see its own value.
		FriendsSceneController.lastBattleFriendId = -1;
		return world;
	}

	/// <summary>
	/// Returns null when no object sits at the path.
	/// </summary>
	static T Find<T>(string path) where T : Component { GameObject go = GameObject.Find(path); return go != null ? go.GetComponent<T>() : null; }

	static NvMessageBox MessageBox()
	{
		NvMessageBox box = null;
		// The assignment inside the condition keeps the last box found; only a box that is running
		// ends the wait.
		Assert.True(GameWorld.RunUntil(() => (box = Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox) != null && box.isRun));
		return box;
	}

	/// <summary>
	/// Expected texts are read from localization, so the tests compare against the same keys the
	/// game shows.
	/// </summary>
	static string Loc(string key) { return GameWorld.Manager<NvLocalizationManager>().GetValue(key); }

	static string[] Lines(UIChatManager chat)
	{
		// Each line is the user label followed by the content label, in child order, which the
		// tests read as display order.
		return chat.ContentTB.GetComponentsInChildren<UIChatItem>().Select(i => i.user.text + i.contex.text).ToArray();
	}

	// The chat scene as ChatSystem opens it.
	static UIChatManager OpenChat(ChatSystem.CHATTYPE type, int id, int lines)
	{
		// The id is 0 for the world chat and the target player's id for a private chat.
		GameWorld.Manager<ChatSystem>().Open(type, id);
		return Chat(lines);
	}

	static UIChatManager Chat(int lines)
	{
		UIChatManager chat = null;
		// Waits until the chat exists and shows exactly that many lines; a count that is never
		// reached fails the assert.
		Assert.True(GameWorld.RunUntil(() => (chat = Find<UIChatManager>("UIChat")) != null && Lines(chat).Length == lines));
		return chat;
	}

	// Typing into the chat's input and its send button.
	static void Say(UIChatManager chat, UILabel field, string text)
	{
		// Reuses the input on the label or adds one, then binds it to that label.
		UIInput input = field.GetComponent<UIInput>() ?? field.gameObject.AddComponent<UIInput>();
		input.label = field;
		// Cleared first so the typed text does not append to an earlier message.
		input.text = string.Empty;
		// OnInput types the text as if it were keyed in.
		input.SendMessage("OnInput", text);
		// Calls the send handler with the chat's own object, as the send button would.
		chat.SendMessage("PostCommandSendMessage", chat.gameObject);
	}

	[Fact]
	public void Chat_WorldListsTheMessages_SendsAfterTheProfanityCheck_NotTwiceWithinItsInterval()
	{
		// getChatList answers with the two messages; commitChat echoes the owner's accepted
		// message.
		using (GameWorld world = World("getChatList", Chats, "commitChat",
			"{\"success\":1,\"chat\":{\"sender_id\":2014,\"message\":\"good day\",\"reg_date\":1700000200}}"))
		{
			UIChatManager chat = OpenChat(ChatSystem.CHATTYPE.TYPE_WORLD, 0, 2);
			// The world chat is requested with message_type 1.
			Assert.Contains("message_type = 1", world.ServerLog.ToString());
			// The reply lists newer first, so the screen reverses it. Player 3002's line carries
			// no id in parentheses.
			Assert.Equal(new[] { "[0000ff]Sora说:  yo", "[0000ff]Hana(3001)说:  hello" }, Lines(chat));   // oldest first
			// Item 0 is the oldest line, whose sender has can_chat_flag 0.
			Assert.False(chat.ContentTB.GetComponentsInChildren<UIChatItem>()[0].chatBT.activeSelf);   // Sora may not be answered

			Engine.Step(10);
			// A word the profanity check rejects brings up ChatContentError instead of a request.
			Say(chat, chat.WorldInputLabel, "shit happens");
			NvMessageBox box = MessageBox();
			Assert.Equal(Loc("ChatContentError"), box.m_LblText.text);
			// The box is dismissed before the next attempt.
			box.SendMessage("OnOkClicked");
			Say(chat, chat.WorldInputLabel, "good day");
			Assert.True(GameWorld.RunUntil(() => Lines(chat).Length == 3));
			Assert.Equal("[0000ff]Kage(2014)说:  good day", Lines(chat)[2]);
			// Splitting the log on the command gives one piece more than its occurrences, so
			// exactly one commit means the rejected text never reached the server.
			Assert.Equal(1, world.ServerLog.ToString().Split("_slg_commitChat").Length - 1);
			Assert.Contains("message = good day", world.ServerLog.ToString());

			// A second send right after a successful one is refused with OperatorTooFast and is
			// not posted.
			Say(chat, chat.WorldInputLabel, "again");
			Assert.Equal(Loc("OperatorTooFast"), MessageBox().m_LblText.text);
			Assert.DoesNotContain("message = again", world.ServerLog.ToString());
		}
	}

	[Fact]
	public void Chat_EmptyWorldPollsForTheNewest_AndShowsTheFirstMessages()
	{
		// An empty list with next_request_time 1, so the client asks again soon.
		using (GameWorld world = World("getChatList", "{\"success\":1,\"next_request_time\":1,\"chat\":{\"message_type\":1,\"chat_list\":[]}}"))
		{
			UIChatManager chat = OpenChat(ChatSystem.CHATTYPE.TYPE_WORLD, 0, 0);
			// At least two getChatList requests show that the client polls the empty chat on its
			// own.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Split("_slg_getChatList").Length - 1 >= 2));   // it polls the empty chat
			// Reply swaps the answer for that command, so the next poll returns the two messages.
			world.Reply("getChatList", Chats);   // someone speaks
			Assert.True(GameWorld.RunUntil(() => Lines(chat).Length == 2));
			Assert.Equal(new[] { "[0000ff]Sora说:  yo", "[0000ff]Hana(3001)说:  hello" }, Lines(chat));
		}
	}

	[Fact]
	public void Chat_PrivateFindsItsTargetById_SendsToHimAndKeepsHimInThePlayerList()
	{
		using (GameWorld world = World("getChatList", Chats, "searchByPlayerId", Hana, "commitChat",
			"{\"success\":1,\"chat\":{\"sender_id\":2014,\"receiver_id\":3001,\"message\":\"hi\",\"reg_date\":1700000300}}"))
		{
			UIChatManager chat = OpenChat(ChatSystem.CHATTYPE.TYPE_PLAYER, 3001, 2);
			// The target's name comes from the searchByPlayerId reply for id 3001.
			Assert.True(GameWorld.RunUntil(() => chat.UserIDLabel.text == "Hana"));
			Assert.Contains("tgt_player_id = 3001", world.ServerLog.ToString());

			Engine.Step(10);
			// The private list is requested with message_type 2.
			Assert.Contains("message_type = 2", world.ServerLog.ToString());
			Assert.True(GameWorld.RunUntil(() => Lines(chat).Length == 2));
			// The message whose receiver is the owner shows the sender's name and id in the to-me
			// form.
			Assert.Equal("[0000ff]Hana(3001)对我说:  hello", Lines(chat)[1]);
			Say(chat, chat.PlayerInputLabel, "hi");
			Assert.True(GameWorld.RunUntil(() => Lines(chat).Length == 3));
			// The owner's own private line names its target with id.
			Assert.Equal("[0000ff]我对 Hana(3001)说:  hi", Lines(chat)[2]);
			Assert.Contains("receiver_id = 3001", world.ServerLog.ToString());

			// The private target is kept in the player list after sending.
			chat.SendMessage("OpenPlayerList");
			Assert.Equal("Hana(3001)", chat.playListTab.GetComponentInChildren<UILabel>().text);
			chat.SendMessage("on_Btn_Close");
			// Closing removes the chat object.
			Assert.True(GameWorld.RunUntil(() => GameObject.Find("UIChat") == null));
		}
	}

	// The friends screen as the main menu's friend button opens it.
	static FriendsSceneController OpenFriends()
	{
		// FriendsSceneController is placed under the object name FriendsScene when the scene
		// loads. The wait ends once the two friends under key 3 show as rows.
		Engine.PlaceOnLoad("FriendsScene", typeof(FriendsSceneController), "FriendsScene");
		GameWorld.Manager<SceneManager>().ChangeScene("FriendsScene", null, true);
		FriendsSceneController friends = null;
		Assert.True(GameWorld.RunUntil(() => (friends = Find<FriendsSceneController>("FriendsScene")) != null && Rows(friends).Length == 2));
		return friends;
	}

	static FriendFrame[] Rows(FriendsSceneController friends)
	{
		// Rows left inactive are not counted.
		return friends.m_FriendsContainer.GetComponentsInChildren<FriendFrame>().Where(f => f.gameObject.activeSelf).ToArray();
	}

	// A tap that asks the server about that player, after which the lists are those of a new reply.
	static void Asks(GameWorld world, FriendsSceneController friends, string command, int player, System.Action tap)
	{
		// Keeps the list object held before the tap; the wait ends when the model holds a
		// different one, meaning a new reply was parsed.
		object before = friends.m_Model.m_FriendsAll;
		tap();
		Assert.True(GameWorld.RunUntil(() => friends.m_Model.m_FriendsAll != before));
		// The command must be followed on the next log line by the target id; carriage returns are
		// dropped so line endings don't matter.
		Assert.Contains("_slg_" + command + "\n  tgt_player_id = " + player, world.ServerLog.ToString().Replace("\r", ""));
	}

	[Fact]
	public void Friends_ListsAcceptsIgnoresAndCancelsRequests_RefreshCoolsDown()
	{
		using (GameWorld world = World("friendListAll", Friends, "friendAccept", Done, "friendCancel", Done, "friendWithdraw", Done))
		{
			FriendsSceneController friends = OpenFriends();
			// Two friends out of max_friend_num 30.
			Assert.Equal("好友数:2/ 30", friends.m_FriendsNumLbl.text);
			// One request: the single entry under key 2.
			Assert.Equal("1", friends.m_ReqNumLbl.text);
			Assert.Equal(new[] { "ID:3001", "ID:3002" }, Rows(friends).Select(f => f.m_FdId.text));
			// The head sprite comes from the resource map for chara_id 500002.
			Assert.Equal("head_hana", Rows(friends)[0].m_FdHead.spriteName);

			// Switches the rows to the players asking to be friends.
			friends.SendMessage("EnterReqFrame");
			Assert.Equal("ID:3004", Rows(friends).Single().m_FdId.text);
			// The reply after each action is the same list, so player 3004's row is still there
			// for the ignore tap.
			Asks(world, friends, "friendAccept", 3004, Rows(friends)[0].AcceptRequest);
			Asks(world, friends, "friendWithdraw", 3004, Rows(friends)[0].IgnoreRequest);
			Assert.Equal(FriendsSceneController.E_FRIEND_TYPE.REQUEST, friends.m_CurrentFrame);

			friends.SendMessage("EnterInAppFrame");
			// Cancelling needs the confirmation box's OK.
			Asks(world, friends, "friendCancel", 3003, () => { Rows(friends)[0].CancelApply(); MessageBox().SendMessage("OnOkClicked"); });

			friends.SendMessage("OnPressRefresh");
			// An empty handler name means taps on refresh call nothing while it cools down.
			Assert.Equal(string.Empty, friends.m_RefreshBtn.GetComponent<UIButtonMessage>().functionName);
			// Five listAll requests: the opening one, one after each of the three answered taps,
			// and the refresh.
			Assert.True(GameWorld.RunUntil(() => world.ServerLog.ToString().Split("_slg_friendListAll").Length - 1 == 5));
			// With a longer limit, the handler name returns once the cool-down ends.
			Assert.True(GameWorld.RunUntil(() => friends.m_RefreshBtn.GetComponent<UIButtonMessage>().functionName == "OnPressRefresh", 200));
		}
	}

	[Fact]
	public void Friends_SearchByLevelAndById_ARequestedPlayerShowsAsInApplication()
	{
		// Adds player 3005 at the front of the in-application list; this is served after the
		// friend request so the search row can turn to in-application.
		string asked = Friends.Replace("\"1\":[", "\"1\":[{\"player_id\":3005,\"nickname\":\"Kaito\",\"lv\":29},");
		using (GameWorld world = World("friendListAll", Friends, "friendRequest", asked, "searchByLevel",
			"{\"success\":1,\"list\":[{\"player_id\":3005,\"nickname\":\"Kaito\",\"lv\":29},{\"player_id\":3001,\"nickname\":\"Hana\",\"lv\":22}]}",
			"searchByPlayerId", Hana))
		{
			FriendsSceneController friends = OpenFriends();
			friends.SendMessage("EnterSearchFrame");
			Engine.Step(15);   // the search's cool-down
			friends.SendMessage("SearchByLv");
			FriendFrame[] found = null;
			// Two result rows, in the order of the searchByLevel reply.
			Assert.True(GameWorld.RunUntil(() => (found = friends.m_SearchContainer.GetComponentsInChildren<FriendFrame>()).Length == 2));
			Assert.Equal("LV:29", found[0].m_FdLv.text);
			// A stranger's row shows no info label.
			Assert.False(found[0].m_SearchInfoLbl.gameObject.activeSelf);
			Assert.Equal(Loc("SearchFriednInFriend"), found[1].m_SearchInfoLbl.text);   // Hana is a friend already
			Asks(world, friends, "friendRequest", 3005, found[0].RequestFriend);
			// The row's label changes once the new list holds player 3005 in application.
			Assert.True(GameWorld.RunUntil(() => found[0].m_SearchInfoLbl.text == Loc("SearchFriendInApp")));

			// Switches to the search by id.
			friends.SendMessage("ChangePreciseTab");
			friends.SendMessage("SearchById");   // nothing typed: no search
			friends.m_IdInput.SendMessage("OnInput", "3001");
			// One step lets the typed id reach the input before searching.
			Engine.Step();
			friends.SendMessage("SearchById");
			// The id search reuses the first result row, so found[0] now shows player 3001.
			Assert.True(GameWorld.RunUntil(() => found[0].m_FdName.text.Contains("Hana")));
			// Exactly one id search shows the empty attempt sent nothing.
			Assert.Equal(1, world.ServerLog.ToString().Split("_slg_searchByPlayerId").Length - 1);
		}
	}

	// A tap on a friend's row opens the pop-up.
	static FriendDlg Popup(FriendsSceneController friends, int row)
	{
		// The row's click opens the scene's shared pop-up, which the helper returns.
		Rows(friends)[row].SendMessage("OnClick");
		Assert.True(GameWorld.RunUntil(() => friends.popupDlg.isOpened()));
		return friends.popupDlg;
	}

	[Fact]
	public void FriendPopup_ChatsWithTheFriend_DeletesHimAfterConfirming_ViewsHisTeam()
	{
		using (GameWorld world = World("friendListAll", Friends, "getChatList", Chats, "searchByPlayerId", Hana, "friendDelete", Done))
		{
			FriendsSceneController friends = OpenFriends();
			FriendDlg popup = Popup(friends, 0);
			// Challenges used over max: 5 minus the 2 remaining gives 3/5.
			Assert.Equal("3/5", popup.label.text);
			popup.OnChat();
			UIChatManager chat = Chat(2);
			// Waits also for no message box, so the later check for a box starts clean.
			Assert.True(GameWorld.RunUntil(() => chat.UserIDLabel.text == "Hana" && Object.FindObjectOfType(typeof(NvMessageBox)) == null));
			popup.OnDelete();   // locked while the chat is open
			Engine.Step(3);
			Assert.Null(Object.FindObjectOfType(typeof(NvMessageBox)));
			chat.SendMessage("on_Btn_Close");
			Assert.True(GameWorld.RunUntil(() => GameObject.Find("UIChat") == null));

			// Deleting needs the Yes of the confirmation box.
			Asks(world, friends, "friendDelete", 3001, () => { popup.OnDelete(); MessageBox().SendMessage("OnYesClicked"); });
			Assert.True(GameWorld.RunUntil(() => popup.isClosed()));

			// Player 3002's row.
			popup = Popup(friends, 1);
			popup.OnView();
			// Viewing the team adds the rival scene and sets that player as the rival.
			Assert.True(GameWorld.Manager<SceneManager>().IsSceneIsAdd("Scene_Rival"));
			Assert.Equal(3002, NvRivalSceneView.mRival.player_id);
		}
	}

	[Fact]
	public void FriendPopup_PrivateChatOpensOnThePlayerTabWithThatFriend()
	{
		using (GameWorld world = World("friendListAll", Friends, "getChatList", Chats, "searchByPlayerId", Hana))
		{
			Popup(OpenFriends(), 0).OnChat();
			UIChatManager chat = Chat(2);
			Assert.True(GameWorld.RunUntil(() => chat.UserIDLabel.text == "Hana"));
			// The placed player-tab sprite turns to its on state.
			Assert.Equal("_on", Engine.FindByPath("UIChat/Player/Background").GetComponent<UISprite>().spriteName);
			Assert.Equal("[0000ff]Hana(3001)对我说:  hello", Lines(chat)[1]);
			Assert.Contains("message_type = 2", world.ServerLog.ToString());
			// Only the private list is fetched; the world chat is never asked for.
			Assert.DoesNotContain("message_type = 1", world.ServerLog.ToString());
			Assert.Null(Object.FindObjectOfType(typeof(NvMessageBox)));   // no tab tapped too fast
		}
	}

	[Fact]
	public void FriendPopup_FriendlyFightStartsWhileChallengesLast_ElseAfterConfirming()
	{
		// No challenges remain.
		using (World("friendListAll", Friends.Replace("\"remain_friend_challenge\":2", "\"remain_friend_challenge\":0")))
		{
			FriendDlg popup = Popup(OpenFriends(), 1);
			// 5 minus 0 remaining gives 5/5.
			Assert.Equal("5/5", popup.label.text);
			popup.OnBattle();
			NvMessageBox box = MessageBox();
			Assert.Equal(Loc("FriendChangeTimeOut"), box.m_LblText.text);
			// The fight does not start until the box is answered.
			Assert.Equal("FriendsScene", Application.loadedLevelName);
			box.SendMessage("OnYesClicked");
			Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "BattleScene - Arena2"));
			// The loaded battle runs as a friendly fight against player 3002.
			Assert.Equal(BattleMode.FriendPk, GameWorld.Manager<NvBattleManager>().GetBattleType());
			Assert.Equal(3002, FriendsSceneController.lastBattleFriendId);
		}
	}

	/// <summary>
	/// Asks for the building list through the player's building proxy and returns the player so its
	/// mail box can be read in one expression.
	/// </summary>
	static NvPlayer BuildingList(NvPlayer player)
	{
		(player.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy).RequestBuildinglist();
		return player;
	}

	[Fact]
	public void MailBox_TakesTheNoticesOfTheBuildingListAndOfItsFetch_EachIsReadOnce()
	{
		using (World("getBldgList", Notices, "noticeFetch", "{\"success\":1,\"system_notice\":[],\"player_notice\":[{\"message\":\"Gift\"}]}"))
		{
			NvMailBox mail = BuildingList(NvPlayerManager.getInstance().CurrentPlayer).MailBox;
			// Waits until the notices of the building-list reply are stored.
			Assert.True(GameWorld.RunUntil(() => mail.NoticeStatus == NvMailBox.ENoticeStatus.eNT_Gotten));
			Assert.Equal(2, mail.UserNoticeCount);
			// System notices are handed out once; the second fetch returns null.
			Assert.Equal("Servers rest at 3:00", mail.FetchAllNotices(0).Single().message);
			Assert.Null(mail.FetchAllNotices(0));
			// Taking a player notice leaves one of the two.
			Assert.Equal(3001, mail.FetchNotice(1).srcPlayerId);

			mail.RequestFetchNotice();
			// The fetch adds one more to the one left, so the count is 2 again.
			Assert.True(GameWorld.RunUntil(() => mail.UserNoticeCount == 2));
			// Player notices come out oldest first, each only once.
			Assert.Equal("Double gold", mail.FetchNotice(1).message);
			Assert.Equal("Gift", mail.FetchNotice(1).message);
		}
	}

	[Fact]
	public void ShoutBox_ThePlayersNoticesScrollInTurn_EachAsOftenAsItIsBroadcast_ThenItHides()
	{
		using (World("getBldgList", Notices))
		{
			// Registers the shout box for notices before the building list arrives.
			GameWorld.Manager<NvCommonUIManager>().RequestShoutBoxText();   // as the village's controller asks it
			NvShoutBoxView view = GameObject.Find("ShoutBox").GetComponent<NvShoutBoxView>();
			// A high speed keeps the scrolling within the wait's limit.
			view.ShowSpeed = 600f;
			BuildingList(NvPlayerManager.getInstance().CurrentPlayer);
			System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
			string last = string.Empty;
			Assert.True(GameWorld.RunUntil(() =>
			{
				// A text is recorded only when it differs from the last one and is not empty. The
				// two Welcome entries therefore mean the label went blank between them.
				if (view.label.text != last && (last = view.label.text) != string.Empty) shown.Add(last);
				// Done once something has shown and the label is disabled; on failure the message
				// lists what was shown.
				return shown.Count > 0 && !view.label.enabled;
			}, 1000), string.Join(",", shown));
			// Each player notice is shown as many times as its broadcast_num.
			Assert.Equal(new[] { "Welcome", "Welcome", "Double gold" }, shown);
		}
	}

	/// <summary>
	/// Event 9001 is running with score 120, rewards at the 100 and 500 steps, and a top-ten list.
	/// Event 9002 has status 0 and starts later. The dict names the events and the reward items.
	/// </summary>
	const string Events = "{\"success\":1,\"events\":[{\"event_id\":9001,\"status\":1,\"type\":0,\"flag\":2,\"start_at\":1700000000,"
		+ "\"end_at\":2000000000,\"notice_start_at\":1700000000,\"notice_end_at\":2000000000,\"pic_url\":\"/ev9001.png\",\"req_version\":\"1.0.7.0.0\","
		+ "\"score\":120,\"position\":3,\"relate_dungeon_id\":-1,\"step_reward\":{\"100\":200101,\"500\":200102},"
		+ "\"top10\":[{\"nickname\":\"Hana\",\"score\":900},{\"nickname\":\"Kage\",\"score\":120}]},"
		+ "{\"event_id\":9002,\"status\":0,\"type\":2,\"start_at\":1900000000,\"end_at\":2000000000,\"pic_url\":\"/ev9002.png\","
		+ "\"req_version\":\"1.0.7.0.0\",\"position\":-1,\"relate_dungeon_id\":-1}],"
		+ "\"dict\":{\"9001\":{\"name\":\"Moon\",\"description\":\"Cakes\"},\"9002\":{\"name\":\"Snow\"},\"200101\":{\"name\":\"Iron\"},\"200102\":{\"name\":\"Gold\"}}}";

	// The events board as the main menu's event button opens it.
	static ActivityDlg OpenEvents()
	{
		// ActivityDlg is placed under the object name ActivityDlg when its scene loads, then
		// opened through the monitor as the menu does.
		Engine.PlaceOnLoad("Scene - ActivityDlg", typeof(ActivityDlg), "ActivityDlg");
		new NvActivityMoniter().OpenActsDlg();
		ActivityDlg board = null;
		// Either a page number or a no-activity text ends the wait, so both the full and the empty
		// board can open.
		Assert.True(GameWorld.RunUntil(() => (board = Find<ActivityDlg>("ActivityDlg")) != null && board.m_page.text != string.Empty
			|| board != null && board.m_noActivityExist.text != string.Empty));
		return board;
	}

	[Fact]
	public void EventsBoard_ListsTheEventsWithTheirPicture_DetailsRankingsAndBonuses_ThenTheNextEvent()
	{
		// A using on a null expression disposes nothing, so a second server starts only when the
		// stored picture address points to another port.
		using (GameWorld world = World("eventsBillboard", Events))
		// the board reads the asset address once a run (a static, as the setting is for the game's process): a board
		// opened before in this run fixed it, so the pictures are served there too
		using (new System.Uri(ActivityDlg.s_PicUrlBase).Port == world.Server.Port ? null
			: new GameServer.Server(world.DataDir, new System.Uri(ActivityDlg.s_PicUrlBase).Port, world.ServerLog))
		{
			// The first event's picture, served under the activity path.
			world.Serve("activity/ev9001.png", new string('p', 400));
			ActivityDlg board = OpenEvents();
			Assert.Equal("Moon", board.m_title.text);
			Assert.StartsWith("活动说明\n    Cakes", board.m_actDetail.text);
			Assert.Equal(new[] { "Moon", "Snow" }, board.m_ActivityBtnGroup.Take(2).Select(b => b.m_LabelName.text));
			// The downloaded picture replaces the default one.
			Assert.True(GameWorld.RunUntil(() => board.m_downloadPic.gameObject.activeSelf));
			Assert.EndsWith("后", board.m_dateTime.text);

			board.SendMessage("on_Btn_Rank");
			// Names are numbered in the order of the top-ten list.
			Assert.Equal(new[] { "1. Hana", "2. Kage" }, board.m_Grid.GetComponentsInChildren<UILabel>().Where(l => l.name == "name").Select(l => l.text));
			Assert.Equal("120分", board.m_selfScore.text);   // the player's own score under the ranking
			board.SendMessage("on_Btn_Bonus");
			// With 120 points, the 100 step is reached and the 500 step is not.
			ActivityBonusItem[] bonus = board.m_GridBonus.GetComponentsInChildren<ActivityBonusItem>();
			Assert.Equal(new[] { "ranking_on", "ranking_off" }, bonus.Select(b => b.m_Base.spriteName));   // 120 points reach the first step

			board.m_ActivityBtnGroup[1].m_Index = 1;   // the scene's second button
			// Selecting the button switches the board to event 9002.
			board.m_ActivityBtnGroup[1].SendMessage("OnSelectClicked");
			Assert.Equal("Snow", board.m_title.text);
			Assert.True(board.m_dateTime_start.gameObject.activeSelf);   // not started yet
			Assert.False(board.m_btnRank.gameObject.activeSelf);
			// Its picture is requested but not served, so the default picture stays.
			Assert.True(GameWorld.RunUntil(() => board.m_defaultPic.gameObject.activeSelf && world.ServerLog.ToString().Contains("ev9002.png")));
			board.SendMessage("on_Btn_Close");
			// Closing removes the board.
			Assert.True(GameWorld.RunUntil(() => GameObject.Find("ActivityDlg") == null));
		}
	}

	[Fact]
	public void EventsBoard_NoEventSaysSoAndHidesThePaging()
	{
		// An empty events list.
		using (World("eventsBillboard", "{\"success\":1,\"events\":[]}"))
		{
			ActivityDlg board = OpenEvents();
			Assert.Equal(Loc("EventNotStart"), board.m_noActivityExist.text);
			// The paging arrows are hidden when there is nothing to page.
			Assert.False(board.m_btnLeftArrow.activeSelf);
		}
	}
}
