/*
 * Runs a strengthening screen: one receiver slot (index 0 of mLineageCharas) takes up to three
 * givers (indices 1 to 3), dragged in from a paged twelve-slot inventory that shows either ninjas
 * or pets. ApplyTab wires slot and button events once, resets the view and requests the character
 * list, and server replies arrive through OnPlayerDataOk, which either refills the inventory or
 * starts the success animation. The begin button runs a coroutine that steps through confirmation
 * dialogs, sharing CurUserChooseToLineageStep with the dialog callbacks, before it sends the
 * request. The success animation is a chain of callbacks: the givers tween onto the receiver and
 * fade, the receiver shakes, a popup opens, and closing the popup flies the receiver to the bag
 * and reloads the inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvUIPetStrengthenTabPage2 : NvUIFormTabBase, IPlayerDataListener
{
		/// <summary>
		/// Twelve visible inventory slots; page p shows list entries (p-1)*12 through (p-1)*12+11.
		/// </summary>
		public NvCharaSlot[] mCharasInventory = new NvCharaSlot[12];

		public UISprite mButtonNinjaSprite;

		public UISprite mButtonPetSprite;

		/// <summary>
		/// Index 0 is the receiver and indices 1 to 3 are the givers; several loops here hard-code
		/// four entries.
		/// </summary>
		public NvCharaSlot[] mLineageCharas = new NvCharaSlot[4];

		/// <summary>
		/// Target local position for the receiver's fly-to-bag tween after the success popup
		/// closes.
		/// </summary>
		public Transform mLinOkMoveToBagPos;

		public NvUIPetDesc mReceiverDesc;

		public NvUIPetDesc mPetDescPanel;

		public NvUILineageDesc mMainDesc;

		public NvUIPetStrengthenSuccess mSuccessPopup;

		public NvUIButton mButtonBeginLineage;

		public NvUILabel mLblConsumeGold;

		public NvUILabel mPortraitPage;

		public NvUIButton mSuccessCloseBtn;

		/// <summary>
		/// Filled in ApplyTab from giver slots 1 to 3, so entry i belongs to mLineageCharas[i + 1].
		/// </summary>
		public NvUIFader[] mPasserFader = new NvUIFader[3];

		/// <summary>
		/// Slot whose highlight box is on; handlers turn the old box off before lighting a new one,
		/// so at most one stays lit.
		/// </summary>
		private NvCharaSlot mLastSelectedSlot;

		/// <summary>
		/// Captured once in ApplyTab; the tweens move the lineage slots, and RealFadeDone and
		/// OnLinOkAnimEnd put them back from these values.
		/// </summary>
		private Vector3[] mOriginPos = new Vector3[4];

		/// <summary>
		/// Guards the one-time event wiring, so repeated ApplyTab calls do not add handlers again.
		/// </summary>
		private bool mInited;

		private NvPlayer mCurrentPlayer;

		private NvFormingProxy mFormingProxy;

		private NvTutorial mTutorial;

		private ChargeSceneController mChargeSceneController;

		/// <summary>
		/// One-based page index into the current sub-tab's list.
		/// </summary>
		private int mCurrentPortraitPage = 1;

		/// <summary>
		/// Replaced on each open and each sub-tab switch by the storage page count from the
		/// player's cost settings.
		/// </summary>
		private int mMaxPortraitPage = 10;

		private NvSoundController mSoundController;

		/// <summary>
		/// True when the inventory lists AllCharas (ninja sub-tab), false when it lists AllPets.
		/// </summary>
		private bool isNinjaTab;

		/// <summary>
		/// Recalculated every frame in Update; the begin coroutine compares it with the player's
		/// money.
		/// </summary>
		private int m_ConsumeGold;

		/// <summary>
		/// Receiver as returned with the strengthen reply; shown in both panels and the popup after
		/// the shake.
		/// </summary>
		private NvFormingProxy.FormingCharacter mLineagedChr;

		/// <summary>
		/// Clone of the receiver taken before the request, so the popup can show the before and
		/// after states.
		/// </summary>
		private NvFormingProxy.FormingCharacter mFromChr;

		/// <summary>
		/// Dialog handshake: each dialog polls until this value changes; ChooseCanContinue adds one
		/// on result 1, while any other result or CanNotContinue sets it to -1, which skips every
		/// later stage.
		/// </summary>
		private int CurUserChooseToLineageStep;

		private bool m_IsCanUpdateGold = true;

		/// <summary>
		/// Giver faders still playing; RealFadeDone runs once this list is empty.
		/// </summary>
		private List<NvUIFader> m_WaitForOverFade = new List<NvUIFader>();

		/// <summary>
		/// Giver objects whose move tween has not finished; fading starts once this list is empty.
		/// </summary>
		private List<GameObject> m_WaittoTransform = new List<GameObject>();

		public override void ApplyTab()
		{
			base.ApplyTab();
			// Event wiring happens once; later calls only re-register the listeners and reset the
			// view.
			if (!mInited)
			{
				mButtonBeginLineage.eventOnClick += HandleMButtonBeginLineageeventOnClick;
				mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
				mFormingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;
				for (int i = 0; i < 4; i++)
				{
					mOriginPos[i] = mLineageCharas[i].transform.localPosition;
				}
				for (int i = 0; i < mPasserFader.Length; i++)
				{
					mPasserFader[i] = mLineageCharas[i + 1].GetComponent<NvUIFader>();	// each giver's fader sits on its slot and reports here
					mPasserFader[i].eventReceiver = base.gameObject;
				}
				for (int j = 0; j < mLineageCharas.Length; j++)
				{
					NvCharaSlot lineageSlot = mLineageCharas[j];
					lineageSlot.eventOnBeginDrag += OnSlotBeginDrag;
					lineageSlot.eventOnDrop += OnSlotOnDrop;
					lineageSlot.eventOnDropExchange += OnSlotOnDropExchange;
					lineageSlot.eventOnSelected += OnSlotSelect;
				}
				// The receiver slot is set up against the Chara type.
				mLineageCharas[0].SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType.Chara);
				foreach (NvCharaSlot inventorySlot in mCharasInventory)
				{
					inventorySlot.eventOnBeginDrag += OnSlotBeginDrag;
					inventorySlot.eventOnDrop += OnSlotOnDrop;
					inventorySlot.eventOnDropExchange += OnSlotOnDropExchange;
					inventorySlot.eventOnSelected += OnSlotSelect;
					inventorySlot.mIsSourceSlotAllowDisVisavleAfterExch = true;
				}
				// Removing before adding keeps the close handler to one subscription.
				mSuccessCloseBtn.eventOnClick -= OnCloseSuccess;
				mSuccessCloseBtn.eventOnClick += OnCloseSuccess;
				mInited = true;
			}
			// Registered on every open and removed in CloseTab, so replies only reach this page
			// while it is shown.
			mFormingProxy.RegisterPlayerDataListener(60001u, this);
			mFormingProxy.RegisterPlayerDataListener(63005u, this);
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
				mLastSelectedSlot = null;
			}
			mMainDesc.setVisible(false);
			mPetDescPanel.setVisible(false);
			mReceiverDesc.setVisible(false);
			mSuccessPopup.setVisible(false);
			// Each open starts on the pet sub-tab at page 1.
			mCurrentPortraitPage = 1;
			mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_pet_page;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			isNinjaTab = false;
			NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, false);
			NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, true);
			// Inventory and lineage slots are all emptied here; the inventory is refilled when the
			// character list reply reaches OnPlayerDataOk.
			foreach (NvCharaSlot inventorySlot in mCharasInventory)
			{
				inventorySlot.Show(null);
				inventorySlot.SlotAvailable = true;
				inventorySlot.ShowHighlightenBox(false);
				inventorySlot.SetInit();
			}
			mLblConsumeGold.text = "0";
			foreach (NvCharaSlot lineageSlot in mLineageCharas)
			{
				lineageSlot.Show(null);
				lineageSlot.SlotAvailable = true;
				lineageSlot.ShowHighlightenBox(false);
				lineageSlot.SetInit();
			}
			mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
			mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
			// Emptied so a new success sequence starts with no leftover waits.
			m_WaitForOverFade.Clear();
			m_WaittoTransform.Clear();
			RealInit();
			if (mTutorial != null)
			{
				mTutorial.TutorialChkActive("LineageUI");
			}
		}

		private void RealInit()
		{
			// When RequestCharaList returns true the UI is locked; both listener callbacks call
			// Unlock.
			if (mFormingProxy.RequestCharaList(0))
			{
				Lock();
			}
			// The controller is only set after a locked slot was tapped; the unlock callback is
			// hooked again here.
			if (mChargeSceneController != null)
			{
				mChargeSceneController.m_ExtendCtrl.m_CustomCB = OnUnlockSlot;
			}
		}

		/// <summary>
		/// Runs after storage is extended and jumps to the page holding the last owned slot by
		/// ceiling division: 13 slots gives (13+11)/12 = 2, exactly 12 gives 1.
		/// </summary>
		private void OnUnlockSlot()
		{
			if (isNinjaTab)
			{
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
			// mFormingProxy is only set by the first ApplyTab, so it can still be null here.
			if (mFormingProxy != null)
			{
				mFormingProxy.UnregisterPlayerDataListener(60001u, this);
				mFormingProxy.UnregisterPlayerDataListener(63005u, this);
			}
		}

		private void OnLittleNinjaTab(object sender)
		{
			// Ignored when already on the ninja sub-tab or while a drag is in progress, so the
			// page never changes mid-drag.
			if (!isNinjaTab && !NvCursorManager.getInstance().IsDragging)
			{
				mSoundController.PlaySe("se_click", false);
				isNinjaTab = true;
				NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, true);
				NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, false);
				mCurrentPortraitPage = 1;
				mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_ninja_page;
				mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
				ApplyCharaInventory();
			}
		}

		private void OnLittlePetTab(object sender)
		{
			if (isNinjaTab && !NvCursorManager.getInstance().IsDragging)
			{
				mSoundController.PlaySe("se_click", false);
				isNinjaTab = false;
				NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, false);
				NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, true);
				mCurrentPortraitPage = 1;
				mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_pet_page;
				mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
				ApplyCharaInventory();
			}
		}

		private void OnLeftArrow(object sender)
		{
			// Moves back one page; page 1 is the lower bound.
			if (mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
			{
				mSoundController.PlaySe("se_click", false);
				mCurrentPortraitPage--;
				mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
				ApplyCharaInventory();
			}
		}

		private void OnRightArrow(object sender)
		{
			// Moves forward one page, capped at mMaxPortraitPage.
			if (mCurrentPortraitPage < mMaxPortraitPage && !NvCursorManager.getInstance().IsDragging)
			{
				mSoundController.PlaySe("se_click", false);
				mCurrentPortraitPage++;
				mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
				ApplyCharaInventory();
			}
		}

		private void OnLeftArrow1(object sender)
		{
			if (mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
			{
				mSoundController.PlaySe("se_click", false);
				// Jumps straight to the first page.
				mCurrentPortraitPage = 1;
				mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
				ApplyCharaInventory();
			}
		}

		private void OnRightArrow1(object sender)
		{
			if (!NvCursorManager.getInstance().IsDragging)
			{
				mSoundController.PlaySe("se_click", false);
				if (isNinjaTab)
				{
					// Jumps to the last filled page: 25 entries gives (25+11)/12 = 3, while an
					// empty list gives 0, which the next line raises to 1.
					mCurrentPortraitPage = (mFormingProxy.AllCharas.Length + 11) / 12;
				}
				else
				{
					mCurrentPortraitPage = (mFormingProxy.AllPets.Length + 11) / 12;
				}
				mCurrentPortraitPage = ((mCurrentPortraitPage >= 1) ? mCurrentPortraitPage : 1);
				mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
				ApplyCharaInventory();
			}
		}

		private void HandleMButtonBeginLineageeventOnClick(object sender, object context)
		{
			StartCoroutine(WaitForUserChooseToLineage());
		}

		/// <summary>
		/// Validates the lineup, then walks through up to four dialogs before sending the request.
		/// Each dialog records laststep, shows a box and polls every 0.1 s until a callback changes
		/// CurUserChooseToLineageStep; a value of -1 skips every remaining stage.
		/// </summary>
		private IEnumerator WaitForUserChooseToLineage()
		{
			CurUserChooseToLineageStep = 0;
			int laststep = CurUserChooseToLineageStep;
			string msg = string.Empty;
			// A press during a drag does nothing.
			if (!NvCursorManager.getInstance().IsDragging)
			{
				string title = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Lineage");
				NvFormingProxy.FormingCharacter FromChr1 = mLineageCharas[1].mChara;
				NvFormingProxy.FormingCharacter FromChr2 = mLineageCharas[2].mChara;
				NvFormingProxy.FormingCharacter FromChr3 = mLineageCharas[3].mChara;
				// ToChr is the proxy's record matched from the receiver slot's character; it is
				// what the request sends and what gets cloned.
				NvFormingProxy.FormingCharacter ToChr = mFormingProxy.FindCharAndPet(mLineageCharas[0].mChara);
				if (mLineageCharas[0].HasChara)
				{
					if (((!mLineageCharas[1].HasChara) && (!mLineageCharas[2].HasChara)) && (!mLineageCharas[3].HasChara))
					{
						msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("CantStrengthenPetSinceEmptyChara");
					}
					else if ((FromChr1 != null && FromChr1.IsMainChara) || (FromChr2 != null && FromChr2.IsMainChara) || (FromChr3 != null && FromChr3.IsMainChara))
					{
						msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("CantStrengthenPetSinceYourGiverIsMainChara");
					}
				}
				else
				{
					msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("CantStrengthenPetSinceEmptyChara");
				}
				// The fee check runs last and overwrites any earlier message, so at most one error
				// box appears.
				if (mCurrentPlayer.money < m_ConsumeGold)
				{
					msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NotEnoughFeeForStrengthen");
				}
				// Any error shows an OK-only box whose callback sets -1, ending the coroutine
				// without a request.
				if (msg != string.Empty)
				{
					laststep = CurUserChooseToLineageStep;
					(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, CanNotContinue);
					while (CurUserChooseToLineageStep == laststep)
					{
						yield return new WaitForSeconds(0.1f);
					}
				}
				// Warns with OK/Cancel when the receiver's exp has reached max_exp; laststep is
				// still 0 here because no dialog has run yet.
				if (CurUserChooseToLineageStep >= 0)
				{
					msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("StrengthenPtsIsFull");
					if (ToChr.exp >= ToChr.max_exp)
					{
						(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, ChooseCanContinue);
						while (CurUserChooseToLineageStep == laststep)
						{
							yield return new WaitForSeconds(0.1f);
						}
					}
				}
				if (CurUserChooseToLineageStep >= 0)
				{
					// Warns when any giver belongs to the current formation.
					if ((FromChr1 != null && mFormingProxy.IsInForming(FromChr1)) || (FromChr2 != null && mFormingProxy.IsInForming(FromChr2)) || (FromChr3 != null && mFormingProxy.IsInForming(FromChr3)))
					{
						laststep = CurUserChooseToLineageStep;
						msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("StrengthenWhenOnForming");
						(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, ChooseCanContinue);
						while (CurUserChooseToLineageStep == laststep)
						{
							yield return new WaitForSeconds(0.1f);
						}
					}
				}
				if (CurUserChooseToLineageStep >= 0)
				{
					// Warns when any giver has rank 2 or higher; %1 in the localized text is
					// replaced by the rank-colored list of giver names.
					if ((FromChr1 != null && FromChr1.rank >= 2) || (FromChr2 != null && FromChr2.rank >= 2) || (FromChr3 != null && FromChr3.rank >= 2))
					{
						string desc = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("StrengthenHints");
						string names = string.Empty;
						SetShowPlayerNames(FromChr1, ref names);
						SetShowPlayerNames(FromChr2, ref names);
						SetShowPlayerNames(FromChr3, ref names);
						desc = desc.Replace("%1", names);
						laststep = CurUserChooseToLineageStep;
						(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(desc, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, ChooseCanContinue);
						while (CurUserChooseToLineageStep == laststep)
						{
							yield return new WaitForSeconds(0.1f);
						}
					}
				}
				// Only reached when every dialog shown was confirmed. The clone is taken before
				// the request, so mFromChr keeps the pre-strengthen state; the locks last until a
				// reply arrives.
				if (CurUserChooseToLineageStep >= 0)
				{
					mFromChr = ToChr.Clone();
					mFormingProxy.RequestStrengthen(FromChr1, FromChr2, FromChr3, ToChr);
					Lock();
					LockTab(true);
				}
			}
		}

		private void ChooseCanContinue(int result, object userContext)
		{
			// Result 1 counts as OK and moves the step on; anything else cancels.
			if (result == 1)
			{
				CurUserChooseToLineageStep++;
			}
			else
			{
				CurUserChooseToLineageStep = -1;
			}
		}

		private void CanNotContinue(int result, object userContext)
		{
			CurUserChooseToLineageStep = -1;
		}

		/// <summary>
		/// Appends one name in square brackets, with a color tag chosen by rank 1 to 4 in front and
		/// a closing color tag after it, then a space. Other ranks leave the color tag empty, and a
		/// null giver adds nothing.
		/// </summary>
		private void SetShowPlayerNames(NvFormingProxy.FormingCharacter FromChr, ref string names)
		{
			string color = string.Empty;
			if (FromChr != null)
			{
				if (FromChr.rank == 1)
				{
					color = "[32CD32]";
				}
				if (FromChr.rank == 2)
				{
					color = "[0000ff]";
				}
				if (FromChr.rank == 2)
				{
					color = "[0000ff]";
				}
				else if (FromChr.rank == 3)
				{
					color = "[800080]";
				}
				else if (FromChr.rank == 4)
				{
					color = "[ffa500]";
				}
				string text = names;
				names = text + "[" + color + FromChr.name + "[000000]] ";
			}
		}

		/// <summary>
		/// Polls once per frame until the player manager exposes a ChargeController, then hooks
		/// OnUnlockSlot and opens the extend dialog for the current sub-tab.
		/// </summary>
		private IEnumerator UnlockSlot()
		{
			while (mChargeSceneController == null)
			{
				yield return new WaitForEndOfFrame();
				mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
			}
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
			NvCharaSlot slot = sender as NvCharaSlot;
			// An unavailable empty slot is a storage slot beyond the owned count, so tapping it
			// opens the storage extension instead of selecting it.
			if (!slot.SlotAvailable && !slot.HasChara)
			{
				// The controller is fetched here; if it is still null, UnlockSlot keeps polling
				// before it opens the dialog.
				if (mChargeSceneController == null)
				{
					mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
					StartCoroutine("UnlockSlot");
				}
				else if (isNinjaTab)
				{
					mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
				}
				else
				{
					mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_PET);
				}
				return;
			}
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
				mLastSelectedSlot = null;
			}
			if (slot.HasChara)
			{
				mLastSelectedSlot = slot;
				slot.ShowHighlightenBox(true);
				mSoundController.PlaySe("se_choose", false);
				// The receiver fills both the receiver panel and the pet panel; any other slot
				// shows only the panel matching its type.
				if (slot == mLineageCharas[0])
				{
					mReceiverDesc.setVisible(true);
					mPetDescPanel.setVisible(true);
					mMainDesc.setVisible(false);
					mReceiverDesc.SetDesc(slot.mChara, false);
					mPetDescPanel.SetDesc(slot.mChara, true);
					mMainDesc.setVisible(false);
				}
				else if (slot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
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
			else
			{
				mPetDescPanel.setVisible(false);
				mMainDesc.setVisible(false);
			}
		}

		private void OnSlotBeginDrag(object sender, object context)
		{
			// Sub-tab locking lasts for the drag; OnSlotOnDrop and OnSlotOnDropExchange release
			// it.
			LockTab(true);
			NvCharaSlot slot = sender as NvCharaSlot;
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
				mLastSelectedSlot = null;
			}
			// The receiver description is hidden while the receiver's character is dragged away.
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
			else
			{
				// Types other than Chara and Pet return without touching the panels.
				if (slot.mChara.charaType != (int)NvFormingProxy.FormingCharacterType.Pet)
				{
					return;
				}
				mPetDescPanel.setVisible(true);
				mPetDescPanel.SetDesc(slot.mChara, true);
				mMainDesc.setVisible(false);
			}
		}

		private void OnSlotOnDrop(object sender, object context)
		{
			NvCharaSlot slot = sender as NvCharaSlot;
			// context is the source slot when present; without it, the character comes from the
			// slot that took the drop.
			NvFormingProxy.FormingCharacter chara = ((context == null) ? (sender as NvCharaSlot).mChara : (context as NvCharaSlot).mChara);
			LockTab(false);
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
			}
			mLastSelectedSlot = sender as NvCharaSlot;
			mLastSelectedSlot.ShowHighlightenBox(true);
			mSoundController.PlaySe("se_put", false);
			// A drop on the receiver also advances the tutorial check.
			if (slot == mLineageCharas[0])
			{
				mReceiverDesc.setVisible(true);
				mPetDescPanel.setVisible(true);
				mReceiverDesc.SetDesc(chara, false);
				mPetDescPanel.SetDesc(chara, true);
				if (mTutorial != null)
				{
					mTutorial.TutorialChkInside("LineageUI1");
				}
			}
			else if (slot == mLineageCharas[1])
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
			else if (chara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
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

		private void OnSlotOnDropExchange(object sender, object context)
		{
			LockTab(false);
			NvCharaSlot sourceSlot = context as NvCharaSlot;
			NvCharaSlot targetSlot = sender as NvCharaSlot;
			// The two slots swap contents first, so from here targetSlot.mChara is the character
			// that was dragged in.
			targetSlot.Exchange(sourceSlot);
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
			}
			mLastSelectedSlot = targetSlot;
			targetSlot.ShowHighlightenBox(true);
			mSoundController.PlaySe("se_choose", false);
			if (targetSlot == mLineageCharas[0])
			{
				mReceiverDesc.setVisible(true);
				mPetDescPanel.setVisible(true);
				mReceiverDesc.SetDesc(targetSlot.mChara, false);
				mPetDescPanel.SetDesc(targetSlot.mChara, true);
				mMainDesc.setVisible(false);
			}
			else if (targetSlot == mLineageCharas[1])
			{
				if (targetSlot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
				{
					mMainDesc.setVisible(true);
					mMainDesc.SetDesc(targetSlot.mChara, true);
					mPetDescPanel.setVisible(false);
				}
				else
				{
					mPetDescPanel.setVisible(true);
					mPetDescPanel.SetDesc(targetSlot.mChara, true);
					mMainDesc.setVisible(false);
				}
				// When the receiver was the source, it now holds the target's previous character,
				// so its panel is refreshed as well.
				if (sourceSlot == mLineageCharas[0])
				{
					mReceiverDesc.setVisible(true);
					mReceiverDesc.SetDesc(sourceSlot.mChara, false);
				}
			}
			else
			{
				if (sourceSlot == mLineageCharas[0])
				{
					mReceiverDesc.setVisible(true);
					mReceiverDesc.SetDesc(sourceSlot.mChara, false);
				}
				if (targetSlot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Chara)
				{
					mMainDesc.setVisible(true);
					mMainDesc.SetDesc(targetSlot.mChara, true);
					mPetDescPanel.setVisible(false);
				}
				else if (targetSlot.mChara.charaType == (int)NvFormingProxy.FormingCharacterType.Pet)
				{
					mPetDescPanel.setVisible(true);
					mPetDescPanel.SetDesc(targetSlot.mChara, true);
					mMainDesc.setVisible(false);
				}
			}
		}

		/// <summary>
		/// Shows one character in one inventory slot. When it matches the highlight target on both
		/// characterId and reg_date, the slot becomes selected and its panel opens; a null
		/// character leaves the slot untouched.
		/// </summary>
		private void ApplyFormingCharacterOffField(NvFormingProxy.FormingCharacter chara, NvCharaSlot slot, NvFormingProxy.FormingCharacter shouldhightlightchara = null)
		{
			if (chara == null)
			{
				return;
			}
			slot.Show(chara);
			slot.SlotAvailable = true;
			if (shouldhightlightchara != null && chara.characterId == shouldhightlightchara.characterId && chara.reg_date == shouldhightlightchara.reg_date)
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

		/// <summary>
		/// Refills the twelve inventory slots for the current page and sub-tab. With a highlight
		/// target, it first switches to the target's sub-tab and to the page that holds it.
		/// </summary>
		private void ApplyCharaInventory(NvFormingProxy.FormingCharacter shouldhightlightchara = null)
		{
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
				mLastSelectedSlot = null;
				mMainDesc.setVisible(false);
				mPetDescPanel.setVisible(false);
			}
			NvFormingProxy.FormingCharacter[] charas = null;
			int slotCount = 0;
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
				charas = mFormingProxy.AllCharas;
				slotCount = mCurrentPlayer.chara_slot;
			}
			else
			{
				charas = mFormingProxy.AllPets;
				slotCount = mCurrentPlayer.pet_slot;
			}
			if (shouldhightlightchara != null)
			{
				mCurrentPortraitPage = GetCharaCurPage(shouldhightlightchara);
			}
			int page = mCurrentPortraitPage;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			// Slot j on page p reads list index j + (p-1)*12; for example page 3, slot 4 reads
			// index 28.
			for (int j = 0; j < mCharasInventory.Length; j++)
			{
				if (j + (page - 1) * 12 < charas.Length)
				{
					ApplyFormingCharacterOffField(charas[j + (page - 1) * 12], mCharasInventory[j], shouldhightlightchara);
					foreach (NvCharaSlot lineageSlot in mLineageCharas)
					{
						// A character already placed in a lineage slot shows as an empty inventory
						// slot.
						if (lineageSlot.HasChara && charas[j + (page - 1) * 12].characterId == lineageSlot.mChara.characterId && charas[j + (page - 1) * 12].reg_date == lineageSlot.mChara.reg_date)
						{
							mCharasInventory[j].Show(null);
							mCharasInventory[j].SlotAvailable = true;
						}
					}
				}
				else
				{
					mCharasInventory[j].Show(null);
					// Empty slots below the owned count stay available, and the rest are
					// unavailable, which OnSlotSelect treats as locked. With pet_slot 30 and fewer
					// than 25 pets, page 3 slots 0 to 5 (indices 24 to 29) stay available and
					// slots 6 to 11 do not.
					if (j + (page - 1) * 12 < slotCount)
					{
						mCharasInventory[j].SlotAvailable = true;
					}
					else
					{
						mCharasInventory[j].SlotAvailable = false;
					}
				}
				if (isNinjaTab)
				{
					// Cleared, then set to the type opposite the current sub-tab.
					mCharasInventory[j].mCanNotSaveCharaType = 0;
					mCharasInventory[j].SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType.Pet);
				}
				else
				{
					mCharasInventory[j].mCanNotSaveCharaType = 0;
					mCharasInventory[j].SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType.Chara);
				}
			}
		}

		private int GetCharaCurPage(NvFormingProxy.FormingCharacter shouldhightlightchara)
		{
			NvFormingProxy.FormingCharacter[] charas = null;
			if (isNinjaTab)
			{
				charas = mFormingProxy.AllCharas;
			}
			else
			{
				charas = mFormingProxy.AllPets;
			}
			int index = 0;
			if (shouldhightlightchara != null)
			{
				for (int i = 0; i < charas.Length; i++)
				{
					if (charas[i] != null && charas[i].characterId == shouldhightlightchara.characterId && charas[i].reg_date == shouldhightlightchara.reg_date)
					{
						index = i;
					}
				}
			}
			return index / 12 + 1;
		}

		private void OnFadeDone(NvUIFader fader)
		{
			// Called by each giver fader as it finishes; a call when the list is already empty
			// also triggers RealFadeDone.
			if (fader != null && m_WaitForOverFade.Contains(fader))
			{
				m_WaitForOverFade.Remove(fader);
			}
			if (m_WaitForOverFade.Count <= 0)
			{
				RealFadeDone();
			}
		}

		private void RealFadeDone()
		{
			// Resets the faders, empties the giver slots and moves them back to their saved
			// positions.
			for (int i = 0; i < mPasserFader.Length; i++)
			{
				mPasserFader[i].Reset();
			}
			for (int j = 1; j < 4; j++)
			{
				mLineageCharas[j].Show(null);
				mLineageCharas[j].transform.localPosition = mOriginPos[j];
			}
			// Mathf.Cos and Mathf.Sin take radians, so the 0 to 360 value is read as radians; the
			// 0.02 to 0.05 magnitude sets the shake offset, and iTween calls OnShakeDone on this
			// object after 0.2 s.
			float angle = UnityEngine.Random.Range(0f, 360f);
			float magnitude = UnityEngine.Random.Range(0.02f, 0.05f);
			Vector3 amount = new Vector3(magnitude * Mathf.Cos(angle), magnitude * Mathf.Sin(angle), 0f);
			Hashtable args = iTween.Hash("oncompletetarget", base.gameObject, "oncomplete", "OnShakeDone", "amount", amount, "time", 0.2f);
			iTween.ShakePosition(mLineageCharas[0].gameObject, args);
			mLineageCharas[0].ImgRank.setVisible(false);
		}

		private void OnShakeDone()
		{
			// Selects the receiver and shows the post-strengthen character in both panels.
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
			}
			mLastSelectedSlot = mLineageCharas[0];
			mLastSelectedSlot.ShowHighlightenBox(true);
			mLastSelectedSlot.ImgRank.setVisible(true);
			mPetDescPanel.setVisible(true);
			mMainDesc.setVisible(false);
			mPetDescPanel.SetDesc(mLineagedChr, true);
			mReceiverDesc.setVisible(true);
			mReceiverDesc.SetDesc(mLineagedChr, false);
			// Releases the locks taken in ApplyStrengthen and opens the popup with the before
			// (mFromChr) and after (mLineagedChr) states.
			Unlock();
			LockTab(false);
			mSuccessPopup.setVisible(true);
			mSuccessPopup.Play(mFromChr, mLineagedChr);
		}

		private void OnPasserTransitionDone(UITweener tw)
		{
			tw.enabled = false;
			if (!(tw != null))
			{
				return;
			}
			// Removes the finished tween's object from m_WaittoTransform; fading starts once no
			// objects remain.
			int index = -1;
			for (int i = 0; i < m_WaittoTransform.Count; i++)
			{
				if (tw.gameObject == m_WaittoTransform[i])
				{
					index = i;
					break;
				}
			}
			if (index >= 0)
			{
				m_WaittoTransform.RemoveAt(index);
			}
			if (m_WaittoTransform.Count <= 0)
			{
				RealPasserTransitionDone();
			}
		}

		private void RealPasserTransitionDone()
		{
			// Only faders on slots that still hold a character play and are awaited; the others
			// get no finish callback.
			for (int i = 0; i < mPasserFader.Length; i++)
			{
				NvCharaSlotBase slotBase = mPasserFader[i].gameObject.GetComponent<NvCharaSlotBase>();
				if (slotBase != null && slotBase.HasChara)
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

		private void OnCloseSuccess(object sender, object context)
		{
			m_IsCanUpdateGold = true;
			if (mSuccessPopup != null)
			{
				// Closing the popup starts the fly-to-bag animation.
				mSuccessPopup.OnClose();
			}
			LinOkPlayAnim();
		}

		/// <summary>
		/// Starts the success sequence from the server reply: the receiver slot shows the updated
		/// character, and each filled giver tweens in 0.2 s onto the receiver's position. The last
		/// tween to finish starts the fading through OnPasserTransitionDone.
		/// </summary>
		private void ApplyStrengthen(NvFormingProxy.FormingCharacter FromChr1, NvFormingProxy.FormingCharacter FromChr2, NvFormingProxy.FormingCharacter FromChr3, NvFormingProxy.FormingCharacter ToChr)
		{
			if (FromChr1 != null)
			{
				Utility.DebugLogWarning("ApplyLineage ===>>> FromChr1: " + FromChr1.characterId + "  name: " + FromChr1.name);
			}
			if (FromChr2 != null)
			{
				Utility.DebugLogWarning("ApplyLineage ===>>> FromChr2: " + FromChr2.characterId + "  name: " + FromChr2.name);
			}
			if (FromChr3 != null)
			{
				Utility.DebugLogWarning("ApplyLineage ===>>> FromChr3: " + FromChr3.characterId + "  name: " + FromChr3.name);
			}
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm("se_inherit");
			mLineagedChr = ToChr;
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
				mLastSelectedSlot = null;
			}
			mMainDesc.setVisible(false);
			mPetDescPanel.setVisible(false);
			mLineageCharas[0].Show(ToChr);
			for (int i = 1; i < 4; i++)
			{
				if (!(mLineageCharas[i] != null) || !mLineageCharas[i].HasChara)
				{
					continue;
				}
				TweenPosition tweenPosition = TweenPosition.Begin(mLineageCharas[i].gameObject, 0.2f, mLineageCharas[0].transform.localPosition);
				tweenPosition.style = UITweener.Style.Once;
				tweenPosition.eventReceiver = base.gameObject;
				tweenPosition.callWhenFinished = "OnPasserTransitionDone";
				mLineageCharas[i].ImgRank.setVisible(false);
				mLineageCharas[i].ShowHighlightenBox(false);
				m_WaittoTransform.Add(mLineageCharas[i].gameObject);
			}
			// Locked until OnShakeDone.
			Lock();
			LockTab(true);
		}

		public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
		{
			MsgBase msgBase = msgObj as MsgBase;
			// Every reply releases the locks first; the strengthen branch locks again inside
			// ApplyStrengthen.
			LockTab(false);
			Unlock();
			if (msgBase.isSuccess)
			{
				switch ((NetworkUtils.ENetworkCmd)msgId)
				{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
					ApplyCharaInventory();
					break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_PET_STRENGTHEN:
				{
					// userObj holds the three givers and then the receiver, in request order; each
					// as cast yields null for an empty giver.
					object[] args = (object[])userObj;
					ApplyStrengthen(args[0] as NvFormingProxy.FormingCharacter, args[1] as NvFormingProxy.FormingCharacter, args[2] as NvFormingProxy.FormingCharacter, args[3] as NvFormingProxy.FormingCharacter);
					break;
				}
				}
			}
		}

		public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
		{
			// A failure only releases the locks; slots and panels stay as they are.
			LockTab(false);
			Unlock();
		}

		public void Update()
		{
			// Runs every frame; a cost needs a receiver plus at least one giver, otherwise the
			// cost drops to 0.
			if (mLineageCharas[0].HasChara && (mLineageCharas[1].HasChara || mLineageCharas[2].HasChara || mLineageCharas[3].HasChara))
			{
				float totalPts = 0f;
				if (mLineageCharas[1].HasChara)
				{
					// A giver of charaType 0 adds pts and any other type adds exp. The sum times
					// gold_training_pet is floored, so givers worth 120 and 35 at rate 2 cost 310.
					totalPts += ((mLineageCharas[1].mChara.charaType != 0) ? mLineageCharas[1].mChara.exp : mLineageCharas[1].mChara.pts);
				}
				if (mLineageCharas[2].HasChara)
				{
					totalPts += ((mLineageCharas[2].mChara.charaType != 0) ? mLineageCharas[2].mChara.exp : mLineageCharas[2].mChara.pts);
				}
				if (mLineageCharas[3].HasChara)
				{
					totalPts += ((mLineageCharas[3].mChara.charaType != 0) ? mLineageCharas[3].mChara.exp : mLineageCharas[3].mChara.pts);
				}
				float goldCost = totalPts * (float)mCurrentPlayer.CostSettings.gold_training_pet;
				int consumeGold = Mathf.FloorToInt(goldCost);
				// The label is only rewritten when the value changes.
				if (consumeGold != m_ConsumeGold)
				{
					m_ConsumeGold = consumeGold;
					mLblConsumeGold.text = consumeGold.ToString();
				}
			}
			else if (m_ConsumeGold != 0)
			{
				m_ConsumeGold = 0;
				mLblConsumeGold.text = "0";
			}
			// The label turns red when the player cannot afford the cost and white otherwise,
			// checked every frame.
			if (mCurrentPlayer.money < m_ConsumeGold)
			{
				mLblConsumeGold.fontColor = Color.red;
			}
			else
			{
				mLblConsumeGold.fontColor = Color.white;
			}
		}

		private void OnPetAdvance()
		{
			// Forwards to the owner through SendMessage, unless a drag is in progress.
			if (m_Owner != null && !NvCursorManager.getInstance().IsDragging)
			{
				m_Owner.gameObject.SendMessage("OnPetAdvance");
			}
		}

		private void LinOkPlayAnim()
		{
			Vector3 localPosition = mLineageCharas[0].gameObject.transform.localPosition;
			if (mLastSelectedSlot != null)
			{
				mLastSelectedSlot.ShowHighlightenBox(false);
				mLastSelectedSlot = null;
			}
			mReceiverDesc.setVisible(false);
			// Lowers z by 20, then tweens the receiver to mLinOkMoveToBagPos in 0.3 s;
			// OnLinOkAnimEnd runs when the tween finishes.
			localPosition.z -= 20f;
			mLineageCharas[0].gameObject.transform.localPosition = localPosition;
			TweenPosition tweenPosition = TweenPosition.Begin(mLineageCharas[0].gameObject, 0.3f, mLinOkMoveToBagPos.localPosition);
			tweenPosition.style = UITweener.Style.Once;
			tweenPosition.eventReceiver = base.gameObject;
			tweenPosition.callWhenFinished = "OnLinOkAnimEnd";
			mLineageCharas[0].ImgRank.setVisible(false);
			Lock();
			LockTab(true);
		}

		private void OnLinOkAnimEnd()
		{
			PlaySuccessEfx();
			// The receiver's character is read before the slots are cleared, so
			// ApplyCharaInventory can switch to its sub-tab and page and highlight it.
			NvFormingProxy.FormingCharacter chara = mLineageCharas[0].mChara;
			for (int i = 0; i < 4; i++)
			{
				mLineageCharas[i].Show(null);
				mLineageCharas[i].transform.localPosition = mOriginPos[i];
			}
			ApplyCharaInventory(chara);
		}

		private void PlaySuccessEfx()
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_fly", false);
			(Singlton.getInstance("SceneManager") as SceneManager).AddScene("FormSuccessScene", null, false);
			// Releases the locks taken in LinOkPlayAnim.
			Unlock();
			LockTab(false);
		}
}
