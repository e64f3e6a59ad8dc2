/*
 * Runs the ninja evolution tab: the player drags characters from a paged, twelve-slot inventory
 * into two evolution slots, and drop handlers check rank, school and main-character rules,
 * swapping back any drop that breaks them. Update recomputes the gold cost every frame. A button
 * starts a coroutine that shows message boxes and waits on their callbacks through the shared
 * CurUserChooseToLineageStep before sending the evolution request. Replies arrive through the
 * IPlayerDataListener callbacks. A successful evolution reply starts an animation chain: slot 1
 * tweens onto slot 0 and fades, slot 0 shakes, a success popup opens, and closing it flies slot 0
 * away and redraws the inventory. ApplyTab must run first, because it fetches the managers, proxy
 * and player that every other method uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class NvUIFormingNinjaEvolutionPage : NvUIFormTabBase, IPlayerDataListener
{
    public enum PAYTYPE
    {
        gold,
        mcoin
    }
   

    /// <summary>
    /// One page of inventory. Page p shows characters p-1 times 12 through p-1 times 12 plus 11 of
    /// mFormingProxy.AllCharas, so page 2 covers indices 12 to 23.
    /// </summary>
    public NvCharaSlot[] mCharasInventory = new NvCharaSlot[12];
    public NvUILineageDesc mMainDesc;

    /// <summary>
    /// Opened in OnShakeDone with the before and after characters, and closed in OnCloseSuccess
    /// before slot 0 flies away.
    /// </summary>
    public NvUIEvolutionSuccess mSuccessPopup;

        
    /// <summary>
    /// Update rewrites this label every frame: it is blank when no cost applies, and red when the
    /// player's money is below m_ConsumeGold.
    /// </summary>
    public NvUILabel mLblConsumeGold;

                
    public NvUILabel mPortraitPage;
     
    public UILabel mStaticAdvanceRequest;

    /// <summary>
    /// The slot whose highlight box is lit and whose character mMainDesc shows. Handlers switch the
    /// old slot's box off before storing a new one.
    /// </summary>
    private NvCharaSlot mLastSelectedSlot;
    /// <summary>
    /// Target local position for the final tween in LinOkPlayAnim, which moves slot 0 here before
    /// the slots are cleared.
    /// </summary>
    public Transform mLinOkMoveToBagPos;

  
    /// <summary>
    /// Guards the one-time part of ApplyTab, so slot events are not subscribed a second time when
    /// the tab is opened again.
    /// </summary>
    private bool mInited;

    private NvPlayer mCurrentPlayer;
    private NvFormingProxy mFormingProxy;
    private NvTutorial mTutorial;
    /// <summary>
    /// Written by Update each frame. It is 0 when either evolution slot is empty and -1 while an
    /// evolution is running. WaitForUserChooseToLineage compares the player's money against it.
    /// </summary>
    private int m_ConsumeGold;

    /// <summary>
    /// Null until a locked inventory slot is clicked, or until the UnlockSlot coroutine finds the
    /// controller on NvPlayerManager.
    /// </summary>
    private ChargeSceneController mChargeSceneController;

    private NvSoundController mSoundController;
    private NvLocalizationManager m_LocalMgr;
    private NvCommonUIManager m_CommonUIMgr;

    /// <summary>
    /// Handshake between the coroutine and the dialog callbacks. The coroutine notes the value and
    /// polls until a callback changes it. A value of -1 means stop; an increment means go on to the
    /// next check.
    /// </summary>
    private int CurUserChooseToLineageStep = 0;

    /// <summary>
    /// Set when the evolution request is sent, and cleared in OnLinOkAnimEnd or when the server
    /// reports the evolution as unsuccessful. While it is set, GetGoldCost returns -1, so the cost
    /// label stays blank.
    /// </summary>
    private bool IsEvolutioning = false;


    /// <summary>
    /// After a successful evolution, slot 0 keeps the result: ApplyLineage tweens slot 1 onto slot
    /// 0, and slot 1 is then faded out and emptied.
    /// </summary>
    public NvCharaSlot[] mLineageCharas = new NvCharaSlot[2]; //0从左往右，1从右往左
    /// <summary>
    /// Filled in ApplyTab from the NvUIFader component found on each evolution slot.
    /// </summary>
    public NvUIFader[] mPasserFader = new NvUIFader[2];
    public UISprite[] m_CheckImg = new UISprite[2];

    /// <summary>
    /// ApplyTab stores the starting local positions of both evolution slots in entries 0 and 1, and
    /// OnLinOkAnimEnd restores them after the tweens have moved the slots. RealFadeDone moves slot
    /// 1 to entry 2.
    /// </summary>
    private Vector3[] mOriginPos = new Vector3[3];

  
    /// <summary>
    /// One-based page number. ApplyTab resets it to 1 and reads the page count from the player's
    /// CostSettings.
    /// </summary>
    private int mCurrentPortraitPage = 1;
    private int mMaxPortraitPage = 10;
    /// <summary>
    /// The evolved character taken from the request context. It is shown in slot 0 and in mMainDesc
    /// once the animations finish.
    /// </summary>
    private NvFormingProxy.FormingCharacter mLineagedChr;
    /// <summary>
    /// The source character from the reply context, passed to the success popup and cleared when
    /// the popup closes.
    /// </summary>
    private NvFormingProxy.FormingCharacter mCharaBeforeEvolution;
             
        
    
        
    /// <summary>
    /// Faders whose completion is still awaited; RealFadeDone runs only after OnFadeDone has
    /// emptied this list.
    /// </summary>
    private List<NvUIFader> m_WaitForOverFade = new List<NvUIFader>();
    /// <summary>
    /// Objects of evolution slots with a running position tween; the fade starts once
    /// OnPasserTransitionDone has removed the last one.
    /// </summary>
    private List<GameObject> m_WaittoTransform = new List<GameObject>();

    /// <summary>
    /// Called each time the tab opens. The guarded block wires things up once; the rest empties
    /// every slot, resets the page counter and asks the proxy for a fresh character list.
    /// </summary>
    public override void ApplyTab()
    {
        base.ApplyTab();
        if (!mInited)
        {
            m_CommonUIMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            m_LocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
            mFormingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;


            // Both evolution slots get the drag handlers. Each exchange event has two subscribers:
            // OnSlotOnDropExchange, which swaps the slots, and then OnSpeSlotOnDropExchange, which
            // validates the result. Multicast delegates run in subscription order, so validation
            // sees the swapped state and can undo it with RecoverDropOrExchange.
            for (int i = 0; i < 2; i++)
            {
                mOriginPos[i] = mLineageCharas[i].transform.localPosition;
                mPasserFader[i] = mLineageCharas[i].GetComponent<NvUIFader>();   // each fader sits on its slot and reports here
                mPasserFader[i].eventReceiver = gameObject;
                mLineageCharas[i].eventOnSelected += OnSlotSelect;
                mLineageCharas[i].eventOnBeginDrag += OnSlotBeginDrag;
                mLineageCharas[i].eventOnDrop += OnSlotOnDrop;
                mLineageCharas[i].eventOnDropExchange += OnSlotOnDropExchange;

                // Only evolution slots get eventAfterDrop, so the rank and school checks in
                // OnSpeSlotOnDrop never run for drops into the inventory.
                mLineageCharas[i].eventAfterDrop += new OnElementTriggered(OnSpeSlotOnDrop);
                mLineageCharas[i].eventOnDropExchange += new OnElementTriggered(OnSpeSlotOnDropExchange);
                
            }

            // Inventory slots get the same handlers as evolution slots, minus the after-drop
            // check. Any exchange that touches an evolution slot is therefore still validated.
            foreach (NvCharaSlot obj in mCharasInventory)
            {
                obj.eventOnBeginDrag += OnSlotBeginDrag;
                obj.eventOnDrop += OnSlotOnDrop;
                obj.eventOnDropExchange += OnSlotOnDropExchange;
                obj.eventOnDropExchange += new OnElementTriggered(OnSpeSlotOnDropExchange);
                obj.eventOnSelected += OnSlotSelect;
            }
            
            mStaticAdvanceRequest.text = m_LocalMgr.GetValue("EvolutionReciveShowText");
            mInited = true;
        }
        // Registered on every open and removed in CloseTab, so list and evolution replies reach
        // this page only while the tab is showing.
        mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
        mFormingProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_NINJA_EVOLUTION, this);

        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
        }
        mMainDesc.setVisible(false);
        mSuccessPopup.setVisible(false);

        mCurrentPortraitPage = 1;
        mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_ninja_page;
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

        // Inventory slots are emptied and made available here. ApplyCharaInventory fills them once
        // the list reply arrives.
        foreach (var obj in mCharasInventory)
        {
            obj.Show(null);
            obj.SlotAvailable = true;
            obj.ShowHighlightenBox(false);
            obj.SetInit();
        }




        mLblConsumeGold.text = "0"; 

        // Both evolution slots are cleared too, so a pair left from an earlier visit does not
        // carry over.
        for (int i = 0; i < 2; i++)
        {
            mLineageCharas[i].Show(null);
            mLineageCharas[i].SlotAvailable = true;
            mLineageCharas[i].ShowHighlightenBox(false);
            mLineageCharas[i].SetInit();
        }

        mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;


        RealInit();

        // Drops any animation waits left over from an earlier visit.
        m_WaitForOverFade.Clear();
        m_WaittoTransform.Clear();
    }

    /// <summary>
    /// Locks input only when RequestCharaList reports that a request went out; OnPlayerDataOk or
    /// OnPlayerDataFailed unlocks it. If a charge controller is already known, its extend callback
    /// is pointed back at OnUnlockSlot.
    /// </summary>
    private void RealInit()
    {
        if (mFormingProxy.RequestCharaList((int)MsgCharaList.CONTENT.ALL))
        {
            Lock();
        }

        if (mChargeSceneController != null)
        {
            mChargeSceneController.m_ExtendCtrl.m_CustomCB = OnUnlockSlot;

        }
        
    }

    /// <summary>
    /// Jumps to the page holding the last usable slot, using ceiling division: a chara_slot of 25
    /// gives 36 / 12 = 3. It then redraws, so newly unlocked slots appear.
    /// </summary>
    private void OnUnlockSlot()
    {
        mCurrentPortraitPage = (mCurrentPlayer.chara_slot + 11) / 12;
        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
        ApplyCharaInventory();
    }
    public override void CloseTab()
    {
        base.CloseTab();

        // Null when ApplyTab never ran, which means nothing was registered.
        if(mFormingProxy != null)
        {
            mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
            mFormingProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_NINJA_EVOLUTION, this);
        }
    }

    /// <summary>
    /// Steps back one page and hides the description. Nothing happens on page 1 or while a drag is
    /// in progress.
    /// </summary>
    private void OnLeftArrow(object sender)
    {
        if (NvCursorManager.getInstance().IsDragging == false)   //开始拖动的时候禁止切换
        {
            if (mCurrentPortraitPage > 1)
            {
                mSoundController.PlaySe("se_click", false);

                mCurrentPortraitPage = mCurrentPortraitPage - 1;
                mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
                ApplyCharaInventory();
                mMainDesc.setVisible(false);
            }
        }
    }


    /// <summary>
    /// Steps forward one page, stopping at mMaxPortraitPage.
    /// </summary>
    private void OnRightArrow(object sender)
    {
        if (NvCursorManager.getInstance().IsDragging == false)   //开始拖动的时候禁止切换
        {
            if (mCurrentPortraitPage < mMaxPortraitPage)
            {
                mSoundController.PlaySe("se_click", false);

                mCurrentPortraitPage = mCurrentPortraitPage + 1;
                mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
                ApplyCharaInventory();
                mMainDesc.setVisible(false);
            }
        }
    }


    /// <summary>
    /// Jumps straight to page 1.
    /// </summary>
    private void OnLeftArrow1(object sender)
    {
        if (NvCursorManager.getInstance().IsDragging == false)   //开始拖动的时候禁止切换
        {
            if (mCurrentPortraitPage > 1)
            {
                mSoundController.PlaySe("se_click", false);

                mCurrentPortraitPage = 1;
                mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
                ApplyCharaInventory();
            }
        }
    }


    /// <summary>
    /// Jumps to the last page that holds characters. With 13 characters, (13 + 11) / 12 = 2. With
    /// none, the result is 0 and is clamped to page 1.
    /// </summary>
    private void OnRightArrow1(object sender)
    {
        if (NvCursorManager.getInstance().IsDragging == false)   //开始拖动的时候禁止切换
        {
            mSoundController.PlaySe("se_click", false);

                     
            mCurrentPortraitPage = (mFormingProxy.AllCharas.Length + 11) / 12;
            mCurrentPortraitPage = mCurrentPortraitPage < 1 ? 1 : mCurrentPortraitPage;
            mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
            ApplyCharaInventory();

        }
    }

    /// <summary>
    /// Runs when the success popup is dismissed; it closes the popup and starts the fly-away tween
    /// that ends in OnLinOkAnimEnd.
    /// </summary>
    private void OnCloseSuccess()
    {         
        mCharaBeforeEvolution = null;
        
        if (mSuccessPopup != null)
        {
            mSuccessPopup.OnClose();
        } 
        LinOkPlayAnim();
    }



    /// <summary>
    /// Runs the check-and-confirm sequence as a coroutine, so it can wait across frames for the
    /// player's answers.
    /// </summary>
    private void ButtonBeginEvolutiontOnClick()
    {
        StartCoroutine(WaitForUserChooseToLineage());
    }

    /// <summary>
    /// Every failing check overwrites msg, so only the last failing check's text is shown; for
    /// example, a school mismatch plus equipment shows the equipment message. Any error leads to an
    /// OK-only box whose callback sets the step to -1, which skips everything after it. With both
    /// slots filled and no error, up to two OK/Cancel confirmations follow. The request goes out
    /// only if the step is still non-negative.
    /// </summary>
    private IEnumerator WaitForUserChooseToLineage()                   
    {
        CurUserChooseToLineageStep = 0;   //循环开始，对步骤初始化为0， 用于标志用户的选择（不成功的情况下）
        int laststep = CurUserChooseToLineageStep;



        string msg = string.Empty;


        if (NvCursorManager.getInstance().IsDragging == false)  //开始拖动的时候禁止突破，防止潜在的bug触发
        {
            string title = m_LocalMgr.GetValue("Lineage");
            // The target and source characters are read from the evolution slots through the
            // ELineageChrType indices.
            NvFormingProxy.FormingCharacter ToChr = mLineageCharas[(int)ELineageChrType.Lineage_Rank].mChara;
            NvFormingProxy.FormingCharacter FromChr = mLineageCharas[(int)ELineageChrType.Sublimated_Rank].mChara;

            if (ToChr != null && FromChr != null)
            {
                if (ToChr.rank != FromChr.rank)
                {
                    msg = m_LocalMgr.GetValue("CantRankAvolutionSinceWrony");
                }
                if (ToChr.school != FromChr.school)
                {
                    msg = m_LocalMgr.GetValue("CantSchoolAvolutionSinceWrony");
                }

                // m_ConsumeGold comes from Update and is 0 when a slot is empty.
                if (mCurrentPlayer.money < m_ConsumeGold)
                {
                    msg = m_LocalMgr.GetValue("NotEnoughFeeForEvolution");
                }
                if(FromChr.IsMainChara)
                {
                    msg = m_LocalMgr.GetValue("CantRankSinceYourGiverIsMainChara");
                }
                if (FromChr.hasEquipmentsOrCrafts)
                {
                    msg = m_LocalMgr.GetValue("CantDismissDueToEquipmentsOrCrafts").Replace("%1", FromChr.name);   // 角色有装备或者奥义，不能培养
                }

            }
            else
            {
                msg = m_LocalMgr.GetValue("CantRankSinceEmptyChara");
            }

            // When either slot is empty, the error path always sets the step to -1, so the later
            // FromChr checks are skipped.
            if (msg != string.Empty)
            {
                laststep = CurUserChooseToLineageStep;
                m_CommonUIMgr.showMessageBox(msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, new NvUIDialogBase.OnEndModal(CanNotContinue));

                // Polls every 0.1 seconds until CanNotContinue changes the step from 0 to -1.
                while (CurUserChooseToLineageStep == laststep)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }


            if (CurUserChooseToLineageStep >= 0)
            {
 


                // A positive position on the source character asks for confirmation. OK raises the
                // step, say from 0 to 1, so the loop exits and the next check can run; Cancel sets
                // -1.
                if (FromChr.position > 0)
                {
                    laststep = CurUserChooseToLineageStep;
                    msg = m_LocalMgr.GetValue("IsEvolutionWhenOnForming");
                    m_CommonUIMgr.showMessageBox(msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, new NvUIDialogBase.OnEndModal(ChooseCanContinue));

                    while (CurUserChooseToLineageStep == laststep)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                // A second confirmation for a source character above level 20. After both
                // confirmations are accepted, the step has gone from 0 to 2.
                if (FromChr.characterLv > 20)
                {
                    laststep = CurUserChooseToLineageStep;
                    msg = m_LocalMgr.GetValue("IsEvolutionWhenFromChrLevelIsHigh");
                    m_CommonUIMgr.showMessageBox(msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, new NvUIDialogBase.OnEndModal(ChooseCanContinue));

                    while (CurUserChooseToLineageStep == laststep)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }                              

                
            }



            //向server请求进化
            if (CurUserChooseToLineageStep >= 0)
            {
          
                // IsEvolutioning makes GetGoldCost return -1 until the evolution finishes. Lock
                // and LockTab hold input until OnPlayerDataOk or OnPlayerDataFailed releases it.
                mFormingProxy.RequestEvolution(ToChr, FromChr);
                IsEvolutioning = true;

                Lock();
                LockTab(true);
            }
        }
    }


    /// <summary>
    /// Sets the step to -1, so a waiting coroutine stops. It then opens the insufficient-coin view,
    /// loading ChargeScene first when no ChargeSceneController exists yet.
    /// </summary>
    private void BuyMcoin(int result, object userContext)  //买mcoin
    {
        CurUserChooseToLineageStep = -1;

                
        SceneManager scnMgr = Singlton.getInstance("SceneManager") as SceneManager;
        ChargeSceneController sceneController = GameObject.FindObjectOfType(typeof(ChargeSceneController)) as ChargeSceneController;


        if (sceneController == null)
        {
  

            Lock();
            scnMgr.AddScene("ChargeScene", onLoadChargeScene, true);
        }
        else
        {
            onLoadChargeScene(string.Empty);
        }
    }

    /// <summary>
    /// Scene-load callback; it looks the controller up again because the scene has only just been
    /// added.
    /// </summary>
    private void onLoadChargeScene(string name)
    {
        ChargeSceneController sceneController = GameObject.FindObjectOfType(typeof(ChargeSceneController)) as ChargeSceneController;
        sceneController.InsuffientNCoin();
    }

    /// <summary>
    /// Dialog result 1 advances the step by one; any other result sets it to -1.
    /// </summary>
    private void ChooseCanContinue(int result, object userContext)  //如果可以继续进化，会继续循环，否则终止
    {
        if (result == 1)
        {
            CurUserChooseToLineageStep = CurUserChooseToLineageStep + 1;
        }
        else
        {
            CurUserChooseToLineageStep = -1;
        }
    }

    /// <summary>
    /// Ends the coroutine's sequence whatever button was pressed.
    /// </summary>
    private void CanNotContinue(int result, object userContext)
    {
        CurUserChooseToLineageStep = -1;
    }

    /// <summary>
    /// Waits one frame at a time until NvPlayerManager exposes the charge controller, then points
    /// its extend callback at OnUnlockSlot, so the inventory redraws after an expansion.
    /// </summary>
    private IEnumerator UnlockSlot()  //展开额外几个slots
    {
        while (mChargeSceneController == null)
        {
            yield return new WaitForEndOfFrame();
            mChargeSceneController = NvPlayerManager.getInstance().ChargeController;

        }

        mChargeSceneController.m_ExtendCtrl.m_CustomCB = OnUnlockSlot;
        mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
    }




    /// <summary>
    /// A locked, empty slot opens the slot-extension view. Any other click clears the current
    /// selection and, if the slot holds a character, selects it and shows its details. Clicking an
    /// empty slot that is open only clears the selection.
    /// </summary>
    private void OnSlotSelect(object sender, object context)
    {
        NvCharaSlot clickedItem = (sender as NvCharaSlot);

        if (clickedItem.SlotAvailable == false && clickedItem.HasChara == false)  //打开这个栏位腾出空间的选项
        {
            if (mChargeSceneController == null)
            {
                mChargeSceneController = NvPlayerManager.getInstance().ChargeController;

                StartCoroutine("UnlockSlot");
            }
            else
            {
                mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
            }
        }
        else
        {
            if (mLastSelectedSlot != null)
            {
                mLastSelectedSlot.ShowHighlightenBox(false);
                mLastSelectedSlot = null;
                mMainDesc.setVisible(false);

            }
            if (clickedItem.HasChara)
            {
                mLastSelectedSlot = clickedItem;
                clickedItem.ShowHighlightenBox(true);

                mSoundController.PlaySe("se_choose", false);

                mMainDesc.setVisible(true);
                mMainDesc.SetDesc(clickedItem.mChara, true);
            }
        }
        
         
    }


    /// <summary>
    /// Locks the tab for the length of the drag; OnSlotOnDrop or OnSlotOnDropExchange unlocks it.
    /// </summary>
    void OnSlotBeginDrag(object sender, object context)
    {

        LockTab(true);


        NvCharaSlot s = sender as NvCharaSlot;

              
        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
        }
        mMainDesc.setVisible(false);
       

    }

    /// <summary>
    /// Selects the slot that received the drop. The description shows the character of the context
    /// slot when one is given, otherwise the character of the receiving slot.
    /// </summary>
    void OnSlotOnDrop(object sender, object context)  //拖动到进化槽里通过这里设置
    {
        LockTab(false);

        if (mLastSelectedSlot != null)
        {
           mLastSelectedSlot.ShowHighlightenBox(false);
        }
        mLastSelectedSlot = sender as NvCharaSlot;
        mLastSelectedSlot.ShowHighlightenBox(true);



        mSoundController.PlaySe("se_put", false);

        NvFormingProxy.FormingCharacter currentCharacter = (context != null ? (context as NvCharaSlot).mChara : (sender as NvCharaSlot).mChara);
        NvCharaSlot tarSlot = (sender as NvCharaSlot);

            mMainDesc.setVisible(true);
            mMainDesc.SetDesc(currentCharacter, true);


    }

    /// <summary>
    /// Swaps the two slots and selects the target. The validator subscribed after this handler may
    /// then swap them back.
    /// </summary>
    void OnSlotOnDropExchange(object sender, object context)   //交换消息
    {
        LockTab(false);


        NvCharaSlot source = context as NvCharaSlot;
        NvCharaSlot tar = sender as NvCharaSlot;
        tar.Exchange(source);
        if (mLastSelectedSlot != null)
        {
           mLastSelectedSlot.ShowHighlightenBox(false);
        }
        mLastSelectedSlot = tar;
        tar.ShowHighlightenBox(true);

        mSoundController.PlaySe("se_choose", false);
        
        mMainDesc.setVisible(true);
        mMainDesc.SetDesc(tar.mChara, true);
    }



    /// <summary>
    /// Identity is the pair of characterId and reg_date, the same pair used elsewhere in this
    /// class. A null character leaves the slot as it was.
    /// </summary>
    private void ApplyFormingCharacterOffField(NvFormingProxy.FormingCharacter chara, NvCharaSlot slot, NvFormingProxy.FormingCharacter shouldhightlightchara = null)
    {
        if (chara != null)
        {
            slot.Show(chara);
            slot.SlotAvailable = true;
            if (shouldhightlightchara != null && chara.characterId == shouldhightlightchara.characterId && chara.reg_date == shouldhightlightchara.reg_date)
            {
                mLastSelectedSlot = slot;
                mLastSelectedSlot.ShowHighlightenBox(true);
                mMainDesc.SetDesc(mLastSelectedSlot.mChara, true);
            }
        }

    }

    /// <summary>
    /// Slot i on page p shows index i + (p - 1) * 12; page 3, slot 4 shows index 28. Characters
    /// already placed in an evolution slot are blanked in the inventory, so no character appears
    /// twice. Past the end of the list, slots below chara_slot stay open and the rest are locked.
    /// With chara_slot 30 and 20 characters, page 3 has slots 0 to 5 open and slots 6 to 11 locked.
    /// </summary>
    private void ApplyCharaInventory(NvFormingProxy.FormingCharacter shouldhightlightchara = null)
    {
        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
            mMainDesc.setVisible(false);

        }


        NvFormingProxy.FormingCharacter[] allCharas = mFormingProxy.AllCharas;

        int maxAvailable = mCurrentPlayer.chara_slot;


        // Given a character to highlight, the page moves to wherever that character sits before
        // the slots are filled.
        if (shouldhightlightchara != null)
        {            
            mCurrentPortraitPage = GetCharaCurPage(shouldhightlightchara);
        }

        int currentpage = mCurrentPortraitPage;

        mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();

        for (int i = 0; i < mCharasInventory.Length; i++)
        {
            if(i + (currentpage - 1) * 12 < allCharas.Length)
            {
                ApplyFormingCharacterOffField(allCharas[i + (currentpage - 1) * 12], mCharasInventory[i], shouldhightlightchara);

                foreach (NvCharaSlot slot in mLineageCharas)
                {
                    if (slot.HasChara && allCharas[i + (currentpage - 1) * 12].characterId == slot.mChara.characterId && allCharas[i + (currentpage - 1) * 12].reg_date == slot.mChara.reg_date)
                    {
                        mCharasInventory[i].Show(null);
                        mCharasInventory[i].SlotAvailable = true;
                    }
                }
                
            }
            else
            {
                mCharasInventory[i].Show(null);
                if (i + (currentpage - 1) * 12 < maxAvailable)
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
    /// Scans mFormingProxy.AllAdvancePets linearly, and the last match wins. With no match, the
    /// index stays 0, which gives page 1. Index 25 gives page 25 / 12 + 1 = 3.
    /// </summary>
    private int GetCharaCurPage(NvFormingProxy.FormingCharacter shouldhightlightchara)
    {
        //找到对应角色
        NvFormingProxy.FormingCharacter[] allCharas = null;

        allCharas = mFormingProxy.AllAdvancePets;

            int curIndex = 0;
            if (shouldhightlightchara != null)
            {
                for (int i = 0; i < allCharas.Length; i++)
                {

                    if (allCharas[i] != null && allCharas[i].characterId == shouldhightlightchara.characterId && allCharas[i].reg_date == shouldhightlightchara.reg_date)
                    {
                        curIndex = i;
                    }
                }
            }

            int currPage = (curIndex / 12) + 1;
            return currPage;
        
        
    }



    /// <summary>
    /// Removes the finished fader from the wait list and continues once the list is empty; a null
    /// fader only triggers the count check.
    /// </summary>
    private void OnFadeDone(NvUIFader fader)
    {
        if ((fader != null) && (m_WaitForOverFade.Contains(fader)))
        {
            m_WaitForOverFade.Remove(fader);
        }

        if (m_WaitForOverFade.Count <= 0)
        {
            RealFadeDone();
        }
    }

    /// <summary>
    /// Resets and empties slot 1, then shakes slot 0 in a random direction with an amplitude
    /// between 0.02 and 0.05 for 0.2 seconds. iTween calls OnShakeDone on this object when the
    /// shake ends.
    /// </summary>
    private void RealFadeDone()
    {

        m_WaitForOverFade.Clear();

        mPasserFader[1].Reset();

        mLineageCharas[1].Show(null);
        mLineageCharas[1].transform.localPosition = mOriginPos[2];


        //给_img加shake特效， 重量级消失，轻量级抖动
        float angle = Random.Range(0f, 360f);
        float amplitude = Random.Range(0.02f, 0.05f);
        Vector3 amount = new Vector3(amplitude * Mathf.Cos(angle), amplitude * Mathf.Sin(angle), 0);

        Hashtable ht = iTween.Hash("oncompletetarget", gameObject, "oncomplete", "OnShakeDone", "amount", amount, "time", 0.2f);
        iTween.ShakePosition(mLineageCharas[0].gameObject, ht);
        mLineageCharas[0].ImgRank.setVisible(false);

    }

    /// <summary>
    /// paras is the object[] context of the evolution request. Its FromChar entry is stored even
    /// when null, after logging.
    /// </summary>
    private void SetCharaBeforeEvolution(MsgNinjaEvolution msg, object paras)
    {
        object[] tmpparas = (object[])paras;


        NvFormingProxy.FormingCharacter chars =  tmpparas[(int)ELineageEvent.Event_FromChar] as NvFormingProxy.FormingCharacter;

        if (chars == null)
        {
            Utility.DebugLogError("=====>>>>>> chars: " + chars);
        }
        mCharaBeforeEvolution = chars;
   
    }
        


    /// <summary>
    /// Last step of the evolution animation: it selects slot 0, shows the evolved character,
    /// releases the locks taken in ApplyLineage and opens the success popup.
    /// </summary>
    private void OnShakeDone()
    {
        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
        }

        //自动选中轻量级
        mLastSelectedSlot = mLineageCharas[0];
        mLastSelectedSlot.ShowHighlightenBox(true);

        mLastSelectedSlot.ImgRank.setVisible(true);
        mMainDesc.setVisible(true);
        mMainDesc.SetDesc(mLineagedChr, true);

        Unlock();
        LockTab(false);

        mSuccessPopup.setVisible(true);
                
        mSuccessPopup.Play(mCharaBeforeEvolution, mLineagedChr);


    }



    //下面的步骤在进阶使用的动画播放以后进行

    /// <summary>
    /// 动画播放完成， 消失
    /// </summary>
    private void OnPasserTransitionDone(UITweener tw)
    {
        // Puts the evolved character into slot 0 as soon as the tween ends, then removes the
        // tween's object from the wait list. The fade starts only when no tween remains.
        tw.enabled = false;
        mLineageCharas[0].Show(mLineagedChr);

        if (tw != null)
        {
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

    }


    private void RealPasserTransitionDone()
    {
        //轻量级消失找动画
        mPasserFader[1].Play();
        // Tracked so that OnFadeDone can tell when every fade has ended.
        m_WaitForOverFade.Add(mPasserFader[1]);

    }

    /// <summary>
    /// Called only after a successful evolution reply. It stores the evolved character, clears any
    /// selection resting on an evolution slot, and tweens slot 1 onto slot 0 over 0.2 seconds with
    /// OnPasserTransitionDone as the callback. The animation chain starts only when slot 1 holds a
    /// character.
    /// </summary>
    private void ApplyLineage(NvFormingProxy.FormingCharacter ToChr)
    {

        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm("se_inherit");


        mLineagedChr = ToChr;
        if (mLastSelectedSlot != null)
        {
              if (mLastSelectedSlot == mLineageCharas[0]
                || mLastSelectedSlot == mLineageCharas[1])
            {
                mLastSelectedSlot.ShowHighlightenBox(false);
                mLastSelectedSlot = null;
                mMainDesc.setVisible(false); 
            }
        }


        if (mLineageCharas[0] != null && mLineageCharas[1].HasChara)
        {
            TweenPosition tp = TweenPosition.Begin(mLineageCharas[1].gameObject, 0.2f, mLineageCharas[0].transform.localPosition);
            tp.style = UITweener.Style.Once;
          
            tp.eventReceiver = gameObject;           //动画播放完成后设置轻量级淡化
            tp.callWhenFinished = "OnPasserTransitionDone";



            mLineageCharas[1].ImgRank.setVisible(false);
            mLineageCharas[1].ShowHighlightenBox(false);

            m_WaittoTransform.Add(mLineageCharas[1].gameObject);
        }
 



        // Input stays locked until OnShakeDone.
        Lock();
        LockTab(true);
    }

    /// <summary>
    /// Every reply first releases the locks. A successful evolution reply then calls ApplyLineage,
    /// which locks again for the animation.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        bool needUnlock = true;
        MsgBase msg = (msgObj as MsgBase);

        LockTab(false);
        Unlock();
        if (msg.isSuccess)
        {
            switch ((NetworkUtils.ENetworkCmd)msgId)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
					ApplyCharaInventory();
                    break;

                case NetworkUtils.ENetworkCmd.eNC_MSG_NINJA_EVOLUTION:
                    MsgNinjaEvolution EvolutionMsg = (msgObj as MsgNinjaEvolution);
                    SetCharaBeforeEvolution(EvolutionMsg, userObj);

                     object[] paras = userObj as object[];
                    ApplyLineage(paras[(int)ELineageEvent.Event_ToChar] as NvFormingProxy.FormingCharacter);
                    needUnlock = false;
                    break;

                    default:
                    break;
            }
        }
        else
        {
            // An unsuccessful evolution reply clears IsEvolutioning, so the cost label reappears.
            Utility.DebugLogError("===>>>>error: msgId: " + msgId + " msg.isSuccess ==false" );
            switch ((NetworkUtils.ENetworkCmd)msgId)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_NINJA_EVOLUTION:
                    IsEvolutioning = false;
                    break;
            }
        }

    }

    /// <summary>
    /// Releases the locks taken by RealInit or by the evolution request.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {

        LockTab(false);
        Unlock();
    }

    /// <summary>
    /// Returns -1 when either evolution slot is empty or an evolution is running; Update shows -1
    /// as a blank label.
    /// </summary>
    public int GetGoldCost()
    {
       if(mLineageCharas[(int)ELineageChrType.Lineage_Rank].HasChara && mLineageCharas[1].HasChara && IsEvolutioning == false)
	   {
		   int cost = GetCost(mLineageCharas[(int)ELineageChrType.Lineage_Rank].mChara.rank);
		   return cost;
	   }
	   
       return -1;
    }

    /// <summary>
    /// Reads the field named "A" plus the rank from gold_cost by reflection; rank 3 reads field A3.
    /// The base is multiplied by the smaller of gold_factor and the product of the two slots'
    /// star_exp values. For example, a base of 1000, a gold_factor of 5 and star_exp values 2 and 3
    /// give a product of 6, so the cost is 1000 * 5 = 5000. A rank with no matching field makes
    /// GetField return null, and the GetValue call then throws.
    /// </summary>
    public int GetCost(int rank)
    {
        StarUpParam.Cost gold_cost = mFormingProxy.mStarUpParam.gold_cost;
        string ststr = "A" + rank.ToString();
        System.Type btType = gold_cost.GetType();
        System.Reflection.FieldInfo fi = btType.GetField(ststr);
        int costbase = (int)fi.GetValue(gold_cost);
        int cost = costbase * Mathf.Min(mFormingProxy.mStarUpParam.gold_factor, (mLineageCharas[(int)ELineageChrType.Lineage_Rank].mChara.star_exp * mLineageCharas[1].mChara.star_exp));
        return cost;
    }

    /// <summary>
    /// Runs every frame, so the label follows the slot contents without any handler having to
    /// update it.
    /// </summary>
    public void Update()
    {
        if(mLineageCharas[(int)ELineageChrType.Lineage_Rank].HasChara && mLineageCharas[1].HasChara)
        {
            int cost = GetGoldCost();
            m_ConsumeGold = cost;
            mLblConsumeGold.text = cost < 0 ? string.Empty : cost.ToString();
        }
        else
        {
            m_ConsumeGold = 0;
            mLblConsumeGold.text = string.Empty;
        }



        // With a cost of 0 or -1, the label turns red only if the player's money is negative.
        if (mCurrentPlayer.money < m_ConsumeGold)
        {
            mLblConsumeGold.fontColor = Color.red;
        }
        else
        {
            mLblConsumeGold.fontColor = Color.white;
        }

    }

    /// <summary>
    /// Forwards the request to the owning form by SendMessage, except while a drag is in progress.
    /// </summary>
    private void OnNinjaLineage()
    {
        if (m_Owner != null && !NvCursorManager.getInstance().IsDragging)
            m_Owner.gameObject.SendMessage("OnNinjaLineage");
    }

    private void OnNinjaRetrain()
    {
        if (m_Owner != null && !NvCursorManager.getInstance().IsDragging)
            m_Owner.gameObject.SendMessage("OnNinjaRetrain");
    }

    /// <summary>
    /// Moves slot 0 twenty units back along z so it draws on top, then tweens it to
    /// mLinOkMoveToBagPos over 0.3 seconds with OnLinOkAnimEnd as the callback.
    /// </summary>
    void LinOkPlayAnim()
    {
        Vector3 lastlocal = mLineageCharas[0].gameObject.transform.localPosition;
        if (mLastSelectedSlot != null)
        {
            mLastSelectedSlot.ShowHighlightenBox(false);
            mLastSelectedSlot = null;
        }


        lastlocal.z = lastlocal.z - 20;//拖到顶层

        mLineageCharas[0].gameObject.transform.localPosition = lastlocal;//设成最前

        TweenPosition tp = TweenPosition.Begin(mLineageCharas[0].gameObject, 0.3f, mLinOkMoveToBagPos.localPosition);
        tp.style = UITweener.Style.Once;
        tp.eventReceiver = gameObject;         
        tp.callWhenFinished = "OnLinOkAnimEnd";

        mLineageCharas[0].ImgRank.setVisible(false);

        Lock();
        LockTab(true);


    }

    /// <summary>
    /// Resets the page once the fly-away tween ends: both evolution slots are emptied and returned
    /// to their stored positions, and the inventory is redrawn on the page of the evolved
    /// character, which is highlighted.
    /// </summary>
    void OnLinOkAnimEnd()
    {      
        PlaySuccessEfx();

        // Captured before Show(null) below empties the slot.
        NvFormingProxy.FormingCharacter oldchar = mLineageCharas[0].mChara;

        for (int i = 0; i < 2; i++)
        {
            mLineageCharas[i].Show(null);
            mLineageCharas[i].transform.localPosition = mOriginPos[i];
        }

        ApplyCharaInventory(oldchar);

        IsEvolutioning = false;
    }



    /// <summary>
    /// Plays the sound, adds FormSuccessScene without a callback and releases the locks taken in
    /// LinOkPlayAnim.
    /// </summary>
    void PlaySuccessEfx()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_fly", false);
        //PlayEffect
        (Singlton.getInstance("SceneManager") as SceneManager).AddScene("FormSuccessScene", null, false);

        Unlock();
        LockTab(false);

    }




    /// <summary>
    /// Swaps the two slots' characters back and selects the source slot, undoing the drop or
    /// exchange that failed validation.
    /// </summary>
    void RecoverDropOrExchange(NvCharaSlot taritem, NvCharaSlot sourceitem)
    {
        NvFormingProxy.FormingCharacter tmp = taritem.mChara;
        taritem.Show(sourceitem.mChara);
        sourceitem.Show(tmp);
        taritem.ShowHighlightenBox(false);
        sourceitem.ShowHighlightenBox(true);//相当于先调用自己 然后设选择的slot

        mLastSelectedSlot = sourceitem;
        mMainDesc.setVisible(true);
        mMainDesc.SetDesc(sourceitem.mChara, true);

    }


    /// <summary>
    /// Validates a drop onto an evolution slot after it has happened. The first failing rule shows
    /// its message and undoes the drop, and the method returns at once, so only one message
    /// appears.
    /// </summary>
    void OnSpeSlotOnDrop(object sender, object context)
    {
        NvCharaSlot tar = (sender as NvCharaSlot);
        NvCharaSlot sor = (context as NvCharaSlot);

        string msg = string.Empty;
      
        if (tar.HasChara)
        {
            // The main character may not sit in the Sublimated_Rank slot.
            if (tar == mLineageCharas[(int)ELineageChrType.Sublimated_Rank] 
                && tar.mChara != null 
                && tar.mChara.IsMainChara == true)  //强化忍是 mainchara 特殊处理
            {
                msg = m_LocalMgr.GetValue("CantRankNotMainCharaNotBeEvolutionMaterial"); 
                m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                RecoverDropOrExchange(tar, sor);
                return;
            }

            // A rank below 2 is rejected; a rank-1 character is swapped back.
            if (tar.mChara.rank < 2)   //不是sr 不行
            {
                msg = m_LocalMgr.GetValue("CantRankNotEnoughAvolutionSinceWrony");
                m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                RecoverDropOrExchange(tar, sor);
                return;

            }         

            // Rank and school must match only once both evolution slots are filled.
            if(mLineageCharas[(int)ELineageChrType.Lineage_Rank].HasChara && mLineageCharas[1].HasChara)
            {
                if (mLineageCharas[(int)ELineageChrType.Lineage_Rank].mChara.rank != mLineageCharas[1].mChara.rank)
                {                   
                    msg = m_LocalMgr.GetValue("CantRankAvolutionSinceWrony");
                    m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                    RecoverDropOrExchange(tar, sor);
                    return;
                }
                if (mLineageCharas[(int)ELineageChrType.Lineage_Rank].mChara.school != mLineageCharas[1].mChara.school)
                {
                    msg = m_LocalMgr.GetValue("CantSchoolAvolutionSinceWrony");
                    m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                    RecoverDropOrExchange(tar, sor);
                    return;
                }                
            }
        }       
    }

    /// <summary>
    /// Checks the first two entries of mLineageCharas, because mPasserFader has two entries; slots
    /// are compared by reference.
    /// </summary>
    private bool IsEvolutionSlot(NvCharaSlot slot)
    {
        for (int i = 0; i < mPasserFader.Length; i++)
        {
            if (mLineageCharas[i] != null && mLineageCharas[i] == slot)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs after OnSlotOnDropExchange has swapped the slots. Exchanges that stay inside the
    /// inventory are ignored. Each failing rule shows a message and swaps the characters back.
    /// </summary>
    void OnSpeSlotOnDropExchange(object sender, object context)
    {
        NvCharaSlot tar = (sender as NvCharaSlot);
        NvCharaSlot sor = (context as NvCharaSlot);

        bool isTarInEvolution = IsEvolutionSlot(tar);

        bool isSorInEvolution = IsEvolutionSlot(sor);

        if (!isTarInEvolution && !isSorInEvolution)
        {
            return;
        }

        string msg = string.Empty;
        // Swapping the two evolution slots is undone when it puts the main character into the
        // Sublimated_Rank slot.
        if (isTarInEvolution && isSorInEvolution && mLineageCharas[(int)ELineageChrType.Sublimated_Rank].mChara != null && mLineageCharas[(int)ELineageChrType.Sublimated_Rank].mChara.IsMainChara == true)   //如果两个卡都在进化槽中
        {
            msg = m_LocalMgr.GetValue("CantRankNotMainCharaNotBeEvolutionMaterial");
            m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

            RecoverDropOrExchange(tar, sor);
            return;
        }       

        if (tar.HasChara)
        {
            NvCharaSlot leftslot = null; //下卡的位置
            NvCharaSlot rightslot = null; //不动卡的位置
            if (isTarInEvolution == false) //表示tar在右侧，需要新卡在左侧
            {
                leftslot = tar;
                rightslot = sor;
            }
            else
            {
                leftslot = sor;
                rightslot = tar;
            }

            //检查进化槽中现存的角色
            if (mLineageCharas[(int)ELineageChrType.Sublimated_Rank].mChara != null && mLineageCharas[(int)ELineageChrType.Sublimated_Rank].mChara.IsMainChara == true)   //主卡不能再进化槽中
            {
                msg = m_LocalMgr.GetValue("CantRankNotMainCharaNotBeEvolutionMaterial");
                m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                RecoverDropOrExchange(tar, sor);
                return;
            }
            // rightslot is the evolution-slot side of the exchange, or tar when both sides are
            // evolution slots, so this checks the rank of a character now sitting in an evolution
            // slot.
            if (rightslot.mChara.rank < 2)   //进来的角色SR以下不能
            {
                msg = m_LocalMgr.GetValue("CantRankNotEnoughAvolutionSinceWrony");
                m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                RecoverDropOrExchange(tar, sor);
                return;
            }

          
            // Same rank and school rules as OnSpeSlotOnDrop, applied to the pair as it stands
            // after the swap.
            if (mLineageCharas[(int)ELineageChrType.Lineage_Rank].HasChara && mLineageCharas[(int)ELineageChrType.Sublimated_Rank].HasChara)  //交换之后两个上面都有人
            {
                if (mLineageCharas[(int)ELineageChrType.Lineage_Rank].mChara.rank != mLineageCharas[1].mChara.rank)
                {
                    msg = m_LocalMgr.GetValue("CantRankAvolutionSinceWrony");
                    m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                    RecoverDropOrExchange(tar, sor);
                    return;
                }
                if (mLineageCharas[0].mChara.school != mLineageCharas[1].mChara.school)
                {
                    msg = m_LocalMgr.GetValue("CantSchoolAvolutionSinceWrony");
                    m_CommonUIMgr.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                    RecoverDropOrExchange(tar, sor);
                    return;
                }
            }
           
        }
    }

  
}
