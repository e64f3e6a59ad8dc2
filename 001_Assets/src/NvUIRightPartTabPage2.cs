/*
 * Shows a paged grid of twelve character slots in a team tab and the details of whichever slot the
 * user picks. Apply wires the slot and button events once, blanks the widgets, registers this
 * object with the forming proxy and asks for the ninja list. The proxy's successful list reply
 * reaches OnPlayerDataOk, and ApplyCharaInventory then fills the slots for the current page and
 * sets each empty slot open or locked. Selecting, dropping or swapping slots moves a single
 * highlight held in mLastSelectedSlot and fills the detail labels. A click on a locked empty slot
 * opens the charge controller's extend screen, whose finish callback unlocks one slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class NvUIRightPartTabPage2 : MonoBehaviour,
                                     IPlayerDataListener
{
    // <Botton's elements>
    public NvUIButton           mButtonRightDown;
    public UISprite             mButtonNinjaSprite;
    public UISprite             mButtonPetSprite;
    public NvUILabel            mPortraitPage;

    public NvUIAttrPanel        mAttrPanel;
    public NvUILineageDesc      mMainDesc;
    public NvUIPetDesc          mPetDesc;

    public NvUILabel            mNinjaName;
    public NvUILabel            mNinjaSchool;
    public NvUILabel            mNinjaLevelValue;
    public NvUILabel            mNinjaLevel;

    [HideInInspector]
    public GameObject           mOwnerTabObj;

    // The ninja slot array
    public NvCharaSlot[]        mCharaInventory = new NvCharaSlot[12];

    /// <summary>
    /// Guards the one-time wiring in Apply, so calling Apply again does not add the event handlers
    /// a second time and make each click or drop fire twice.
    /// </summary>
    private bool                mInited = false;

    // Current Player Handle
    private NvPlayer            mCurrentPlayer;
    // The NvFormingProxy for this player
    private NvFormingProxy      mFormingProxy;
    // Last slot which was selected
    private NvCharaSlot         mLastSelectedSlot;

    [HideInInspector]
    public TeamTabType          ownerType = TeamTabType.MAX;        //宠物或者忍者
    
    /// <summary>
    /// Stays null until a locked empty slot is clicked, when OnSlotSelect or the UnlockSlot
    /// coroutine fetches it from the player manager; RealInit re-hooks the unlock callback only
    /// once it is set.
    /// </summary>
    private ChargeSceneController mChargeSceneController = null;
    
    // SE文件操作接口
    private NvSoundController    mSoundController;
    // IsNinjaTab: set true as default 
    private bool                isNinjaTab = true;
    /// <summary>
    /// One-based page; page p covers entries (p-1)*12 through (p-1)*12+11 of AllCharas. Apply does
    /// not reset it, so a reapplied tab reloads the page it was last on.
    /// </summary>
    private int                 mCurrentPortraitPage = 1;
    /// <summary>
    /// Fixed limit for the arrow buttons, not derived from the character count, so later pages can
    /// hold only empty or locked slots.
    /// </summary>
    private int                 mMaxPortraitPage = 10;

    /// <summary>
    /// Can be called more than once. Each call hides the detail widgets, blanks every slot as open,
    /// registers the listeners, drops any highlight and requests a fresh list; only the first call
    /// does the wiring.
    /// </summary>
    public void Apply ()
    {
        if (!mInited) {
            mInited = true;
            // The player and its forming proxy are cached on the first call only, so a later
            // change of CurrentPlayer does not reach this page.
            mCurrentPlayer = NvPlayerManager.getInstance ().CurrentPlayer;
            mFormingProxy = mCurrentPlayer.GetProxy ((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;

            mButtonRightDown.eventOnClick += OnBtnRightDownClicked;

         
            mPortraitPage.text = mCurrentPortraitPage.ToString () + "/" + mMaxPortraitPage.ToString ();

            // Every element of mCharaInventory must be assigned, since a null entry throws here.
            foreach (NvCharaSlot slot in mCharaInventory) {
                slot.eventOnSelected += OnSlotSelect;
                slot.eventOnDropExchange += OnSlotOnDropExchange;
                slot.eventOnDrop += OnSlotOnDrop;
                slot.eventOnBeginDrag += OnSlotBeginDrag;
            }

            mSoundController = Singlton.getInstance ("NvSoundController") as NvSoundController;
        }

        mButtonRightDown.setVisible (false);
        mAttrPanel.setVisible (false);
        mMainDesc.setVisible (false);
        mPetDesc.setVisible (false);

        mNinjaName.setVisible (false);
        mNinjaSchool.setVisible (false);
        mNinjaLevel.setVisible (false);
        mNinjaLevelValue.setVisible (false);           

        // Slots stay blank and open only until the list reply arrives; ApplyCharaInventory then
        // sets the real contents and lock state.
        foreach (NvCharaSlot slot in mCharaInventory) {
            slot.SlotAvailable = true;
            slot.Show (null);
        }

        // Registered before RealInit sends the request, so the reply can reach OnPlayerDataOk;
        // OnDestroy removes both registrations.
        mFormingProxy.RegisterPlayerDataListener (60001u, this);
        mFormingProxy.RegisterPlayerDataListener (60013u, this);
        
        if (mLastSelectedSlot != null) {
            mLastSelectedSlot.ShowHighlightenBox (false);
            mLastSelectedSlot = null;
        }

        RealInit ();
    }

    /// <summary>
    /// The list arrives asynchronously through OnPlayerDataOk. On the first Apply the controller is
    /// still null, and the callback is hooked later by UnlockSlot.
    /// </summary>
    void RealInit ()
    {
        mFormingProxy.RequestCharaList ((int)NvConst.eCharacterType.Ninja);
        
        if(mChargeSceneController != null)
        {
           mChargeSceneController.m_ExtendCtrl.m_CustomCB
                = new ChargeSceneModel.ReqFinishCb(this.OnUnlockSlot);
        }
    }

    void OnDestroy ()
    {
        // The null check covers an object destroyed before Apply ever ran.
        if (mFormingProxy != null) {
            mFormingProxy.UnregisterPlayerDataListener (60001u, this);
            mFormingProxy.UnregisterPlayerDataListener (60013u, this);
        }
    }

    //*******     Sprite Logic Begin          *********
    void OnLittleNinjaTab (object sender)
    {

        // Acts only on a real change, so a repeated click plays no sound. It swaps the two check
        // sprites but does not reload the slots.
        if (!isNinjaTab) 
        {
            mSoundController.PlaySe("se_click");
            isNinjaTab = true;
            NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, true);
            NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, false);
        }
    }

    void OnLittlePetTab (object sender)
    {

        if (isNinjaTab) 
        {
            mSoundController.PlaySe("se_click");
            isNinjaTab = false;
            NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite, false);
            NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite, true);
        }
    }

    void OnLeftArrow (object sender)
    {
        // Keeps the page within 1..mMaxPortraitPage and ignores clicks at the edge. A page change
        // rebuilds the slots from the proxy's AllCharas without a new request.
        if (mCurrentPortraitPage > 1)
        {
            mSoundController.PlaySe("se_click");
            --mCurrentPortraitPage;

            mPortraitPage.text = mCurrentPortraitPage.ToString () + "/" + mMaxPortraitPage.ToString ();

            ApplyCharaInventory (mCurrentPortraitPage);
        }
    }

    void OnRightArrow (object sender)
    {
        if (mCurrentPortraitPage < mMaxPortraitPage) 
        {
            mSoundController.PlaySe("se_click");
            ++mCurrentPortraitPage;

            mPortraitPage.text = mCurrentPortraitPage.ToString () + "/" + mMaxPortraitPage.ToString ();

            ApplyCharaInventory (mCurrentPortraitPage);
        }
    }
    //*******     Sprite Logic End            *********

    void OnBtnRightDownClicked (object sender, object context)
    {
        if(ownerType == TeamTabType.FORM_NINJA)
        {   
        }
    }
   

    /// <summary>
    /// Polls once per frame until the player manager's ChargeController is non-null, then hooks
    /// OnUnlockSlot as the finish callback and opens the ninja extend screen. If the field is
    /// already set when the coroutine starts, the loop is skipped and everything runs on its first
    /// step.
    /// </summary>
    IEnumerator UnlockSlot()
    {
       while(mChargeSceneController == null)
       {
            yield return new WaitForEndOfFrame();
            mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
       }

       

         mChargeSceneController.m_ExtendCtrl.m_CustomCB
                = new ChargeSceneModel.ReqFinishCb(this.OnUnlockSlot);

   
         mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
     
    }

    /// <summary>
    /// Branches on the slot's two flags. A slot that is unavailable and empty opens the extend
    /// screen. A slot that is unavailable but holds a character becomes the highlighted selection.
    /// An available slot gets no action here.
    /// </summary>
    void OnSlotSelect (object sender, object context)
    {
        NvCharaSlot slot = sender as NvCharaSlot;

        if (!slot.SlotAvailable && !slot.HasChara) 
        {

            // On the first click the controller is fetched and the work handed to UnlockSlot,
            // which hooks the unlock callback before opening the screen; later clicks open it
            // directly.
            if(mChargeSceneController == null)
            {
               mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
               StartCoroutine("UnlockSlot");
               return;
            }

            mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
        } else if (!slot.SlotAvailable && slot.HasChara) {

            if (mLastSelectedSlot != null) {
                mLastSelectedSlot.ShowHighlightenBox (false);
            }
            mLastSelectedSlot = slot;
            slot.ShowHighlightenBox (true);

            mSoundController.PlaySe("se_choose");

            ApplyDescription (slot.mChara);
            // The right-down button is shown only for characters that CheckCharaCanbeDismissed
            // accepts.
            if (CheckCharaCanbeDismissed(slot.mChara)) {
                mButtonRightDown.setVisible (true);
            } else {
                mButtonRightDown.setVisible (false);
            }
        }
    }
  
    /// <summary>
    /// Runs when the extend request finishes and opens only the first unavailable empty slot on the
    /// current page, one slot per callback. It does not change the player's chara_slot, which
    /// ApplyCharaInventory reads on the next rebuild.
    /// </summary>
    void OnUnlockSlot()
    {
        foreach (NvCharaSlot slot in mCharaInventory) {
            if (!slot.SlotAvailable && !slot.HasChara) {
                slot.SlotAvailable = true;
                break;
            }
        }
    }

    bool CheckCharaCanbeDismissed (NvFormingProxy.FormingCharacter chr)
    {
        // 无敌武僧不能解雇,0415：无敌武僧放到5000级以后

        if (chr == null )
        {
            return false;
        }
        // The check is inclusive at both ends: id 500001 gives false and 499999 gives true.
        if(chr.characterId >= 500001 &&
            chr.characterId <= NvConst.kPlayerCharaIdRangeMax )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Dragging clears the selection, shows the dragged slot's character and hides the button until
    /// the drop.
    /// </summary>
    void OnSlotBeginDrag (object sender, object context)
    {
        NvCharaSlot slot = sender as NvCharaSlot;

        if (mLastSelectedSlot != null) {
            mLastSelectedSlot.ShowHighlightenBox (false);
            mLastSelectedSlot = null;
        }

        ApplyDescription (slot.mChara);
        mButtonRightDown.setVisible (false);
    }

    /// <summary>
    /// The sender is the slot dropped on and becomes highlighted. A non-null context is taken as
    /// the source slot, and its character drives both the button and the description; otherwise the
    /// target's character does.
    /// </summary>
    void OnSlotOnDrop (object sender, object context)
    {
        if (mLastSelectedSlot != null) {
            mLastSelectedSlot.ShowHighlightenBox (false);
        }
        mLastSelectedSlot = sender as NvCharaSlot;
        mLastSelectedSlot.ShowHighlightenBox (true);

        mSoundController.PlaySe("se_put");

        NvFormingProxy.FormingCharacter chr = (context != null) 
                                              ? ((context as NvCharaSlot).mChara) 
                                              : ((sender as NvCharaSlot).mChara);
        if( CheckCharaCanbeDismissed(chr) ) {
            mButtonRightDown.setVisible (true);
        }
        else {
            mButtonRightDown.setVisible (false);
        }

        // The same context-or-sender choice as above; change both together or the button and the
        // description will disagree.
        if (context != null) {
            ApplyDescription ((context as NvCharaSlot).mChara);
        } else {
            ApplyDescription ((sender as NvCharaSlot).mChara);
        }
    }

    /// <summary>
    /// The context is the source slot and the sender is the target. Both are cast with as, so a
    /// non-slot context reaches Exchange as null.
    /// </summary>
    void OnSlotOnDropExchange (object sender, object context)
    {
        NvCharaSlot source = context as NvCharaSlot;
        NvCharaSlot target = sender as NvCharaSlot;

        target.Exchange (source);

        if (mLastSelectedSlot != null) {
            mLastSelectedSlot.ShowHighlightenBox (false);
        }

        mLastSelectedSlot = target;
        target.ShowHighlightenBox (true);

        // Read after Exchange, so it shows whatever the target holds once the exchange is done.
        ApplyDescription (target.mChara);

        if (CheckCharaCanbeDismissed(target.mChara)) {
            mButtonRightDown.setVisible (true);
        } else {
            mButtonRightDown.setVisible (false);
        }
    }

    // Apply panel info
    void ApplyDescription (NvFormingProxy.FormingCharacter chr)
    {
        // A null character hides the four labels and the attribute panel; ApplyCharaInventory uses
        // this to clear the panel.
        if (chr != null) {			
            mNinjaName.setVisible (true);
            mNinjaSchool.setVisible (true);
            mNinjaLevel.setVisible (true);
            mNinjaLevelValue.setVisible (true);

            NvLocalizationManager m_LocalMgr = Singlton.getInstance ("NvLocalizationManager") as NvLocalizationManager;
            string schoolLocKey = Utility.School2LocKey (chr.school);

            mNinjaName.text = Utility.Rank2ColorCode (chr.rank) + chr.name;
            // The [000000] prefix is an NGUI colour tag for black text.
            mNinjaSchool.text = "[000000]" + m_LocalMgr.GetValue (schoolLocKey);
            mNinjaLevel.text = m_LocalMgr.GetValue ("Level");
            mNinjaLevelValue.text = "[000000]" + chr.characterLv;
            			
            mAttrPanel.setVisible (true);
            // The attribute panel also receives the pets currently on the field, not just the
            // character.
            mAttrPanel.SetAttr (chr, mFormingProxy.PetsOnField);

        } else {
            mNinjaName.setVisible (false);
            mNinjaSchool.setVisible (false);
            mNinjaLevel.setVisible (false);
            mNinjaLevelValue.setVisible (false);
            mAttrPanel.setVisible (false);
        }
    }

    void ApplyFormingCharacterOffField (NvFormingProxy.FormingCharacter chara, NvCharaSlot slot)
    {
        // A null entry leaves the slot as it was, without changing its content or availability.
        if (chara != null) {
            slot.Show (chara);
            slot.SlotAvailable = true;
        }
    }

    // Apply current page ninja slot array
    void ApplyCharaInventory (int page)
    {
        // The selection is dropped because the slots are about to be refilled and may hold other
        // characters.
        if (mLastSelectedSlot != null) {
            mLastSelectedSlot.ShowHighlightenBox (false);
            mLastSelectedSlot = null;
        }

        ApplyDescription (null);
        mButtonRightDown.setVisible (false);

        NvFormingProxy.FormingCharacter[] charas = mFormingProxy.AllCharas;
        // The player's slot count spans all pages, so it is compared against the overall index
        // rather than the slot index on the page.
        int available_slot = mCurrentPlayer.chara_slot;

        for (int i = 0; i < mCharaInventory.Length; ++i) {
            // For example, on page 2 with i=3 the index is 15. With 14 characters and chara_slot
            // 20, that slot shows empty and open; with chara_slot 15 it is locked, because 15 < 15
            // is false.
            if (i + (page - 1) * 12 < charas.Length) {
                ApplyFormingCharacterOffField (charas [i + (page - 1) * 12],
                    mCharaInventory [i]);
            } else {
                mCharaInventory [i].Show (null);
                if (i + (page - 1) * 12 < available_slot) {
                    mCharaInventory [i].SlotAvailable = true;
                } else {
                    mCharaInventory [i].SlotAvailable = false;
                }
            }
        }
    }

    /// <summary>
    /// Only a successful chara-list reply rebuilds the slots; every other message id falls to the
    /// default branch and is ignored. msgObj must be a MsgBase, because a null cast throws at
    /// isSuccess.
    /// </summary>
    public void OnPlayerDataOk (NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        MsgBase msg = msgObj as MsgBase;

        if (msg.isSuccess) {
            NetworkUtils.ENetworkCmd msgType = (NetworkUtils.ENetworkCmd)msgId;
            switch (msgType) {
            case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST: {
                ApplyCharaInventory (mCurrentPortraitPage);
                break;
            }
          
            default:
                break;
            }
        }
    }

    /// <summary>
    /// Failures are ignored, so after a failed list request the slots stay blank and open as Apply
    /// left them.
    /// </summary>
    public void OnPlayerDataFailed (NvPlayer player, uint msgId, string errMessage, object userObj)
    {
    }
}
