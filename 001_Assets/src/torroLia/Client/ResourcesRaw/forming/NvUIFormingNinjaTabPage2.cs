/*
 * Runs a formation tab with nine field slots and a paged inventory of twelve slots, both filled
 * from a forming proxy's on-field and off-field character arrays. ApplyTab wires slot events once,
 * clears every slot, registers for the chara-list and change-position replies, and requests the
 * list. The reply handler then either redraws everything or patches the view after a move. Drags,
 * drops and the off-field button turn into position-change requests, and the UI stays locked until
 * OnPlayerDataOk or OnPlayerDataFailed unlocks it. mLastDroppedSlot and mOffField carry the
 * pending move's context to that handler.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class NvUIFormingNinjaTabPage2 : NvUIFormTabBase, IPlayerDataListener
{
    public NvUIButton mButtonOffField;
    public NvUIImage mNinjaCountInField;
    public NvUIImage mNinjaMaxCountInField;
    public NvUILabel mNinjaName;
    public NvUILabel mNinjaSchool;
    public NvUILabel mNinjaLevelValue;
    public NvUILabel mNinjaLevel;
    public NvUILabel mNinjaFormingAmountHint;
    public NvUIAttrPanel mAttrPanel;
    public NvUILabel mPortraitPage;
    /// <summary>
    /// Nine field slots; a slot's index plus one is the position number sent to the proxy, while
    /// position 0 is used as the target for moves into the inventory.
    /// </summary>
    public NvCharaFormingSlot[] mCharasOnField = new NvCharaFormingSlot[9];
    /// <summary>
    /// One inventory page of twelve slots; page p shows off-field characters from index (p-1)*12 to
    /// (p-1)*12+11.
    /// </summary>
    public NvCharaSlot[] mCharasInventory = new NvCharaSlot[12];

    /// <summary>
    /// Makes the event subscriptions in ApplyTab happen only on the first call, so reopening the
    /// tab does not attach each handler twice.
    /// </summary>
    private bool m_inited = false;

    private NvPlayer mCurrentPlayer;
    private NvFormingProxy mFormingProxy;
    /// <summary>
    /// Page numbers are 1-based; ApplyTab resets this to 1 and replaces the maximum with the
    /// player's storage_ninja_page setting.
    /// </summary>
    private int mCurrentPortraitPage = 1;
    private int mMaxPortraitPage = 10;
    /// <summary>
    /// The slot whose highlight box is on; every path that changes the selection first switches the
    /// old box off through SendMessage.
    /// </summary>
    private NvCharaSlotBase mLastSelectedFormingSlot = null;
    /// <summary>
    /// Target slot of the move awaiting a change-position reply; OnPlayerDataOk highlights it and,
    /// for off-field moves, shows the character in it.
    /// </summary>
    private NvCharaSlotBase mLastDroppedSlot = null;
    /// <summary>
    /// Set only by the off-field button, and cleared by the reply handler once it has moved the
    /// character out of its field slot.
    /// </summary>
    private bool mOffField = false;
    /// <summary>
    /// Hint texts for max_battle_count 2, 3 and 4, reloaded from localization on every ApplyTab.
    /// </summary>
    private string[] mFormingHints = {string.Empty, string.Empty, string.Empty};

    private NvTutorial mTutorial;
    private ChargeSceneController mChargeSceneController;
    private NvSoundController mSoundController;

    /// <summary>
    /// Scans all nine field slots on every read; the result feeds the count sprite name, e.g. three
    /// occupied slots give "Num3".
    /// </summary>
    public int FieldCharaCount
    {
        get
        {
            int cnt = 0;
            foreach (NvCharaFormingSlot slot in mCharasOnField)
            {
                if (slot.HasChara)
                {
                    ++cnt;
                }
            }
            return cnt;
        }
    }
    
    /// <summary>
    /// Called each time the tab opens; the slots are only cleared here, and their contents come
    /// later from Apply when the chara-list reply arrives.
    /// </summary>
    public override void ApplyTab()
    {
        base.ApplyTab();

        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
        var lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        mFormingHints[0] = lm.GetValue("FormingHintsLv10");
        mFormingHints[1] = lm.GetValue("FormingHintsLv25");
        mFormingHints[2] = lm.GetValue("FormingHintsLv35");

        if (!m_inited)
        {
            m_inited = true;

            mButtonOffField.eventOnClick += this.OnBtnOffFieldClicked;

            // mIndex runs 0 to 8 in array order, matching the proxy's CharasOnField indices used
            // in Apply.
            int i = 0;
            foreach (NvCharaFormingSlot slot in mCharasOnField)
            {
                slot.mIndex = i++;
                slot.eventOnBeginDrag += this.OnFieldCharaBeginDrag;
                slot.eventOnDrop += this.OnCharaOnDrop;
                slot.eventOnSelected += this.OnCharaFormingSelected;
                slot.eventOnDropExchange += OnCharaOnDropExchange;
            }

            foreach (NvCharaSlot slot in mCharasInventory)
            {
                slot.eventOnDrop += this.OnCharaOnDrop;
                slot.eventOnSelected += this.OnCharaFormingSelected;
                slot.eventOnDropExchange+= OnCharaOnDropExchange;
                slot.eventOnBeginDrag += OnInventoryCharaBeginDrag;
            }
        }

        // The same two message ids are unregistered in CloseTab; both replies are routed to
        // OnPlayerDataOk or OnPlayerDataFailed.
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        mFormingProxy = mCurrentPlayer.GetProxy(24) as NvFormingProxy;
        mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
        mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CHANGE_POSITION, this);
        // The detail labels and off-field button stay hidden until a character is selected.
        mButtonOffField.setVisible(false);
        mAttrPanel.setVisible(false);
        mNinjaName.setVisible(false);
        mNinjaSchool.setVisible(false);
        mNinjaLevel.setVisible(false);
        mNinjaLevelValue.setVisible(false);
        mCurrentPortraitPage = 1;
        mMaxPortraitPage =  mCurrentPlayer.CostSettings.storage_ninja_page;
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

        foreach (NvCharaFormingSlot slot in mCharasOnField)
        {
            slot.Show(null);
            slot.SlotAvailable = true;
            slot.ShowHighlightenBox(false);
            slot.SetInit();
        }

        foreach (NvCharaSlot slot in mCharasInventory)
        {
            slot.Show(null);
            slot.SlotAvailable = true;
            slot.ShowHighlightenBox(false);
            slot.SetInit();
        }

        // Drops any selection left over from the previous time the tab was open.
        if (mLastSelectedFormingSlot != null)
        {
            mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
            mLastSelectedFormingSlot = null;
        }
        
        mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
        RealInit();

        // 編成での解放取り忘れ対策
        if (mTutorial != null)
        {
            // Runs after RealInit so the tutorial check sees the tab already set up.
            mTutorial.TutorialChkInside("FormingUI");
        }
    }
    void RealInit()
    {
        // Locks only when the request reports it was sent; the unlock happens in the reply
        // handlers.
        if (mFormingProxy.RequestCharaList())
        {
            Lock();
        }

        // If the charge controller was found during an earlier slot unlock, its callback is hooked
        // again so finishing an extension refreshes this page.
        if(mChargeSceneController != null)
        	mChargeSceneController.m_ExtendCtrl.m_CustomCB = this.OnUnlockSlot;
    }

    /// <summary>
    /// Jumps to the page holding the last unlocked slot, i.e. the ceiling of chara_slot/12: 13
    /// slots give (13+11)/12 = 2, 12 slots give 1.
    /// </summary>
    private void	OnUnlockSlot()
    {
        mCurrentPortraitPage = (mCurrentPlayer.chara_slot + 11) / 12;
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
        ApplyCharaInventory();
    }


    public override void CloseTab()
    {
        base.CloseTab();
        if (mFormingProxy != null)
        {
            mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
            mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CHANGE_POSITION, this);
        }

        NvCursorManager.getInstance().Reset();
    }
	
	#region Inventory Page

	/// <summary>
	/// Steps back one page; ignored on page 1 or while a drag is in progress.
	/// </summary>
	void OnLeftArrow(object sender)
	{
		if(mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
		{
            mSoundController.PlaySe("se_click", false);
			mCurrentPortraitPage--;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
	/// <summary>
	/// Steps forward one page up to mMaxPortraitPage; ignored while dragging.
	/// </summary>
	void OnRightArrow(object sender)
	{
        if (mCurrentPortraitPage < mMaxPortraitPage && !NvCursorManager.getInstance().IsDragging)
		{
            mSoundController.PlaySe("se_click", false);
			mCurrentPortraitPage++;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
    /// <summary>
    /// Jumps to page 1.
    /// </summary>
    void OnLeftArrow1(object sender)
    {
        if (mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
        {
            mSoundController.PlaySe("se_click", false);
            mCurrentPortraitPage = 1;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
        }
    }

    void OnRightArrow1(object sender)
    {
        if (!NvCursorManager.getInstance().IsDragging)
        {
            mSoundController.PlaySe("se_click", false);
            // Ceiling of the off-field count over 12, the last page that holds a character: 25
            // characters give 36/12 = 3, while 0 characters give 0, which is raised to 1 below.
            mCurrentPortraitPage = (mFormingProxy.CharasOffField.Length + 11) / 12;
            if (mCurrentPortraitPage < 1)
            {
                mCurrentPortraitPage = 1;
            }
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
        }
    }
	
	#endregion
	
    /// <summary>
    /// Moves the selected field character to the inventory. First it shows the page containing the
    /// next free index, then it picks the first empty, unlocked slot there. No request is sent if
    /// none is found.
    /// </summary>
    void OnBtnOffFieldClicked(object sender, object context)
    {
        if (mLastSelectedFormingSlot != null)
        {
            var chr = mLastSelectedFormingSlot.mChara;

            if (chr != null)
            {
                NvCharaSlotBase slot = null;
                // (count+12)/12 is the page of index count, the first free position: 12 off-field
                // characters give 24/12 = 2, where index 12 is the first slot; 11 give 23/12 = 1.
                mCurrentPortraitPage = (mFormingProxy.CharasOffField.Length + 12) / 12;
                mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
                ApplyCharaInventory();

                foreach (NvCharaSlot s in mCharasInventory)
                {
                    if (!s.HasChara && s.SlotAvailable)
                    {
                        slot = s;
                        break;
                    }
                }

                if (slot != null)
                {
                    mLastDroppedSlot = slot;
                    // The character's current position is the source and 0 the target; the reply
                    // handler uses mOffField to do the visual move.
                    mFormingProxy.RequestChangePosition(chr, null, chr.position, 0);
                    mOffField = true;
                    Lock();
                }
            }
        }
    }

    /// <summary>
    /// Started when the charge controller is not available yet. It polls once per end of frame
    /// until the player manager supplies it, then hooks the refresh callback and opens the ninja
    /// slot extension.
    /// </summary>
    IEnumerator UnlockSlot()
    {
        while (mChargeSceneController == null)
        {
            yield return new WaitForEndOfFrame();
            mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
        }

        mChargeSceneController.m_ExtendCtrl.m_CustomCB = this.OnUnlockSlot;

        mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
    }

    /// <summary>
    /// Handles a click on any slot. A locked, empty inventory slot opens the slot extension flow.
    /// Then the clicked slot is selected if it holds a character, or the details are cleared if it
    /// does not.
    /// </summary>
    void OnCharaFormingSelected(object sender, object context)
    {
        NvCharaSlotBase slot = sender as NvCharaSlotBase;

		// 忍者スロットを解放する処理
        if (sender is NvCharaSlot && ((NvCharaSlot)slot).SlotAvailable == false && slot.HasChara == false)
        {
            // Extension is offered only while the player's slot count is below its maximum;
            // otherwise clicking a locked slot just clears the selection.
            if (mCurrentPlayer.chara_slot < mCurrentPlayer.max_chara_slot)
            {
                if (mChargeSceneController == null)
                {
                    mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
                    //上記はnullになることがありうる
                    StartCoroutine("UnlockSlot");
                }
                else
                    mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
            }
        }

        // A locked slot has no character, so after the extension prompt it still falls into the
        // branch below that hides the details.
        if (mLastSelectedFormingSlot != null)
        {
            mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
            mLastSelectedFormingSlot = null;
        }


        if (slot.HasChara)
        {
            ApplyDescription(slot.mChara);

            // The off-field button appears only for a field slot whose character is not the main
            // character, so the main character cannot be moved out this way.
            if (sender is NvCharaFormingSlot)
            {
                if (!slot.mChara.IsMainChara)
                {
                    mButtonOffField.setVisible(true);
                }
                else
                {
                    mButtonOffField.setVisible(false);
                }
            }
            else
            {
                mButtonOffField.setVisible(false);
            }

            mLastSelectedFormingSlot = sender as NvCharaSlotBase;
            mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", true);
            mSoundController.PlaySe("se_choose", false);
        }
        else
        {
            ApplyDescription(null);
            mButtonOffField.setVisible(false);
        }
    }

    /// <summary>
    /// Unlocks before checking success, so a failed reply also frees the UI. A chara-list reply
    /// redraws everything through Apply. A change-position reply updates only the affected slots
    /// and the selection from userObj, read as an object array whose element 0 is the moved
    /// character.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        MsgBase receivedData = msgObj as MsgBase;

        LockTab(false);

        Unlock();

        if (receivedData.isSuccess)
        {
            switch ((NetworkUtils.ENetworkCmd)msgId)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
                    Apply();
                    break;
                case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CHANGE_POSITION:
                    object[] objs = userObj as object[];
                    NvCharaSlotBase dropped = this.mLastDroppedSlot;
                    NvFormingProxy.FormingCharacter chara = objs[0] as NvFormingProxy.FormingCharacter;
                    // Off-field move: finds the field slot holding the same character, matched by
                    // both characterId and reg_date, empties it, and shows the character in the
                    // inventory slot chosen by the button handler.
                    if (mOffField)
                    {
                        mOffField = false;
                        foreach (NvCharaFormingSlot slot in mCharasOnField)
                        {
                            if (slot.HasChara && slot.mChara.characterId == chara.characterId
                                && slot.mChara.reg_date == chara.reg_date)
                            {
                                slot.Show(null);
                                break;
                            }
                        }

                        dropped.Show(chara);
                    }

                    if (mLastSelectedFormingSlot != null)
                    {
                        mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
                    }
                    // The move's target becomes the selection, so its details and off-field button
                    // reflect where the character now is.
                    mLastSelectedFormingSlot = dropped;
                    mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", true);
                    mSoundController.PlaySe("se_put", false);
                    ApplyDescription(chara);

                    if (dropped is NvCharaFormingSlot)
                    {
                        if (!chara.IsMainChara)
                        {
                            mButtonOffField.setVisible(true);
                        }
                        else
                        {
                            mButtonOffField.setVisible(false);
                        }
                    }
                    else
                    {
                        mButtonOffField.setVisible(false);
                    }

                    //swap requested
                    if (objs[4] != null && objs[5] != null)
                    {
                        NvFormingProxy.FormingCharacter oldChara = objs[4] as NvFormingProxy.FormingCharacter;
                        NvFormingProxy.FormingCharacter newChara = objs[5] as NvFormingProxy.FormingCharacter;
                        // Elements 4 and 5 are the two characters of an exchange; swapping their
                        // position values keeps local data in line with the slots just exchanged.
                        int tmp = oldChara.position;
                        oldChara.position = newChara.position;
                        newChara.position = tmp;
                    }

                    // Renumbers the field order and refreshes the count sprite after the move.
                    ApplyOrder();
                    mNinjaCountInField.spriteName = "Num" + FieldCharaCount.ToString();


                    // 編成での解放取り忘れ対策
                    if (mTutorial != null)
                    {
                        mTutorial.TutorialChkInside("FormingUI");
                    }

                    LockTab(false);

                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// On failure only the locks are released; the slots are not redrawn.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        LockTab(false);
        Unlock();
    }

    /// <summary>
    /// Rebuilds the whole view from proxy data. Unlocked field positions depend on level: below 10,
    /// positions 2, 5 and 8; from 10, also 4 and 6; from 20, also 1 and 3; from 30, all nine. For
    /// example, level 15 unlocks array indices 1, 4, 7, 3 and 5.
    /// </summary>
    void Apply()
    {
        List<int> ava = new List<int>();
        if (mCurrentPlayer.level < 10)
        {
            ava.AddRange(new[] { 2, 5, 8 });
        }
        else if (mCurrentPlayer.level >= 10 && mCurrentPlayer.level < 20)
        {
            ava.AddRange(new[] { 2, 5, 8, 4, 6 });
        }
        else if (mCurrentPlayer.level >= 20 && mCurrentPlayer.level < 30)
        {
            ava.AddRange(new[] { 2, 5, 8, 4, 6, 1, 3 });
        }
        else if (mCurrentPlayer.level >= 30)
        {
            ava.AddRange(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
        }

        for (int i = 0; i < mCharasOnField.Length; i++)
        {
            if (ava.Contains(i + 1))
            {
                mCharasOnField[i].SlotAvailable = true;
            }
            else
            {
                mCharasOnField[i].SlotAvailable = false;
            }
        }

        // The proxy array is indexed with the same i as mCharasOnField, so it must have no more
        // than nine entries.
        NvFormingProxy.FormingCharacter[] charasOnField = mFormingProxy.CharasOnField;
        // Order numbers go to occupied slots in array order, starting at 1; empty entries use the
        // default order of -1, which leaves Order unchanged.
        int slotIndex = 1;
        for (int i = 0; i < charasOnField.Length; i++)
        {
            if (charasOnField[i] != null)
            {
                NvFormingProxy.FormingCharacter chara = charasOnField[i];
                ApplyFormingCharacterOnField(chara, mCharasOnField[i], slotIndex++);
            }
            else
            {
                ApplyFormingCharacterOnField(null, mCharasOnField[i]);
            }
        }

        // Fills the inventory from index 0, which is the page 1 layout that ApplyTab selects
        // before requesting the list.
        charasOnField = mFormingProxy.CharasOffField;
        int slot_num = mCurrentPlayer.chara_slot;
        for (int i = 0; i < mCharasInventory.Length; i++)
        {
            if (i < charasOnField.Length)
            {
                ApplyFormingCharacterOffField(charasOnField[i], mCharasInventory[i]);
            }
            else
            {
                mCharasInventory[i].Show(null);
                // Empty slots beyond the player's chara_slot count are marked unavailable, which
                // makes a click on them start the extension flow.
                if (i < slot_num)
                {
                    mCharasInventory[i].SlotAvailable = true;
                }
                else
                {
                    mCharasInventory[i].SlotAvailable = false;
                }
            }
        }

        mNinjaCountInField.spriteName = "Num" + FieldCharaCount.ToString();
        mNinjaMaxCountInField.spriteName = "Num" + mCurrentPlayer.max_battle_count.ToString();

        mNinjaFormingAmountHint.setVisible(true);
        // Only battle counts 2, 3 and 4 have a hint; any other value hides the label.
        if (mCurrentPlayer.max_battle_count == 2)
        {
            mNinjaFormingAmountHint.text = mFormingHints[0];
        }
        else if (mCurrentPlayer.max_battle_count == 3)
        {
            mNinjaFormingAmountHint.text = mFormingHints[1];
        }
        else if (mCurrentPlayer.max_battle_count == 4)
        {
            mNinjaFormingAmountHint.text = mFormingHints[2];
        }
        else
        {
            mNinjaFormingAmountHint.setVisible(false);
        }
    }

    /// <summary>
    /// Redraws the current inventory page. It clears the selection first because the slots are
    /// about to show other characters.
    /// </summary>
    void ApplyCharaInventory()
    {
        if (mLastSelectedFormingSlot != null)
        {
            mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
            mLastSelectedFormingSlot = null;
            ApplyDescription(null);
            mButtonOffField.setVisible(false);
        }

        NvFormingProxy.FormingCharacter[] charasOff = mFormingProxy.CharasOffField;
		
        int slot_num = mCurrentPlayer.chara_slot;
		
        int curPage = mCurrentPortraitPage;
        for (int i = 0; i < mCharasInventory.Length; i++)
        {
            // The absolute index is i + (page-1)*12, so on page 2 slot 0 shows off-field character
            // 12.
            if (i + (curPage - 1) * 12 < charasOff.Length)
            {
                ApplyFormingCharacterOffField(charasOff[i + (curPage - 1) * 12], mCharasInventory[i]);
            }
            else
            {
                mCharasInventory[i].Show(null);
                // Availability compares the absolute index with chara_slot. With 15 slots on page
                // 2, slots 0 to 2 are open and 3 to 11 are locked.
                if (i + (curPage - 1) * 12 < slot_num)
                {
                    mCharasInventory[i].SlotAvailable = true;
                }
                else
                {
                    mCharasInventory[i].SlotAvailable = false;
                }
            }
        }
    }

    /// <summary>
    /// Sets Order only when order is positive, so the default -1 keeps the slot's previous order;
    /// the highlight is always switched off.
    /// </summary>
    void ApplyFormingCharacterOnField(NvFormingProxy.FormingCharacter chara, NvCharaFormingSlot slot, int order = -1)
    {
        if (chara != null)
        {
            slot.Show(chara);

            if (order > 0)
            {
                slot.Order = order;
            }       
        }
        else
        {
            slot.Show(null);
        }
        slot.ShowHighlightenBox(false);
    }
    /// <summary>
    /// A null character leaves the slot as it was; callers clear empty slots themselves with
    /// Show(null).
    /// </summary>
    void ApplyFormingCharacterOffField(NvFormingProxy.FormingCharacter chara, NvCharaSlot slot)
    {
        if (chara != null)
        {
            slot.Show(chara);
            slot.SlotAvailable = true;
        }
    }

    /// <summary>
    /// Numbers occupied field slots 1, 2, 3 and so on in array order. skipSlot is left out so the
    /// slot being dragged from does not count.
    /// </summary>
    void ApplyOrder(NvCharaFormingSlot skipSlot = null)
    {
        int order = 1;
        foreach (NvCharaFormingSlot slot in mCharasOnField)
        {
            if (slot.HasChara && slot != skipSlot)
            {
                slot.Order = order++;
            }
        }
    }

    /// <summary>
    /// Starting a drag from a field slot locks the tab and hides the slot's character. It shows the
    /// dragged character's details and renumbers the remaining field characters without it.
    /// </summary>
    void OnFieldCharaBeginDrag(object sender, object context)
    {
        NvCharaFormingSlot slot = sender as NvCharaFormingSlot;
        if (slot.HasChara)
        {
            LockTab(true);
            slot.Hide();

            if (mLastSelectedFormingSlot != null)
            {
                mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
                mLastSelectedFormingSlot = null;
            }
            ApplyDescription(slot.mChara);
            mButtonOffField.setVisible(false);

            ApplyOrder(slot);
        }
    }

    /// <summary>
    /// Locks the tab and shows the dragged character's details, with no check that the slot holds
    /// one.
    /// </summary>
    void OnInventoryCharaBeginDrag(object sender, object context)
    {
        LockTab(true);

        NvCharaSlot slot = sender as NvCharaSlot;
        if (mLastSelectedFormingSlot != null)
        {
            mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
            mLastSelectedFormingSlot = null;
        }

        ApplyDescription(slot.mChara);

        mButtonOffField.setVisible(false);
    }

    /// <summary>
    /// Hides the target slot, runs the normal drop logic, and then swaps the two slots' contents on
    /// screen.
    /// </summary>
    void OnCharaOnDropExchange(object sender, object context)
    {
        LockTab(false);

        NvCharaSlotBase slot = sender as NvCharaSlotBase;
        slot.Hide();

        OnCharaOnDrop(sender, context);

        slot.Exchange(context as NvCharaSlotBase);
    }

    /// <summary>
    /// sender is the slot dropped onto and context is the slot dragged from. A move onto a field
    /// slot requests the target position index+1, passing the current occupant, which may be null.
    /// A move from a field slot into the inventory requests position 0. Inventory-to-inventory
    /// drops send no request and only move the highlight. Without a source slot, the order and
    /// count are recalculated and there is no pending target.
    /// </summary>
    void OnCharaOnDrop(object sender, object context)
    {
        LockTab(false);

        if (context != null)
        {
            NvFormingProxy.FormingCharacter dragChara = (context as NvCharaSlotBase).mChara;

            // The source position is 0 for an inventory slot, or field index plus one, e.g. index
            // 4 gives position 5.
            int dragTo = context is NvCharaSlot ? 0 : (context as NvCharaFormingSlot).mIndex + 1;

            if (sender is NvCharaFormingSlot)
            {
                NvCharaFormingSlot target = sender as NvCharaFormingSlot;

                mFormingProxy.RequestChangePosition(dragChara, target.mChara, dragTo, target.mIndex + 1);
                // Locks until the change-position reply, which is handled in OnPlayerDataOk.
                Lock();
                LockTab(true);
            }
            else if (sender is NvCharaSlot)
            {
                if (context is NvCharaFormingSlot)
                {
                    mFormingProxy.RequestChangePosition(dragChara, (sender as NvCharaSlotBase).mChara, dragTo, 0);
                    Lock();
                    LockTab(true);
                }
                else if (context is NvCharaSlot)
                {
                    if (mLastSelectedFormingSlot != null)
                    {
                        mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
                    }
                    mLastSelectedFormingSlot = sender as NvCharaSlotBase;
                    mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", true);

                    mSoundController.PlaySe("se_put", false);
                }
            }

            this.mLastDroppedSlot = sender as NvCharaSlotBase;
        }
        else
        {
            ApplyOrder();
            mNinjaCountInField.spriteName = "Num" + FieldCharaCount.ToString();
            this.mLastDroppedSlot = null;
        }
    }

    /// <summary>
    /// Shows or hides the name, school, level and attribute panel together. The name is prefixed
    /// with a rank colour code, and the school and level value with a fixed colour tag.
    /// </summary>
    void ApplyDescription(NvFormingProxy.FormingCharacter chr)
    {
        if (chr != null)
        {
            mNinjaName.setVisible(true);
            mNinjaSchool.setVisible(true);
            mNinjaLevel.setVisible(true);
            mNinjaLevelValue.setVisible(true);

            NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string school_str = Utility.School2LocKey(chr.school);
            mNinjaName.text = Utility.Rank2ColorCode(chr.rank) + chr.name;
            mNinjaSchool.text = "[000000]" + lm.GetValue(school_str);
            mNinjaLevel.text = lm.GetValue("Level");
            mNinjaLevelValue.text = "[000000]" + chr.characterLv.ToString();

            mAttrPanel.setVisible(true);
            // Attributes are computed with the pets currently on the field.
            mAttrPanel.SetAttr(chr, mFormingProxy.PetsOnField);
        }
        else
        {
            mNinjaName.setVisible(false);
            mNinjaSchool.setVisible(false);
            mNinjaLevel.setVisible(false);
            mNinjaLevelValue.setVisible(false);
            mAttrPanel.setVisible(false);
        }
    }

    /// <summary>
    /// Tells the current tutorial to move to the animal tab, then forwards OnFormPet to the owner
    /// object; nothing happens while dragging or without an owner.
    /// </summary>
    private void OnFormPet()
    {
        if (m_Owner != null && !NvCursorManager.getInstance().IsDragging)
        {
            NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;

            if (tutorial != null)
            {
                tutorial.TutorialAnimalTab();
            }

            m_Owner.gameObject.SendMessage("OnFormPet");
        }
    }
}
