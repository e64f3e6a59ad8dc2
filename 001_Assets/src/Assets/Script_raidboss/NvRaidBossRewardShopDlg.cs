/*
 * Shows one discounted raid-boss reward item in a dialog, lets the player buy it with coins and
 * then shows an item-obtained popup. On creation it gathers the managers and creates a hidden copy
 * of the popup under the system UI camera. Each opening effect fills the labels from
 * m_Msg.secret_item. Buying checks the coin balance, locks the dialog and sends the request with
 * OnReceiveSecretPurchase as the callback; too few coins leads to a message box whose OK starts a
 * coin purchase. A static balance event refreshes the player object, and closing or confirming the
 * popup removes that handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixdalor;

public class NvRaidBossRewardShopDlg : NvRaidRewardBase
{
	#region 需要绑定的组件

	public UILabel mLblPresentPrice;		//现在价格
	public UILabel mLblOriginalPrice;		//曾经价格
	public NvUIImage mImgItemIcon;			//材料图标
	public UILabel mLblItemName;			//材料名称
	public UILabel mLblItemDesc;			//材料描述
	
	public string itemUseMsgUrl;
	
	public GameObject mItemUseMsgPerfab;	//得到材料展示界面
	
	#endregion
	
	#region 资源

	NvRaidBossController mRaidBossCtrler;
	NvCommonUIManager mCommonUIManager;
	NvLocalizationManager mLocalMgr;
	NvPlayerManager mPlayerMgr;
	
	private ChargeSceneController mChargeSceneCtrl;	//NvPlayerManager.getInstance().ChargeController
	private NvPlayer mPlayer = null;				//NvPlayerManager.getInstance().CurrentPlayer
	
	NvUIDialogBase mMsgBox;
	
	NvItemUseMessage mItemUseMsg;
	NvItemInfo mItem;
	#endregion
	
	#region dialog
	
	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		mRaidBossCtrler = UnityEngine.Object.FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController;
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		
		mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		
		mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		mPlayerMgr = NvPlayerManager.getInstance();
		mPlayer = mPlayerMgr.CurrentPlayer;
		
        // The prefab is loaded from itemUseMsgUrl only when none is bound; onCloseClick and
        // OnItemUseOk clear the field, so a later creation loads it from the path.
        if (null == mItemUseMsgPerfab)
        {
			mItemUseMsgPerfab = Resources.Load(itemUseMsgUrl) as GameObject;
        }
		
        GameObject go = Utility.Instantiate(mItemUseMsgPerfab) as GameObject;
        go.name = mItemUseMsgPerfab.name;
        // The copy's own UIPanel is removed before it is parented under the system UI camera
        // transform.
        if (null != go.GetComponent<UIPanel>())
        {
            UnityEngine.Object.Destroy(go.GetComponent<UIPanel>());
        }
        go.transform.parent = mCommonUIManager.SystemUICameraTransform;
        mItemUseMsg = go.GetComponent<NvItemUseMessage>();
        mItemUseMsg.init(mCommonUIManager);
        mItemUseMsg.mBtnOk.eventOnClick += OnItemUseOk;//个人物品使用显示后要返回主界面
        mItemUseMsg.setVisible(false);
	}
	
	protected override void OnDlgInit()
	{
		base.OnDlgInit();
		mItemUseMsg.setVisible(false);
		
		if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
		{
			// Removing before adding keeps a single subscription if OnDlgInit runs more than once;
			// the event is static, so the handler stays attached until a close path removes it.
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
	}
	
	void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK(string message)
	{
		// The current player is read again after a balance change so the coin checks compare
		// against the refreshed object's mCoin.
		mPlayerMgr = NvPlayerManager.getInstance();
		mPlayer = mPlayerMgr.CurrentPlayer;
	}
	
    protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		base.OnDlgBeginEffect(effect);
		
		// Fields are filled only when the opening effect starts and a message with a secret item
		// is present.
		if(effect == EDialogEffect.Opening && this.m_Msg != null && this.m_Msg.secret_item != null)
		{
			SetDlgInfo();
		}
	}
	
	#endregion
	
	#region member function
	
	void SetDlgInfo()
	{
		mLblItemName.text = m_Msg.GetDictName(m_Msg.secret_item.item_id);//指引材料名称
		// Equal counts as affordable; with a price of 500 and 300 coins, the price is wrapped in
		// the NGUI colour tags and shown red.
		if(m_Msg.secret_item.present_price <= mPlayer.mCoin)
		{
			mLblPresentPrice.text = m_Msg.secret_item.present_price.ToString();//指引当前所需Bcoin
		}
		else
		{
			mLblPresentPrice.text = "[ff0000]" + m_Msg.secret_item.present_price.ToString() + "[-]";
		}
		mLblOriginalPrice.text = m_Msg.secret_item.original_price.ToString();//指引原价
		mLblItemDesc.text = m_Msg.GetDictDesc(m_Msg.secret_item.item_id);	//指引材料描述
		
		CommonRes res = m_Msg.GetCommRes(m_Msg.secret_item.item_id.ToString(), "0");
		if(res != null)
		{
			mImgItemIcon.spriteName = res.res_filename;//获得指引材料图标
		}
		else
		{
			// Fallback sprite when no resource entry exists for the item.
			mImgItemIcon.spriteName = "libao";//获得指引材料图标
		}
	}
	
	
	public void OnReceiveSecretPurchase(object mobj)
	{
		// This releases the lock taken before the request, then locks again while the popup is
		// shown, until OnItemUseOk unlocks.
		Unlock();
		
		mItem = new NvItemInfo();
		mItem.itemName = m_Msg.GetDictName(m_Msg.secret_item.item_id);
		mItem.iconName = m_Msg.GetResIconName(m_Msg.secret_item.item_id);
		mItem.itemMaxNum = 1;
		
		mItemUseMsg.setVisible(false);
		mItemUseMsg.Play(mItem);
		mMsgBox = null;
		Lock();
	}
	
	///购买材料
	void RequestSecretPurchase()
	{
		if(m_Msg != null && m_Msg.secret_item != null)
		{
			// Same check as the price colour, so a red price never sends a request.
			if(m_Msg.secret_item.present_price <= mPlayer.mCoin)
			{
				Lock();
				mRaidBossCtrler.m_RaidAreaModel.RequestRaidBossSecretPurchase( this, m_Msg.checksum, OnReceiveSecretPurchase, true);
			}
			else 
			{   
				// OK-only box; its result is passed to CallBuy.
				mCommonUIManager.showMessageBox(mLocalMgr.GetValue("NotEnough"), "", NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, CallBuy, false, true, null, null, false);
			}
		}
	}
	
	///购买NCoin
	void CallBuy(int result, object userContext)
    {
        // Any result other than 1 does nothing.
        if (1 == result)
        {
            if (null == mChargeSceneCtrl)
            {
                mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
                if (mChargeSceneCtrl == null)
                {
                    // With no controller yet, the purchase is deferred to a coroutine instead of
                    // being dropped.
                    StartCoroutine("AsyncBuy");
                    return;
                }
            }
            mChargeSceneCtrl.BuyNCoin();
        }
    }
	
	IEnumerator AsyncBuy()
    {
        // The controller is checked once per frame, and the coin purchase starts as soon as it
        // appears.
        while (mChargeSceneCtrl == null)
        {
            yield return null;
            mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
        }

        mChargeSceneCtrl.BuyNCoin();
    }
	
	void onCloseClick()
	{
		// Clearing the field makes the next creation load the prefab from itemUseMsgUrl again.
		mItemUseMsgPerfab = null;
		OnOver();
		if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
		{
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
	}
	
	/// <summary>
	/// 购买
	/// </summary>
	void OnShopBuyClicked()
    {
        m_SoundCtr.PlaySe("se_click", false);
        RequestSecretPurchase();
    }
	
	/// <summary>
	/// 物品使用后返回  
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="context"></param>
	void OnItemUseOk(System.Object sender, System.Object context)
	{
		// The popup's OK closes both the popup and this dialog.
		mItemUseMsg.setVisible(false);
		mItemUseMsgPerfab = null;
		Unlock();
		OnOver();
		if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
		{
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
	}
	#endregion
}
