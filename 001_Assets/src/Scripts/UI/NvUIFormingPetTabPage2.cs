/*
 * A forming tab for pets, where pets are moved between field slots and a paged inventory of 12
 * off-field slots. ApplyTab registers this page for chara-list and pet-position replies, wires
 * slot events once, clears every slot, and requests the list. OnPlayerDataOk then redraws
 * everything or finishes a move. Drops and the off-form button call RequestPetChangePosition and
 * lock the page until the reply arrives. mLastDroppedSlot and mOffField carry the target slot and
 * the off-field case from the request to that reply, and mLastSelectedFormingSlot tracks the
 * highlighted slot that decides which buttons show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Policy;
using UnityEngine;

public class NvUIFormingPetTabPage2 : NvUIFormTabBase, IPlayerDataListener {

	#region Inherited from NvUIFormTabBase

	#region UI ELEMENTS

	/// <summary>
	/// Button that moves the selected field pet off the field. It is shown only while a field slot
	/// holding a non-main pet is selected.
	/// </summary>
	public UISprite mButtonOffField_DownForm;
	/// <summary>
	/// Button that opens the ShowPet dialog for the selected pet. It is shown for any selected slot
	/// that holds a pet.
	/// </summary>
	public UISprite mButtonOffField_Show;

	public NvUIPetDesc mPetDescPanel;

    public NvUILabel mPortraitPage;  
    /// <summary>
    /// Anchor transforms for the two buttons. A field selection puts Show on the left anchor and
    /// DownForm on the right one. An inventory selection centres Show alone between the anchors.
    /// </summary>
    public Transform mBtnOffField_BtnLeft;
    public Transform mBtnOffField_BtnRight;
    public NvUIPetPostionGroupView mPetPostionView;
	#endregion

	private bool m_inited;
	private NvPlayer mCurrentPlayer;
	private NvFormingProxy mFormingProxy;
	/// <summary>
	/// Slot whose highlight box is on. Every path clears the old highlight before it replaces or
	/// nulls this.
	/// </summary>
	private NvCharaSlotBase mLastSelectedFormingSlot;
	/// <summary>
	/// Slot a pet was moved into, set before a position request is sent. The position reply reads
	/// it as the drop target.
	/// </summary>
	private NvCharaSlotBase mLastDroppedSlot;
	/// <summary>
	/// Set only by the off-form button, so the position reply knows to clear the pet's field slot
	/// and draw it in mLastDroppedSlot.
	/// </summary>
	private bool mOffField;
	private NvTutorial mTutorial;
	private ChargeSceneController mChargeSceneController;
	private NvSoundController mSoundController;

	/// <summary>
	/// Each page shows these 12 slots. Slot i on page p shows off-field pet index i + (p - 1) * 12.
	/// </summary>
	public NvCharaSlot[] mCharasInventory = new NvCharaSlot[12];
	/// <summary>
	/// 1-based page number, shown as "page/max" in mPortraitPage.
	/// </summary>
	private int mCurrentPortraitPage = 1;
	private int mMaxPortraitPage = 10;

	#region OVERRIDDEN

	public override void ApplyTab() {
		base.ApplyTab();
        // Listeners are registered on every entry and removed in CloseTab, so opening and closing
        // stay paired.
        m_DlgMgr = UnityEngine.Object.FindObjectOfType(typeof(NvUIDialogManager)) as NvUIDialogManager;
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        mFormingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;
        mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
        mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_CHANGE_POSITION, this);
		// Event handlers are added only the first time, so reopening the tab does not subscribe
		// them twice.
		if (!m_inited) {
			m_inited = true;
			mPetPostionView.Init(mFormingProxy.PetsOnField);
			foreach(NvPetFormingSlot petFormingSlot in mPetPostionView.mCharasOnField ) {
				petFormingSlot.eventOnBeginDrag += OnFieldCharaBeginDrag;
				petFormingSlot.eventOnSelected += OnCharaFormingSelected;
				petFormingSlot.eventOnDrop += OnCharaOnDrop;
				petFormingSlot.eventOnDropExchange += OnCharaOnDropExchange;
			}
			foreach(NvCharaSlot charaSlot in mCharasInventory) {
				charaSlot.eventOnDrop += OnCharaOnDrop;
				charaSlot.eventOnSelected += OnCharaFormingSelected;
				charaSlot.eventOnDropExchange += OnCharaOnDropExchange;
				charaSlot.eventOnBeginDrag += this.OnInventoryCharaBeginDrag;
			}

            // Creates the ShowPet dialog in advance. The callback stores it, and OnBtnShowClicked
            // handles the case where it is still null.
            if (m_PetShow == null)
            {
                m_DlgMgr.CreateDialog("ShowPet", dlg =>
                {
                    m_PetShow = dlg as NvUIFormPetShow;
                });
            }
		}
		mButtonOffField_DownForm.gameObject.SetActiveRecursively(false);
		mButtonOffField_Show.gameObject.SetActiveRecursively(false);
		mPetDescPanel.setVisible(false);
        //Each time user enter this tab form, the initial page will be 1.
        mCurrentPortraitPage = 1;
        mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_pet_page;
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		//clear views
		foreach (NvPetFormingSlot petFormingSlot in mPetPostionView.mCharasOnField) {
			petFormingSlot.Show(null);
			petFormingSlot.ShowHighlightenBox(false);
			petFormingSlot.SlotAvailable = true;
			petFormingSlot.SetInit();
		}
        mPetPostionView.ClearView();
		foreach (NvCharaSlot charaSlot2 in mCharasInventory) {
			charaSlot2.Show(null);
			charaSlot2.ShowHighlightenBox(false);
			charaSlot2.SlotAvailable = true;
			charaSlot2.SetInit();
		}
		if (this.mLastSelectedFormingSlot != null) {
			this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
			mLastSelectedFormingSlot = null;
		}
		mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		RealInit();
	}

	private void RealInit() {
		// The page is locked only if the request was actually sent. The reply or the failure
		// callback unlocks it.
		if(mFormingProxy.RequestCharaList()) {
			Lock();
		}
		// If the charge controller is already known, it gets the unlock callback again on each
		// entry.
		if (mChargeSceneController != null) {
			mChargeSceneController.m_ExtendCtrl.m_CustomCB =  new ChargeSceneModel.ReqFinishCb(OnUnlockSlot);
		}
	}

	private void OnUnlockSlot(){
        // (pet_slot + 11) / 12 rounds up to the page holding the last unlocked slot. For example,
        // pet_slot 25 gives 36 / 12 = 3, and index 24 is on page 3.
        mCurrentPortraitPage = (mCurrentPlayer.pet_slot + 11) / 12;
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		ApplyCharaInventory();
	}

	public override void CloseTab() {
		base.CloseTab();
		if (mFormingProxy != null) {
			mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
			mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_CHANGE_POSITION, this);
		}
		NvCursorManager.getInstance().Reset();

	}

	#endregion

	#endregion

	#region Events

	/// <summary>
	/// Paging is ignored while a drag is in progress, so a dragged pet's source slot is not redrawn
	/// under it.
	/// </summary>
	private void OnLeftArrow(object sender) {
		if (mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging) {
			mSoundController.PlaySe("se_click", false);
            mCurrentPortraitPage--;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}

	private void OnRightArrow(object sender) {
		if (mCurrentPortraitPage < mMaxPortraitPage && !NvCursorManager.getInstance().IsDragging) {
			mSoundController.PlaySe("se_click", false);
            mCurrentPortraitPage++;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}

    /// <summary>
    /// Jumps straight to page 1.
    /// </summary>
    private void OnLeftArrow1(object sender) {
        if (mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging) {
            mSoundController.PlaySe("se_click", false);
            mCurrentPortraitPage = 1;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
        }
    }

    /// <summary>
    /// Jumps to the last page that holds pets. 13 pets gives 24 / 12 = 2, and 0 pets gives 0, which
    /// is raised to 1.
    /// </summary>
    private void OnRightArrow1(object sender) {
        if (!NvCursorManager.getInstance().IsDragging) {
            mSoundController.PlaySe("se_click", false);
            mCurrentPortraitPage = (mFormingProxy.PetsOffField.Length + 11) / 12;
            mCurrentPortraitPage = mCurrentPortraitPage < 1 ? 1 : mCurrentPortraitPage;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
        }
    }

    private NvUIDialogManager m_DlgMgr;
    private NvUIFormPetShow m_PetShow;

	/// <summary>
	/// Works only when a selected slot holds a pet. If the dialog does not exist yet, it is created
	/// and opened inside the creation callback.
	/// </summary>
	private void OnBtnShowClicked(object sender) {
		mSoundController.PlaySe("se_choose", false);
		if(mLastSelectedFormingSlot != null) {
			NvFormingProxy.FormingCharacter chr = mLastSelectedFormingSlot.mChara;
			if(chr == null) {
				return;
			}

            if (m_PetShow == null)
            {
                m_DlgMgr.CreateDialog("ShowPet", dlg =>
                    {
                        m_PetShow = dlg as NvUIFormPetShow;
                        OpenPetShow(chr);
                    });
            }
            else
            {
                OpenPetShow(chr);
            }
		}
	}

    private void OpenPetShow(NvFormingProxy.FormingCharacter chr)
    {
        m_PetShow.SetPet(chr);

        m_DlgMgr.OpenDialog("ShowPet");
    }
	/// <summary>
	/// Moves the selected field pet into the first free inventory slot of the page where the next
	/// free index falls.
	/// </summary>
	private void OnBtnOffFormClicked(object sender) {
		if(mLastSelectedFormingSlot != null) {
			NvFormingProxy.FormingCharacter chr = mLastSelectedFormingSlot.mChara;
			if(chr == null) {
				return;
			}
			NvCharaSlotBase targetSlot = null;
            // (count + 12) / 12 is the page holding index count. With 12 pets, 24 / 12 = 2, and
            // index 12 is slot 0 of page 2. With 11 pets, 23 / 12 = 1.
            mCurrentPortraitPage = (mFormingProxy.PetsOffField.Length + 12) / 12;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();
			foreach (NvCharaSlot charaSlot in mCharasInventory) {
				if(charaSlot.HasChara == false && charaSlot.SlotAvailable) {
					targetSlot = charaSlot;
					break;
				}
			}
			if(targetSlot != null) {
				mLastDroppedSlot = targetSlot;
				// Target position 0 means inventory, the same encoding OnCharaOnDrop uses. If no
				// empty available slot was found, nothing is sent.
				mFormingProxy.RequestPetChangePosition(chr, null, chr.position, 0);
				mOffField = true;
				Lock();
			}
		}
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Coroutine that waits frame by frame until the player manager provides a charge controller.
	/// It then installs OnUnlockSlot as the finish callback and opens the pet slot extension.
	/// </summary>
	private System.Collections.IEnumerator UnlockSlot(){

		while(mChargeSceneController == null){
			
			yield return  new WaitForEndOfFrame();
			mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
		}
		mChargeSceneController.m_ExtendCtrl.m_CustomCB =  new ChargeSceneModel.ReqFinishCb(OnUnlockSlot);
		mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_PET);
	}

	/// <summary>
	/// Selecting a locked, empty inventory slot while pet_slot is below max_pet_slot opens the slot
	/// extension. Selection then follows. A pet in a field slot shows both buttons, a pet in the
	/// inventory shows only Show centred, and an empty slot hides both buttons and the description.
	/// </summary>
	private void OnCharaFormingSelected(object sender,object context) {
		NvCharaSlotBase slot = sender as NvCharaSlotBase;
		if(slot is NvCharaSlot) {

			NvCharaSlot temp = slot as NvCharaSlot;
			if(!temp.SlotAvailable && !temp.HasChara&&mCurrentPlayer.pet_slot < mCurrentPlayer.max_pet_slot){
				if(mChargeSceneController == null){
					mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
					StartCoroutine("UnlockSlot");
				}
				else{
					mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_PET);
				}

			}
		}

		if(this.mLastSelectedFormingSlot != null) {
			this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
			mLastSelectedFormingSlot = null;
		}
		if(slot.HasChara) {
			ApplyDescription(slot.mChara);
			if(sender is NvPetFormingSlot) {
				mButtonOffField_DownForm.gameObject.SetActiveRecursively(true);
				mButtonOffField_Show.gameObject.SetActiveRecursively(true);
				mButtonOffField_DownForm.transform.position = new Vector3(
					mBtnOffField_BtnRight.position.x, mBtnOffField_BtnRight.position.y,
					mButtonOffField_DownForm.transform.position.z
					);
				mButtonOffField_Show.transform.position = new Vector3(
					mBtnOffField_BtnLeft.position.x, mBtnOffField_BtnLeft.position.y,
					mButtonOffField_Show.transform.position.z
					);
			}
			else {
				mButtonOffField_DownForm.gameObject.SetActiveRecursively(false);
				mButtonOffField_Show.gameObject.SetActiveRecursively(true);
				mButtonOffField_Show.transform.position = new Vector3( 
					(mBtnOffField_BtnLeft.position.x + mBtnOffField_BtnRight.position.x) / 2,
					(mBtnOffField_BtnLeft.position.y + mBtnOffField_BtnRight.position.y) / 2,
					mButtonOffField_Show.transform.position.z
					);
			}
			mLastSelectedFormingSlot = sender as NvCharaSlotBase;
			mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", true);
			mSoundController.PlaySe("se_choose", false);
		}
		else {
			ApplyDescription(null);
			mButtonOffField_DownForm.gameObject.SetActiveRecursively(false);
			mButtonOffField_Show.gameObject.SetActiveRecursively(false);
		}
	}

	#endregion

    #region IPlayerDataListener members

    /// <summary>
    /// 데이터처리가 리턴된 이벤트
    /// </summary>
    /// <param name="player">플레이어 객체</param>
    /// <param name="msgId">처리 요청ID</param>
    /// <param name="msgObj">처리결과</param>
    /// <param name="userObj">유저데이터</param>
    public void OnPlayerDataOk(NvPlayer player,
                               uint msgId,
                               object msgObj,
                               object userObj)
    {
        // Locks are released for every reply, before its success flag is checked.
        MsgBase msgBase = msgObj as MsgBase;
		LockTab(false);
		Unlock();
		if (msgBase.isSuccess) {
			switch (msgId) {
				#region Get Data
			case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
				Apply();
				break;
				#endregion

				#region Change Position
			case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_CHANGE_POSITION:
				// The request context array is read by index. Element 0 is the moved pet, and
				// elements 4 and 5 are a pair whose positions are swapped locally.
				object[] arrCtx = userObj as object[];
				NvCharaSlotBase dropTarget = mLastDroppedSlot;
					
				NvFormingProxy.FormingCharacter chr = arrCtx[0] as NvFormingProxy.FormingCharacter;
				
				// Off-form case: the field slot showing the same pet, matched by characterId and
				// reg_date, is emptied. The pet is then drawn in the saved inventory slot.
				if(mOffField) {
					mOffField = false;
					foreach(NvPetFormingSlot slot in mPetPostionView.mCharasOnField) {
						if(slot.HasChara == true && slot.mChara.characterId == chr.characterId && slot.mChara.reg_date == chr.reg_date) {
							slot.Show(null);
							break;
						}
					}
					dropTarget.Show(chr);
				}
				mPetPostionView.ApplyAddAttrs();	// after the pet taken off the field left its slot
				if(this.mLastSelectedFormingSlot != null) {
					this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
				}
				// The drop target becomes the selection, so the buttons below are placed for it.
				this.mLastSelectedFormingSlot = dropTarget;
				this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", true);

				mSoundController.PlaySe("se_put", false);
				ApplyDescription(chr);
				if(dropTarget is NvPetFormingSlot)
				{
					// The main pet may not leave the field, so both buttons stay hidden when it is
					// selected.
					if(!chr.IsMainChara) {
						mButtonOffField_DownForm.gameObject.SetActiveRecursively(true);
						mButtonOffField_Show.gameObject.SetActiveRecursively(true);
						mButtonOffField_DownForm.transform.position = new Vector3(
							mBtnOffField_BtnRight.position.x, mBtnOffField_BtnRight.position.y,
							mButtonOffField_DownForm.transform.position.z
						);
						mButtonOffField_Show.transform.position = new Vector3(
							mBtnOffField_BtnLeft.position.x, mBtnOffField_BtnLeft.position.y,
							mButtonOffField_Show.transform.position.z
						);
					}
					else {
						mButtonOffField_DownForm.gameObject.SetActiveRecursively(false);
						mButtonOffField_Show.gameObject.SetActiveRecursively(false);
					}
				}
				else {
					mButtonOffField_DownForm.gameObject.SetActiveRecursively(false);
					mButtonOffField_Show.gameObject.SetActiveRecursively(true);
					mButtonOffField_Show.transform.position = new Vector3( 
						(mBtnOffField_BtnLeft.position.x + mBtnOffField_BtnRight.position.x) / 2,
						(mBtnOffField_BtnLeft.position.y + mBtnOffField_BtnRight.position.y) / 2,
						mButtonOffField_Show.transform.position.z
					);
				}

				// Swaps the two pets' stored positions when both are present. For example,
				// positions 2 and 5 become 5 and 2.
				if (arrCtx[4]!=null && arrCtx[5]!=null) {
					NvFormingProxy.FormingCharacter chara1 = arrCtx[4] as NvFormingProxy.FormingCharacter;
					NvFormingProxy.FormingCharacter chara2 = arrCtx[5] as NvFormingProxy.FormingCharacter;
					int pos = chara1.position;
					chara1.position = chara2.position;
					chara2.position = pos;
				}
				LockTab(false);
				break;
				#endregion
			}
		}
    }

    /// <summary>
    /// 데이터 요청에 실패했을때 이벤트
    /// </summary>
    /// <param name="player">플레이어 객체</param>
    /// <param name="msgId">처리 요청ID</param>
    /// <param name="errMessage">에러메시지</param>
    /// <param name="userObj">유저데이터</param>
    public void OnPlayerDataFailed(NvPlayer player,
                                   uint msgId,
                                   string errMessage,
                                   object userObj)
    {
		// Only the lock is released. No slot is redrawn, and mOffField and mLastDroppedSlot keep
		// their values.
		Unlock();
    }

	#endregion

	#region Private Methods

	/// <summary>
	/// Redraws the current inventory page from PetsOffField and drops any selection first. Past the
	/// last pet, a slot is available only if its index is below pet_slot. For example, with
	/// pet_slot 20 on page 2, slots 0–7 (indices 12–19) are open and slots 8–11 are locked.
	/// </summary>
	private void ApplyCharaInventory()
    {
		if(mLastSelectedFormingSlot != null) {
			this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
			mLastSelectedFormingSlot = null;
			ApplyDescription(null);
		}
		NvFormingProxy.FormingCharacter[] characters = mFormingProxy.PetsOffField;
        int currentSlot = mCurrentPlayer.pet_slot;
		int currentPage = mCurrentPortraitPage;
		for(int i = 0;i<mCharasInventory.Length;i++) {
			if(i+(currentPage-1)*12 < characters.Length) {
				ApplyFormingCharacterOffField(characters[i+(currentPage-1)*12], mCharasInventory[i]);
			}
			else {
				mCharasInventory[i].Show(null);
				if(i+(currentPage-1)*12 < currentSlot) {
					mCharasInventory[i].SlotAvailable = true;
				}
				else {
					mCharasInventory[i].SlotAvailable = false;
				}
			}
		}
	}

	/// <summary>
	/// A null pet leaves the slot as it was.
	/// </summary>
	private void ApplyFormingCharacterOffField(NvFormingProxy.FormingCharacter chara, NvCharaSlot slot) {
		if(chara != null) {
			slot.Show(chara);
			slot.SlotAvailable = true;
		}
	}

	/// <summary>
	/// Dragging from a field slot hides its content, locks the tab, clears the selection, and shows
	/// the dragged pet's description with both buttons hidden.
	/// </summary>
	private void OnFieldCharaBeginDrag(object sender, object context) {
		NvPetFormingSlot slot = sender as NvPetFormingSlot;
		if(slot.HasChara) {
			LockTab(true);

			slot.Hide();
			if(this.mLastSelectedFormingSlot != null) {
				this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
				mLastSelectedFormingSlot = null;
			}
			ApplyDescription(slot.mChara);
			mButtonOffField_DownForm.gameObject.SetActiveRecursively(false);
			mButtonOffField_Show.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Same as a field drag, except the source slot is not hidden and the tab is locked even if the
	/// slot is empty.
	/// </summary>
	private void OnInventoryCharaBeginDrag(object sender, object context) {
		LockTab(true);
		NvCharaSlot slot = sender as NvCharaSlot;
		if(this.mLastSelectedFormingSlot != null) {
			this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
			mLastSelectedFormingSlot = null;
		}
		ApplyDescription(slot.mChara);
		mButtonOffField_DownForm.gameObject.SetActiveRecursively(false);
		mButtonOffField_Show.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// An exchange drop hides the target and runs the normal drop logic, which may send a request.
	/// It then swaps the two slots' contents through Exchange.
	/// </summary>
	private void OnCharaOnDropExchange(object sender, object context) {
		LockTab(false);
		NvCharaSlotBase s = sender as NvCharaSlotBase;
		s.Hide();
			OnCharaOnDrop(sender, context);
			s.Exchange(context as NvCharaSlotBase);
	}

	/// <summary>
	/// sender is the slot dropped onto and context is the slot dragged from. Every drop notifies
	/// the current tutorial.
	/// </summary>
	private void OnCharaOnDrop(object sender, object context) {
		#region Tutorial
		NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
		if (tutorial != null)
		{
			tutorial.TutorialAnimalOK();
		} 
		#endregion
		LockTab(false);
		if(context != null) {
			NvFormingProxy.FormingCharacter changer = (context as NvCharaSlotBase).mChara;
			// Position encoding: inventory is 0, and field slot k is k + 1. Field slot 0 sends 1,
			// and any inventory source sends 0.
			int changerPos = context is NvCharaSlot ? 0 : ((context as NvPetFormingSlot).mIndex + 1);
			// Any drop onto a field slot sends a request with the target's current occupant, which
			// may be null, and locks until the reply.
			if(sender is NvPetFormingSlot) {
				NvPetFormingSlot slot = sender as NvPetFormingSlot;
				mFormingProxy.RequestPetChangePosition(changer, slot.mChara, changerPos, slot.mIndex+1);
				Lock();
				LockTab(true);
			}
			else if(sender is NvCharaSlot) {
				if(context is NvPetFormingSlot) {
					mFormingProxy.RequestPetChangePosition(changer, (sender as NvCharaSlotBase).mChara, changerPos, 0);

					Lock();
					LockTab(true);
				}
				else if(context is NvCharaSlot ) {
					if(this.mLastSelectedFormingSlot != null) {
						this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", false);
					}
					this.mLastSelectedFormingSlot = sender as NvCharaSlotBase;
					this.mLastSelectedFormingSlot.SendMessage("ShowHighlightenBox", true);
					mSoundController.PlaySe("se_put", false);
				}
			}
			// Kept for the position reply. A drop with no source clears it instead.
			mLastDroppedSlot = sender as NvCharaSlotBase;
		}
		else {
			mLastDroppedSlot = null;
		}
	}

	/// <summary>
	/// Called on the chara-list reply to redraw field positions, then the current inventory page.
	/// </summary>
	private void Apply()
    {
		mPetPostionView.Apply();
		ApplyCharaInventory();
    }

	/// <summary>
	/// A null pet hides the description panel.
	/// </summary>
	private void ApplyDescription(NvFormingProxy.FormingCharacter chr) {
		if(chr != null) {
			mPetDescPanel.setVisible(true);
			mPetDescPanel.SetDesc(chr, true);
		}
		else {
			mPetDescPanel.setVisible(false);
		}
	}

	/// <summary>
	/// Forwards to the owner by message unless a drag is in progress.
	/// </summary>
	private void OnFormNinja() {
		if(m_Owner != null && !NvCursorManager.getInstance().IsDragging) {
			m_Owner.gameObject.SendMessage("OnFormNinja");
		}
	}

	#endregion
}
