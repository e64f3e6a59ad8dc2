/*
 * Runs a chat window with world, private and guild tabs. One of the three Start methods
 * initialises it, selects a tab and requests the newest page of messages. Update then steps
 * through an opening animation and afterwards polls for newer messages while the list sits near
 * its bottom. Fetch, send and player-lookup replies arrive in OnOk (or IDOK for row clicks), which
 * builds one prefab row per message under ContentTB and files it in the active tab's dictionary,
 * keyed by sender id plus timestamp. oldestTime, newestTime and their row keys bound the loaded
 * range for paging and scroll restoration. Outgoing text must pass an emptiness check, a profanity
 * check and a send-rate timer before it is posted.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UIChatManager2 : MonoBehaviour {

    public Animation UIAnimate;
    public Animation UIAnimate1;
    public GameObject UIRootGameObject;
    /// <summary>
    /// Drives the state machine in Update. Init sets STATE_INIT, and on_Btn_Close sets
    /// STATE_UPDATETOEND to start teardown.
    /// </summary>
    public UIChatManager2.Help_State curState;
    /// <summary>
    /// Init disables this camera and Update only enables it at STATE_READYUPDATE, after the in
    /// animations have been started.
    /// </summary>
    public Camera HelpCamera;
    public UISprite HelpSprite;
    public UITexture HelpTextrue;
    public UIHelpItem curHelpItem;
    public UILabel HelpDisplayTxt;
    /// <summary>
    /// The tab currently highlighted; OnClickButton clears its highlight before highlighting the
    /// newly clicked tab.
    /// </summary>
    public GameObject curItem;
    //说话框
    public GameObject PlayerInput;
    /// <summary>
    /// WorldInput serves both the world and the union tab, which is why union sends read
    /// WorldInputLabel; PlayerInput is shown only on the player tab.
    /// </summary>
    public GameObject WorldInput;
    //tab页
    public GameObject Tab_World;
    public GameObject Tab_Player;
    public GameObject Tab_Union;
    //输入框文本
    public UILabel WorldInputLabel;
    public UILabel PlayerInputLabel;
    /// <summary>
    /// Holds either an id typed by the user, which OnSubmit reads, or the nickname written back
    /// after a successful lookup.
    /// </summary>
    public UILabel UserIDLabel;
    /// <summary>
    /// Selects the message_type sent to the server, which input label is read and how rows are
    /// worded; it stays world until a tab switch.
    /// </summary>
    CHAT_State curChatState = CHAT_State.STATE_WORLD;
    /// <summary>
    /// Timestamp bounds of the loaded rows, with 0 meaning unset. DIRECTION_NEWEST resets them,
    /// OnOk widens them, and OLD/NEW requests send them as reg_date.
    /// </summary>
    double oldestTime = 0;
    double newestTime;
    /// <summary>
    /// Row keys (sender_id followed by reg_date) of the oldest and newest rows; curneedID is the
    /// anchor row DragToUpdate picks for UpdateTab.
    /// </summary>
    string oldestID;
    string newestID;
    string curneedID;
    //返回的内容标签
    public UILabel InputText;

    //内容列表
    public UITable ContentTB;

    //拖拽过程中的滑动
    public UIScrollBar scrollBar;

    //内容Prefab
    public GameObject ItemPrefab;
    public UIDraggablePanel dragPannel;
    /// <summary>
    /// Set by DragToUpdate so that the next UpdateTab restores the scroll position around the
    /// anchor row instead of snapping to the bottom; UpdateTab clears it.
    /// </summary>
    private bool dragflag= false;

    //临时变量
    string curSendMsg;
    /// <summary>
    /// Receiver for private chat. It is set by a successful 14008 reply in OnOk or by
    /// ClickPlayListItem, and cleared by a failed lookup; PostLogic needs both id and nickname.
    /// curSendMsg keeps the last sent text for the reply row.
    /// </summary>
    string curPlayerID;
    string curPlayerNickname;

    /// <summary>
    /// Localized fragments loaded in Init and concatenated into each row's header, for example
    /// name, then sayTxt, then a colon.
    /// </summary>
    string sayTxt;
    string meTxt;
    string tosomebodyTxt;

    /// <summary>
    /// Tab object that TurnToPlayer and IDOK pass to OnClickButton to switch to private chat.
    /// </summary>
    public GameObject PlayerTab;

    NvCommonUIManager systemUIManager;
    NvLocalizationManager localizationManager;
    UIChatPlayerManager playManager;

    /// <summary>
    /// Rows per tab, keyed by sender_id and reg_date joined as decimal strings, for example sender
    /// 42 at 1500 gives "421500". The keys let fetches skip rows already shown and let UpdateTab
    /// find rows for scroll math.
    /// </summary>
    public Dictionary<string, GameObject> WorldDic = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> PlayerDic = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> UnionDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Records kept alongside the dictionaries and cleared together with them by the Clean methods.
    /// </summary>
    private List<ChatRecordCell> world_chat_list = new List<ChatRecordCell>();
    private List<ChatRecordCell> player_chat_list = new List<ChatRecordCell>();
    private List<ChatRecordCell> union_chat_list = new List<ChatRecordCell>();

    //timer logic
    private float SendTimer = 6f;
    /// <summary>
    /// Each timer counts up in Update and permits its action once it passes its interval, then
    /// resets to 0. SendTimer starts equal to its interval and is tested with a strict
    /// greater-than, so a send needs some frames in OPENANIM or UPDATE first. TabTimer starts equal
    /// and is tested with greater-or-equal, so a Start method's tab click passes at once.
    /// </summary>
    private float SendInterval = 6f;
    /// <summary>
    /// UpdateInterval and UpdateBtInterval are overwritten with next_request_time from every
    /// successful fetch reply.
    /// </summary>
    private float UpdateTimer = 5f;
    private float UpdateInterval = 5f;
    private float UpdateBtTimer = 5f;
    private float UpdateBtInterval = 5f;
    /// <summary>
    /// Throttles OnClickButton; it only advances in STATE_UPDATE.
    /// </summary>
    private float TabTimer = 2.5f;
    private float TabTimerInterval = 2.5f;

    //player info list
    public GameObject playerListObj;
    /// <summary>
    /// Prefab for the recent-contacts list that OpenPlayerList builds from playManager.albums.
    /// </summary>
    public GameObject playerItem;
    public UITable playListTab;
    private bool flag = true;
    /// <summary>
    /// Contact rows created by OpenPlayerList, keyed by player id, so that ClosePlayerList can
    /// destroy them.
    /// </summary>
    Dictionary<string, GameObject> playInfos = new Dictionary<string, GameObject>();

    public class SendLoadPicItem
    {
        public string name;
        public UITexture itme;
    }

    /// <summary>
    /// Plays the enter sound, hides the menu bar, resets the state machine, caches singletons and
    /// loads the localized strings used for row headers.
    /// </summary>
    void Init()
    {
        NvSoundController soundControl = Singlton.getInstance("NvSoundController") as NvSoundController;
        soundControl.PlaySe("se_enter", false);
        // The menu bar comes back only when the STATE_UPDATETOEND branch of Update completes.
        Utility.SetMenuBarVisible(false);
        this.curState = UIChatManager2.Help_State.STATE_INIT;
        this.HelpCamera.enabled = false;
        // Each singleton is looked up only while its field is null, so a repeated Init reuses the
        // cached ones.
        if (systemUIManager == null)
        {
            systemUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        }
        if (localizationManager == null)
        {
            localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        }
        if (playManager == null)
        {
            playManager = Singlton.getInstance("UIChatPlayerManager") as UIChatPlayerManager;
        }
        if (localizationManager != null)
        {
            sayTxt = localizationManager.GetValue("ChatSay");
            meTxt = localizationManager.GetValue("ChatMe");
            tosomebodyTxt = localizationManager.GetValue("ChatTo");
            UserIDLabel.text = localizationManager.GetValue("ChatIDInput");
        }
        if (systemUIManager != null)
        {
            // Cleared while the window is open; OnDestroy sets it back to true.
            systemUIManager.m_IsNeedShowWait = false;
        }
    }

    /// <summary>
    /// Each Start variant runs Init, selects its tab, requests the newest page and hooks
    /// DragToUpdate; the hook is removed in STATE_UPDATETOEND. Because curChatState starts as
    /// world, the world tab click causes no switch, so only this request goes out.
    /// </summary>
    public void WorldStart()
    {
        Init();
        OnClickButton(Tab_World);
        PostCommandGetMessage(Direction.DIRECTION_NEWEST);
        dragPannel.onDragFinished += new UIDraggablePanel.OnDragFinished(DragToUpdate);
    }

    public void PlayerStart()
    {
        Init();
        // If Tab_Player is named "Player", OnClickButton already switches state and requests the
        // newest page, so a second identical request follows from this line.
        OnClickButton(Tab_Player);
        PostCommandGetMessage(Direction.DIRECTION_NEWEST);
        dragPannel.onDragFinished += new UIDraggablePanel.OnDragFinished(DragToUpdate);
    }

    public void UnionStart()
    {
        Init();
        OnClickButton(Tab_Union);
        PostCommandGetMessage(Direction.DIRECTION_NEWEST);
        dragPannel.onDragFinished += new UIDraggablePanel.OnDragFinished(DragToUpdate);
    }

    /// <summary>
    /// Values 1 to 3 line up with the message_type strings "1", "2" and "3" used in requests and
    /// with record.chat.message_type in OnOk.
    /// </summary>
    public enum MESSAGE_TYPE
    {
        TYPE_WORLD = 1,
        TYPE_PLAYER,
        TYPE_GUILD
    }

    public enum CHAT_State
    {
        STATE_WORLD,
        STATE_PLAYER,
        STATE_UNION
    }

    /// <summary>
    /// NEW pages forward from newestTime, OLD pages back from oldestTime, and NEWEST resets the
    /// range and sends no time.
    /// </summary>
    public enum Direction
    {
        DIRECTION_NEW,
        DIRECTION_OLD,
        DIRECTION_NEWEST
    }

    /// <summary>
    /// Update advances INIT, then START, then READYUPDATE, then OPENANIM, then UPDATE. on_Btn_Close
    /// jumps to UPDATETOEND.
    /// </summary>
    public enum Help_State
    {
        STATE_INIT = 0,
        STATE_START = 1,
        STATE_READYUPDATE = 2,
        STATE_UPDATE = 3,
        STATE_UPDATETOEND = 4,
        STATE_OPENANIM = 5,
        STATE_END = 6
    }

    /// <summary>
    /// Builds command 130002 from the current tab and the direction, and OnOk handles the reply.
    /// For example, the union tab with DIRECTION_OLD and oldestTime 1500 sends message_type "3",
    /// direction "2" and reg_date "1500".
    /// </summary>
    private void PostCommandGetMessage(Direction flag)
    {
        NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();

        string msgType = null;
        string dirction = null;
        string time = null;

        switch (curChatState)
        {
            case CHAT_State.STATE_WORLD:
                msgType = "1";
                break;
            case CHAT_State.STATE_PLAYER:
                msgType = "2";
                break;
            case CHAT_State.STATE_UNION:
                msgType = "3";
                break;
            default:
                break;
        }

        switch (flag)
        {
            case Direction.DIRECTION_NEW:
                dirction = "1";
                time = newestTime.ToString();
                break;
            case Direction.DIRECTION_OLD:
                time = oldestTime.ToString();
                dirction = "2";
                break;
            case Direction.DIRECTION_NEWEST:
                dirction = "3";
                // Zeroing the bounds lets the first record of the next reply seed both of them in
                // OnOk.
                oldestTime = 0;
                newestTime = 0;
                oldestID = null;
                newestID = null;
                break;
            default:
                break;
        }

        // Each field is added only when its switch set it, so a default case leaves the field out
        // of the request.
        if (msgType != null)
        {
            args.addField("message_type", msgType);
        }

        if (dirction != null)
        {
            args.addField("direction", dirction);
        }

        if (time != null)
        {
            args.addField("reg_date", time);
        }
        Block(true);
        NvNetworkHandler.getInstance().postCommand(130002u,
                                                                            args,
                                                                            OnOk,
                                                                            OnError,
                                                                            false);
    }

    /// <summary>
    /// Send entry point. It validates the input for the current tab, then runs the profanity check,
    /// whose success callback continues in PostLogic.
    /// </summary>
    private void PostCommandSendMessage(GameObject obj)
    {
        string sendText, sendText2;
        // Both labels are stripped of emoticons and colors. World and union read WorldInputLabel
        // and player reads PlayerInputLabel, so the emptiness check tests the label that belongs
        // to the current tab.
        sendText = Utility.TransformStringWithoutEmoticonsAndColors(WorldInputLabel.text);
        sendText2 = Utility.TransformStringWithoutEmoticonsAndColors(PlayerInputLabel.text);
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

        //预先检测一次聊天输入框是否可用
        if (((curChatState == CHAT_State.STATE_WORLD) || (curChatState == CHAT_State.STATE_UNION)) && (sendText == string.Empty)
            || ((curChatState == CHAT_State.STATE_PLAYER) && (sendText2 == string.Empty))
            )
        {
            ShowWarn(localizationManager.GetValue("ChatNULL"));
            return;
        }

        // Private chat needs a resolved receiver; curPlayerID is only set by a successful lookup
        // or a pick from the contact list.
        if ((curChatState == CHAT_State.STATE_PLAYER) && (curPlayerID == null))
        {
            ShowWarn(localizationManager.GetValue("ChatIDInput"));
            return;
        }

        string content = null;

        Block(true);
        //敏感词检查
        if ((curChatState == CHAT_State.STATE_WORLD) || (curChatState == CHAT_State.STATE_UNION))
        {
            content = sendText;
        }

        if (curChatState == CHAT_State.STATE_PLAYER)
        {
            content = sendText2;
        }

        // In the Editor the profanity service is bypassed by reporting success directly.
        if (Application.isEditor)
        {
            OnProfanitySuccess(true);
        }
        else
        {
            // The service answers through OnProfanitySuccess with a bool, or through
            // OnProfanityError.
            IxdalorProfanity.checkProfanity(content, OnProfanitySuccess, OnProfanityError);
        }
    }

    /// <summary>
    /// Posts command 130001 if the send timer allows it. After a send, another is accepted only
    /// once more than SendInterval seconds (6 at start) of OPENANIM/UPDATE frames have accumulated;
    /// earlier attempts show OperatorTooFast.
    /// </summary>
    private void PostLogic()
    {
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

        if (SendTimer > SendInterval)
        {
            // The timer resets before the message is built, so the pause applies even when
            // canChatFlag ends false.
            SendTimer = 0;
            NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
            string msgType = null;
            string msg = null;

            //聊天记录检查
            //1.世界聊天
            //2.私人聊天
            //3.工会聊天
            bool canChatFlag = false;
            switch (curChatState)
            {
                case CHAT_State.STATE_WORLD:
                    msg = Utility.TransformStringWithoutEmoticonsAndColors(WorldInputLabel.text);
                    WorldInputLabel.text = string.Empty;
                    msgType = "1";
                    // Kept because the row built from the 130001 reply shows this text rather than
                    // text from the server.
                    curSendMsg = msg;
                    canChatFlag = true;
                    break;
                case CHAT_State.STATE_PLAYER:
                    msgType = "2";
                    msg = Utility.TransformStringWithoutEmoticonsAndColors(PlayerInputLabel.text);
                    PlayerInputLabel.text = string.Empty;
                    curSendMsg = msg;
                    // Without both receiver values canChatFlag stays false and nothing is posted;
                    // the input label has already been cleared at this point.
                    if ((curPlayerID != null) &&
                        (curPlayerNickname != null))
                    {
                        args.addField("receiver_id", curPlayerID);
                        args.addField("receiver_nickname", curPlayerNickname);

                        // Remembers the receiver in playManager.albums, which OpenPlayerList lists
                        // as contacts. The ContainsKey test guards Add against an existing key.
                        if (!playManager.albums.ContainsKey(curPlayerID))
                        {
                            playManager.albums.Add(curPlayerID, curPlayerNickname);
                        }
                        canChatFlag = true;
                    }
                    else
                    {
                        canChatFlag = false;
                    }
                    break;
                case CHAT_State.STATE_UNION:
                    msg = Utility.TransformStringWithoutEmoticonsAndColors(WorldInputLabel.text);
                    WorldInputLabel.text = string.Empty;
                    curSendMsg = msg;
                    canChatFlag = true;
                    msgType = "3";
                    break;
                default:
                    break;
            }

            if (msgType != null)
            {
                args.addField("message_type", msgType);
            }

            if (msg != null)
            {
                args.addField("message", msg);
            }

            if (canChatFlag)
            {
                Block(true);

                NvNetworkHandler.getInstance().postCommand(130001u,
                                                                                    args,
                                                                                    OnOk,
                                                                                    OnError,
                                                                                    false);
            }
        }
        else
        {
            if (localizationManager != null)
            {
                ShowWarn(localizationManager.GetValue("OperatorTooFast"));
            }
        }
    }

    /// <summary>
    /// A true result continues to PostLogic; false shows ChatContentError and nothing is sent.
    /// </summary>
    private void OnProfanitySuccess(bool bProfanity)
    {
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        if (bProfanity)
        {
            Block(false);
            PostLogic();
        }
        else
        {
            Block(false);
            ShowWarn(localizationManager.GetValue("ChatContentError"));
        }
    }

    /// <summary>
    /// A service error is reported with the same warning as rejected content.
    /// </summary>
    private void OnProfanityError(IxdalorError error)
    {
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        Block(false);
        ShowWarn(localizationManager.GetValue("ChatContentError"));
    }

    /// <summary>
    /// Runs the window's state machine each frame: the opening steps, then polling, then teardown
    /// after the close animation.
    /// </summary>
    void Update()
    {
        switch (curState)
        {
            case UIChatManager2.Help_State.STATE_INIT:
                curState = UIChatManager2.Help_State.STATE_START;
                break;
            // Starts the in animation on both Animation components; on the next frame READYUPDATE
            // enables the camera.
            case UIChatManager2.Help_State.STATE_START:
                if (UIAnimate != null)
                {
                    UIAnimate.Play("itemdialog_in");
                }

                if (UIAnimate1 != null)
                {
                    UIAnimate1.Play("itemdialog_in");
                }
                curState = UIChatManager2.Help_State.STATE_READYUPDATE;
                break;
            case UIChatManager2.Help_State.STATE_READYUPDATE:
                this.HelpCamera.enabled = true;

                curState = UIChatManager2.Help_State.STATE_OPENANIM;
                break;
            case UIChatManager2.Help_State.STATE_OPENANIM:
                // SendTimer grows only in OPENANIM and UPDATE, so the send pause is counted from
                // when the window opens.
                SendTimer += Time.deltaTime;

                // Auto-polling only counts time while the bar is at 0.9 or more or fully
                // transparent, so it pauses while the user is scrolled up. With UpdateInterval 5,
                // a NEW request goes out after just over 5 s of such frames.
                if ((scrollBar.scrollValue >= 0.9f) || (scrollBar.alpha == 0))
                {
                    UpdateTimer += Time.deltaTime;

                    if (UpdateTimer > UpdateInterval)
                    {
                        UpdateTimer = 0;
                        PostCommandGetMessage(Direction.DIRECTION_NEW);
                    }
                }

                // OPENANIM ends when UIAnimate1 stops playing. Unlike this branch, UPDATE also
                // advances UpdateBtTimer and TabTimer.
                if (!UIAnimate1.isPlaying)
                {
                    curState = UIChatManager2.Help_State.STATE_UPDATE;
                    // Collects garbage 0.2 s after the opening animation has finished.
                    StartCoroutine(WaitForGC());
                }
                break;
            case UIChatManager2.Help_State.STATE_UPDATE:
                SendTimer += Time.deltaTime;
                // These two timers only grow here, so tab switches and manual refresh are
                // throttled until the window is fully open.
                UpdateBtTimer += Time.deltaTime;
                TabTimer += Time.deltaTime;

                if ((scrollBar.scrollValue >= 0.9f) || (scrollBar.alpha == 0))
                {
                    UpdateTimer += Time.deltaTime;

                    if (UpdateTimer > UpdateInterval)
                    {
                        UpdateTimer = 0;
                        PostCommandGetMessage(Direction.DIRECTION_NEW);
                    }
                }
                break;
            // Waits for UIAnimate's out animation to finish, then unhooks dragging, closes
            // ChatSystem, restores the menu bar and destroys the UI root, which triggers
            // OnDestroy.
            case UIChatManager2.Help_State.STATE_UPDATETOEND:
                if (!UIAnimate.isPlaying)
                {
                    dragPannel.onDragFinished -= new UIDraggablePanel.OnDragFinished(DragToUpdate);
                    ChatSystem _newCs = Singlton.getInstance("ChatSystem") as ChatSystem;
                    _newCs.Close();
                    Utility.SetMenuBarVisible(true);
                    Destroy(UIRootGameObject);
                }
                break;
            case UIChatManager2.Help_State.STATE_END:
                break;
        }
    }

    /// <summary>
    /// Waits 0.2 s, then calls NvGlobalFunc.TryToGC.
    /// </summary>
    System.Collections.IEnumerator WaitForGC()
    {
        yield return new WaitForSeconds(0.2f);
        NvGlobalFunc.TryToGC();
    }

    /// <summary>
    /// Plays the quit sound and the out animations and leaves teardown to Update's
    /// STATE_UPDATETOEND branch.
    /// </summary>
    void on_Btn_Close()
    {
        NvSoundController soundControl = Singlton.getInstance("NvSoundController") as NvSoundController;
        soundControl.PlaySe("se_quit", false);

        if (UIAnimate != null)
        {
            UIAnimate.Play("itemdialog_out");
        }

        if (UIAnimate1 != null)
        {
            UIAnimate1.Play("itemdialog_out");
        }
        this.curState = UIChatManager2.Help_State.STATE_UPDATETOEND;
    }

    /// <summary>
    /// Handles replies by msgId: 130001 is a send result, 130002 a fetched page, and 14008 a player
    /// lookup started by OnSubmit. The success flag is read through MsgBase before the specific
    /// cast.
    /// </summary>
    void OnOk(uint msgId, object obj, object userObj)
    {
        MsgBase gen = obj as MsgBase;

        if (msgId == 130001u)
        {
            if (gen.success == 1)
            {
                //获得发言结果
                MsgChatSendInfo info = (obj as MsgChatSendInfo);

                //增加内容
                Dictionary<string, GameObject> curDic = null;
                List<ChatRecordCell> curList = null;
                // A sent message belongs to the tab that was active when it was posted.
                switch (curChatState)
                {
                    case CHAT_State.STATE_WORLD:
                        curDic = WorldDic;
                        curList = world_chat_list;
                        break;
                    case CHAT_State.STATE_PLAYER:
                        curDic = PlayerDic;
                        curList = player_chat_list;
                        break;
                    case CHAT_State.STATE_UNION:
                        curDic = UnionDic;
                        curList = union_chat_list;
                        break;
                }

                // Skips the row when its key is already present, for example when a poll has
                // already inserted this message.
                if (curDic.ContainsKey(info.chat.sender_id.ToString() + info.chat.reg_date.ToString()))
                {
                    Block(false);
                    return;
                }
                NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;

                GameObject newTarget;
                // The row is named after its timestamp, parented to ContentTB at z -60, and laid
                // out by the Reposition call below.
                newTarget = (GameObject)Utility.Instantiate(ItemPrefab);
                newTarget.transform.parent = ContentTB.transform;
                newTarget.transform.name = info.chat.reg_date.ToString();
                newTarget.transform.localPosition = new Vector3(0, 0, -60);
                newTarget.transform.localScale = Vector3.one;

                UIChatItem cell = newTarget.GetComponent<UIChatItem>();

                if (cell != null)
                {
                    if ((curChatState == CHAT_State.STATE_WORLD) || (curChatState == CHAT_State.STATE_UNION))
                    {
                        // The header is built from the local player's own name and id; the
                        // [0000ff] prefix is an NGUI color tag.
                        cell.user.text = "[0000ff]" + player.playerName + "(" + player.playerId + ")" + sayTxt + ":";
                    }
                    else if (curChatState == CHAT_State.STATE_PLAYER)
                    {
                        // Chooses between "me to me" and "me to nickname(id)" by comparing the
                        // local player's id with curPlayerID.
                        if (player.playerId.ToString() == curPlayerID)
                        {
                            cell.user.text = "[0000ff]" + meTxt + tosomebodyTxt + meTxt + sayTxt + ":";
                        }
                        else
                        {
                            cell.user.text = "[0000ff]" + meTxt + tosomebodyTxt + " " + curPlayerNickname + "(" + curPlayerID + ")" + sayTxt + ":";
                        }
                    }

                    // The reply button is hidden when the sender id equals the local player's id.
                    cell.chatBT.SetActive((player.playerId == info.chat.sender_id) ? false : true);

                    cell.time.text = Utility.ConvertFromUnixTimestamp(info.chat.reg_date).ToString();
                    // The text comes from curSendMsg set in PostLogic, indented by two spaces like
                    // fetched rows.
                    cell.contex.text = "  " + curSendMsg;
                }

                curDic.Add(info.chat.sender_id.ToString() + info.chat.reg_date.ToString(), newTarget);
                // The new record goes into the same tab's list so that list and dictionary stay
                // together.
                ChatRecordCell newChat = new ChatRecordCell();
                newChat.nickname = player.playerName;
                newChat.sender_id = player.playerId;
                newChat.message = curSendMsg;
                curList.Add(newChat);
                ContentTB.Reposition();
                // After a short delay, SendUpdate scrolls to the bottom.
                StartCoroutine(SendUpdate());
            }
            else if (gen.success == 0)
            {
                MsgError error = (obj as MsgError);
            }
        }

        if (msgId == 130002u)
        {
            if (gen.success == 1)
            {
                //获得刷新聊天记录
                MsgChatRecord record = (obj as MsgChatRecord);
                // The server chooses the next poll interval, and it applies both to auto-polling
                // and to UpdateClick.
                UpdateInterval = record.next_request_time;
                UpdateBtInterval = record.next_request_time;

                Dictionary<string, GameObject> curDic = null;
                List<ChatRecordCell> curList = null;
                NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;

                if (record.success == 1)
                {
                    // The dictionary is picked by the reply's message_type, while the row wording
                    // below follows curChatState.
                    switch (record.chat.message_type)
                    {
                        case 1:
                            curDic = WorldDic;
                            curList = world_chat_list;
                            break;
                        case 2:
                            curDic = PlayerDic;
                            curList = player_chat_list;
                            break;
                        case 3:
                            curDic = UnionDic;
                            curList = union_chat_list;
                            break;
                    }
                    //检查是否在内存中
                    int curPlayerid = NvPlayerManager.getInstance().CurrentPlayer.playerId;
                    // For each record: skip known keys, widen the time bounds, then build and
                    // register a row.
                    foreach (ChatRecordCell chatRecord in record.chat.chat_list)
                    {

                        if (curDic.ContainsKey(chatRecord.sender_id.ToString() + chatRecord.reg_date.ToString()))
                        {
                            continue;
                        }

                        // Zero means unset, so the first new record seeds each bound. Example:
                        // dates 100, 90 and 120 on an empty range seed 100, lower oldest to 90,
                        // then raise newest to 120.
                        if (oldestTime == 0)
                        {
                            oldestTime = chatRecord.reg_date;
                            oldestID = chatRecord.sender_id.ToString() + chatRecord.reg_date.ToString();
                        }

                        if (chatRecord.reg_date < oldestTime)
                        {
                            oldestTime = chatRecord.reg_date;
                            oldestID = chatRecord.sender_id.ToString() + chatRecord.reg_date.ToString();
                        }

                        if (newestTime == 0)
                        {
                            newestTime = chatRecord.reg_date;
                            newestID = chatRecord.sender_id.ToString() + chatRecord.reg_date.ToString();
                        }

                        if (chatRecord.reg_date > newestTime)
                        {
                            newestTime = chatRecord.reg_date;
                            newestID = chatRecord.sender_id.ToString() + chatRecord.reg_date.ToString();
                        }

                        GameObject newTarget;
                        newTarget = (GameObject)Utility.Instantiate(ItemPrefab);
                        newTarget.transform.parent = ContentTB.transform;
                        newTarget.transform.name = chatRecord.reg_date.ToString();
                        newTarget.transform.localPosition = new Vector3(0, 0, -60);
                        newTarget.transform.localScale = Vector3.one;

                        UIChatItem cell = newTarget.GetComponent<UIChatItem>();

                        // Row headers depend on the tab and on can_chat_flag. Every row's time is
                        // converted from a Unix timestamp and its text is indented by two spaces.
                        if (cell != null)
                        {
                            //名字
                            if ((curChatState == CHAT_State.STATE_WORLD) || (curChatState == CHAT_State.STATE_UNION))
                            {
                                // Flag 0 hides the sender id and the reply button. Otherwise the
                                // id is shown and the button is hidden only on the local player's
                                // own messages. userid feeds ClickToPlayer.
                                if (chatRecord.can_chat_flag == 0)
                                {
                                    cell.chatBT.SetActive(false);
                                    cell.user.text = "[0000ff]" + chatRecord.nickname + sayTxt + ":";
                                }
                                else
                                {
                                    cell.user.text = "[0000ff]" + chatRecord.nickname + "(" + chatRecord.sender_id + ")" + sayTxt + ":";
                                    cell.chatBT.SetActive((chatRecord.sender_id == curPlayerid) ? false : true);
                                }

                                cell.userid = chatRecord.sender_id.ToString();
                            }
                            else if (curChatState == CHAT_State.STATE_PLAYER)
                            {
                                // Private rows have three forms: sent to self, sent to another
                                // player, or received.
                                if (chatRecord.can_chat_flag != 0)
                                {
                                    // For an own message sent to another player, userid is the
                                    // receiver, so the reply button targets that player.
                                    if (player.playerId == chatRecord.sender_id)
                                    {
                                        if (player.playerId == chatRecord.receiver_id)
                                        {
                                            cell.user.text = "[0000ff]" + meTxt + tosomebodyTxt + meTxt + sayTxt + ":";
                                        }
                                        else
                                        {
                                            cell.user.text = "[0000ff]" + meTxt + tosomebodyTxt + " " + chatRecord.receiver_nickname + "(" + chatRecord.receiver_id + ")" + sayTxt + ":";
                                            cell.userid = chatRecord.receiver_id.ToString();
                                            cell.chatBT.SetActive((chatRecord.receiver_id == curPlayerid) ? false : true);
                                        }
                                    }
                                    else
                                    {
                                        // For a received message, userid is the sender.
                                        cell.user.text = "[0000ff]" + chatRecord.nickname + "(" + chatRecord.sender_id + ")" + tosomebodyTxt + meTxt + sayTxt + ":";
                                        cell.userid = chatRecord.sender_id.ToString();
                                        cell.chatBT.SetActive((chatRecord.sender_id == curPlayerid) ? false : true);
                                    }
                                }
                                else
                                {
                                    // With flag 0 no id is shown, userid stays unset and the reply
                                    // button is hidden.
                                    cell.chatBT.SetActive(false);
                                    cell.user.text = "[0000ff]" + chatRecord.nickname + tosomebodyTxt + meTxt + sayTxt + ":";
                                }
                            }

                            //时间
                            cell.time.text = Utility.ConvertFromUnixTimestamp(chatRecord.reg_date).ToString();
                            //内容
                            cell.contex.text = "  " + chatRecord.message;
                        }

                        // Registering the key here makes later replies containing the same message
                        // skip it.
                        curDic.Add(chatRecord.sender_id.ToString() + chatRecord.reg_date.ToString(), newTarget);
                        curList.Add(chatRecord);
                    }

                    // Lays out the table now and again in UpdateLow after a delay; UpdateTab then
                    // fixes the scroll position.
                    ContentTB.Reposition();
                    StartCoroutine(UpdateLow());
                }
                else if (record.success == 0)
                {

                    MsgError error = (obj as MsgError);
                }
            }
            else if (gen.success == 0)
            {
            }
        }

        if (msgId == 14008u)
        {
            //根据ID找到对应玩家
            if (gen.success == 1)
            {
                //获得玩家
                MsgSearchById msg = (obj as MsgSearchById);
                // The lookup succeeded: the label shows the nickname, and id and nickname become
                // the private-chat receiver.
                UserIDLabel.text = msg.tgt_player.nickname;
                curPlayerID = msg.tgt_player.player_id.ToString();
                curPlayerNickname = msg.tgt_player.nickname;
                Block(false);
            }
            else if (gen.success == 0)
            {
                // On failure the label shows the input prompt again and the receiver is cleared,
                // so PostCommandSendMessage refuses a private send.
                Block(false);
                NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

                if (localizationManager != null)
                {
                    UserIDLabel.text = localizationManager.GetValue("ChatIDInput");
                }
                curPlayerID = null;
                curPlayerNickname = null;
            }
        }
    }

    /// <summary>
    /// After 0.1 s, jumps to the bottom when the bar is more than half opaque, then calls
    /// Block(false).
    /// </summary>
    IEnumerator SendUpdate()
    {
        yield return new WaitForSeconds(0.1f);

        if (scrollBar != null && scrollBar.alpha > 0.5)
        {
            scrollBar.scrollValue = 1;
        }
        Block(false);
    }

    /// <summary>
    /// First link of the chain that follows a fetch: reposition after 0.1 s, then UpdateTab, then
    /// UpdateUnlonk.
    /// </summary>
    IEnumerator UpdateLow()
    {
        yield return new WaitForSeconds(0.1f);
        ContentTB.Reposition();
        StartCoroutine(UpdateTab());
    }

    /// <summary>
    /// Last link of the fetch chain: calls Block(false) after 0.3 s.
    /// </summary>
    IEnumerator UpdateUnlonk()
    {
        yield return new WaitForSeconds(0.3f);        
        Block(false);
    }
    /// <summary>
    /// After a drag-triggered fetch, puts the anchor row back at its proportional place between the
    /// oldest and newest rows; otherwise it snaps to the bottom when the bar is more than half
    /// opaque.
    /// </summary>
    IEnumerator UpdateTab()
    {
        yield return new WaitForSeconds(0.1f);
        if (dragflag == true)
        {
            dragflag = false;
            Dictionary<string, GameObject> dic = null;

            if (curChatState == CHAT_State.STATE_WORLD)
            {
                dic = WorldDic;
            }
            else if (curChatState == CHAT_State.STATE_PLAYER)
            {
                dic = PlayerDic;
            }
            else if (curChatState == CHAT_State.STATE_UNION)
            {
                dic = UnionDic;
            }

            if (dic != null)
            {
                if (dic.ContainsKey(newestID) == true && dic.ContainsKey(curneedID) == true && dic.ContainsKey(oldestID) == true)
                {
                    // Example: oldest y -300, anchor y -100, newest y 100 gives 200 / 400 = 0.5.
                    scrollBar.scrollValue = (Mathf.Abs(dic[curneedID].transform.position.y - dic[oldestID].transform.position.y)) / Mathf.Abs((dic[newestID].transform.position.y - dic[oldestID].transform.position.y));
                }
            }
        }
        else if (scrollBar != null && scrollBar.alpha > 0.5)
        {
            scrollBar.scrollValue = 1;
        }
        StartCoroutine(UpdateUnlonk());
    }

    /// <summary>
    /// Any failed command calls Block(false) with no message shown.
    /// </summary>
    void OnError(uint msgId, object obj, object userObj)
    {
        Block(false);
    }

    /// <summary>
    /// Switches tabs at most once per TabTimerInterval (2.5 s). It moves the highlight, and on a
    /// real change resets the scroll, toggles the input boxes, clears the other tabs' rows and
    /// requests the newest page.
    /// </summary>
    void OnClickButton(GameObject obj)
    {
        if (TabTimer >= TabTimerInterval)
        {
            TabTimer = 0;

            //Select Image
            if (curItem == null)
            {
                curItem = obj;
                NvGlobalFunc.SetCheckSpriteList(curItem.GetComponentInChildren<UISprite>(), true);

            }
            else
            {
                // Removes the highlight from the old tab before highlighting the new one.
                NvGlobalFunc.SetCheckSpriteList(curItem.GetComponentInChildren<UISprite>(), false);
                curItem = obj;
                NvGlobalFunc.SetCheckSpriteList(obj.GetComponentInChildren<UISprite>(), true);
            }

            // Clicking the tab that is already active still resets TabTimer but keeps its rows.
            // Since every switch clears the two other tabs, only the active tab holds rows
            // afterwards.
            if (obj.name == "World" && curChatState != CHAT_State.STATE_WORLD)
            {
                scrollBar.scrollValue = 0;
                curChatState = CHAT_State.STATE_WORLD;
                WorldInput.SetActiveRecursively(true);
                PlayerInput.SetActiveRecursively(false);
                CleanPlayer();
                CleanUnion();
                PostCommandGetMessage(Direction.DIRECTION_NEWEST);
            }
            else if (obj.name == "Player" && curChatState != CHAT_State.STATE_PLAYER)
            {
                scrollBar.scrollValue = 0;
                curChatState = CHAT_State.STATE_PLAYER;
                WorldInput.SetActiveRecursively(false);
                PlayerInput.SetActiveRecursively(true);
                CleanWorld();
                CleanUnion();
                PostCommandGetMessage(Direction.DIRECTION_NEWEST);
            }
            else if (obj.name == "Union" && curChatState != CHAT_State.STATE_UNION)
            {
                scrollBar.scrollValue = 0;
                curChatState = CHAT_State.STATE_UNION;
                WorldInput.SetActiveRecursively(true);
                PlayerInput.SetActiveRecursively(false);
                CleanWorld();
                CleanPlayer();
                PostCommandGetMessage(Direction.DIRECTION_NEWEST);
            }
        }
        else
        {
            // Clicks inside the 2.5 s window only show OperatorTooFast.
            NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string txt = localizationManager.GetValue("OperatorTooFast");
            ShowWarn(txt);
        }
    }

    //drag
    public void DragToUpdate()
    {
        // Dragging to the top requests older messages anchored on oldestID; dragging to the bottom
        // requests newer ones anchored on newestID and restarts the poll timer.
        if (scrollBar.scrollValue <= 0)
        {
            dragflag = true;
            curneedID = oldestID;
            PostCommandGetMessage(Direction.DIRECTION_OLD);
        }

        if (scrollBar.scrollValue >= 1f)
        {
            UpdateTimer = 0;
            dragflag = true;
            curneedID = newestID;
            PostCommandGetMessage(Direction.DIRECTION_NEW);
        }
    }

    //cleanDic
    public void CleanWorld()
    {
        // Destroys each row, then empties the dictionary and the record list; Clear runs after the
        // loop finishes.
        foreach (string id in WorldDic.Keys)
        {
            Destroy(WorldDic[id]);
        }
        WorldDic.Clear();
        world_chat_list.Clear();
    }

    public void CleanPlayer()
    {
        foreach (string id in PlayerDic.Keys)
        {
            Destroy(PlayerDic[id]);
        }
        PlayerDic.Clear();
        player_chat_list.Clear();
    }

    public void CleanUnion()
    {
        foreach (string id in UnionDic.Keys)
        {
            Destroy(UnionDic[id]);
        }
        UnionDic.Clear();
        union_chat_list.Clear();
    }

    /// <summary>
    /// Switches to the player tab only when on the world tab, then looks up the given id.
    /// </summary>
    public void TurnToPlayer(string id)
    {
        if (curChatState == CHAT_State.STATE_WORLD)
        {
            OnClickButton(PlayerTab);
        }
        SelectPlayerChat(id);
    }

    /// <summary>
    /// obj is a control inside a row; the row's UIChatItem on its parent supplies userid. The
    /// lookup reply goes to IDOK, and UpdateTimer is reset to delay the next auto-poll.
    /// </summary>
    public void ClickToPlayer(GameObject obj)
    {
        UpdateTimer = 0;
        Transform parentT = obj.transform.parent;
        if (parentT != null)
        {
            UIChatItem aTag = parentT.gameObject.GetComponent<UIChatItem>();
            if (aTag != null)
            {
                Block(true);
                NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
                args.addField("tgt_player_id", aTag.userid.ToString());

                NvNetworkHandler.getInstance().postCommand(14008u,
                                                                                    args,
                                                                                    IDOK,
                                                                                    OnError,
                                                                                    false);
            }
        }
    }

    /// <summary>
    /// On a successful lookup, leaves world or union for the player tab, resets the panel one frame
    /// later, then calls SelectPlayerChat. That issues a second 14008 whose reply in OnOk sets the
    /// receiver.
    /// </summary>
    public void IDOK(uint msgId, object obj, object userObj)
    {
        MsgBase gen = obj as MsgBase;

        if (msgId == 14008u)
        {
            if (gen.success == 1)
            {
                //获得玩家
                MsgSearchById msg = (obj as MsgSearchById);
                if ((curChatState == CHAT_State.STATE_WORLD) || (curChatState == CHAT_State.STATE_UNION))
                {
                    OnClickButton(PlayerTab);
                    UpdateTimer = 0;
                    StartCoroutine(WaitForChangeListSize());
                }
                SelectPlayerChat(msg.tgt_player.player_id.ToString());
                Block(false);
            }
        }
    }

    /// <summary>
    /// yield null waits one frame before ResetPosition on the drag panel.
    /// </summary>
    IEnumerator WaitForChangeListSize()
    {
        yield return null;
        if (dragPannel != null)
        {
            dragPannel.ResetPosition();
        }
    }

    /// <summary>
    /// Writes the id into UserIDLabel so that OnSubmit reads it from there.
    /// </summary>
    public void SelectPlayerChat(string id)
    {
        UserIDLabel.text = id;
        OnSubmit();
    }

    /// <summary>
    /// Strips "|" characters from the label, for example "1234|" becomes "1234". Entering your own
    /// id shows ChatIDWarn; any other id posts lookup 14008, which OnOk handles.
    /// </summary>
    public void OnSubmit()
    {
        Block(true);
        string _Qid = UserIDLabel.text;
        _Qid = _Qid.Replace("|", string.Empty);
        string _Cid = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer.playerId.ToString();
        if (_Cid != _Qid)
        {
            NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
            args.addField("tgt_player_id", _Qid);

            NvNetworkHandler.getInstance().postCommand(14008u,
                                                                                args,
                                                                                OnOk,
                                                                                OnError,
                                                                                false);
        }
        else
        {
            NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string txt = localizationManager.GetValue("ChatIDWarn");
            ShowWarn(txt);
        }

    }

    void Block(bool flag)
    {
    }

    /// <summary>
    /// Manual refresh: at most once per UpdateBtInterval. It jumps to the bottom when the bar is
    /// more than half opaque, restarts the poll timer and requests newer messages.
    /// </summary>
    void UpdateClick()
    {
        if (UpdateBtTimer > UpdateBtInterval)
        {
            UpdateBtTimer = 0;

            if (scrollBar.alpha > 0.5)
            {
                scrollBar.scrollValue = 1;
            }
            UpdateTimer = 0;
            PostCommandGetMessage(Direction.DIRECTION_NEW);
        }
        else
        {
            NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string txt = localizationManager.GetValue("OperatorTooFast");
            ShowWarn(txt);
        }
    }

    /// <summary>
    /// Shows an OK-only message box with the given text.
    /// </summary>
    void ShowWarn(string txt)
    {
        NvCommonUIManager CUImanager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        CUImanager.showMessageBox(txt, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
                 null, false, true, null, null, false);
    }

    //for dispose data
    void OnDestroy()
    {
        // Gives back the wait setting that Init turned off.
        if (systemUIManager != null)
        {
            systemUIManager.m_IsNeedShowWait = true;
        }

        NvGlobalFunc.SetLockLitTime();
    }

    /// <summary>
    /// Shows the contact list with one row per entry in playManager.albums, labelled
    /// "nickname(id)".
    /// </summary>
    void OpenPlayerList()
    {
        playerListObj.SetActiveRecursively(true);
        if (playManager != null)
        {
            foreach (string playerId in playManager.albums.Keys)
            {
                GameObject temp = (GameObject)Instantiate(playerItem);
                temp.transform.parent = playListTab.transform;
                // The row name holds the player id, which ClickPlayListItem reads back.
                temp.transform.name = playerId;
                temp.transform.localPosition = new Vector3(0, 0, -60);
                temp.transform.localScale = Vector3.one;
                UILabel tempLable = temp.GetComponentInChildren<UILabel>();

                if (tempLable != null)
                {
                    tempLable.text = playManager.albums[playerId] + "(" + playerId + ")";
                }
                // Only the first row created for each id is tracked for ClosePlayerList.
                if (!playInfos.ContainsKey(playerId))
                {
                    playInfos.Add(playerId, temp);
                }
            }
        }
        playListTab.Reposition();
    }

    /// <summary>
    /// Hides the list and destroys every tracked contact row.
    /// </summary>
    void ClosePlayerList()
    {
        playerListObj.SetActiveRecursively(false);
        foreach (string id in playInfos.Keys)
        {
            Destroy(playInfos[id]);
        }
        playInfos.Clear();
    }

    /// <summary>
    /// Takes the receiver id from the row name and, when albums holds it, the nickname too; the
    /// label shows the nickname and the list closes.
    /// </summary>
    void ClickPlayListItem(GameObject obj)
    {
        curPlayerID = obj.name;
        if (playManager.albums.ContainsKey(curPlayerID))
        {
            curPlayerNickname = playManager.albums[curPlayerID];
            UserIDLabel.text = curPlayerNickname;
        }
        ClosePlayerList();
    }
}
