/*
 * Shows a confirm popup that either asks the player to pay for a missed sign-in or confirms a
 * gift, with an in or out animation around it. Open stores the request data, sets WillOpen and
 * activates the object. Update then fills the labels, plays the in animation and advances the
 * state once the clip ends. The OK and cancel handlers act only in Opened and hide the object
 * directly, without the out animation. Charge fetches the charge controller, waiting a frame at a
 * time when it is not ready, and hooks the balance OK event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SignConfirm : MonoBehaviour
{
    //动画部分
    public Animation mAnim;
    //补签名称LABEL
    public UILabel mLblResignTitle;
    public UILabel mLblResignContent;
    //补签礼物名称LABEL
    public UILabel mLblGiftContent;

    //===========================================构造回调函数，Confirm结构定义
    public delegate void OnClickEventHandler();
    public class ConfirmData
    {
        public int resign_coin;
        public string gift_name;
        public int gift_num;
    }
    public event OnClickEventHandler mEventResignOK;
    //========================================== NvSignConfirmState 状态机实现
    public enum NvSignConfirmState
    {
        Null,
        WillOpen,
        Opening,
        Opened,
        WillClose,
        Closing,
        Closed,
    }
    /// <summary>
    /// Starts at Closed, so the OK and cancel handlers do nothing until an Open has run through
    /// Opening. The button handlers leave the state at Opened.
    /// </summary>
    private NvSignConfirmState mState = NvSignConfirmState.Closed;

    private ConfirmData mConfirmData = new ConfirmData();
    /// <summary>
    /// Any value other than 0 is treated as a gift confirmation throughout.
    /// </summary>
    private int mType;//0-补签1-礼物确认

    private ChargeSceneController mChargeSceneCtrl;
    private NvPlayerManager mPlayerMgr;
    private NvPlayer mPlayer;

    // Use this for initialization
    void Start()
    {
        mPlayerMgr = NvPlayerManager.getInstance();
        // The charge controller may still be null here; Charge fetches it again in that case.
        mPlayer = mPlayerMgr.CurrentPlayer;
        mChargeSceneCtrl = mPlayerMgr.ChargeController;
    }

    // Update is called once per frame
    void Update()
    {
        switch (mState)
        {
            case NvSignConfirmState.WillOpen:
            case NvSignConfirmState.WillClose:
                // Without mAnim the state never advances, so Opened is never reached and the
                // buttons stay inert.
                if (mAnim != null)
                {
                    string animName = mState == NvSignConfirmState.WillOpen ? "common_in" : "common_out";
                    if (mState == NvSignConfirmState.WillOpen)
                    {
                        _update_ui();
                    }
                    mAnim.Play(animName);
                    // Adding one moves to the next enum member: WillOpen becomes Opening and
                    // WillClose becomes Closing.
                    mState = (mState + 1);
                }
                break;
            case NvSignConfirmState.Opening:
            case NvSignConfirmState.Closing:
                if (mAnim != null)
                {
                    string animName = mState == NvSignConfirmState.Opening ? "common_in" : "common_out";
                    // Polls the clip each frame. When it stops, Opening becomes Opened, or Closing
                    // deactivates the whole object and becomes Closed.
                    if (!mAnim.IsPlaying(animName))
                    {
                        if (mState == NvSignConfirmState.Closing)
                        {
                            gameObject.SetActiveRecursively(false);
                            gameObject.active = false;
                        }

                        mState = (mState + 1);
                    }
                }
                break;
        }
    }

    //打开
    public void Open(int type, int resign_coin, OnClickEventHandler resign_ok, string gift_name, int gift_num)
    {
        mType = type;
        // 补签
        if (type == 0)
        {
            mConfirmData.resign_coin = resign_coin;
            // Plain assignment replaces any handler set by an earlier Open. A gift Open leaves the
            // previous handler and resign amount in place.
            mEventResignOK = resign_ok;
        } 
        // 领取礼物
        else
        {
            mConfirmData.gift_name = gift_name;
            mConfirmData.gift_num = gift_num;
        }
        string targetName = type == 0 ? "ConfirmGetgift" : "ConfirmResign";

        mState = NvSignConfirmState.WillOpen;
        gameObject.active = true;
        // Walks the child widgets with the callback below and passes targetName as its argument.
        Utility.enumWidgets(transform, _setConfirmVisibleCallback, targetName);
    }
    public void OnResignOK()
    {
        if (mState == NvSignConfirmState.Opened)
        {
            gameObject.SetActiveRecursively(false);
            gameObject.active = false;
            // The object is already hidden when the handler runs.
            if (mEventResignOK != null)
            {
                mEventResignOK();
            }
        }
    }
    //关闭
    public void OnResignCancel()
    {
        if (mState == NvSignConfirmState.Opened)
        {
            gameObject.SetActiveRecursively(false);
            gameObject.active = false;
        }
    }
    public void OnGetGiftOK()
    {
        if (mState == NvSignConfirmState.Opened)
        {
            gameObject.SetActiveRecursively(false);
            gameObject.active = false;
        }
    }

    //==========================================widget status程序
    bool _setConfirmVisibleCallback(Transform tr, object args)
    {
        bool vv = true;
        string targetName = (string)args;
        // The node whose name matches the target is returned from unchanged. Every other node is
        // shown, through NvUIBase.setVisible when it has one, otherwise by enabling its collider
        // and activating it.
        if (tr.gameObject.name == targetName)
        {
            return true;
        }

        NvUIBase uiBase = tr.GetComponent<NvUIBase>();
        if (uiBase != null)
        {
            uiBase.setVisible(vv);
            return true;
        }
        if (tr.collider != null)
        {
            tr.collider.enabled = vv;
        }
        tr.gameObject.active = vv;
        return false;
    }

    //==========================================界面刷新程序
    private void _update_ui()
    {
        NvLocalizationManager s = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        //是补签
        if (mType == 0)
        {
            string x = s.GetValue("SignConfirmResignTitle");
            // The localized title holds the placeholder XXX, which is replaced by the coin cost;
            // with resign_coin 30, XXX becomes 30.
            mLblResignTitle.text = x.Replace("XXX", mConfirmData.resign_coin.ToString());
            mLblResignContent.text = s.GetValue("SignConfirmResignContent");
        }
        // 领取礼物
        else
        {
            string x = s.GetValue("SignConfirmGiftContent");
            string y = x.Replace("NNN", mConfirmData.gift_name);
            // NNN becomes the gift name and MMM its count, so a count of 5 turns MMM into 5.
            mLblGiftContent.text = y.Replace("MMM", mConfirmData.gift_num.ToString());
        }
    }
    private void Charge()
    {
        if (mChargeSceneCtrl == null)
        {
            mChargeSceneCtrl = mPlayerMgr.ChargeController;
            if (mChargeSceneCtrl == null)
            {
                // Starts the coroutine by name with 0 as its argument; the coroutine polls until
                // the controller appears.
                StartCoroutine("ASyncBuy", 0);
                return;
            }
        }

        if (mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
        {
            // Removing before adding keeps a single subscription of this handler on the static
            // event, however often this runs.
            IxdalorBalanceController.m_EventOK -= new IxdalorBalanceController.OnCallBack(HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK);
            IxdalorBalanceController.m_EventOK += new IxdalorBalanceController.OnCallBack(HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK);
        }

        mChargeSceneCtrl.InsuffientNCoin();
    }
    //在ChargeSceneController未加载时进行加载与相关设置
    IEnumerator ASyncBuy(int flag)
    {
        // Checks again at the end of each frame until the player manager exposes a charge
        // controller, with no time limit.
        while (mChargeSceneCtrl == null)
        {
            yield return new WaitForEndOfFrame();
            mChargeSceneCtrl = mPlayerMgr.ChargeController;
        }

        if (mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
        {
            IxdalorBalanceController.m_EventOK -= new IxdalorBalanceController.OnCallBack(HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK);
            IxdalorBalanceController.m_EventOK += new IxdalorBalanceController.OnCallBack(HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK);
        }

        mChargeSceneCtrl.InsuffientNCoin();
    }
    //回调
    void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK(string message)
    {
        // Refreshes the cached manager and player after the balance OK event.
        mPlayerMgr = NvPlayerManager.getInstance();
        mPlayer = mPlayerMgr.CurrentPlayer;
    }
}
