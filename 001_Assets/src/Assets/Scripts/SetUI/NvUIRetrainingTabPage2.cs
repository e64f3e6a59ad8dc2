/*
 * Runs the retraining tab. It lists the player's characters in pages of twelve slots and lets the
 * user pick one. It shows that character's gold and medicine cost, lets the user lock attributes,
 * then sends a retrain request and plays the result on the attribute bars. ApplyTab wires events
 * once, resets the view on every open, registers this page as a data listener and asks for the
 * character list. OnPlayerDataOk then chains the list reply to a material inventory request, and a
 * retrain reply to RetrainResult and the bar animation, whose finished event releases input.
 * CloseTab unregisters the listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NvUIRetrainingTabPage2 : NvUIFormTabBase , IPlayerDataListener
{
    /// <summary>
    /// When true, a successful character list reply also requests the material inventory. It is
    /// cleared when that inventory reply arrives and set again by Finialize.
    /// </summary>
    private bool m_GrabItems = true;
    /// <summary>
    /// The page arithmetic uses 12 literally, so it assumes this array holds exactly twelve slots.
    /// </summary>
    public NvCharaSlot[] m_CharaInventory = new NvCharaSlot[12];
    /// <summary>
    /// The inventory slot currently highlighted, or null when nothing has been picked.
    /// </summary>
    private NvCharaSlot m_SelectedChara;

    /// <summary>
    /// Large slot showing the chosen character; its HasChara decides whether the lock and retrain
    /// buttons act or only show a hint.
    /// </summary>
    public NvCharaSlot m_RetrainChara;
    public NvUILabel m_LblName;
    public NvUILabel m_LblRank;
    public NvUILabel m_LblLevel;
    public NvUILabel m_LblPt;
    public NvUILabel m_LblHint;
    public NvUILabel m_LblMedicine;
    public NvUILabel m_LblGold;
	
	public NvUILabel mPortraitPage;
	
    public NvUIImage m_ImgMedicine;
    public NvUIImage m_ImgGold;
    public UISprite m_Plus;

    public NvUIButton m_ButtonAttrLock;
    public NvUIButton m_ButtonRetrain;

    public NvUIAttributeLockView m_AttributeLockView;
    public NvUIRetrainAttributeView m_RetrainAttributeView;
	
	public NvUILineageDesc m_Desc;

    private NvPlayer mCurrentPlayer;
    private NvFormingProxy mFormingProxy;
    private NvInventoryProxy mInventoryProxy;
    private NvLocalizationManager m_LocalizationMgr;
    private ChargeSceneController mChargeSceneController;
    private NvSoundController mSoundController;
    /// <summary>
    /// Guards the one-time wiring in ApplyTab so that reopening the tab does not subscribe the same
    /// handlers again.
    /// </summary>
    private bool m_inited = false;
    /// <summary>
    /// Localized prefixes, read once in ApplyTab and prepended to the numbers shown in the labels.
    /// </summary>
    private string StaticLevelText;
    private string StaticPtText;
    private string StaticMedicineText;
    private string StaticGoldText;
	
	/// <summary>
	/// One-based page index shown as "current/max" in mPortraitPage.
	/// </summary>
	private int mCurrentPortraitPage = 1;
	/// <summary>
	/// Replaced from the player's cost settings each time the tab is applied.
	/// </summary>
	private int mMaxPortraitPage = 10;
    /// <summary>
    /// Runs on every open. The first call fetches singletons and proxies and subscribes the
    /// handlers. Every call resets slots, panels and paging, then registers listeners and requests
    /// the character list.
    /// </summary>
    public override void ApplyTab()
    {
        base.ApplyTab();
        if (!m_inited)
        {
            // Subscribing outside the m_inited guard would add a duplicate handler on each reopen,
            // so one tap would run OnCharaSlotSelected several times.
            foreach (var s in m_CharaInventory)
            {
                s.eventOnSelected += new OnElementTriggered(OnCharaSlotSelected);
            }
            m_LocalizationMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
            mFormingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;
            mInventoryProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
            m_ButtonAttrLock.eventOnClick += new OnElementTriggered(OnAttrLockClicked);
            m_ButtonRetrain.eventOnClick += new OnElementTriggered(OnRetrainClicked);
            m_AttributeLockView.m_RetrainAttributeView = m_RetrainAttributeView;   // the lock view and the bars show each other's state
            m_RetrainAttributeView.m_AttributeLockView = m_AttributeLockView;
            m_AttributeLockView.eventOnClose += new EventHandler(OnAttrLockViewClose);
            m_RetrainAttributeView.eventOnFinished += new EventHandler(OnAttrAnimateFinished);
            m_LblHint.text = m_LocalizationMgr.GetValue("RETRAIN_Hint_Need_Target");

            // cache the static texts
            StaticGoldText = m_LocalizationMgr.GetValue("Gold");
            StaticMedicineText = m_LocalizationMgr.GetValue("RETRAIN_Medicine_With_Comma");
            StaticLevelText = m_LocalizationMgr.GetValue("RETRAIN_Level_With_Comma");
            StaticPtText = m_LocalizationMgr.GetValue("SealPower");
            m_inited = true;
        }
        // Each open starts with empty, available, unhighlighted slots until the list reply fills
        // them.
        foreach (var w in m_CharaInventory)
        {
            w.Show(null);
            w.SlotAvailable = true;
            w.ShowHighlightenBox(false);
			w.SetInit();
        }
        m_AttributeLockView.setVisible(false);
        EnableConsumePanel(false);
        EnableReceiverPanel(false);
        m_LblHint.setVisible(true);
        m_RetrainChara.Show(null);
		m_RetrainAttributeView.Prepare(null);
        m_Desc.setVisible(false);
		
		mCurrentPortraitPage = 1;
		// The page count comes from cost settings, not from the number of characters owned.
		mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_ninja_page;
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		
		
        // These registrations are matched by the unregistrations in CloseTab, so replies reach
        // this page only while it is open.
        mFormingProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
        mFormingProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_RETRAIN, this);
        mInventoryProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);

        // The selection is dropped before RealInit asks for the list; the reply repopulates the
        // slots through ApplyCharaInventory.
        m_SelectedChara = null;
        RealInit();
    }
	
	
	
	/// <summary>
	/// Steps back one page. It is ignored on page 1 or while the cursor is dragging.
	/// </summary>
	private void OnLeftArrow(object sender)
	{
		if(mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
		{
			mSoundController.PlaySe("se_click", false);
			mCurrentPortraitPage--;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
	private void OnRightArrow(object sender)
	{
		// Steps forward one page, stopping at mMaxPortraitPage.
		if(mCurrentPortraitPage < mMaxPortraitPage && !NvCursorManager.getInstance().IsDragging)
		{
			mSoundController.PlaySe("se_click", false);
			mCurrentPortraitPage++;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
	/// <summary>
	/// Jumps straight to page 1, unless already there or dragging.
	/// </summary>
	private void OnLeftArrow1(object sender)
	{
		if(mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
		{
			mSoundController.PlaySe("se_click", false);
			mCurrentPortraitPage = 1;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}	
	}
	
	private void OnRightArrow1(object sender)
	{
		if(!NvCursorManager.getInstance().IsDragging)
		{
			mSoundController.PlaySe("se_click",false);
			// Ceiling division gives the last page holding a character: 25 characters give (25 +
			// 11) / 12 = 3. With no characters it gives 0, which the next line raises to 1. The
			// result is not capped at mMaxPortraitPage.
			mCurrentPortraitPage = (mFormingProxy.AllCharas.Length + 11) / 12;
			mCurrentPortraitPage = mCurrentPortraitPage < 1 ? 1 : mCurrentPortraitPage;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}	
	}

    /// <summary>
    /// Opens the medicine purchase view. If the charge controller does not exist yet, ASyncBuy
    /// waits for it and opens the view later.
    /// </summary>
    private void OnBuyMedicine()
    {
        if (mChargeSceneController == null)
        {
            mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
            if (mChargeSceneController == null)
            {
                StartCoroutine("ASyncBuy");
                return;
            }
        }
        mChargeSceneController.ShowBuyMed(OnBuyMedicineSuccess);
    }

    private void OnAttrLockClicked(object sender, object context)
    {
        if (m_RetrainChara.HasChara)
        {
            // The lock view is seeded from the proxy's record of the character, which is where
            // locked attributes are stored, not from the slot's own copy.
            var targetChara = mFormingProxy.FindCharAndPet(m_RetrainChara.mChara);
            m_AttributeLockView.SetResult(targetChara.lockedAttrs);
            m_AttributeLockView.setVisible(true);
        }
        else
        {
            string hintmsg = m_LocalizationMgr.GetValue("RETRAIN_Hint_Need_Target");
            NvCommonUIManager commonMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            commonMgr.showMessageBox(hintmsg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);
        }
    }

    /// <summary>
    /// The cost is floor(sum ^ gold_retrain / 47.5) over the five t_ stats. With an exponent of 2,
    /// a stat sum of 95 gives 9025 / 47.5 = 190.
    /// </summary>
    private int CalculateGold(NvFormingProxy.FormingCharacter chr)
    {
        int[] numbers = new int[] { chr.t_str, chr.t_wiz, chr.t_def, chr.t_res, chr.t_dex };
        int sum = 0;
        foreach (int _n in numbers)
        {
            sum = sum + _n;
        }
        return (int)Mathf.Floor(Mathf.Pow(sum, (float)mCurrentPlayer.CostSettings.gold_retrain) / 47.5f);
    }

    private bool CheckGold(NvFormingProxy.FormingCharacter chr)
    {
        // Equal money and cost counts as affordable.
        return CalculateGold(chr) <= mCurrentPlayer.money;
    }

    /// <summary>
    /// The medicine needed grows as 1 + 2 + … + n for n locked attributes: three locks need 6. When
    /// material 200302 is absent from the inventory, the check passes only with nothing locked.
    /// </summary>
    private bool CheckMedicine(NvFormingProxy.FormingCharacter chr)
    {
        int count = 0;
        int[] locked = chr.lockedAttrs;
        if (locked != null)
        {
            for (int i = 1; i <= locked.Length; ++i)
            {
                count += i;
            }
        }
        NvInventoryProxy.NvOverlappableItem item = mInventoryProxy.FindMaterial(200302);
        if ((item != null) && (item.overlappedCount >= count))
        {
            return true;
        }
        if ((item == null) && (count == 0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Choosing OK on the not-enough-medicine box opens the same purchase flow as OnBuyMedicine.
    /// </summary>
    private void OnBuyMedicineEndModal(int result, object args)
    {
        if (result == (int)NvMessageBox.EResultStyle.OK)
        {
            if (mChargeSceneController == null)
            {
                mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
                if (mChargeSceneController == null)
                {
                    StartCoroutine("ASyncBuy");
                    return;
                }
            }
            mChargeSceneController.ShowBuyMed(OnBuyMedicineSuccess);
        }
    }

    /// <summary>
    /// Polls once per frame end until the player manager supplies a charge controller, then opens
    /// the purchase view.
    /// </summary>
    IEnumerator ASyncBuy()
    {
        while (mChargeSceneController == null)
        {
            yield return new WaitForEndOfFrame();
            mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
        }
        mChargeSceneController.ShowBuyMed(OnBuyMedicineSuccess);
    }

    void OnBuyMedicineSuccess(bool isSuccess, NvInventoryProxy.NvOverlappableItem medicine)
    {
        // The purchased stack is stored first so that UpdateMedicineCount reads the new owned
        // count.
        mInventoryProxy.AddOrUpdateMedicine(medicine);
        if (m_RetrainChara.HasChara)
        {
            UpdateMedicineCount(mFormingProxy.FindCharAndPet(m_RetrainChara.mChara).lockedAttrs);
        }
    }

    /// <summary>
    /// Validates gold first, then medicine. A gold shortfall only shows a message. A medicine
    /// shortfall offers to buy more. When both pass, the bars are reset, the request is sent with
    /// the lock selection and input stays locked until the reply arrives.
    /// </summary>
    void OnRetrainClicked(object sender, object context)
    {
        if (m_RetrainChara.HasChara)
        {
            string hintmsg = string.Empty;
            NvCommonUIManager commonMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            if (!CheckGold(m_RetrainChara.mChara))
            {
                hintmsg = m_LocalizationMgr.GetValue("RETRAIN_Not_Enough_Gold");
                commonMgr.showMessageBox(hintmsg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);
            }
            else if (!CheckMedicine(mFormingProxy.FindCharAndPet(m_RetrainChara.mChara)))
            {
                hintmsg = m_LocalizationMgr.GetValue("RETRAIN_Not_Enough_Medicine");
                commonMgr.showMessageBox(hintmsg, string.Empty,
                    NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, OnBuyMedicineEndModal, true, true);
            }
            else
            {
                m_RetrainAttributeView.Reset();
                NvFormingProxy.FormingCharacter c = mFormingProxy.FindCharAndPet(m_RetrainChara.mChara);
                // The request uses the proxy record, which carries lockedAttrs; CalculateResult
                // converts those indices into the form the request takes.
                mFormingProxy.RequestRetrain(c, NvUIAttributeLockView.CalculateResult(c.lockedAttrs));
                Lock();
            }
        }
        else
        {
            string hintmsg = m_LocalizationMgr.GetValue("RETRAIN_Hint_Need_Target");
            NvCommonUIManager commonMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            commonMgr.showMessageBox(hintmsg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);
        }
    }

    /// <summary>
    /// Writes the lock view's selection back onto the proxy record, so CheckMedicine, the retrain
    /// request and the medicine label all see the new locks.
    /// </summary>
    void OnAttrLockViewClose(object sender, EventArgs e)
    {
        if (m_RetrainChara.HasChara)
        {
            var targetChara = mFormingProxy.FindCharAndPet(m_RetrainChara.mChara);
            targetChara.lockedAttrs = m_AttributeLockView.ResultIndex;
            UpdateMedicineCount(targetChara.lockedAttrs);
        }
    }

    /// <summary>
    /// The end of the bar animation releases the input block that LockWithoutIndicator set when the
    /// retrain reply arrived.
    /// </summary>
    void OnAttrAnimateFinished(object sender, System.EventArgs e)
    {
        Unlock();
        LockTab(false);
    }


    // Use this for initialization
    void RealInit()
    {
        // Input is locked only when the request was actually sent, since only then will a reply
        // call Unlock.
        if (mFormingProxy.RequestCharaList(0))
        {
            Lock();
        }
        // On the first open the controller field is still null, so this hook is set only on later
        // opens or by UnlockSlot.
        if (mChargeSceneController != null)
        {
            mChargeSceneController.m_ExtendCtrl.m_CustomCB = new ChargeSceneModel.ReqFinishCb(OnUnlockSlot);
        }
    }

    /// <summary>
    /// Waits for the charge controller, hooks OnUnlockSlot so the slots refresh after an extension,
    /// then opens the ninja slot extension view.
    /// </summary>
    IEnumerator UnlockSlot()
    {
        while (mChargeSceneController == null)
        {
            yield return new WaitForEndOfFrame();
            mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
        }
        mChargeSceneController.m_ExtendCtrl.m_CustomCB = new ChargeSceneModel.ReqFinishCb(OnUnlockSlot);
        mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
    }

    void OnUnlockSlot()
    {
		// Shows the page holding the last unlocked slot: with 30 slots, (30 + 11) / 12 = 3.
		mCurrentPortraitPage = (mCurrentPlayer.chara_slot + 11) / 12;
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		
        ApplyCharaInventory();
    }

    public override void CloseTab()
    {
        base.CloseTab();
        // The proxies are null only if ApplyTab never ran, so these checks keep closing safe
        // before the first open.
        if (mFormingProxy != null)
        {
            mFormingProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
            mFormingProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_RETRAIN, this);
        }
        if (mInventoryProxy != null)
        {
            mInventoryProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
        }
    }

    /// <summary>
    /// Tapping an occupied slot moves the highlight and fills the detail panels. Tapping an empty
    /// locked slot opens slot extension. An empty slot that is already available does nothing.
    /// </summary>
    void OnCharaSlotSelected(object sender, object context)
    {
        NvCharaSlot slot = sender as NvCharaSlot;
        if (slot.HasChara)
        {
            if (m_SelectedChara != null)
            {
                m_SelectedChara.ShowHighlightenBox(false);
            }
            m_SelectedChara = slot;
            m_SelectedChara.ShowHighlightenBox(true);
            mSoundController.PlaySe("se_choose", false);
            ShowSelectedChara(slot);
			m_RetrainAttributeView.Prepare(mFormingProxy.FindCharAndPet(slot.mChara));
            m_Desc.SetDesc(slot.mChara,false);
            m_Desc.setVisible(true);
            m_LblHint.setVisible(false);
        }
        else if(!slot.SlotAvailable)
        {
            if (mChargeSceneController == null)
            {
                mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
                // The coroutine starts even when the controller was just found; its wait loop is
                // then skipped and it hooks the callback before opening the view.
                StartCoroutine("UnlockSlot");
            }
            else
            {
                mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
            }
        }
    }

    /// <summary>
    /// Shows or hides the character details together with the cost widgets.
    /// </summary>
    private void EnableReceiverPanel(bool flag)
    {
        m_LblName.setVisible(flag);
        m_LblRank.setVisible(flag);
        m_LblLevel.setVisible(flag);
        m_LblPt.setVisible(flag);
        m_ImgGold.setVisible(flag);
        m_ImgMedicine.setVisible(flag);
        m_LblGold.setVisible(flag);
        m_LblMedicine.setVisible(flag);
        m_Plus.gameObject.SetActiveRecursively(flag);
    }

    /// <summary>
    /// Touches only the gold and medicine widgets, a subset of EnableReceiverPanel.
    /// </summary>
    private void EnableConsumePanel(bool flag)
    {
        m_ImgGold.setVisible(flag);
        m_ImgMedicine.setVisible(flag);
        m_LblMedicine.setVisible(flag);
        m_Plus.gameObject.SetActiveRecursively(flag);
        m_LblGold.setVisible(flag);
    }

    /// <summary>
    /// Counts the medicine needed the same triangular way as CheckMedicine and shows it as
    /// "needed/owned". The needed number is red when it exceeds the owned count: two locks with one
    /// owned give "[ff0000]3[ffffff]/1". A missing item shows 0 owned.
    /// </summary>
    private void UpdateMedicineCount(int[] result)
    {
        int count = 0;
        int[] locked = result;
        if (locked != null)
        {
            for (int i = 1; i <= locked.Length; ++i)
            {
                count += i;
            }
        }

        NvInventoryProxy.NvOverlappableItem item = mInventoryProxy.FindMaterial(200302);
        if (item != null)
        {
            int total = item.overlappedCount;
            if (count > total)
                m_LblMedicine.text = StaticMedicineText + "[ff0000]" + count + "[ffffff]" + "/" + total;
            else
            {
                m_LblMedicine.text = StaticMedicineText + "[ffffff]" + count + "/" + total;
            }
        }
        else if (count > 0)
        {
            m_LblMedicine.text = StaticMedicineText + "[ff0000]" + count + "[ffffff]"+ "/" + 0;
        }
        else
        {
            m_LblMedicine.text = StaticMedicineText + "[ffffff]" + count + "[ffffff]" + "/0";
        }
    }

    private void ShowSelectedChara(NvCharaSlot slot)
    {
        if (slot != null)
        {
            m_RetrainChara.Show(slot.mChara);
            EnableReceiverPanel(true);
            NvFormingProxy.FormingCharacter c = mFormingProxy.FindCharAndPet(slot.mChara);
            // Utility.Rank2ColorCode is placed before the name as a color tag.
            m_LblName.text = Utility.Rank2ColorCode(c.rank) + c.name;
            m_LblRank.text = m_LocalizationMgr.GetValue(Utility.Rank2LocKey(c.rank));
            m_LblLevel.text = StaticLevelText + c.characterLv.ToString();
            m_LblPt.text = StaticPtText + string.Format("{0}/{1}", c.pts, c.max_pts);

            int cost = CalculateGold(c);
            // The cost turns red under the same comparison CheckGold uses to refuse the retrain.
            m_LblGold.text = StaticGoldText + (cost > mCurrentPlayer.money ? "[ff0000]" : "[ffffff]") + cost.ToString();
            UpdateMedicineCount(c.lockedAttrs);
        }
        else
        {
            EnableReceiverPanel(false);
        }
    }

    /// <summary>
    /// Every reply first releases the tab and input lock; the retrain case locks input again
    /// without an indicator. Failed responses change nothing else.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        bool unlock = true;
        MsgBase resp = msgObj as MsgBase;
        LockTab(false);
        Unlock();
        if (resp.isSuccess)
        {
            switch ((NetworkUtils.ENetworkCmd)msgId)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
                    ApplyCharaInventory();
                    // Only the first list reply after an open or Finialize also fetches the
                    // material inventory; m_GrabItems stops later replies from repeating it.
                    if (m_GrabItems)
                    {
                        unlock = false;
                        mInventoryProxy.RequestOverlappableItemInventory();
                    }
                    break;
                case NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
                    m_GrabItems = false;
                    break;
                case NetworkUtils.ENetworkCmd.eNC_MSG_RETRAIN:
                    unlock = false;
                    // Keeps input blocked during the bar animation; OnAttrAnimateFinished releases
                    // it.
                    LockWithoutIndicator();
                    RetrainResult(userObj as NvFormingProxy.FormingCharacter, msgObj as MsgRetrain);
                    break;
            }
        }
		
    }

    /// <summary>
    /// A failed request only releases the locks and leaves the view as it was.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
     LockTab(false);
     Unlock();
    }

    /// <summary>
    /// A null entry leaves the slot exactly as it was.
    /// </summary>
    private void ApplyFormingCharacterOffField(NvFormingProxy.FormingCharacter chara, NvCharaSlot slot)
    {
        if (chara != null)
        {
            slot.Show(chara);
            slot.SlotAvailable = true;
        }
    }

    /// <summary>
    /// Clears the detail panels and highlight when something was selected, though m_SelectedChara
    /// itself keeps pointing at its slot. Slot i shows character i + (page - 1) * 12, so slot 0 on
    /// page 2 shows index 12. Empty slots below chara_slot stay available; later ones are marked
    /// unavailable, and tapping them opens the extension view.
    /// </summary>
    private void ApplyCharaInventory()
    {
        if (m_SelectedChara != null)
        {
            m_SelectedChara.ShowHighlightenBox(false);
            EnableConsumePanel(false);
            EnableReceiverPanel(false);
            m_LblHint.setVisible(true);
            m_RetrainChara.Show(null);
            m_RetrainAttributeView.Prepare(null);
            m_Desc.setVisible(false);
        }
        NvFormingProxy.FormingCharacter[] allCharas = mFormingProxy.AllCharas;
        int chara_slot = mCurrentPlayer.chara_slot;
		int page = mCurrentPortraitPage;
        for (int i = 0; i < m_CharaInventory.Length; ++i)
        {
            if (i + (page - 1) * 12 < allCharas.Length)
            {
                ApplyFormingCharacterOffField(allCharas[i + (page - 1) * 12], m_CharaInventory[i]);
            }
            else
            {
                m_CharaInventory[i].Show(null);
                if (i + (page - 1) * 12 < chara_slot)
                {
                    m_CharaInventory[i].SlotAvailable  = true;
                }
                else
                {
                    m_CharaInventory[i].SlotAvailable = false;
                }
            }
        }
    }

    private void RetrainResult(NvFormingProxy.FormingCharacter target, MsgRetrain msg)
    {
        // update the material counts returned by the server
        foreach (var material in msg.retrain_materials_count)
        {
            // Material keys come as strings and are parsed with int.Parse; ids not found in the
            // inventory are skipped.
            NvInventoryProxy.NvOverlappableItem m = mInventoryProxy.FindMaterial(int.Parse(material.Key));
            if (m != null)
            {
                m.overlappedCount = material.Value;
                // Only a change to material 200302 refreshes the medicine label.
                if (m.itemId == 200302)
                {
                    //update the label for medicine its updated.
                    UpdateMedicineCount(target.lockedAttrs);
                }
            }
        }
        // update the selected slot with the retrained character
        if (m_SelectedChara != null)
        {
            // The slot gets a clone of the server's result so it shows the retrained stats.
            m_SelectedChara.mChara = target.Clone();
        }
        // Playing the result finishes with the eventOnFinished event handled by
        // OnAttrAnimateFinished.
        m_RetrainAttributeView.Play(target);
    }

    /// <summary>
    /// Blocks input through the lockdown collider without showing the busy indicator.
    /// </summary>
    private void LockWithoutIndicator()
    {
        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = true;
        }
    }

    /// <summary>
    /// Clears the lock view, re-arms the inventory fetch and drops the locked attributes from every
    /// character in the proxy.
    /// </summary>
    private void Finialize()
    {
        m_AttributeLockView.Clear();
        m_GrabItems = true;
        NvFormingProxy.FormingCharacter[] allChara = mFormingProxy.AllCharas;
        foreach (var c in allChara)
        {
            c.lockedAttrs = null;
        }
    }

    /// <summary>
    /// Forwards to the owner through SendMessage, ignored while the cursor is dragging.
    /// </summary>
    void OnNinjaLineage()
    {
        if (m_Owner != null && !NvCursorManager.getInstance().IsDragging)
        {
            m_Owner.SendMessage("OnNinjaLineage");
        }
    }

    void OnNinjaEvolution()
    {
        if (m_Owner != null && !NvCursorManager.getInstance().IsDragging)
        {
            m_Owner.SendMessage("OnNinjaEvolution");
        }
    }
}
