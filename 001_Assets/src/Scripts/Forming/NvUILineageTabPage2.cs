/*
 * Drives a Unity tab page where the player drops one receiving character into slot 0 and up to
 * three givers into slots 1 to 3, picking them from a paged twelve-slot inventory of characters or
 * pets. ApplyTab hooks the slot events once and then resets the UI on every open, and RealInit
 * asks the forming proxy for the character list, whose reply refills the inventory through
 * OnPlayerDataOk. The begin button starts a coroutine that checks the selection through message
 * boxes and then sends the request. A successful reply runs a chain of callbacks: givers slide
 * onto the receiver, fade, the receiver shakes, a success popup opens, and closing it flies the
 * receiver to the bag and reloads the inventory. Update recomputes the gold cost every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NvUILineageTabPage2 : NvUIFormTabBase, IPlayerDataListener 
{
	/// <summary>
	/// Chooses which list the inventory pages show: AllCharas and the chara_slot capacity when
	/// true, AllPets and pet_slot when false.
	/// </summary>
	private bool isNinjaTab = true; // if it's ninja tab.
    /// <summary>
    /// One page of inventory slots; every paging formula in this class assumes exactly 12 per page.
    /// </summary>
    public NvCharaSlot[] mCharasInventory = new NvCharaSlot[12];
    /// <summary>
    /// Index 0 is the receiver and indices 1 to 3 are the givers; the coroutine, Update and
    /// ApplyLineage all read them by these fixed indices.
    /// </summary>
    public NvCharaSlot[] mLineageCharas = new NvCharaSlot[4];

    /// <summary>
    /// Faders of the three giver slots, filled in ApplyTab from mLineageCharas[1..3], so index i
    /// belongs to lineage slot i + 1.
    /// </summary>
    public NvUIFader[] mPasserFader = new NvUIFader[3];
    /// <summary>
    /// Layout positions of the four lineage slots captured once, used to put slots back after the
    /// tweens move them.
    /// </summary>
    private Vector3[] mOriginPos = new Vector3[4];

    public UISprite mButtonNinjaSprite = null;
    public UISprite mButtonPetSprite = null;

    public NvUILineageDesc mMainDesc = null;
    public NvUILineageDesc mReceiverDesc = null; 
    public NvUIPetDesc mPetDescPanel = null;
    public NvUILineageSuccess mSuccessPopup = null;

    public UISprite mButtonBeginLineage = null;
    public NvUILabel mLblConsumeGold = null;

	public NvUILabel mPortraitPage = null;

    public NvUIButton mSuccessCloseBtn = null;

    /// <summary>
    /// The one slot whose highlight box is on; each handler turns the previous one off before
    /// setting a new one.
    /// </summary>
    private NvCharaSlot mLastSelectedSlot = null;
    private bool mInited = false;

    private NvPlayer mCurrentPlayer = null;
    private NvFormingProxy mFormingProxy = null;

    /// <summary>
    /// 1-based page index; inventory slot i shows list entry i + (page - 1) * 12.
    /// </summary>
    private int mCurrentPortraitPage = 1; // 1 - 10
    private int mMaxPortraitPage = 10; // it will be init 
    
    private NvTutorial mTutorial = null;

    /// <summary>
    /// Set false by ApplyLineage and true again by OnCloseSuccess, so the cost label keeps its
    /// value while the result animation plays.
    /// </summary>
    private bool m_IsCanUpdateGold = true;
    /// <summary>
    /// Faders still playing; RealFadeDone runs only when this list becomes empty.
    /// </summary>
    private List<NvUIFader> m_WaitForOverFade = new List<NvUIFader>();

    /// <summary>
    /// Giver slot objects still tweening toward the receiver; RealPasserTransitionDone runs only
    /// when this list becomes empty.
    /// </summary>
    private List<GameObject> m_WaittoTransform = new List<GameObject>();
    private ChargeSceneController mChargeSceneController = null;
    private NvSoundController mSoundController = null;

    /// <summary>
    /// Receiver from the successful reply, shown in the descriptions and the success popup.
    /// </summary>
    private NvFormingProxy.FormingCharacter mLineagedChr = null; 
    // 合成前的角色
    private NvFormingProxy.FormingCharacter mFromChr = null;
    
    // 当前用户选择到点击中之后需要走的步骤
    private int CurUserChooseToLineageStep = 0;
    /// <summary>
    /// Cost last written to the gold label by Update; the coroutine compares it with the player's
    /// money.
    /// </summary>
    private int m_ConsumeGold = 0;
   
    #region Public Functions

    public override void ApplyTab()
    {
        base.ApplyTab();

        // Hooks and lookups happen once; without this guard every reopen would add the same
        // delegates again and each event would fire its handler several times.
        if (!mInited)
        {
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
            mFormingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;

            for (int i = 0; i < 4; i++)
            {
                mOriginPos[i] = mLineageCharas[i].transform.localPosition;
            }
            for (int i = 0; i < mPasserFader.Length; ++i)
            {
                // The fader lives on the giver slot object itself, so when the fade ends it sends
                // OnFadeDone to this object through eventReceiver.
                mPasserFader[i] = mLineageCharas[i + 1].GetComponent<NvUIFader>();   // each giver's fader sits on its slot and reports here
                mPasserFader[i].eventReceiver = gameObject;
            }

            for (int i = 0; i < mLineageCharas.Length; ++i)
            {
                NvCharaSlot slot = mLineageCharas[i];
                slot.eventOnBeginDrag += OnSlotBeginDrag;
                slot.eventOnDrop += OnSlotOnDrop;
                slot.eventOnDropExchange += OnSlotOnDropExchange;
                slot.eventOnSelected += OnSlotSelect;
            }

			// The receiver slot rejects pets, so only characters can take the receiving role.
			mLineageCharas[0].SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType.Pet);

            foreach (NvCharaSlot slot in mCharasInventory)
            {
                slot.eventOnBeginDrag += OnSlotBeginDrag;
                slot.eventOnDrop += OnSlotOnDrop;
                slot.eventOnDropExchange += OnSlotOnDropExchange;
                slot.eventOnSelected += OnSlotSelect;
                slot.mIsSourceSlotAllowDisVisavleAfterExch = true;
            }

            // Removing before adding keeps at most one subscription of OnCloseSuccess.
            mSuccessCloseBtn.eventOnClick -= OnCloseSuccess;
            mSuccessCloseBtn.eventOnClick += OnCloseSuccess;

            mInited = true;
        }

        // Registered on every open and removed in CloseTab, so replies reach this page only while
        // it is open.
        mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
		mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_LINEAGE_CHARA, this);

        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
        }

        mMainDesc.setVisible(false);
        mPetDescPanel.setVisible(false);
        mReceiverDesc.setVisible(false);
        mSuccessPopup.setVisible(false);

        mCurrentPortraitPage = 1;

        // Reset to page 1 of the ninja list; the ninja and pet lists each take their page limit
        // from the cost settings.
        mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_ninja_page;
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

        isNinjaTab = true;
        NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, true);
        NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, false);

        // Inventory and lineage slots are emptied here; the inventory is refilled only when the
        // character list reply arrives.
        foreach (NvCharaSlot slot in mCharasInventory)
        {
            slot.Show(null);
            slot.SlotAvailable = true;
            slot.ShowHighlightenBox(false);
            slot.SetInit();
        }

        mLblConsumeGold.text = "0";

        foreach (NvCharaSlot slot1 in mLineageCharas)
        {
            slot1.Show(null); 
            slot1.SlotAvailable = true;
            slot1.ShowHighlightenBox(false); 
            slot1.SetInit();
        }

        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;

        mSoundController = (NvSoundController)Singlton.getInstance("NvSoundController");

        m_WaitForOverFade.Clear();
        m_WaittoTransform.Clear();

        // Kept last so the request goes out after all slots and listeners are ready.
        RealInit();

        if (mTutorial != null)
        {
            mTutorial.TutorialChkActive("LineageUI");
        }
    }

    void RealInit()
    {
        // Locks only when the request was actually sent; the Unlock comes from OnPlayerDataOk or
        // OnPlayerDataFailed.
        if (mFormingProxy.RequestCharaList())
        {
            Lock();
        }
        // Once a charge controller exists, extending storage calls OnUnlockSlot to move the
        // inventory to the new page.
        if (mChargeSceneController != null)
        {
            mChargeSceneController.m_ExtendCtrl.m_CustomCB = OnUnlockSlot;
        }
    }

    void OnUnlockSlot()
    {
        if (isNinjaTab)
        {
            // (n + 11) / 12 is n / 12 rounded up, the page holding the last unlocked slot; for
            // example chara_slot 30 gives 41 / 12 = 3.
            mCurrentPortraitPage = (mCurrentPlayer.chara_slot + 11) / 12;
        }
        else
        {
            mCurrentPortraitPage = (mCurrentPlayer.pet_slot + 11) / 12;
        }
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

        ApplyCharaInventory();
    }

    public override void CloseTab()
    {
        base.CloseTab();

        if (mFormingProxy != null)
        {
            // Matches the registration in ApplyTab; the null check covers a close before the first
            // open.
            mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
            mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_LINEAGE_CHARA, this);
        }
    }

    private void OnLittleNinjaTab(System.Object sender)
    {
        // Tab switches are ignored while a slot is being dragged, as are the arrow handlers below,
        // so the page under a dragged slot does not change.
        if (isNinjaTab == false && NvCursorManager.getInstance().IsDragging == false)
        {
            mSoundController.PlaySe("se_click");
            isNinjaTab = true;
            NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, true);
            NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, false);

            mCurrentPortraitPage = 1;
            // Each tab has its own page limit, so the counter is reset and rebuilt.
            mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_ninja_page;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

            ApplyCharaInventory();
        }
    }

    private void OnLittlePetTab(System.Object sender)
    {
        if (isNinjaTab == true && NvCursorManager.getInstance().IsDragging == false)
        {
            mSoundController.PlaySe("se_click");
            isNinjaTab = false;
            NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, false);
            NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, true);

            mCurrentPortraitPage = 1;
            mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_pet_page;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

            ApplyCharaInventory();
        }
    }
	

    private void OnLeftArrow(System.Object sender)
    { 
        if (mCurrentPortraitPage > 1 && NvCursorManager.getInstance().IsDragging == false)
        {
            mSoundController.PlaySe("se_click");
            mCurrentPortraitPage--; 
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString(); 
            ApplyCharaInventory();
        }
    }

    private void OnRightArrow(System.Object sender)
    {
        // The right arrow stops at mMaxPortraitPage, the configured page count, not at the last
        // page that holds entries.
        if (mCurrentPortraitPage < mMaxPortraitPage && NvCursorManager.getInstance().IsDragging == false)
        {
            mSoundController.PlaySe("se_click");
            mCurrentPortraitPage++;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
        }
    }

    private void OnLeftArrow1(System.Object sender)
    {
        if (mCurrentPortraitPage > 1 && NvCursorManager.getInstance().IsDragging == false)
        {
            mSoundController.PlaySe("se_click");
            // Jumps straight to the first page.
            mCurrentPortraitPage = 1;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
        }
    }

    private void OnRightArrow1(System.Object sender)
    {
        if (NvCursorManager.getInstance().IsDragging == false)
        {
            mSoundController.PlaySe("se_click");
            if (isNinjaTab)
            {
                // Jumps to the last page that holds an entry: 25 characters give 36 / 12 = 3, and
                // an empty list gives 0, which the next line raises to 1.
                mCurrentPortraitPage = (mFormingProxy.AllCharas.Length + 11) / 12;
            }
            else
            {
                mCurrentPortraitPage = (mFormingProxy.AllPets.Length + 11) / 12;
            }
            mCurrentPortraitPage = mCurrentPortraitPage < 1 ? 1 : mCurrentPortraitPage;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
        }
    }

	#endregion Public Functions

    #region Button Action

    private void OnCloseSuccess(System.Object sender, System.Object context)
    {
        // Turns the cost display back on after the result, then starts the flight of the receiver
        // to the bag.
        m_IsCanUpdateGold = true;

        if (mSuccessPopup != null)
        {
            mSuccessPopup.OnClose();
        }
        LinOkPlayAnim();    
    }

    private void HandleMButtonBeginLineageeventOnClick()
    {
        NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
        if (tutorial != null)
        {
            tutorial.TutorialInherit();
        }
        // Runs as a coroutine because each check waits for the player to answer a message box.
        StartCoroutine(WaitForUserChooseToLineage());
    }

    /// <summary>
    /// The step counter is the channel between this coroutine and the message box callbacks: it
    /// stays 0 while a box is open, CanNotContinue or a cancel sets it to -1, and an OK raises it
    /// by one. Each wait loop polls every 0.1 s until the value differs from laststep, and every
    /// later stage runs only while the value is 0 or more, so one refusal ends the flow.
    /// </summary>
    private IEnumerator WaitForUserChooseToLineage()
    {
        CurUserChooseToLineageStep = 0; 
        int laststep = CurUserChooseToLineageStep;
        string msg = string.Empty;
        if (NvCursorManager.getInstance().IsDragging == false)
        {

            string title = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("Lineage");
            NvFormingProxy.FormingCharacter FromChr1 = mLineageCharas[1].mChara;
            NvFormingProxy.FormingCharacter FromChr2 = mLineageCharas[2].mChara;
            NvFormingProxy.FormingCharacter FromChr3 = mLineageCharas[3].mChara;
            // The receiver is looked up through the proxy, while givers are taken straight from
            // their slots.
            NvFormingProxy.FormingCharacter ToChr = mFormingProxy.FindCharAndPet(mLineageCharas[0].mChara);

            // Blocking cases, checked in order: no receiver or no giver, a giver that is the main
            // character, and a giver still carrying equipment or crafts; only the first that
            // applies sets msg.
            if (mLineageCharas[0].HasChara == false ||
                (!mLineageCharas[1].HasChara && !mLineageCharas[2].HasChara && !mLineageCharas[3].HasChara))
            {
                msg = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("CantLineageSinceEmptyChara");
            }
            else if ((FromChr1 != null && FromChr1.IsMainChara == true) ||
                     (FromChr2 != null && FromChr2.IsMainChara == true) ||
                     (FromChr3 != null && FromChr3.IsMainChara == true))
            {
                msg = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("CantLineageSinceYourGiverIsMainChara");
            }
            else if ((FromChr1 != null && FromChr1.hasEquipmentsOrCrafts) ||
                     (FromChr2 != null && FromChr2.hasEquipmentsOrCrafts) ||
                     (FromChr3 != null && FromChr3.hasEquipmentsOrCrafts))
            {
                msg = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("CantDismissDueToEquipmentsOrCrafts");
                string replaceName = string.Empty;
                if (FromChr1 != null && FromChr1.hasEquipmentsOrCrafts)
                    replaceName += FromChr1.name + " ";
                if (FromChr2 != null && FromChr2.hasEquipmentsOrCrafts)
                    replaceName += FromChr2.name + " ";
                if (FromChr3 != null && FromChr3.hasEquipmentsOrCrafts)
                    replaceName += FromChr3.name + " ";
                // Every giver carrying items is listed, each name followed by a space, in place of
                // %1.
                msg = msg.Replace("%1", replaceName);
            }

            // Checked after the chain above, so not enough gold replaces any message already
            // chosen.
            if (mCurrentPlayer.money < m_ConsumeGold)
            {
                msg = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("NotEnoughFeeForLineage");
            }

            // A blocking message offers only OK, and its callback always sets the step to -1, so
            // the checks below are skipped.
            if (msg != string.Empty)
            {
                laststep = CurUserChooseToLineageStep;
                ((NvCommonUIManager)Singlton.getInstance("NvCommonUIManager")).showMessageBox(msg, 
                    title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
                    CanNotContinue, true, true);
                while (CurUserChooseToLineageStep == laststep)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // Without a blocking message laststep and the step are both still 0, so this wait ends
            // on the first answer: OK makes it 1, cancel makes it -1.
            if (CurUserChooseToLineageStep >= 0)
            {
                // A receiver whose pts already reach max_pts asks for confirmation instead of
                // stopping.
                if (ToChr.pts >= ToChr.max_pts)
                {
                    msg = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("LineagePtsIsFull");
                    ((NvCommonUIManager)Singlton.getInstance("NvCommonUIManager")).showMessageBox(msg, 
                        title, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, 
                        ChooseCanContinue, true, true);
                    while (CurUserChooseToLineageStep == laststep)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            if (CurUserChooseToLineageStep >= 0)
            {
                if ((FromChr1 != null && mFormingProxy.IsInForming(FromChr1)) ||
                    (FromChr2 != null && mFormingProxy.IsInForming(FromChr2)) ||
                    (FromChr3 != null && mFormingProxy.IsInForming(FromChr3)))
                {
                    // laststep follows the counter before each new box so the loop waits for a
                    // fresh answer; after one OK it is 1 and the loop waits for 2 or -1.
                    laststep = CurUserChooseToLineageStep;
                    msg = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("LineageWhenOnForming");
                    ((NvCommonUIManager)Singlton.getInstance("NvCommonUIManager")).showMessageBox(msg, 
                        title, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, 
                        ChooseCanContinue, true, true);
                    while (CurUserChooseToLineageStep == laststep)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            if (CurUserChooseToLineageStep >= 0)
            {
                // A giver of rank 2 or higher asks for confirmation; the listed names include
                // every giver, not only the high ranked ones.
                if ((FromChr1 != null && FromChr1.rank >= 2) ||
                    (FromChr2 != null && FromChr2.rank >= 2) ||
                    (FromChr3 != null &&  FromChr3.rank >= 2))
                {
                    string desc = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("LineageHints");
                    string names = string.Empty;
                    SetShowPlayerNames(FromChr1, ref names);
                    SetShowPlayerNames(FromChr2, ref names);
                    SetShowPlayerNames(FromChr3, ref names);
                    desc = desc.Replace("%1", names);
                    laststep = CurUserChooseToLineageStep;
                    ((NvCommonUIManager)Singlton.getInstance("NvCommonUIManager")).showMessageBox(desc,
                        string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel,
                        ChooseCanContinue, true, true);
                    while (CurUserChooseToLineageStep == laststep)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }

            if (CurUserChooseToLineageStep >= 0)
            {
                // The receiver is cloned before the request so the success popup can show it next
                // to the receiver returned in the reply.
                mFromChr = ToChr.Clone();
                mFormingProxy.RequestLineage(FromChr1, FromChr2, FromChr3, ToChr);
                // Both locks stay until OnPlayerDataOk or OnPlayerDataFailed handles the reply.
                Lock();
                LockTab(true);
            }
        }
    }
    
    /// <summary>
    /// Message box callback: result 1 moves the coroutine to the next stage, any other result stops
    /// it.
    /// </summary>
    private void ChooseCanContinue(int result, object userContext)
    {
        if(result == 1)
            CurUserChooseToLineageStep++;
        else
            CurUserChooseToLineageStep = -1;
    }

    /// <summary>
    /// Used for boxes with only OK, so any answer stops the coroutine.
    /// </summary>
    private void CanNotContinue(int result, object userContext)
    {
        CurUserChooseToLineageStep = -1;
    }

    /// <summary>
    /// Appends each non-null giver to names in NGUI-style color tags. Rank 1 is green, 2 blue, 3
    /// purple, 4 orange, and any other rank has no color code; a rank 2 giver named Ken adds
    /// "[[0000ff]Ken[000000]] ".
    /// </summary>
    private void SetShowPlayerNames(NvFormingProxy.FormingCharacter FromChr, ref string names)
    {
        string color = string.Empty;
        if (FromChr != null)
        {
            if(FromChr.rank == 1) color = "[32CD32]";
            if (FromChr.rank == 2) color = "[0000ff]";
            else if (FromChr.rank == 3) color = "[800080]";
            else if (FromChr.rank == 4) color = "[ffa500]";
            names += "[" + color + FromChr.name + "[000000]] ";
        }
    }
    
	#endregion Button Action

    #region UI Logic 

    /// <summary>
    /// Waits frame by frame until the player manager has a charge controller, then opens the extend
    /// dialog for the current tab's slot type.
    /// </summary>
    private IEnumerator UnlockSlot()
    {
        while(mChargeSceneController == null)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
        }

        // The callback is set before the dialog opens so a completed extension reaches
        // OnUnlockSlot.
        mChargeSceneController.m_ExtendCtrl.m_CustomCB = OnUnlockSlot;

        if (isNinjaTab)
        {
            mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
        }
        else
        {
            mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_PET);
        }   
    }

    private void OnSlotSelect(object sender, object context)
    {
        NvCharaSlot slot = (NvCharaSlot)sender;
        // An empty slot that is not available is past the unlocked capacity; tapping it offers to
        // extend storage instead of selecting it.
        if (!slot.SlotAvailable && !slot.HasChara)
        {
            if (mChargeSceneController == null)
            {
                mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
                // The controller may still be null here, so the coroutine waits for it.
                StartCoroutine("UnlockSlot"); 
            }
            else
            {
                if (isNinjaTab)
                {
                    mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
                }
                else
                {
                    mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_PET);
                }
            }
        }
        else
        {
            if (mLastSelectedSlot != null)
            {
                mLastSelectedSlot.ShowHighlightenBox(false);
                mLastSelectedSlot = null;
            }

            // Selecting an empty unlocked slot only clears the last selection.
            if (slot.HasChara)
            {
                mLastSelectedSlot = slot;
                slot.ShowHighlightenBox(true);
                mSoundController.PlaySe("se_choose");
                // The receiver shows both panels: the receiver panel with false and the main panel
                // with true.
                if (slot == mLineageCharas[0])
                {
                    mReceiverDesc.setVisible(true);
                    mMainDesc.setVisible(true);
                    mReceiverDesc.SetDesc(slot.mChara, false);
                    mMainDesc.SetDesc(slot.mChara, true);
                    mPetDescPanel.setVisible(false); 
                }
                else if(slot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
                {
                    mMainDesc.setVisible(true);
                    mMainDesc.SetDesc(slot.mChara, true);
                    mPetDescPanel.setVisible(false); 
                }
                else if (slot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
                {
                    mPetDescPanel.setVisible(true);
                    mPetDescPanel.SetDesc(slot.mChara, true);
                    mMainDesc.setVisible(false); 
                }
            }
        }
    }

    private void OnSlotBeginDrag(object sender, object context)
    {
        // The tab stays locked during the drag; OnSlotOnDrop and OnSlotOnDropExchange unlock it.
        LockTab(true);
        NvCharaSlot slot = (NvCharaSlot)sender;

        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
        }

        // The receiver panel would describe a slot that is being emptied, so it is hidden when the
        // drag starts from slot 0.
        if (slot == mLineageCharas[0])
        {
            mReceiverDesc.setVisible(false);
        }

        if (slot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
        {
            mMainDesc.setVisible(true);
            mMainDesc.SetDesc(slot.mChara, true);
            mPetDescPanel.setVisible(false); 
        }
        else if (slot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
        {
            mPetDescPanel.setVisible(true);
            mPetDescPanel.SetDesc(slot.mChara, true);
            mMainDesc.setVisible(false); 
        }
    }

    private void OnSlotOnDrop(object sender, object context)
    {
        NvCharaSlot slot = (NvCharaSlot)sender;

        NvFormingProxy.FormingCharacter chara = null;

        // The character comes from the context slot when one is given, otherwise from the slot
        // that raised the event.
        if (context != null)
        {
            NvCharaSlot minedroppercontextslot = (NvCharaSlot)context;
            chara = minedroppercontextslot.mChara;
        }
        else
        {
            NvCharaSlot minerdroppersender = (NvCharaSlot)sender;
            chara = minerdroppersender.mChara;
        }

        LockTab(false);

        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
        }

        mLastSelectedSlot = (NvCharaSlot)sender;
        mLastSelectedSlot.ShowHighlightenBox(true);
        mSoundController.PlaySe("se_put");
        // Dropping onto the receiver slot fills both panels and reports the tutorial step
        // LineageUI1.
        if ((NvCharaSlot)sender == mLineageCharas[0])
        { 
            mReceiverDesc.setVisible(true);
            mMainDesc.setVisible(true);
            mPetDescPanel.setVisible(false); 
            mReceiverDesc.SetDesc(chara, false);
            mMainDesc.SetDesc(chara, true);

            if (mTutorial != null)
            {
                mTutorial.TutorialChkInside("LineageUI1");
            }
        }
        else if ((NvCharaSlot)sender == mLineageCharas[1])
        {
            if (chara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
            {
                mMainDesc.setVisible(true);
                mMainDesc.SetDesc(chara, true);
                mPetDescPanel.setVisible(false); 
            }
            else if (chara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
            {
                mPetDescPanel.setVisible(true);
                mPetDescPanel.SetDesc(chara, true);
                mMainDesc.setVisible(false); 
            }
        }
        else
        {
            if (chara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
            {
                mMainDesc.setVisible(true);
                mMainDesc.SetDesc(chara, true);
                mPetDescPanel.setVisible(false); 
            }
            else if (chara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
            {
                mPetDescPanel.setVisible(true);
                mPetDescPanel.SetDesc(chara, true);
                mMainDesc.setVisible(false); 
            }
        }

        // A drop on any giver slot reports the tutorial step LineageUI2.
        if ((NvCharaSlot)sender == mLineageCharas[1] ||
            (NvCharaSlot)sender == mLineageCharas[2] ||
            (NvCharaSlot)sender == mLineageCharas[3])
        {
            if (mTutorial != null)
            {
                mTutorial.TutorialChkInside("LineageUI2");
            }
        }
    }

    /// <summary>
    /// sender is the target slot and context the slot the drag began on; after Exchange the target
    /// is described as the new selection.
    /// </summary>
    private void OnSlotOnDropExchange(object sender, object context)
    {
        LockTab(false);

        NvCharaSlot firstslot = (NvCharaSlot)context;
        NvCharaSlot secondslot = (NvCharaSlot)sender;

        secondslot.Exchange(firstslot);

        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
        }

        mLastSelectedSlot = secondslot;
        secondslot.ShowHighlightenBox(true);
        mSoundController.PlaySe("se_choose");
        if (secondslot == mLineageCharas[0])
        {
            mReceiverDesc.setVisible(true);
            mMainDesc.setVisible(true);
            mPetDescPanel.setVisible(false); 
            mReceiverDesc.SetDesc(secondslot.mChara, false);
            mMainDesc.SetDesc(secondslot.mChara, true);
        }
        else if (secondslot == mLineageCharas[1])
        {
            if (secondslot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
            {
                mMainDesc.setVisible(true);
                mMainDesc.SetDesc(secondslot.mChara, true);
                mPetDescPanel.setVisible(false); 
            }
            else
            {
                mPetDescPanel.setVisible(true);
                mPetDescPanel.SetDesc(secondslot.mChara, true);
                mMainDesc.setVisible(false); 
            }

            // When the other slot of the swap is the receiver, its panel is refreshed with
            // whatever Exchange left there.
            if (firstslot == mLineageCharas[0])
            {
                mReceiverDesc.setVisible(true);
                mReceiverDesc.SetDesc(firstslot.mChara, false);
            }
        }
        else
        {
            if (firstslot == mLineageCharas[0])
            {
                mReceiverDesc.setVisible(true);
                mReceiverDesc.SetDesc(firstslot.mChara, false);
            }
            
            if (secondslot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
            {
                mMainDesc.setVisible(true);
                mMainDesc.SetDesc(secondslot.mChara, true);
                mPetDescPanel.setVisible(false); 
            }
            else if(secondslot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
            {
                mPetDescPanel.setVisible(true);
                mPetDescPanel.SetDesc(secondslot.mChara, true);
                mMainDesc.setVisible(false); 
            }
        }
    }

    #endregion UI Logic

	#region Inner logic

	/// <summary>
	/// Fills one inventory slot; when the shown character matches the one to highlight (same
	/// characterId and reg_date), it becomes the selection and its panel opens.
	/// </summary>
	private void ApplyFormingCharacterOffField(NvFormingProxy.FormingCharacter chara, NvCharaSlot slot, NvFormingProxy.FormingCharacter shouldhightlightchara = null)
	{
		if (chara != null)
		{
			slot.Show(chara);
			slot.SlotAvailable = true;

            if(shouldhightlightchara != null && chara.characterId == shouldhightlightchara.characterId && chara.reg_date == shouldhightlightchara.reg_date)
            {
                mLastSelectedSlot = slot;
                mLastSelectedSlot.ShowHighlightenBox(true);

                if (mLastSelectedSlot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
                {
                    mMainDesc.setVisible(true);
                    mMainDesc.SetDesc(mLastSelectedSlot.mChara, true);
                    mPetDescPanel.setVisible(false); 
                }
                else if (mLastSelectedSlot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
                {
                    mPetDescPanel.setVisible(true);
                    mPetDescPanel.SetDesc(mLastSelectedSlot.mChara, true);
                    mMainDesc.setVisible(false); 
                }
            }
		}
	}

    /// <summary>
    /// Redraws the current inventory page. Given a character, it first switches to that character's
    /// tab and page so the highlight lands on screen.
    /// </summary>
    private void ApplyCharaInventory(NvFormingProxy.FormingCharacter shouldhightlightchara = null)
    {
        // The old selection and its panels are dropped, since the slots are about to be refilled.
        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
            mMainDesc.setVisible(false);
            mPetDescPanel.setVisible(false); 
        }

        NvFormingProxy.FormingCharacter[] TargetCharacters = null;
        int storage_page_slot = 0;
        if (shouldhightlightchara != null)
        {
            if (shouldhightlightchara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
            {
                isNinjaTab = true;
                NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, true);
                NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, false);
            }
            else if (shouldhightlightchara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
            {
                isNinjaTab = false;
                NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, false);
                NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, true);
            }
        }

        if (isNinjaTab)
        {
            TargetCharacters = mFormingProxy.AllCharas;
            storage_page_slot = mCurrentPlayer.chara_slot;
        }
        else
        {
            TargetCharacters = mFormingProxy.AllPets;
            storage_page_slot = mCurrentPlayer.pet_slot;
        }

        if (shouldhightlightchara != null)
        {
            mCurrentPortraitPage = GetCharaCurPage(shouldhightlightchara);
        }


        // Slot i shows list entry i + (page - 1) * 12; on page 2 slot 3 shows entry 15.
        int CurrentPortraitPage = mCurrentPortraitPage;
      
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

        for (int i = 0; i < mCharasInventory.Length; ++i)
        {
            if (i + (CurrentPortraitPage - 1) * 12 < TargetCharacters.Length)
            {
                ApplyFormingCharacterOffField(TargetCharacters[i + (CurrentPortraitPage - 1) * 12],
                    mCharasInventory[i], shouldhightlightchara);
                // A character already sitting in a lineage slot is blanked here so it is not shown
                // in both places.
                foreach (NvCharaSlot item in mLineageCharas)
                {
                    if (item.HasChara && 
                        TargetCharacters[i + (CurrentPortraitPage - 1) * 12].characterId == item.mChara.characterId &&
                        TargetCharacters[i + (CurrentPortraitPage - 1) * 12].reg_date == item.mChara.reg_date)
                    {
                        mCharasInventory[i].Show(null);
                        mCharasInventory[i].SlotAvailable = true;
                    }
                }
            }
            else
            {
                mCharasInventory[i].Show(null);
                // Past the list end, a slot counts as available only below the unlocked capacity;
                // with chara_slot 20, page 2 slots 0 to 7 are open and 8 to 11 are locked.
                if (i + (CurrentPortraitPage - 1) * 12 < storage_page_slot)
                {
                    mCharasInventory[i].SlotAvailable = true;
                }
                else
                {
                    mCharasInventory[i].SlotAvailable = false;
                }
            }

            // The SetCanNotSaveCharaType call makes slots reject pets on the ninja tab and
            // characters on the pet tab.
            if(isNinjaTab)
            {
                mCharasInventory[i].mCanNotSaveCharaType = (int)NvFormingProxy.FormingCharacterType.Chara;
                mCharasInventory[i].SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType.Pet);
            }
            else
            {
                mCharasInventory[i].mCanNotSaveCharaType = (int)NvFormingProxy.FormingCharacterType.Chara;
                mCharasInventory[i].SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType.Chara);
            }
        }
    }
    
    /// <summary>
    /// Returns the 1-based page that holds the character in the current tab's list, matching on
    /// characterId and reg_date; list index 13 gives 13 / 12 + 1 = 2. The last match wins, and no
    /// match gives page 1.
    /// </summary>
    private int GetCharaCurPage(NvFormingProxy.FormingCharacter shouldhightlightchara)
    {
        NvFormingProxy.FormingCharacter[] TargetCharacters = null;
        if (isNinjaTab)
        {
            TargetCharacters = mFormingProxy.AllCharas;
        }
        else
        {
            TargetCharacters = mFormingProxy.AllPets;
        }
        int charaIndex = 0;
        if (shouldhightlightchara != null)
        {
            for (int index = 0; index < TargetCharacters.Length; ++index)
            {
                if (TargetCharacters[index] != null && TargetCharacters[index].characterId == shouldhightlightchara.characterId
                    && TargetCharacters[index].reg_date == shouldhightlightchara.reg_date)
                {
                    charaIndex = index;
                }
            }
        }
        int CurrentPortraitPage = charaIndex / 12 + 1;

        return CurrentPortraitPage;
    }

	#endregion Inner logic

	#region Transitions

	/// <summary>
	/// Called by each giver fader when it ends; the shake starts once the last fader it waits for
	/// has reported.
	/// </summary>
	private void OnFadeDone(NvUIFader fader)
	{
		if (fader != null && m_WaitForOverFade.Contains(fader))
		{
			m_WaitForOverFade.Remove(fader);
		}

		if (m_WaitForOverFade.Count <= 0)
		{
			RealFadeDone();
		}
	}

	/// <summary>
	/// Clears the givers and moves them back to their layout positions, then shakes the receiver
	/// with a random offset of 0.02 to 0.05 whose direction comes from a random angle passed to Cos
	/// and Sin.
	/// </summary>
	private void RealFadeDone()
	{
		m_WaitForOverFade.Clear();

		for (int i = 0; i < mPasserFader.Length; ++i)
		{
			mPasserFader[i].Reset();
		}

		for (int i = 1; i < 4; ++i)
		{
			mLineageCharas[i].Show(null);
			mLineageCharas[i].transform.localPosition = mOriginPos[i];
		}

		float angle = UnityEngine.Random.Range(0.0f, 360.0f);
        float amount = UnityEngine.Random.Range(0.02f, 0.05f);
        Vector3 ampowArr = new Vector3(amount * Mathf.Cos(angle), amount * Mathf.Sin(angle), 0);
        Hashtable ht = iTween.Hash("oncompletetarget", this.gameObject,
                                   "oncomplete", "OnShakeDone", "amount", ampowArr, "time", 0.2f);
        
        // iTween calls OnShakeDone on this object when the 0.2 s shake ends.
        iTween.ShakePosition(mLineageCharas[0].gameObject, ht);
        
        // The rank icon stays hidden during the shake and is shown again in OnShakeDone.
        mLineageCharas[0].ImgRank.setVisible(false);
	}

	/// <summary>
	/// Last step of the result animation: selects the receiver, shows the reply's receiver in both
	/// panels, releases the locks and plays the popup with the clone taken before the request and
	/// the result.
	/// </summary>
	private void OnShakeDone()
	{
		if (mLastSelectedSlot != null)
		{
			mLastSelectedSlot.ShowHighlightenBox(false);
		}

		mLastSelectedSlot = mLineageCharas[0];
		mLastSelectedSlot.ShowHighlightenBox(true);
        mLastSelectedSlot.ImgRank.setVisible(true);

		mMainDesc.setVisible(true);
        mPetDescPanel.setVisible(false); 
		mMainDesc.SetDesc(mLineagedChr, true);

		mReceiverDesc.setVisible(true);
		mReceiverDesc.SetDesc(mLineagedChr, false);

        Unlock();
        LockTab(false);

        mSuccessPopup.setVisible(true);

        mSuccessPopup.Play(mFromChr, mLineagedChr);
    }

    /// <summary>
    /// Called as each giver tween ends; givers are found by game object, and the fade stage starts
    /// after the last one arrives.
    /// </summary>
    private void OnPasserTransitionDone(UITweener tw)
    {
        tw.enabled = false;

        if (tw != null)
        {
            int FindIndex = -1;

            for (int i = 0; i < m_WaittoTransform.Count; i++)
            {
                if (tw.gameObject == m_WaittoTransform[i])
                {
                    FindIndex = i;
                    break;
                }
            }

            if (FindIndex >= 0)
            {
                m_WaittoTransform.RemoveAt(FindIndex);
            }

            if (m_WaittoTransform.Count <= 0)
            {
                RealPasserTransitionDone();
            }
        }
    }

    /// <summary>
    /// Plays the fader of every giver slot that still holds a character and waits for all of them;
    /// faders of empty slots get no finish callback.
    /// </summary>
    private void RealPasserTransitionDone()
    {
        for(int i = 0; i < mPasserFader.Length; ++i)
        {
            NvCharaSlotBase CurSlot = mPasserFader[i].gameObject.GetComponent<NvCharaSlotBase>();

            if (CurSlot != null && CurSlot.HasChara)
            {
                mPasserFader[i].callWhenFinished = "OnFadeDone";
                mPasserFader[i].Play();
                m_WaitForOverFade.Add(mPasserFader[i]);
            }
            else
            {
                mPasserFader[i].callWhenFinished = string.Empty;
            }
        }
    }
    #endregion Transitions

    /// <summary>
    /// Starts the result animation once the server accepts the request; the givers and receiver
    /// arrive in the reply's userObj.
    /// </summary>
    private void ApplyLineage(NvFormingProxy.FormingCharacter FromChr1, NvFormingProxy.FormingCharacter FromChr2, NvFormingProxy.FormingCharacter FromChr3,
        NvFormingProxy.FormingCharacter ToChr)
    {
        // Stops Update from recomputing the cost while the animation empties the slots.
        m_IsCanUpdateGold = false;
        
        if(FromChr1 != null)       
           Utility.DebugLogWarning("ApplyLineage ===>>> FromChr1: " + FromChr1.characterId + "  name: " + FromChr1.name);
        if (FromChr2 != null)   
            Utility.DebugLogWarning("ApplyLineage ===>>> FromChr2: " + FromChr2.characterId + "  name: " + FromChr2.name);
        if (FromChr3 != null)   
            Utility.DebugLogWarning("ApplyLineage ===>>> FromChr3: " + FromChr3.characterId + "  name: " + FromChr3.name);

        ((NvSoundController)Singlton.getInstance("NvSoundController")).PlaySeAndFadeBgm("se_inherit");

        mLineagedChr = ToChr;
        // Only a selection on giver slot 1 is cleared here.
        if (mLastSelectedSlot != null && mLastSelectedSlot == mLineageCharas[1])
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
            mMainDesc.setVisible(false);
            mPetDescPanel.setVisible(false); 
        }

        // The receiver slot shows the character from the reply, so the result animation uses the
        // server's data.
        mLineageCharas[0].Show(ToChr);
        for (int i = 1; i < 4; ++i)
        {
            if (mLineageCharas[i] != null && mLineageCharas[i].HasChara)
            {
                // Each filled giver slides onto the receiver in 0.2 s, and OnPasserTransitionDone
                // counts it off when it arrives.
                TweenPosition TargetPosPl = TweenPosition.Begin(mLineageCharas[i].gameObject,
                    0.2f,
                    mLineageCharas[0].transform.localPosition);
                TargetPosPl.style = UITweener.Style.Once;
                TargetPosPl.eventReceiver = this.gameObject;
                TargetPosPl.callWhenFinished = "OnPasserTransitionDone";
                mLineageCharas[i].ImgRank.setVisible(false);
                mLineageCharas[i].ShowHighlightenBox(false);

                m_WaittoTransform.Add(mLineageCharas[i].gameObject);
            }
        }

        // OnPlayerDataOk already unlocked, so the locks are taken again until OnShakeDone.
        Lock();
        LockTab(true);
    }

    #region IPlayerDataListener

    /// <summary>
    /// Both listened messages arrive here; the locks are released first, and a lineage success
    /// takes them again inside ApplyLineage.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
		bool unlock = true;
		MsgBase msgBase = msgObj as MsgBase;
		LockTab(false);
		Unlock();

        if (msgBase.isSuccess)
        {
            switch ((NetworkUtils.ENetworkCmd)msgId)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
                    {
                        ApplyCharaInventory();
                    }
                    break;
                case NetworkUtils.ENetworkCmd.eNC_MSG_LINEAGE_CHARA:
                    {
                        // userObj is read as an array whose first three entries are the givers and
                        // whose fourth is the receiver, in ApplyLineage's parameter order.
                        object[] param = (object[])userObj;
                        ApplyLineage(param[0] as NvFormingProxy.FormingCharacter,
                            param[1] as NvFormingProxy.FormingCharacter,
                            param[2] as NvFormingProxy.FormingCharacter,
                            param[3] as NvFormingProxy.FormingCharacter);
                        unlock = false;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// A failed request only releases the locks; the slots stay as they were.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
		LockTab(false);
		Unlock();
    }
    #endregion IPlayerDataListener

   
    /// <summary>
    /// Recomputes the gold cost each frame while a receiver and at least one giver are set, and
    /// colors the label red when the player's money is below it.
    /// </summary>
    public void Update()
    {
        if (m_IsCanUpdateGold && mLineageCharas[0].HasChara && 
            (mLineageCharas[1].HasChara || 
             mLineageCharas[2].HasChara || 
             mLineageCharas[3].HasChara ))
        {
            NvFormingProxy.FormingCharacter mainchara = mLineageCharas[0].mChara;
            float num= 0.0f;
            // Each giver adds its pts when it is a character and its exp otherwise.
            if (mLineageCharas[1].HasChara)
                num += (mLineageCharas[1].mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara) ? mLineageCharas[1].mChara.pts :
                    mLineageCharas[1].mChara.exp;
            if (mLineageCharas[2].HasChara)
                num += (mLineageCharas[2].mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara) ? mLineageCharas[2].mChara.pts :
                    mLineageCharas[2].mChara.exp;
            if (mLineageCharas[3].HasChara)
                num += (mLineageCharas[3].mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara) ? mLineageCharas[3].mChara.pts :
                    mLineageCharas[3].mChara.exp;

            // Cost is givers' sum times receiver pts to the power gold_training, divided by 47.5;
            // givers of 10 and 20 pts and a receiver of 4 pts with gold_training 1 give 30 * 4 /
            // 47.5 = 2.53, floored to 2.
            float result = num * Mathf.Pow((float)mainchara.pts, (float)mCurrentPlayer.CostSettings.gold_training) / 47.5f;
            
            int updateMony = Mathf.FloorToInt(result);
            // The label text is rewritten only when the floored value changes.
            if (updateMony != m_ConsumeGold)
            {
                m_ConsumeGold = updateMony;
                mLblConsumeGold.text = updateMony.ToString();
            }
        }
        else
        {
            // With no valid pair the cost drops to 0.
            if (m_ConsumeGold != 0)
            {
                m_ConsumeGold = 0; 
                mLblConsumeGold.text = "0";
            }
        }

        if (mCurrentPlayer.money < m_ConsumeGold)
        {
            mLblConsumeGold.fontColor = Color.red;
        }
        else
        {
            mLblConsumeGold.fontColor = Color.white;
        }
    }
    #region Success Popup

    /// <summary>
    /// Forwards the popup's retrain action to the owning tab page by SendMessage, unless a drag is
    /// in progress.
    /// </summary>
    private void OnNinjaRetrain()
    {
        if (m_Owner != null && NvCursorManager.getInstance().IsDragging == false)
        {
            ((NvFormTabPage)(m_Owner)).gameObject.SendMessage("OnNinjaRetrain");
        }
    }

    /// <summary>
    /// Same forwarding as OnNinjaRetrain, for the evolution action.
    /// </summary>
    private void OnNinjaEvolution()
    {
        if (m_Owner != null && NvCursorManager.getInstance().IsDragging == false)
        {
           ((NvFormTabPage)(m_Owner)).gameObject.SendMessage("OnNinjaEvolution");
        }
    }

    #endregion Success Popup
    #region Lineage Animatios
    
    /// <summary>
    /// Flies the receiver to mLinOkMoveToBagPos in 0.3 s, then OnLinOkAnimEnd runs; the tab stays
    /// locked until PlaySuccessEfx.
    /// </summary>
    private void LinOkPlayAnim()
    {
        Vector3 mineBeginPos = mLineageCharas[0].gameObject.transform.localPosition;

        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
        }
        mReceiverDesc.setVisible(false);
        // The slot is pulled 20 units along z before the tween, so it starts off the layout depth.
        mineBeginPos.z -= 20.0f;
        mLineageCharas[0].gameObject.transform.localPosition = mineBeginPos;
        TweenPosition TargetPosPl = TweenPosition.Begin(mLineageCharas[0].gameObject,
           0.3f,
           mLinOkMoveToBagPos.localPosition);
        
        TargetPosPl.style = UITweener.Style.Once;
        TargetPosPl.eventReceiver = this.gameObject;
        TargetPosPl.callWhenFinished = "OnLinOkAnimEnd";
        mLineageCharas[0].ImgRank.setVisible(false);

        Lock();
        LockTab(true);
    }

    public UnityEngine.Transform mLinOkMoveToBagPos = null;

    private void OnLinOkAnimEnd()
    {
        PlaySuccessEfx();
        
        // The receiver is read before the slots are cleared, so the inventory can still jump to it
        // and highlight it.
        NvFormingProxy.FormingCharacter minerTemp = mLineageCharas[0].mChara;
        for (int i = 0; i < 4; ++i)
        {
            mLineageCharas[i].Show(null);
            // All four slots return to their stored layout positions after the tweens.
            mLineageCharas[i].transform.localPosition = mOriginPos[i];
        }
        ApplyCharaInventory(minerTemp);
    }
    #region Success Efx

    /// <summary>
    /// Plays the flight sound, adds the success scene and releases the locks taken by
    /// LinOkPlayAnim.
    /// </summary>
    private void PlaySuccessEfx()
    {
        ((NvSoundController)Singlton.getInstance("NvSoundController")).PlaySe("se_fly");
        ((SceneManager)Singlton.getInstance("SceneManager")).AddScene("FormSuccessScene", null);
        Unlock();
        LockTab(false);
    }

    #endregion Success Efx

    #endregion Lineage Animatios
}
