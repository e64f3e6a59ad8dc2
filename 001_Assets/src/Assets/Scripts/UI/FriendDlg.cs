/*
 * A friend-action popup with a frame-driven open/close state machine. _Open resets the fields and
 * shows the challenge count. Update then waits a few frames, plays the "common_in" or "common_out"
 * animation and advances once it stops. The chat, delete, view and battle handlers share one
 * static lock. Chat and battle release that lock from callbacks, and delete and view forward a
 * message to mData when it is a FriendFrame.
 */
using UnityEngine;

public class FriendDlg : NvUIBase
{
    /// <summary>
    /// Update advances states with mState += 1, so WillOpen, Opening, Opened and WillClose,
    /// Closing, Closed must stay adjacent and in this order.
    /// </summary>
    public enum ConfirmState
    {
        Null = 0, // 无状态
        WillOpen,
        Opening,
        Opened,
        WillClose,
        Closing,
        Closed,
    };

    public enum NvUnionConfirmNetworkRet
    {
        Null = 0,
        eRetSuccess,
        eRetFail,
    };

    public Animation mAnim;

    private NvUnion mUnionBase;
    private NvUnionConfirmNetworkRet mNetRet = NvUnionConfirmNetworkRet.Null;

    /// <summary>
    /// Starting at Closed lets the first _Open call through.
    /// </summary>
    private ConfirmState mState = ConfirmState.Closed;
    private ConfirmState mType; // 对话框类型
    private int mId; // 对话框 id

    private object mData = null; // 对话框数据
    /// <summary>
    /// Frame counter for the WillOpen/WillClose delay; _Open and Close reset it to 0.
    /// </summary>
    private int mWaitT = 0;

    private int remainChallenge;
    private int maxChallenge;

    public UILabel label;
    private string labelShow = string.Empty;

    void Start()
    {
        mUnionBase = (NvUnion)((object)Singlton.getInstance("NvUnion"));
    }

    void Update()
    {
        switch (mState)
        {
            case ConfirmState.Closed:
            case ConfirmState.Opened:
                break;
            case ConfirmState.WillOpen:
            case ConfirmState.WillClose:
                // From 0 the counter takes three frames to reach 3, and the animation starts on
                // the fourth Update. With no mAnim the state never leaves WillOpen or WillClose.
                if (mWaitT <= 2)
                {
                    mWaitT++;
                }
                else if (mAnim != null)
                {
                    string animName = mState == ConfirmState.WillOpen ? "common_in" : "common_out";
                    if (mState == ConfirmState.WillOpen)
                    {
                        // Before the in animation plays, every widget under this transform is
                        // passed to the callback with true.
                        Utility.enumWidgets(transform, _setUnionConfirmVisibleCallback, true);
                    }
                    mAnim.Play(animName);
                    // WillOpen becomes Opening and WillClose becomes Closing.
                    mState += 1;
                }
                break;
            case ConfirmState.Opening:
            case ConfirmState.Closing:
                if (mAnim != null)
                {
                    string animName = mState == ConfirmState.Opening ? "common_in" : "common_out";
                    // Closing deactivates the animated hierarchy before the state moves on to
                    // Closed.
                    if (!mAnim.IsPlaying(animName))
                    {
                        if (mState == ConfirmState.Closing)
                        {
                            mAnim.gameObject.SetActiveRecursively(false);
                        }
                        mState += 1;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Acts only when Closed, so calls made while open or mid-transition are ignored. It also
    /// clears the shared lock. The label shows used over max: remaining 3 of max 5 gives "2/5".
    /// </summary>
    public void _Open(ConfirmState type, int id, int rChanlengeTime, int maxChanlengeTime, object data)//响应弹出提示的相关参数
    {
        if (mState == ConfirmState.Closed)//弹出初始化
        {
            isLock = false;
            SetActive(true);
            mType = type; // 对话框类型
            mId = id; // 对话框 id
            
            mData = data; // 窗口数据
            mAnim.gameObject.SetActive(false);
            mState = ConfirmState.WillOpen;//弹出过程中
            remainChallenge = rChanlengeTime;
            maxChallenge = maxChanlengeTime;
            mWaitT = 0;
            if (label != null)
            {
                label.text = (maxChallenge - remainChallenge) + "/" + maxChallenge;
            }
        }
    }

    /// <summary>
    /// Only an Opened dialog can start closing; a Close during opening is ignored.
    /// </summary>
    public void Close()//关闭
    {
        if (mState == ConfirmState.Opened)
        {
            mState = ConfirmState.WillClose;
            mWaitT = 0;
        }
    }

    /// <summary>
    /// Skips the out animation and the frame wait, whatever the current state.
    /// </summary>
    public void CloseImmed()
    {
        mAnim.gameObject.SetActive(false);
        mState = ConfirmState.Closed;
    }

    public bool isOpened()
    {
        return mState == ConfirmState.Opened;
    }

    public bool isClosed()
    {
        return mState == ConfirmState.Closed;
    }

    public void OnChat()
    {
        if (isLock)
        {
            return;
        }
        // The lock stays set until the chat system's close callback runs.
        Lock(true);
        NvSoundController nvSoundController = (NvSoundController)((object)Singlton.getInstance("NvSoundController"));
        nvSoundController.PlaySe("se_click", false);
        ChatSystem chatSys = (ChatSystem)((object)Singlton.getInstance("ChatSystem"));
        chatSys.Open(ChatSystem.CHATTYPE.TYPE_PLAYER, mId);
        chatSys.CloseCallBack(delegate()
        {
            Lock(false);
        });
    }

    public void OnDelete()
    {
        if (isLock)
        {
            return;
        }
        NvSoundController nvSoundController = (NvSoundController)((object)Singlton.getInstance("NvSoundController"));
        nvSoundController.PlaySe("se_click", false);
        // Delete and view do not take the lock. When mData is not a FriendFrame, only the click
        // sound plays.
        if (mData is FriendFrame)
        {
            ((FriendFrame)mData).SendMessage("OnPressDelete");
        }
    }

    public void OnView()
    {
        if (isLock)
        {
            return;
        }
        NvSoundController nvSoundController = (NvSoundController)((object)Singlton.getInstance("NvSoundController"));
        nvSoundController.PlaySe("se_click", false);
        if (mData is FriendFrame)
        {
            ((FriendFrame)mData).SendMessage("ShowDetail");
        }
    }

    #region 好友
    public void OnBattle()
    {
        if (isLock)
        {
            return;
        }

        // With no challenges left, a yes/no box appears, and result code 3 still starts the
        // battle.
        if (remainChallenge > 0)
        {
            InternalOnBattle();
        }
        else
        {
            NvLocalizationManager manager = (NvLocalizationManager)((object)Singlton.getInstance("NvLocalizationManager"));
            NvCommonUIManager ui = (NvCommonUIManager)((object)Singlton.getInstance("NvCommonUIManager"));
            ui.showMessageBox(manager.GetValue("FriendChangeTimeOut"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_YesNo, new NvUIDialogBase.OnEndModal(
                delegate(int code, object userContext)
                {
                    if (code == 3)
                    {
                        InternalOnBattle();
                    }
                }), false, true, null, null, false);
        }
    }
    /// <summary>
    /// Stores the friend id for the scene controller, sets up a FriendPk battle against mId and
    /// switches scene. The lock is released in the scene-change callback.
    /// </summary>
    private void InternalOnBattle()
    {
        Lock(true);
        FriendsSceneController.lastBattleFriendId = mId;
        NvSoundController nvSoundController = (NvSoundController)((object)Singlton.getInstance("NvSoundController"));
        nvSoundController.PlaySe("se_click", false);
        NvBattleManager nvBattleManager = (NvBattleManager)((object)Singlton.getInstance("NvBattleManager"));
        nvBattleManager.SetBattleType(BattleMode.FriendPk, null);
        nvBattleManager.SetPkTargetPlayerId(mId);
        // 跳转场景
        SceneManager manager = (SceneManager)((object)Singlton.getInstance("SceneManager"));
        manager.ChangeScene("BattleScene - Arena2", delegate(string name)
        {
            Lock(false);
        });
    }
    #endregion

    /// <summary>
    /// Static, so every FriendDlg shares it, and a lock taken by one blocks the buttons on all.
    /// </summary>
    private static bool isLock = false;
    public static void Lock(bool flag)
    {
        isLock = flag;
    }

    // for animation
    private bool _setUnionConfirmVisibleCallback(Transform tr, object args)
    {
        // args must be a boxed bool, as passed by the enumWidgets call in Update.
        bool value = (bool)args;
        NvUIBase uibase = tr.GetComponent<NvUIBase>();
        // Widgets with an NvUIBase get setVisible and return true. Others have their collider and
        // active flag set and return false.
        if (uibase != null)
        {
            uibase.setVisible(value);
            return true;
        }
        else
        {
            if (tr.collider != null)
            {
                tr.collider.enabled = value;
            }
            tr.gameObject.active = value;
            return false;
        }
    }
}
