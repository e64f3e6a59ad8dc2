/*
 * Runs a three-tab chat window (world, private player, guild) that fetches chat records from the
 * server and sends messages. One of the three start methods calls Init, selects a tab and asks for
 * the newest records. Update then moves curState through the opening animation and, once in the
 * update state, polls for newer records while the view sits at the bottom. Replies arrive in OnOk,
 * which merges each record into the chatlist data list and into the parallel m_ChatUIItem list and
 * UIObjDic map of row objects; all three are capped at m_MaxChartDataItemRecordNum and keyed by
 * sender id text followed by reg_date text. Sending goes through PostCommandSendMessage, a
 * profanity check and PostLogic, and a tab switch clears all three collections before fetching
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 聊天UI管理
/// </summary>
public class UIChatManager : MonoBehaviour {
    /// <summary>
    /// UI动画播放器
    /// </summary>
    public Animation UIAnimate;

    /// <summary>
    /// Played together with UIAnimate on open and close. In STATE_OPENANIM, Update moves on to
    /// STATE_UPDATE only after this animation stops playing.
    /// </summary>
    public Animation UIAnimate1;
    /// <summary>
    /// 存放UI的节点
    /// </summary>
    public GameObject UIRootGameObject;

    /// <summary>
    /// 帮助界面的状态
    /// </summary>
    public Help_State curState = Help_State.STATE_INIT;

    /// <summary>
    /// 帮助界面的专用摄像机
    /// </summary>
	public Camera HelpCamera;

    /// <summary>
    /// 帮助界面的专用图片显示控件1，只能显示图片
    /// </summary>
    public UISprite HelpSprite;

    /// <summary>
    /// 帮助界面的专用图片显示控件2，只能显示图片
    /// </summary>
    public UITexture HelpTextrue;

    /// <summary>
    /// 帮助项
    /// </summary>
    public UIHelpItem curHelpItem;

    /// <summary>
    /// 帮助用的显示文本
    /// </summary>
    public UILabel HelpDisplayTxt;


    /// <summary>
    /// 聊天界面的状态
    /// </summary>
    public enum CHAT_State
    {
        /// <summary>
        /// 世界
        /// </summary>
        STATE_WORLD,

        /// <summary>
        /// 玩家
        /// </summary>
        STATE_PLAYER,

        /// <summary>
        /// 公会
        /// </summary>
        STATE_UNION,
    }

    /// <summary>
    /// 聊天类型
    /// </summary>
    public enum MESSAGE_TYPE
    {
        /// <summary>
        /// 世界
        /// </summary>
        TYPE_WORLD = 1,

        /// <summary>
        /// 玩家之间
        /// </summary>
        TYPE_PLAYER,

        /// <summary>
        /// 公会
        /// </summary>
        TYPE_GUILD,
    }

    /// <summary>
    /// 第三界面选取的当前帮助项
    /// </summary>
    public GameObject curItem = null;

    /// <summary>
    /// 玩家界面
    /// </summary>
    public GameObject PlayerInput;

    /// <summary>
    /// 世界界面
    /// </summary>
    public GameObject WorldInput;

    /// <summary>
    /// 世界按钮
    /// </summary>
    public GameObject Tab_World;

    /// <summary>
    /// 玩家按钮
    /// </summary>
    public GameObject Tab_Player;

    /// <summary>
    /// 公会按钮
    /// </summary>
    public GameObject Tab_Union;

    /// <summary>
    /// 世界输入框的显示文本
    /// </summary>
    public UILabel WorldInputLabel;

    /// <summary>
    /// 玩家输入的显示文本
    /// </summary>
    public UILabel PlayerInputLabel;


    /// <summary>
    /// 玩家ID的显示文本
    /// </summary>
    public UILabel UserIDLabel;

    /// <summary>
    /// 当前界面的状态
    /// </summary>
    private CHAT_State curChatState;


    /// <summary>
    /// 下拉时的ID
    /// </summary>
    private string curneedID;

    /// <summary>
    /// LABEL 总输入文本
    /// </summary>
    public UILabel InputText;

    /// <summary>
    /// 当前选中的玩家文本
    /// </summary>
    public UITable ContentTB;

    /// <summary>
    /// 滑动条控件
    /// </summary>
    public UIScrollBar scrollBar;

    /// <summary>
    /// 展开界面
    /// </summary>
    public GameObject ItemPrefab;

    /// <summary>
    /// 拖拽控件
    /// </summary>
    public UIDraggablePanel dragPannel;

    #region static values for number control
    /// <summary>
    /// One row of the chat table. It holds the row object and its key, and m_ChatUIItem keeps these
    /// in the same order as chatlist, so the oldest or newest row can be destroyed when the cap is
    /// reached.
    /// </summary>
    public class ChatUIItem
    {
        /// <summary>
        /// Row GameObject parented under ContentTB; it is destroyed when its row is evicted or the
        /// tab is cleared.
        /// </summary>
        public GameObject m_ItemObj;
        /// <summary>
        /// Same text as the row's UIObjDic key, which is sender id followed by reg_date. Eviction
        /// removes this key from the map before it destroys the object.
        /// </summary>
        public string m_ItemName = string.Empty;
    }
    /// <summary>
    /// Pairs a name string with a UITexture control.
    /// </summary>
    public class SendLoadPicItem
    {
        public string name;
        public UITexture itme;
    }

    /// <summary>
    /// 是否下拉
    /// </summary>
    private bool dragflag = false;

    /// <summary>
    /// 发送的消息
    /// </summary>
    private string curSendMsg = null;

    /// <summary>
    /// 私聊玩家ID
    /// </summary>
    private string curPlayerID = null;

    /// <summary>
    /// 私聊玩家昵称
    /// </summary>
    private string curPlayerNickname = null;

    /// <summary>
    /// 追踪存在的聊天项
    /// </summary>
    public LinkedList<ChatUIItem> m_ChatUIItem = new LinkedList<ChatUIItem>();

    /// <summary>
    /// 追踪存在的聊天项
    /// </summary>
    public Dictionary<string, GameObject> UIObjDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// 聊天数据
    /// </summary>
    private LinkedList<ChatRecordCell> chatlist = new LinkedList<ChatRecordCell>();
    #endregion


    #region timers for protect
    /// <summary>
    /// SEND计时器
    /// </summary>
    private float SendTimer = 6.0f;

    /// <summary>
    /// SEND计时器
    /// </summary>
    private float SendInterval = 6.0f;

    /// <summary>
    /// Update计时器
    /// </summary>
    private float UpdateTimer = 5.0f;

    /// <summary>
    /// Update计时器
    /// </summary>
    private float UpdateInterval = 5.0f;

    /// <summary>
    /// UpdateBt计时器
    /// </summary>
    private float UpdateBtTimer = 5.0f;

    /// <summary>
    /// UpdateBt计时器
    /// </summary>
    private float UpdateBtInterval = 5.0f;

    /// <summary>
    /// 切换标签计时器
    /// </summary>
    private float TabTimer = 2.5f;

    /// <summary>
    /// 切换标签计时器
    /// </summary>
    private float TabTimerInterval = 2.5f;
    #endregion

    /// <summary>
    /// 通用文字是否显示
    /// </summary>
    bool flag = true;

    /// <summary>
    /// 个性字符
    /// </summary>
    private string sayTxt = null;

    /// <summary>
    /// 本文字符
    /// </summary>
    private string meTxt = null;

    /// <summary>
    /// 与文字符
    /// </summary>
    private string tosomebodyTxt = null;

    /// <summary>
    /// 玩家列表界面
    /// </summary>
    public GameObject PlayerTab;

    /// <summary>
    /// 系统管理器
    /// </summary>
    private NvCommonUIManager systemUIManager;

    /// <summary>
    /// 本地管理器
    /// </summary>
    private NvLocalizationManager localizationManager;

    /// <summary>
    /// 玩家管理器
    /// </summary>
    private UIChatPlayerManager playManager;

    /// <summary>
    /// 玩家列表窗体
    /// </summary>
    public GameObject playerListObj;

    /// <summary>
    /// 面板项
    /// </summary>
    public GameObject playerItem;

    /// <summary>
    /// 表
    /// </summary>
    public UITable playListTab;

    /// <summary>
    /// 玩家管理存储单元
    /// </summary>
    private Dictionary<string, GameObject> playInfos = new Dictionary<string, GameObject>();

    /// <summary>
    /// 最大聊天数
    /// </summary>
    int m_MaxChartDataItemRecordNum = 30;

    /// <summary>
    /// 是否已在公会里
    /// </summary>
    bool isInUnion = true;

    /// <summary>
    /// 消息类型
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// 下拉
        /// </summary>
        DIRECTION_NEW,

        /// <summary>
        /// 上拉
        /// </summary>
        DIRECTION_OLD,

        /// <summary>
        /// 进入重拉
        /// </summary>
        DIRECTION_NEWEST,
    }

    /// <summary>
    /// 界面处理步骤类型
    /// </summary>
    public enum Help_State
    {
        /// <summary>
        /// 界面初始化
        /// </summary>
        STATE_INIT,

        /// <summary>
        /// 起始动画
        /// </summary>
        STATE_START,

        /// <summary>
        /// 准备更新
        /// </summary>
        STATE_READYUPDATE,

        /// <summary>
        /// 更新
        /// </summary>
        STATE_UPDATE,

        /// <summary>
        /// 结束
        /// </summary>
        STATE_UPDATETOEND,

        /// <summary>
        /// 打开动画
        /// </summary>
        STATE_OPENANIM,

        /// <summary>
        /// 退出动画
        /// </summary>
        STATE_END
    }

    /// <summary>
    /// Shared setup for WorldStart, PlayerStart and UnionStart. It plays the enter sound, stops the
    /// main menu's message animation if that view exists, hides the menu bar and resets curState so
    /// Update replays the opening sequence. It also caches the manager singletons, loads the
    /// localized header fragments and sets the wait flag.
    /// </summary>
    private void Init()
    {
        //打开界面时的音效
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_enter",false);

        // FindObjectOfType searches the loaded scene and returns null when no such view exists, so
        // the result is checked before use.
        NvMainMenuSceneUIView scene_result = UnityEngine.Object.FindObjectOfType(typeof(NvMainMenuSceneUIView)) as NvMainMenuSceneUIView;
        if (scene_result != null)
        {
            scene_result.StopMessageAnim();
        }
        // The menu bar is shown again only in Update's STATE_UPDATETOEND branch, after the close
        // animation has finished.
        Utility.SetMenuBarVisible(false);

        // Setting STATE_INIT makes Update start the open sequence again: STATE_INIT goes to
        // STATE_START on the first frame, and STATE_START plays the animations on the next.
        curState = Help_State.STATE_INIT;
        // The camera stays off until Update reaches STATE_READYUPDATE, which is the third Update
        // pass after Init.
        HelpCamera.enabled = false;

        // Each manager is looked up only while its field is still null, so later Init calls reuse
        // the cached instance.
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
            // sayTxt, meTxt and tosomebodyTxt are joined into each row's sender header, for
            // example meTxt + tosomebodyTxt + nickname + sayTxt + ":". If localizationManager is
            // null they stay null and add nothing when concatenated.
            sayTxt = localizationManager.GetValue("ChatSay");
            meTxt = localizationManager.GetValue("ChatMe");
            tosomebodyTxt = localizationManager.GetValue("ChatTo");
            // UserIDLabel doubles as the private-chat target field. It starts with the prompt
            // text, and OnSubmit later reads an id back from it.
            UserIDLabel.text = localizationManager.GetValue("ChatIDInput");
        }

        if (systemUIManager != null)
        {
            // ShowFlowerInLock clears this flag just before each timed poll in Update and sets it
            // again when a GET_CHAT_RECORD reply arrives; OnDestroy also sets it.
            systemUIManager.m_IsNeedShowWait = true;
        }
    }

    /// <summary>
    /// 启动世界
    /// </summary>
    public void WorldStart()
    {
        // Init must run first so curState, the camera and the localized strings are ready before
        // any reply is rendered.
        Init();
        // curChatState starts at STATE_WORLD, its default value, so this click only highlights the
        // tab. The name-and-state check in OnClickButton fails, so no fetch is sent there, and the
        // next line does the fetch.
        OnClickButton(Tab_World);
        PostCommandGetMessage(Direction.DIRECTION_NEWEST);
        // DragToUpdate runs after each drag of the panel ends. Update removes this handler in
        // STATE_UPDATETOEND before it destroys the UI root.
        dragPannel.onDragFinished += DragToUpdate;
    }


    /// <summary>
    /// 启动玩家
    /// </summary>
    public void PlayerStart()
    {
        Init();
        // This click changes curChatState to the private tab and already posts a NEWEST request,
        // so the next line sends a second one. Records repeated across the two replies are skipped
        // by the key check in ProcessOneItem.
        OnClickButton(Tab_Player);
        PostCommandGetMessage(Direction.DIRECTION_NEWEST);
        dragPannel.onDragFinished += DragToUpdate;
    }

    /// <summary>
    /// 启动公会
    /// </summary>
    public void UnionStart()
    {
        Init();
        // This click changes curChatState to the guild tab and already posts a NEWEST request.
        // Records repeated in the following request's reply are skipped by key in ProcessOneItem.
        OnClickButton(Tab_Union);
        PostCommandGetMessage(Direction.DIRECTION_NEWEST);
        dragPannel.onDragFinished += DragToUpdate;
    }

    /// <summary>
    /// 发送聊天数据请求
    /// </summary>
    private void PostCommandGetMessage(Direction flag)
    {
        // Builds and sends a GET_CHAT_RECORD request, and OnOk or OnError receives the reply.
        // message_type comes from the current tab, direction comes from flag, and reg_date anchors
        // the request on the newest or oldest cached record.
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        string typevalue = null;
        string directionvalue = null;
        string numbervalue = null;

        // The type strings "1", "2" and "3" match the MESSAGE_TYPE values for world, player and
        // guild.
        switch (curChatState)
        {
            case CHAT_State.STATE_WORLD:
                typevalue = "1";
                break;

            case CHAT_State.STATE_PLAYER:
                typevalue = "2";
                break;

            case CHAT_State.STATE_UNION:
                // After a guild fetch has failed with error 720204, OnOk clears isInUnion, and
                // from then on guild fetches return here without sending anything.
                if (!isInUnion)
                {
                    return;
                }
                typevalue = "3";
                break;
        }

        switch (flag)
        {
            case Direction.DIRECTION_NEW:
                // With no cached records there is no reg_date to anchor on, so DIRECTION_NEW falls
                // back to the same "3" request as DIRECTION_NEWEST.
                if (chatlist.Count == 0)
                {
                    directionvalue = "3";
                    break;
                }
                directionvalue = "1";
                // Anchors on the reg_date of chatlist.Last, the newest record, and sends direction
                // "1".
                numbervalue = GetNewRegTime().ToString();
                break;

            case Direction.DIRECTION_OLD:
                // Anchors on the reg_date of chatlist.First, the oldest record, and sends
                // direction "2". DragToUpdate calls this only when chatlist is not empty.
                numbervalue = GetOldRegTime().ToString();
                directionvalue = "2";
                break;

            case Direction.DIRECTION_NEWEST:
                directionvalue = "3";
                break;
        }

        // Fields left null are not added, so a NEWEST request carries no reg_date.
        if (typevalue != null)
        {
            arg.addField("message_type", typevalue);
        }
        if (directionvalue != null)
        {
            arg.addField("direction", directionvalue);
        }
        if (numbervalue != null)
        {
            arg.addField("reg_date", numbervalue);
        }

        Block(true);
        // Send command
        NvNetworkHandler.getInstance().postCommand(
                        (uint)NVNetCommandInfo.GET_CHAT_RECORD,
                        arg,
                        new NetworkUtils.NetworkGenericCallback(OnOk),
                        new NetworkUtils.NetworkGenericErrorCallback(OnError));
    }

    /// <summary>
    /// 获得刚进入的新的聊天单元
    /// </summary>
    /// <returns></returns>
    private ChatRecordCell GetNewCell()
    {
        // chatlist is ordered oldest first, because newer records are appended at Last and older
        // pages are prepended at First. Last is null on an empty list, so callers must make sure
        // chatlist has entries.
        return chatlist.Last.Value;
    }

    /// <summary>
    /// 获得刚进入的老的聊天单元
    /// </summary>
    /// <returns></returns>
    private ChatRecordCell GetOldCell()
    {
        // Returns the oldest cached record. First is null on an empty list, so this needs a
        // non-empty chatlist just like GetNewCell.
        return chatlist.First.Value;
    }

    /// <summary>
    /// 获得刚进入的新的单元的时间
    /// </summary>
    /// <returns></returns>
    private double GetNewRegTime()
    {
        return chatlist.Last.Value.reg_date;
    }

    /// <summary>
    /// 获得刚进入的老的单元的时间
    /// </summary>
    /// <returns></returns>
    private double GetOldRegTime()
    {
        return chatlist.First.Value.reg_date;
    }

    /// <summary>
    /// 发送聊天数据到服务器
    /// </summary>
    private void PostCommandSendMessage(GameObject obj)
    {
        // Emoticons and colour codes are stripped from both inputs. The world and guild tabs share
        // WorldInputLabel, and the private tab uses PlayerInputLabel.
        string worldtxt = Utility.TransformStringWithoutEmoticonsAndColors(WorldInputLabel.text);
        string playertxt = Utility.TransformStringWithoutEmoticonsAndColors(PlayerInputLabel.text);
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // && binds tighter than ||, so the test reads as: (world or guild tab with empty world
        // text) or (private tab with empty player text).
        if ((curChatState == CHAT_State.STATE_WORLD || curChatState == CHAT_State.STATE_UNION) && worldtxt == string.Empty ||
            curChatState == CHAT_State.STATE_PLAYER && playertxt == string.Empty)
        {
            ShowWarn(localizationManager.GetValue("ChatNULL"));
            return;
        }
        // A private message also needs a target id, which is set by a successful GET_PLAYER_ID
        // reply in OnOk or by ClickPlayListItem.
        if (curChatState == CHAT_State.STATE_PLAYER && curPlayerID == null)
        {
            ShowWarn(localizationManager.GetValue("ChatIDInput"));
            return;
        }


        // sendStr is used only for the profanity check. PostLogic reads and strips the label text
        // again itself.
        string sendStr = null;
        Block(true);

        if (curChatState == CHAT_State.STATE_WORLD || curChatState == CHAT_State.STATE_UNION)
        {
            sendStr = worldtxt;
        }
        if (curChatState == CHAT_State.STATE_PLAYER)
        {
            sendStr = playertxt;
        }

        // In the editor the profanity service is not called, and the message is treated as having
        // passed.
        if (Application.isEditor)
        {
            OnProfanitySuccess(true);
        }
        else
        {
            IxdalorProfanity.checkProfanity(sendStr,
                    OnProfanitySuccess,
                    OnProfanityError);
        }
    }

    /// <summary>
    /// Sends SEND_CHAT, limited by a cooldown. SendTimer grows in Update during STATE_OPENANIM and
    /// STATE_UPDATE and must be above SendInterval (6 s). For example, a second send 4 s after the
    /// first shows OperatorTooFast. The timer resets before the tab checks, so an attempt that
    /// sends nothing still starts a new 6 s wait.
    /// </summary>
    private void PostLogic()
    {
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        if (SendTimer > SendInterval)
        {
            SendTimer = 0;
            // Create command arguments
            NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
            string typevalue = null;
            string messagevalue = null;
            bool issendok = false;

            switch (curChatState)
            {
                case CHAT_State.STATE_WORLD:
                    //从输入的文本处理出文本
                    messagevalue = Utility.TransformStringWithoutEmoticonsAndColors(WorldInputLabel.text);
                    // The input is cleared before the server answers. The text is kept in
                    // curSendMsg because OnOk builds the sender's own row from it rather than from
                    // the reply.
                    WorldInputLabel.text = string.Empty;
                    curSendMsg = messagevalue;

                    typevalue = ((int)MESSAGE_TYPE.TYPE_WORLD).ToString();
                    issendok = true;
                    break;

                case CHAT_State.STATE_PLAYER:
                    typevalue = ((int)MESSAGE_TYPE.TYPE_PLAYER).ToString();
                    //从输入的文本处理出文本
                    messagevalue = Utility.TransformStringWithoutEmoticonsAndColors(PlayerInputLabel.text);
                    PlayerInputLabel.text = string.Empty;
                    curSendMsg = messagevalue;

                    // Both the id and the nickname are needed, since the request carries both
                    // receiver fields.
                    if (curPlayerID != null && curPlayerNickname != null)
                    {
                        arg.addField("receiver_id", curPlayerID);
                        arg.addField("receiver_nickname", curPlayerNickname);

                        #region 默认添加
                        // Each new private target is added to playManager.albums once, and
                        // OpenPlayerList later lists these entries.
                        if (!playManager.albums.ContainsKey(curPlayerID))
                        {
                            playManager.albums.Add(curPlayerID, curPlayerNickname);
                        }
                        #endregion

                        issendok = true;
                    }
                    else
                    {
                        // No request is sent, but the input label has already been cleared and
                        // SendTimer reset above.
                        issendok = false;
                    }
                    break;

                case CHAT_State.STATE_UNION:
                    //从输入的文本处理出文本
                    messagevalue = Utility.TransformStringWithoutEmoticonsAndColors(WorldInputLabel.text);
                    WorldInputLabel.text = string.Empty;
                    curSendMsg = messagevalue;

                    issendok = true;
                    typevalue = ((int)MESSAGE_TYPE.TYPE_GUILD).ToString();
                    break;
            }
            if (typevalue != null)
            {
                arg.addField("message_type", typevalue);
            }
            if (messagevalue != null)
            {
                arg.addField("message", messagevalue);
            }

            // Guild sends reuse the world input, and only the private branch can leave issendok
            // false.
            if (issendok)
            {
                Block(true);
                // Send command
                NvNetworkHandler.getInstance().postCommand(
                                (uint)NVNetCommandInfo.SEND_CHAT,
                                arg,
                                new NetworkUtils.NetworkGenericCallback(OnOk),
                                new NetworkUtils.NetworkGenericErrorCallback(OnError));
            }
        }
        else
        {
            if (localizationManager != null)
            {
                ShowWarn(localizationManager.GetValue("OperatorTooFast"));
            }
            return;
        }
    }

    /// <summary>
    /// 敏感文字返还
    /// </summary>
    /// <param name="bProfanity">如果为true，则要发送的信息为合法信息</param>
    private void OnProfanitySuccess(bool bProfanity)
    {
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // A true argument means the check passed, and only then does PostLogic read the input and
        // send.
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
    /// 敏感文字查询错误
    /// </summary>
    private void OnProfanityError(IxdalorError error)
    {
        // A failed profanity check is handled the same way as a rejected message: the user sees
        // ChatContentError and nothing is sent.
        NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        Block(false);
        ShowWarn(localizationManager.GetValue("ChatContentError"));
    }

    /// <summary>
    /// 处理Update
    /// </summary>
    private void Update()
    {
        // Each frame handles one state. The opening passes through INIT, START, READYUPDATE,
        // OPENANIM and UPDATE, one step per frame until the animation ends. on_Btn_Close jumps to
        // UPDATETOEND.
        switch (curState)
        {
            case Help_State.STATE_INIT:
                curState = Help_State.STATE_START;
                break;

            case Help_State.STATE_START:
                if (UIAnimate != null)
                {
                    UIAnimate.Play("itemdialog_in");
                }
                if (UIAnimate1 != null)
                {
                    UIAnimate1.Play("itemdialog_in");
                }
                curState = Help_State.STATE_READYUPDATE;
                break;

            case Help_State.STATE_READYUPDATE:
                HelpCamera.enabled = true;
                curState = Help_State.STATE_OPENANIM;
                break;

            case Help_State.STATE_OPENANIM:
                SendTimer += Time.deltaTime;
                // STATE_OPENANIM waits on UIAnimate1 only, even though STATE_START plays both
                // animations.
                if (!UIAnimate1.isPlaying)
                {
                    curState = Help_State.STATE_UPDATE;
                    // Garbage collection is requested once, 0.2 s after the opening animation
                    // finishes.
                    StartCoroutine(WaitForGC());
                }
                break;

            case Help_State.STATE_UPDATE:
                SendTimer += Time.deltaTime;
                UpdateBtTimer += Time.deltaTime;
                TabTimer += Time.deltaTime;
                // UpdateTimer only advances while the scroll value is 0.9 or above, or while the
                // bar's alpha is 0. When the user scrolls higher, timed polling pauses, but the
                // send, button and tab cooldowns keep running.
                if (scrollBar.scrollValue >= 0.9f || scrollBar.alpha == 0f)
                {
                    UpdateTimer += Time.deltaTime;
                    // UpdateInterval starts at 5 s and is then replaced by next_request_time from
                    // each record reply, so the server sets the polling rate.
                    if (UpdateTimer > UpdateInterval)
                    {
                        UpdateTimer = 0;
                        // The wait flag is cleared before the timed fetch and set back to true in
                        // OnOk when the record reply arrives.
                        ShowFlowerInLock(false);
                        PostCommandGetMessage(Direction.DIRECTION_NEW);
                    }
                }
                break;

            case Help_State.STATE_UPDATETOEND:
                // Teardown waits for UIAnimate's close animation. Until then curState stays
                // UPDATETOEND and this branch is checked every frame.
                if (!UIAnimate.isPlaying)
                {
                    dragPannel.onDragFinished -= DragToUpdate;
                    (Singlton.getInstance("ChatSystem") as ChatSystem).Close();
                    Utility.SetMenuBarVisible(true);
                    // Destroying the root also destroys this component, which runs OnDestroy.
                    GameObject.Destroy(UIRootGameObject);
                }
                break;

            case Help_State.STATE_END:
                break;
        }
    }

    /// <summary>
    /// Started from Update when the opening animation ends. It waits 0.2 s and then calls
    /// NvGlobalFunc.TryToGC.
    /// </summary>
    IEnumerator WaitForGC()
    {
        yield return new WaitForSeconds(0.2f);
        NvGlobalFunc.TryToGC();
    }

    /// <summary>
    /// 点击关闭按钮, 返回主菜单界面
    /// </summary>
    private void on_Btn_Close()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
        // Both close animations are started here, and Update finishes the teardown once UIAnimate
        // stops playing.
        if (UIAnimate != null)
        {
            UIAnimate.Play("itemdialog_out");
        }
        if (UIAnimate1 != null)
        {
            UIAnimate1.Play("itemdialog_out");
        }
        // From this point Update no longer polls, and it only watches for the close animation to
        // end.
        curState = Help_State.STATE_UPDATETOEND;
    }

    /// <summary>
    /// 消息为真时的消息返回处理
    /// </summary>
    /// <param name="msgId">消息Id</param>
    /// <param name="obj">消息内容</param>
    /// <param name="userObj"></param>
    private void OnOk(uint msgId, object obj, object userObj)
    {
        // Handles replies for SEND_CHAT, GET_CHAT_RECORD and GET_PLAYER_ID. The reply is first
        // read as MsgBase for its success field and then cast to the message type that matches
        // msgId.
        MsgBase b = obj as MsgBase;

        if (msgId == (uint)NVNetCommandInfo.SEND_CHAT)
        {
            if (b.success == 1)
            {
                MsgChatSendInfo m = obj as MsgChatSendInfo;
                // Success
                Dictionary<string, GameObject> dic = UIObjDic;
                LinkedList<ChatRecordCell> chat_data = chatlist;
                // Example key: sender 1024 with reg_date 1500000000 gives "10241500000000". If a
                // poll has already added this row, the send reply adds nothing.
                if (dic.ContainsKey(m.chat.sender_id.ToString() + m.chat.reg_date.ToString()))
                {
                    Block(false);
                    return;
                }

                #region data process
                NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
                // The sender's own row uses the local player's name and curSendMsg. With a null
                // source cell, fields such as can_chat_flag keep their defaults. isup is false, so
                // the row goes at the newest end.
                ChatRecordCell addedchat = GetNewChatData(ref chat_data,
                    null,
                    player.name,
                    player.playerId,
                    curSendMsg,
                    m.chat.reg_date,
                    false);
                #endregion

                #region UI Process
                GameObject dgb = GetNewChatUIItem(
                    ref m_ChatUIItem,
                    ref dic,
                    m.chat.sender_id,
                    m.chat.reg_date,
                    false);

                UIChatItem dui = dgb.GetComponent<UIChatItem>();
                if (dui != null)
                {
                    if (curChatState == CHAT_State.STATE_WORLD || curChatState == CHAT_State.STATE_UNION)
                    {
                        // The world and guild header shows the player's name and id. The
                        // "[0000ff]" prefix is a colour code embedded in the label text.
                        dui.user.text = "[0000ff]" + player.playerName + "(" + player.playerId + ")" + sayTxt + ":";
                    }
                    else if (curChatState == CHAT_State.STATE_PLAYER)
                    {
                        // Sending a private message to oneself produces a "me to me" header
                        // instead of a nickname and id.
                        if (player.playerId.ToString() == curPlayerID)
                        {
                            dui.user.text = "[0000ff]" + meTxt + tosomebodyTxt + meTxt + sayTxt + ":";
                        }
                        else
                        {
                            dui.user.text = "[0000ff]" + meTxt + tosomebodyTxt + " " + curPlayerNickname + "(" + curPlayerID + ")" + sayTxt + ":";
                        }
                    }
                    //自己不给自己按钮
                    dui.chatBT.SetActive(player.playerId != m.chat.sender_id);
                    // reg_date is treated as a Unix timestamp and shown as the DateTime's default
                    // string.
                    dui.time.text = Utility.ConvertFromUnixTimestamp(m.chat.reg_date).ToString();
                    dui.contex.text = "  " + curSendMsg;
                }
                else
                {
                    Debug.LogError("===>>>Here Check it");
                }
                //修改BOX大小
                ContentTB.Reposition();

                #region temp
                // UpdateLow waits two frames, repositions the table and then starts UpdateTab,
                // which moves the scroll bar.
                StartCoroutine(UpdateLow());
                #endregion
                #endregion
            }

            if (b.success == 0)
            {
                MsgError err = obj as MsgError;
            }
        }

        if (msgId == (uint)NVNetCommandInfo.GET_CHAT_RECORD)
        {
            // Sets the wait flag back to true, which Update cleared just before the timed fetch.
            ShowFlowerInLock(true);

            if (b.success == 1)
            {
                MsgChatRecord m = obj as MsgChatRecord;
                // next_request_time sets both the automatic polling interval and the cooldown of
                // the manual refresh button in UpdateClick.
                UpdateInterval = m.next_request_time;
                UpdateBtInterval = m.next_request_time;
                Dictionary<string, GameObject> dic = UIObjDic;
                LinkedList<ChatRecordCell> chat_data = chatlist;
                NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;

                // Success
                if (m.success == 1)
                {
                    // Records are sorted oldest first before merging, whatever order the server
                    // used.
                    m.chat.chat_list = m.chat.chat_list.OrderBy(x => x.reg_date).ToList();
                    // dragflag is set by DragToUpdate for an older page. Records are then walked
                    // newest to oldest and prepended, so the oldest ends up at the front. For
                    // example, cached [10,20] plus the page [3,5,8] prepends 8, 5 and 3, giving
                    // [3,5,8,10,20].
                    if (dragflag)
                    {
                        for (int i = m.chat.chat_list.Count - 1; i >= 0; --i)
                        {
                            ChatRecordCell item = m.chat.chat_list[i];
                            ProcessOneItem(ref chat_data, dic, item);
                        }
                    }
                    else
                    {
                        // A normal or newer page is walked oldest to newest and appended at the
                        // back. When the 30-record cap is reached, each append evicts the oldest
                        // row.
                        for (int i = 0; i < m.chat.chat_list.Count; ++i)
                        {
                            ChatRecordCell item = m.chat.chat_list[i];
                            ProcessOneItem(ref chat_data, dic, item);
                        }
                    }
                    ContentTB.Reposition();
                    StartCoroutine(UpdateLow());
                }
            }
            if (b.success == 0)
            {
                MsgError err = obj as MsgError;
                // Error 720204 turns off further guild fetches for the lifetime of this component,
                // because nothing here sets isInUnion back to true.
                if (err.err.code == 720204)
                {
                    isInUnion = false;
                }
            }
        }

        #region private chat
        // This is the reply to OnSubmit. On success the target id and nickname are stored, and the
        // label shows the nickname. On failure the label returns to the prompt and the target is
        // cleared, so PostCommandSendMessage refuses private sends.
        if (msgId == (uint)NVNetCommandInfo.GET_PLAYER_ID)
        {
            if (b.success == 1)
            {
                MsgSearchById m = obj as MsgSearchById;
                UserIDLabel.text = m.tgt_player.nickname;
                curPlayerID = m.tgt_player.player_id.ToString();
                curPlayerNickname = m.tgt_player.nickname;
                Block(false);
            }

            if (b.success == 0)
            {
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
        #endregion
    }

    #region help fun
    /// <summary>
    /// Merges one server record into the data list and the row list, unless its key is already in
    /// dic. Rows go at the front or the back depending on dragflag. It then builds the header from
    /// the tab, can_chat_flag and who sent or received the message.
    /// </summary>
    private void ProcessOneItem(ref LinkedList<ChatRecordCell> chat_list,
                                Dictionary<string, GameObject> dic,
                                ChatRecordCell tmpcell)
    {
        // Records repeated across overlapping fetches, or already added by a SEND_CHAT reply, are
        // skipped here.
        if (dic.ContainsKey(tmpcell.sender_id.ToString() + tmpcell.reg_date.ToString()))
        {
            return;
        }

        #region data process
        NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
        int playerId = NvPlayerManager.getInstance().CurrentPlayer.playerId;

        ChatRecordCell newchat = GetNewChatData(ref chat_list,
        tmpcell,
        tmpcell.nickname,
        tmpcell.sender_id,
        tmpcell.message,
        tmpcell.reg_date,
        dragflag);

        string name = newchat.sender_id.ToString() + newchat.reg_date.ToString();
        #endregion

        #region UI Process
        GameObject go = GetNewChatUIItem(
                            ref m_ChatUIItem,
                            ref dic,
                            newchat.sender_id,
                            newchat.reg_date,
                            dragflag);
        UIChatItem ui = go.GetComponent<UIChatItem>();
        if (ui != null)
        {
            if (curChatState == CHAT_State.STATE_WORLD || curChatState == CHAT_State.STATE_UNION)
            {
                // A can_chat_flag of 0 hides both the sender's id and the private chat button.
                if (newchat.can_chat_flag == 0)
                {
                    ui.chatBT.SetActive(false);
                    ui.user.text = "[0000ff]" + newchat.nickname + sayTxt + ":";
                }
                else
                {
                    ui.user.text = "[0000ff]" + newchat.nickname + "(" + newchat.sender_id + ")" + sayTxt + ":";
                    ui.chatBT.SetActive(newchat.sender_id != playerId);
                }
                // userid is what ClickToPlayer sends as tgt_player_id when this row's chat button
                // is pressed.
                ui.userid = newchat.sender_id.ToString();
            }
            else if (curChatState == CHAT_State.STATE_PLAYER)
            {
                // In the private tab the header depends on direction: messages the player sent
                // read "me to receiver", and messages received read "sender to me".
                if (newchat.can_chat_flag != 0)
                {
                    if (player.playerId == newchat.sender_id)
                    {
                        // A message from the player to themself sets neither userid nor chatBT, so
                        // both keep the values they had on the prefab.
                        if (player.playerId == newchat.receiver_id)
                        {
                            ui.user.text = "[0000ff]" + meTxt + tosomebodyTxt + meTxt + sayTxt + ":";
                        }
                        else
                        {
                            ui.user.text = "[0000ff]" + meTxt + tosomebodyTxt + " " + newchat.receiver_nickname + "(" + newchat.receiver_id + ")" + sayTxt + ":";
                            ui.userid = newchat.receiver_id.ToString();
                            // The button opens a chat with the other party, so it is hidden only
                            // when the receiver is the local player.
                            ui.chatBT.SetActive(newchat.receiver_id != playerId);
                        }
                    }
                    else
                    {
                        ui.user.text = "[0000ff]" + newchat.nickname + "(" + newchat.sender_id + ")" + tosomebodyTxt + meTxt + sayTxt + ":";
                        ui.userid = newchat.sender_id.ToString();
                        ui.chatBT.SetActive(newchat.sender_id != playerId);
                    }
                }
                else
                {
                    ui.chatBT.SetActive(false);
                    ui.user.text = "[0000ff]" + newchat.nickname + tosomebodyTxt + meTxt + sayTxt + ":";
                }
            }
            ui.time.text = Utility.ConvertFromUnixTimestamp(newchat.reg_date).ToString();
            ui.contex.text = "  " + newchat.message;
        }
        else
        {
            Debug.LogError("===>>>Here Check it");
        }
        #endregion
    }
    /// <summary>
    /// Adds one record at the front (isup, used for older pages) or at the back. When the list is
    /// full it first evicts from the opposite end. For example, with 30 cached records a new poll
    /// record drops the oldest and appends the new one, so the count stays at 30. A source cell is
    /// copied whole, and otherwise only the four given fields are set.
    /// </summary>
    private ChatRecordCell GetNewChatData(ref LinkedList<ChatRecordCell> chat_data,
                                                ChatRecordCell sourcecell,
                                                string nickname,
                                                int sender_id,
                                                string msg,
                                                double reg_date,
                                                bool isup)
    {
        ChatRecordCell chat = new ChatRecordCell();
        if (isup) // from behind to the frontcell
        {
            if (chat_data.Count >= m_MaxChartDataItemRecordNum)
            {
                // When older records are prepended, the newest ones are evicted, so scrolling far
                // back drops recent history until the next fetch.
                chat_data.RemoveLast();
            }

            if (sourcecell != null)
            {
                chat.Copy(sourcecell);
            }
            else
            {
                chat.nickname = nickname;
                chat.sender_id = sender_id;
                chat.message = msg;
                chat.reg_date = reg_date;
            }
            chat_data.AddFirst(chat);
        }
        else // from front to the backcell
        {
            if (chat_data.Count >= m_MaxChartDataItemRecordNum)
            {
                chat_data.RemoveFirst();
            }

            if (sourcecell != null)
            {
                chat.Copy(sourcecell);
            }
            else
            {
                chat.nickname = nickname;
                chat.sender_id = sender_id;
                chat.message = msg;
                chat.reg_date = reg_date;
            }
            chat_data.AddLast(chat);
        }
        return chat;
    }
    /// <summary>
    /// Does for row objects what GetNewChatData does for records. It evicts at the same end under
    /// the same cap and adds at the same end, which keeps m_ChatUIItem in step with chatlist. Each
    /// new row is also registered in chat_table under its key.
    /// </summary>
    private GameObject GetNewChatUIItem(ref LinkedList<ChatUIItem> chat_data,
                                              ref Dictionary<string, GameObject> chat_table,
                                              int sendid,
                                              double regdate,
                                              bool isup)
    {
        ChatRecordCell chat = null;
        GameObject needgo = null;
        if (isup) // from behind to the frontcell
        {
            if (chat_data.Count >= m_MaxChartDataItemRecordNum)
            {
                ChatUIItem chat_ui_remove = chat_data.Last.Value;
                // The evicted row is detached from the table first, so a Reposition later in the
                // same frame does not lay it out even though Destroy only runs at the end of the
                // frame.
                chat_ui_remove.m_ItemObj.transform.parent = null;
                if (chat_table.ContainsKey(chat_ui_remove.m_ItemName))
                {
                    chat_table.Remove(chat_ui_remove.m_ItemName);
                }
                GameObject.Destroy(chat_ui_remove.m_ItemObj);
                chat_data.RemoveLast();
            }

            #region get one ui
            GameObject chat_ui = GetNewUIItem(sendid, regdate);
            #endregion

            ChatUIItem add = new ChatUIItem();
            string itemname = sendid.ToString() + regdate.ToString();
            add.m_ItemName = itemname;
            add.m_ItemObj = chat_ui;
            chat_data.AddFirst(add);
            // Indexer assignment replaces any existing entry with the same key instead of
            // throwing.
            chat_table[itemname] = chat_ui;
            needgo = chat_ui;
        }
        else // from front to the backcell
        {
            if (chat_data.Count >= m_MaxChartDataItemRecordNum)
            {
                ChatUIItem chat_ui_remove = chat_data.First.Value;
                chat_ui_remove.m_ItemObj.transform.parent = null;
                if (chat_table.ContainsKey(chat_ui_remove.m_ItemName))
                {
                    chat_table.Remove(chat_ui_remove.m_ItemName);
                }
                GameObject.Destroy(chat_ui_remove.m_ItemObj);
                chat_data.RemoveFirst();
            }

            #region get one ui
            GameObject chat_ui = GetNewUIItem(sendid, regdate);
            #endregion

            ChatUIItem add = new ChatUIItem();
            string itemname = sendid.ToString() + regdate.ToString();
            add.m_ItemName = itemname;
            add.m_ItemObj = chat_ui;
            chat_data.AddLast(add);
            chat_table[itemname] = chat_ui;
            needgo = chat_ui;
        }
        return needgo;
    }
    private GameObject GetNewUIItem(int sendid, double regdate)
    {
        // Each row is a prefab copy parented under ContentTB. Its position and scale are set here,
        // and its text is filled in by the caller.
        GameObject ui = (GameObject)Utility.Instantiate(ItemPrefab);
        ui.transform.parent = ContentTB.transform;

        //命名
        if (regdate == 0)
        {
            Debug.LogError("====>>> GetNewUIItem regdate=0");
        }
        // The row object is named by its reg_date text. The sender id is not part of the name, but
        // it is part of the UIObjDic key.
        ui.transform.name = regdate.ToString();
        ui.transform.localPosition = new Vector3(0f, 0f, -60f);
        AutoScaleForChat scale = ui.GetComponent<AutoScaleForChat>();
        // The scale helper's initial scale is set to one, and the transform itself gets the screen
        // ratio from Utility.GetScreenRatio.
        scale.m_InitLocalScale = Vector3.one;
        ui.transform.localScale = Utility.GetScreenRatio();
        return ui;
    }
    /// <summary>
    /// Waits until the end of the frame, then moves the view to the bottom if the scroll bar is
    /// visible (alpha above 0.5).
    /// </summary>
    private IEnumerator SendUpdate()
    {
        yield return new WaitForEndOfFrame();
        if (scrollBar != null && scrollBar.alpha > 0.5f)
        {
            scrollBar.scrollValue = 1f;
        }
        Block(false);
    }

    /// <summary>
    /// 最少延迟等待时间，否则位置处理位置有问题
    /// </summary>
    private int m_SetPosWaitFrameNum = 2;
    /// <summary>
    /// After the two-frame wait the table is laid out again, and UpdateTab then waits another two
    /// frames before it adjusts the scroll bar.
    /// </summary>
    private IEnumerator UpdateLow()
    {
        int tmpnum = 0;
        while (tmpnum < m_SetPosWaitFrameNum)
        {
            yield return new WaitForEndOfFrame();
            tmpnum++;
        }
        ContentTB.Reposition();
        StartCoroutine(UpdateTab());
    }
    /// <summary>
    /// Waits 0.3 s and then calls Block(false).
    /// </summary>
    private IEnumerator UpdateUnlonk()
    {
        yield return new WaitForSeconds(0.3f);
        Block(false);
    }
    private IEnumerator UpdateTab()
    {
        int tmpnum = 0;
        while (tmpnum < m_SetPosWaitFrameNum)
        {
            yield return new WaitForEndOfFrame();
            tmpnum++;
        }

        #region 调整滚动条到准确的位置
        Debug.Log("===>>dragflag: " + dragflag);
        // After an older page the view is moved to the row that was oldest before the fetch
        // (curneedID). Otherwise a visible scroll bar is moved to the bottom.
        if (dragflag)
        {
            // dragflag is cleared here, once the layout has settled, so the next reply that is not
            // a drag appends at the back again.
            dragflag = false;
            Dictionary<string, GameObject> dic = UIObjDic;
            if (dic != null)
            {
                // GetNewCell and GetOldCell need a non-empty chatlist, which holds after a drag
                // because DragToUpdate only fires when Count is above 0.
                string newestID = GetNewCell().sender_id.ToString() + GetNewCell().reg_date.ToString();
                string oldestID = GetOldCell().sender_id.ToString() + GetOldCell().reg_date.ToString();
                Debug.Log("==>>> newestID: " + newestID + " curneedID: " +
                    curneedID + " oldestID: " + oldestID);
                // If the anchor row was evicted by the cap during the merge, its key is missing
                // and the scroll value is left unchanged.
                if (dic.ContainsKey(newestID) &&
                    dic.ContainsKey(curneedID) &&
                    dic.ContainsKey(oldestID))
                {
                    // The anchor's distance from the oldest row, divided by the full height from
                    // oldest to newest. Example: oldest at y 0, newest at y 10 and the anchor at y
                    // 3 give 0.3.
                    scrollBar.scrollValue =
                        Mathf.Abs(dic[curneedID].transform.position.y - dic[oldestID].transform.position.y) / 
                        Mathf.Abs(dic[newestID].transform.position.y - dic[oldestID].transform.position.y);
                }
            }
        }
        else
        {
            if (scrollBar != null && scrollBar.alpha > 0.5f)
            {
                scrollBar.scrollValue = 1f;
            }
        }
        #endregion
        // Yielding a plain value such as 1 waits one frame before Block(false).
        yield return 1;
        Block(false);
    }
    /// <summary>
    /// Any network failure for the chat commands ends here, and no message is shown.
    /// </summary>
    private void OnError(uint msgId, object obj, object userObj)
    {
        Block(false);
    }
    #endregion

    #region 界面标签操作
    /// <summary>
    /// 切换标签
    /// </summary>
    /// <param name="obj"></param>
    private void OnClickButton(GameObject obj)
    {
        // Tab switches share a 2.5 s cooldown with ClickToPlayer. TabTimer starts at that value,
        // so the first switch after opening is allowed.
        if (TabTimer >= TabTimerInterval)
        {
            TabTimer = 0;

            // The old tab's sprites are unchecked before the new tab's are checked, so only one
            // tab looks selected.
            if (curItem == null)
            {
                curItem = obj;
                NvGlobalFunc.SetCheckSpriteList(curItem.GetComponentInChildren<UISprite>(), true);
            }
            else
            {
                NvGlobalFunc.SetCheckSpriteList(curItem.GetComponentInChildren<UISprite>(), false);
                curItem = obj;
                NvGlobalFunc.SetCheckSpriteList(obj.GetComponentInChildren<UISprite>(), true);
            }

            // The tab objects must be named "World", "Player" and "Union". Clicking the tab that
            // is already active only re-highlights it and sends nothing.
            if (obj.name == "World" && curChatState != CHAT_State.STATE_WORLD)
            {
                // The scroll bar is set to the top before the records are cleared. UpdateTab moves
                // it to the bottom after the NEWEST reply if the bar is visible.
                this.scrollBar.scrollValue = 0f;
                curChatState = CHAT_State.STATE_WORLD;
                WorldInput.SetActiveRecursively(true);
                PlayerInput.SetActiveRecursively(false);
                // CleanWorld, CleanPlayer and CleanUnion do the same work, so the second call runs
                // on collections that are already empty.
                CleanPlayer();
                CleanUnion();
                PostCommandGetMessage(Direction.DIRECTION_NEWEST);
            }
            else if (obj.name == "Player" && curChatState != CHAT_State.STATE_PLAYER)
            {
                this.scrollBar.scrollValue = 0f;
                curChatState = CHAT_State.STATE_PLAYER;
                WorldInput.SetActiveRecursively(false);
                PlayerInput.SetActiveRecursively(true);
                CleanWorld();
                CleanUnion();
                PostCommandGetMessage(Direction.DIRECTION_NEWEST);
            }
            else if (obj.name == "Union" && curChatState != CHAT_State.STATE_UNION)
            {
                this.scrollBar.scrollValue = 0f;
                curChatState = CHAT_State.STATE_UNION;
                // The guild tab reuses the world input box, which is why PostLogic reads
                // WorldInputLabel for guild messages.
                WorldInput.SetActiveRecursively(true);
                PlayerInput.SetActiveRecursively(false);
                CleanWorld();
                CleanPlayer();
                PostCommandGetMessage(Direction.DIRECTION_NEWEST);
            }
        }
        else
        {
            NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string tooFase = localizationManager.GetValue("OperatorTooFast");
            ShowWarn(tooFase);
        }
    }
    /// <summary>
    /// 下拉刷新
    /// </summary>
    public void DragToUpdate()
    {
        #region down to read the old msg
        // Dragging to the top end asks for older records. The current oldest key is remembered as
        // the scroll anchor that UpdateTab uses once the older page is merged.
        if (scrollBar.scrollValue <= 0 && chatlist.Count > 0)
        {
            dragflag = true;
            string tmpstr = GetOldCell().sender_id.ToString() + GetOldCell().reg_date.ToString();
            curneedID = tmpstr;
            PostCommandGetMessage(Direction.DIRECTION_OLD);
        }
        #endregion

        #region up to read the new msg
        // Dragging to the bottom end asks for newer records and resets UpdateTimer, so a timed
        // poll does not follow right after.
        if (scrollBar.scrollValue >= 1 && chatlist.Count > 0)
        {
            UpdateTimer = 0;
            dragflag = false;
            string tmpstr = GetNewCell().sender_id.ToString() + GetNewCell().reg_date.ToString();
            curneedID = tmpstr;
            PostCommandGetMessage(Direction.DIRECTION_NEW);
        }
        #endregion
    }

    /// <summary>
    /// 清除记录
    /// </summary>
    public void CleanWorld()
    {
        // Rows are destroyed through the map only, because m_ChatUIItem holds the same objects.
        // The map is cleared after the loop, since changing it while iterating its Keys would
        // throw.
        foreach (string str in UIObjDic.Keys)
        {
            GameObject.Destroy(UIObjDic[str]);
        }
        UIObjDic.Clear();
        chatlist.Clear();
        m_ChatUIItem.Clear();
    }

    /// <summary>
    /// 清除记录
    /// </summary>
    public void CleanPlayer()
    {
        foreach (string str in UIObjDic.Keys)
        {
            GameObject.Destroy(UIObjDic[str]);
        }
        UIObjDic.Clear();
        chatlist.Clear();
        m_ChatUIItem.Clear();
    }

    /// <summary>
    /// 清除记录
    /// </summary>
    public void CleanUnion()
    {
        foreach (string str in UIObjDic.Keys)
        {
            GameObject.Destroy(UIObjDic[str]);
        }
        UIObjDic.Clear();
        chatlist.Clear();
        m_ChatUIItem.Clear();
    }

    /// <summary>
    /// 因为GM添加播报而跳转玩家聊天
    /// </summary>
    public void TurnToPlayer(string id)
    {
        // Only the world tab is switched to the private tab here. From the guild tab the target is
        // set without switching, and the switch itself can be refused by the tab cooldown.
        if (curChatState == CHAT_State.STATE_WORLD)
        {
            OnClickButton(PlayerTab);
        }
        SelectPlayerChat(id);
    }

    /// <summary>
    /// 玩家名按钮点击
    /// </summary>
    public void ClickToPlayer(GameObject obj)
    {
        // Uses the tab cooldown as a guard but does not reset TabTimer. The reply goes to IDOK
        // rather than OnOk.
        if (TabTimer >= TabTimerInterval)
        {
            UpdateTimer = 0;

            // The clicked button's parent is expected to be a chat row carrying a UIChatItem with
            // the userid set in ProcessOneItem.
            Transform tf = obj.transform.parent; 
            if (tf != null)
            {
                UIChatItem ui = tf.gameObject.GetComponent<UIChatItem>();
                if (ui != null)
                {
                    Block(true);
                    NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
                    arg.addField("tgt_player_id", ui.userid.ToString());
                    NvNetworkHandler.getInstance().postCommand(
                                    (uint)NVNetCommandInfo.GET_PLAYER_ID,
                                    arg,
                                    new NetworkUtils.NetworkGenericCallback(IDOK),
                                    new NetworkUtils.NetworkGenericErrorCallback(OnError));
                }
            }
        }
        else
        {
            NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string tooFase = localizationManager.GetValue("OperatorTooFast");
            ShowWarn(tooFase);
        }
    }

    /// <summary>
    /// 确认玩家后跳转玩家聊天
    /// </summary>
    public void IDOK(uint msgId, object obj, object userObj)
    {
        // Confirms that the clicked player exists before switching to private chat. On success
        // from the world or guild tab it switches tabs, pauses polling and resets the panel on the
        // next frame.
        MsgBase b = obj as MsgBase;
        if (msgId == (uint)NVNetCommandInfo.GET_PLAYER_ID)
        {
            if (b.success == 1)
            {
                MsgSearchById m = obj as MsgSearchById;
                if (curChatState == CHAT_State.STATE_WORLD ||
                    curChatState == CHAT_State.STATE_UNION)
                {
                    OnClickButton(PlayerTab);
                    UpdateTimer = 0;
                    StartCoroutine(WaitForChangeListSize());
                }
                // SelectPlayerChat sends a second GET_PLAYER_ID through OnSubmit, and that reply,
                // handled in OnOk, is the one that stores the target id and nickname.
                SelectPlayerChat(m.tgt_player.player_id.ToString());
                Block(false);
            }
        }
    }

    /// <summary>
    /// Waits one frame so the tab switch has taken effect before the drag panel's position is
    /// reset.
    /// </summary>
    private IEnumerator WaitForChangeListSize()
    {
        yield return null;
        if (dragPannel != null)
        {
            dragPannel.ResetPosition();
        }
    }

    /// <summary>
    /// 带ID执行跳转
    /// </summary>
    /// <param name="id"></param>
    public void SelectPlayerChat(string id)
    {
        // The id is written into the label because OnSubmit reads the target from
        // UserIDLabel.text.
        UserIDLabel.text = id;
        OnSubmit();
    }

    /// <summary>
    /// 确认按钮
    /// </summary>
	public void OnSubmit()
	{
        Block(true);
        string userid = UserIDLabel.text;
        // "|" characters are removed from the label text before it is used as an id, and the local
        // player's own id is refused with ChatIDWarn.
        userid = userid.Replace("|", string.Empty);
        string nowPlayerId = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer.playerId.ToString();
        if (nowPlayerId != userid)
        {
            NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
            arg.addField("tgt_player_id", userid);
            NvNetworkHandler.getInstance().postCommand(
                            (uint)NVNetCommandInfo.GET_PLAYER_ID,
                            arg,
                            new NetworkUtils.NetworkGenericCallback(OnOk),
                            new NetworkUtils.NetworkGenericErrorCallback(OnError));
        }
        else
        {
            NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string idFase = localizationManager.GetValue("ChatIDWarn");
            ShowWarn(idFase);
        }
	}

    /// <summary>
    /// 锁定
    /// </summary>
    /// <param name="flag"></param>
	private void Block(bool flag)
	{
	}

    /// <summary>
    /// Manual refresh. Its cooldown UpdateBtInterval starts at 5 s and then follows
    /// next_request_time. It moves a visible scroll bar to the bottom, resets the poll timer and
    /// asks for newer records.
    /// </summary>
    private void UpdateClick()
    {
        if (UpdateBtTimer > UpdateBtInterval)
        {
            UpdateBtTimer = 0;
            if (scrollBar.alpha > 0.5f)
            {
                scrollBar.scrollValue = 1.0f;
            }
            UpdateTimer = 0;
            PostCommandGetMessage(Direction.DIRECTION_NEW);
        }
        else
        {
            NvLocalizationManager localizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string tooFase = localizationManager.GetValue("OperatorTooFast");
            ShowWarn(tooFase);
        }
    }

    /// <summary>
    /// 警告条
    /// </summary>
    /// <param name="txt"></param>
    private void ShowWarn(string txt)
    {
        // Warnings are shown as a message box with only an OK button.
        NvCommonUIManager system = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        system.showMessageBox(txt, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
    }
    #endregion

    private void OnDestroy()
    {
        if (systemUIManager != null)
        {
            // Leaves the wait flag set for other screens, whatever the last poll left it at.
            systemUIManager.m_IsNeedShowWait = true;
        }
        //并为锁定时间定时
        NvGlobalFunc.SetLockLitTime();
    }


    #region 消息锁和特效
    /// <summary>
    /// 菊花锁的开关
    /// </summary>
    /// <param name="isshow"></param>
    private void ShowFlowerInLock(bool isshow)
    {
        // Only changes the flag once Init has cached the manager, otherwise the call has no
        // effect.
        if (systemUIManager != null)
        {
            systemUIManager.m_IsNeedShowWait = isshow;
        }
    }
    #endregion

    #region 玩家列表操作
    /// <summary>
    /// 打开玩家管理面板
    /// </summary>
    private void OpenPlayerList()
    {
        // Creates one row per albums entry, named by player id and labelled "nickname(id)". Rows
        // are tracked in playInfos so that ClosePlayerList can destroy them.
        playerListObj.SetActiveRecursively(true);
        if (playManager != null)
        {
            foreach (string k in playManager.albums.Keys)
            {
                GameObject playItem = (GameObject)Instantiate(playerItem);
                playItem.transform.parent = playListTab.transform;
                playItem.transform.name = k;
                playItem.transform.localPosition = new Vector3(0f, 0, -60);
                playItem.transform.localScale = Vector3.one;

                UILabel playLab = playItem.GetComponentInChildren<UILabel>();
                if (playLab != null)
                {
                    playLab.text = playManager.albums[k] + "(" + k + ")";
                }

                // Only the first row for each key is recorded in playInfos.
                if (!playInfos.ContainsKey(k))
                {
                    playInfos.Add(k, playItem);
                }
            }
        }
        playListTab.Reposition();
    }

    /// <summary>
    /// 关闭玩家执行面板
    /// </summary>
    private void ClosePlayerList()
    {
        // Hides the panel, then destroys every tracked row and clears the map, so the next open
        // rebuilds the rows from albums.
        playerListObj.SetActiveRecursively(false);
        foreach (string s in playInfos.Keys)
        {
            GameObject.Destroy(playInfos[s]);
        }
        playInfos.Clear();
    }

    /// <summary>
    /// 玩家条目被点击
    /// </summary>
    /// <param name="obj"></param>
    private void ClickPlayListItem(GameObject obj)
    {
        // The row's name is the player id set in OpenPlayerList. The nickname and label are
        // updated only when albums still has that id, and curPlayerID is set either way.
        curPlayerID = obj.name;
        if (playManager.albums.ContainsKey(curPlayerID))
        {
            curPlayerNickname = playManager.albums[curPlayerID];
            UserIDLabel.text = curPlayerNickname;
        }
        ClosePlayerList();
    }
    #endregion
}//close UIChatManager
