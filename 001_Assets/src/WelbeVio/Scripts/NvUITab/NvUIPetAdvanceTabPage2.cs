/*
 * Runs a pet advance tab: two pets with the same characterId are dragged into lineage slots 1 and
 * 2, and a server request merges them into the pet shown in slot 0. ApplyTab wires the events
 * once, clears every slot and asks the proxy for the pet list. OnPlayerDataOk then either fills
 * the 12-slot inventory page or starts the result animation. That animation is a chain of
 * callbacks: both source slots tween onto slot 0 and fade, slot 0 shakes, the success popup opens,
 * and closing it flies the new pet away and refreshes the inventory. Lock and LockTab are held
 * across each server request or animation step and released at its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvUIPetAdvanceTabPage2 : NvUIFormTabBase, IPlayerDataListener
{
	/// <summary>
	/// One inventory page; the paging math throughout assumes 12 slots per page.
	/// </summary>
	public NvCharaSlot[] mCharasInventory = new NvCharaSlot[12];

	/// <summary>
	/// Index 0 shows the advance result; indices 1 and 2 hold the two source pets.
	/// </summary>
	public NvCharaSlot[] mLineageCharas = new NvCharaSlot[3];	
	
	public NvUIPetDesc mMainDesc;
	
	public NvUIPetAdvanceSuccess mSuccessPopup;
	
	/// <summary>
	/// The inspector values are overwritten in ApplyTab with the faders found on lineage slots 1
	/// and 2.
	/// </summary>
	public NvUIFader[] mPasserFader = new NvUIFader[ 2 ];
	
	public NvUIButton mButtonBeginLineage;

	public NvUILabel mLblConsumeGold;

	
	public NvUILabel mPortraitPage;

	public NvUILabel mStaticAdvanceRequest;
	
	/// <summary>
	/// Guards the one-time event wiring in ApplyTab so handlers are not subscribed again each time
	/// the tab opens.
	/// </summary>
	bool mInited = false;
	NvCharaSlot mLastSelectedSlot = null;
	/// <summary>
	/// Resting local positions of the three lineage slots, restored after the tweens move them onto
	/// slot 0 or toward the bag.
	/// </summary>
	Vector3[] mOriginPos = new Vector3[ 3 ];
	
	int mCurrentPortraitPage = 1;
	int mMaxPortraitPage = 10;
	
	public NvUIButton mSuccessCloseBtn;
	public Transform mLinOkMoveToBagPos;
	
	NvPlayer mCurrentPlayer;
	NvFormingProxy mFormingProxy;
	NvTutorial mTutorial;
	ChargeSceneController mChargeSceneController;
	
	
	private NvSoundController mSoundController;
	
	/// <summary>
	/// Result pet received by ApplyLineage and shown later by OnShakeDone and the success popup.
	/// </summary>
	NvFormingProxy.FormingCharacter mLineagedChr = null;	
	
	/// <summary>
	/// Recomputed every frame by Update; WaitForUserChooseToLineage compares the player's money
	/// against it.
	/// </summary>
	int m_ConsumeGold = 0;
	/// <summary>
	/// Faders still playing; the shake starts only once this list is empty.
	/// </summary>
	List<NvUIFader> m_WaitForOverFade = new List<NvUIFader>();
	/// <summary>
	/// Source slot objects whose move tween has not finished; the fades start only when this list
	/// is empty.
	/// </summary>
	List<GameObject> m_WaittoTransform = new List<GameObject>();
	
    public override void ApplyTab()
    {
        base.ApplyTab();
		// Only the first ApplyTab subscribes handlers and caches the player and proxy; later calls
		// just reset the view.
		if( !mInited )
		{
			mButtonBeginLineage.eventOnClick += HandleMButtonBeginLineageeventOnClick;
			
			mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
			mFormingProxy = mCurrentPlayer.GetProxy( 24 ) as NvFormingProxy;
			
			for( int i = 0; i < 3; i++ )
			{
				mOriginPos[ i ] = mLineageCharas[ i ].transform.localPosition;	
			}
			for( int i = 0; i < mPasserFader.Length; i++ )
			{
				mPasserFader[ i ] = mLineageCharas[ i + 1 ].GetComponent<NvUIFader>();	// each pet's fader sits on its slot and reports here
				mPasserFader[ i ].eventReceiver = gameObject;
			}
			
			foreach( NvCharaSlot slot in mLineageCharas )	
			{
				slot.eventOnBeginDrag += OnSlotBeginDrag;
				slot.eventOnDrop += OnSlotOnDrop;
				slot.eventOnDropExchange += OnSlotOnDropExchange;
				slot.eventOnSelected += OnSlotSelect;
			}
			mLineageCharas[0].SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType.Pet);
			
			foreach( NvCharaSlot slot in mCharasInventory )	
			{
				slot.eventOnBeginDrag += OnSlotBeginDrag;
				slot.eventOnDrop += OnSlotOnDrop;
				slot.eventOnDropExchange += OnSlotOnDropExchange;
				slot.eventOnSelected += OnSlotSelect;
			}
			
			// Removing before adding keeps a single OnCloseSuccess subscription even if this block
			// runs again.
			mSuccessCloseBtn.eventOnClick -= OnCloseSuccess;
			mSuccessCloseBtn.eventOnClick += OnCloseSuccess;
			
			mStaticAdvanceRequest.text = ( Singlton.getInstance( "NvLocalizationManager" ) as NvLocalizationManager ).GetValue( "AdvanceRequest" );
			mInited = true;
		}
		
		// Listeners are registered on every apply and removed in CloseTab, so they are active only
		// while the tab is open.
		mFormingProxy.RegisterPlayerDataListener( 60001u, this );
		mFormingProxy.RegisterPlayerDataListener( 63003u, this );
		
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
			mLastSelectedSlot = null;
		}
		
		mMainDesc.setVisible( false );
		mSuccessPopup.setVisible( false );
			
		mCurrentPortraitPage = 1;
		// The page count comes from cost settings, not from how many pets exist.
		mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_pet_page;	
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			
		foreach( NvCharaSlot slot in mCharasInventory )	
		{
			slot.Show( null );
			slot.SlotAvailable = true;
			slot.ShowHighlightenBox( false );
			slot.SetInit();
		}	
		mLblConsumeGold.text = "0";
		foreach( NvCharaSlot slot in mLineageCharas )	
		{
			slot.Show( null );
			slot.SlotAvailable = true;
			slot.ShowHighlightenBox( false );
			slot.SetInit();
		}	
		mSoundController = Singlton.getInstance( "NvSoundController" ) as NvSoundController;
		// Runs after all slots are cleared, so the list response fills a blank inventory.
		RealInit();
		m_WaitForOverFade.Clear();
		m_WaittoTransform.Clear();
	}

	void RealInit()
	{
		// The proxy reports whether a request is in flight; OnPlayerDataOk or OnPlayerDataFailed
		// later releases the lock.
		bool shouldlock = mFormingProxy.RequestCharaList( 0 );
		
		if( shouldlock )
		{
			Lock();	
		}		
		
		if( mChargeSceneController != null )
		{
			// Reinstalls the unlock callback when a controller was already fetched by an earlier
			// slot selection.
			mChargeSceneController.m_ExtendCtrl.m_CustomCB = OnUnlockSlot;	
		}
		
	}
	void OnUnlockSlot()
	{
		// Ceiling division jumps to the page holding the last owned slot, e.g. pet_slot 25 gives
		// (25+11)/12 = 3.
		mCurrentPortraitPage = ( mCurrentPlayer.pet_slot + 11 ) / 12;	
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		ApplyCharaInventory();
	}
    public override void CloseTab()
    {
        base.CloseTab();
		if( mFormingProxy != null )
		{
			mFormingProxy.UnregisterPlayerDataListener( 60001u, this );
			mFormingProxy.UnregisterPlayerDataListener( 63003u, this );
		}
    }
	
	void OnLeftArrow( object sender )
	{
		if( mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
		{
			mSoundController.PlaySe("se_click",false);
			mCurrentPortraitPage--;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
			mMainDesc.setVisible( false );
		}				
	}
	
	void OnRightArrow( object sender )
	{
		if( mCurrentPortraitPage < mMaxPortraitPage && !NvCursorManager.getInstance().IsDragging)
		{
			mSoundController.PlaySe("se_click",false);
			mCurrentPortraitPage++;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
			mMainDesc.setVisible( false );
		}				
	}

	void OnLeftArrow1( object sender )
	{
		if( mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging)
		{
			mSoundController.PlaySe("se_click",false);
			mCurrentPortraitPage = 1;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}				
	}
	
	void OnRightArrow1( object sender )
	{
		if(!NvCursorManager.getInstance().IsDragging)
        {
			mSoundController.PlaySe("se_click",false);
		    // Ceiling division picks the page holding the last pet, e.g. 13 pets gives 24/12 = 2.
		    // An empty list gives 0, which the next line clamps to 1.
		    mCurrentPortraitPage = ( mFormingProxy.AllPets.Length + 11 ) / 12;	
		    mCurrentPortraitPage = mCurrentPortraitPage < 1 ? 1 : mCurrentPortraitPage;
		    mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		    ApplyCharaInventory();
        }				
	}
		
	void OnCloseSuccess( object sender, object context )
	{
		if( mSuccessPopup != null )
		{
			mSuccessPopup.OnClose();	
		}
		LinOkPlayAnim();
	}
		
	void HandleMButtonBeginLineageeventOnClick (object sender, object context)
	{
		StartCoroutine( WaitForUserChooseToLineage() );
	}
	int CurUserChooseToLineageStep = 0;
	/// <summary>
	/// Each message box callback changes CurUserChooseToLineageStep. The coroutine polls every 0.1
	/// s until the value moves, and -1 means abort.
	/// </summary>
	IEnumerator WaitForUserChooseToLineage()
	{
		CurUserChooseToLineageStep = 0;
		int laststep = CurUserChooseToLineageStep;
		string msg = string.Empty;
		
		// While a drag is in progress the button press does nothing.
		if(!NvCursorManager.getInstance().IsDragging)
        {
		    string title = (Singlton.getInstance("NvLocalizationManager")as NvLocalizationManager).GetValue("Lineage");
			
		    NvFormingProxy.FormingCharacter FromChr1 = mLineageCharas[1].mChara;
		    NvFormingProxy.FormingCharacter FromChr2 = mLineageCharas[2].mChara;	
		
		    // Checks in order: both source pets present with the same characterId, rank below 4,
		    // enough money. Only the first failure sets msg.
		    if( FromChr1 == null || FromChr2 == null || FromChr1.characterId != FromChr2.characterId )
		    {
			    msg = (Singlton.getInstance("NvLocalizationManager")as NvLocalizationManager).GetValue("CantAdvanceSinceWronyPet");
		    }
		    else if( FromChr1.rank >= 4 )
		    {
			    msg = (Singlton.getInstance("NvLocalizationManager")as NvLocalizationManager).GetValue("PetIsSkyAlready");
		    }
			else if( mCurrentPlayer.money < m_ConsumeGold)
			{
				msg = (Singlton.getInstance("NvLocalizationManager")as NvLocalizationManager).GetValue("NotEnoughFeeForAdvance");
			}
		    // Any failure shows an OK-only box whose callback sets the step to -1. Every later
		    // block is then skipped, so null source pets are never dereferenced.
		    if( msg != string.Empty )
		    {
				laststep = CurUserChooseToLineageStep;
				(Singlton.getInstance( "NvCommonUIManager" )as NvCommonUIManager).showMessageBox( msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, CanNotContinue, true, true );
				while( CurUserChooseToLineageStep == laststep )
	            {
                    yield return new WaitForSeconds( 0.1f );
	            }
		    }
		
		    if( CurUserChooseToLineageStep >= 0 )
		    {
				// If either pet has a position above 0, the player must confirm. OK (result 1)
				// advances the step, and anything else aborts.
				if(  FromChr1.position > 0 ||  FromChr2.position > 0 )
				{
					laststep = CurUserChooseToLineageStep;
					msg = (Singlton.getInstance("NvLocalizationManager")as NvLocalizationManager).GetValue("AdvanceWhenOnForming");
					(Singlton.getInstance( "NvCommonUIManager" )as NvCommonUIManager).showMessageBox( msg, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, ChooseCanContinue, true, true );
					while( CurUserChooseToLineageStep == laststep )
					{
						yield return new WaitForSeconds( 0.1f );
					}
				}
			}
			
			if( CurUserChooseToLineageStep >= 0 )
			{
				// Locks taken here are released when the advance reply reaches OnPlayerDataOk or
				// OnPlayerDataFailed.
				mFormingProxy.RequestAdvance( mLineageCharas[1].mChara, mLineageCharas[2].mChara );
				Lock();
				LockTab( true );
			}
		}
	}
	
	void ChooseCanContinue( int result, object userContext )
	{
		if( result == 1 )
		{
			CurUserChooseToLineageStep++;
		}
		else
		{
			CurUserChooseToLineageStep = -1;
		}
	}
	
	void CanNotContinue( int result, object userContext )
	{
		CurUserChooseToLineageStep = -1;
	}
	
	/// <summary>
	/// Waits frame by frame until the player manager exposes a charge controller, then opens the
	/// pet slot extension.
	/// </summary>
	IEnumerator UnlockSlot()
	{
		while( mChargeSceneController == null )
		{
			yield return new WaitForEndOfFrame();
			mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
		}
		mChargeSceneController.m_ExtendCtrl.m_CustomCB = OnUnlockSlot;
		mChargeSceneController.ShowExtend( ExtendSlotController.E_EXTEND_TYPE.TYPE_PET );
	}
	
	void OnSlotSelect( object sender, object context )
	{
		NvCharaSlot slot = sender as NvCharaSlot;
		// An empty slot that is not available is beyond pet_slot, so selecting it opens the slot
		// purchase instead of selecting anything.
		if( !slot.SlotAvailable && !slot.HasChara )
		{
			if( mChargeSceneController == null )
			{
				mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
				StartCoroutine( "UnlockSlot" );
			}
			else
			{
				mChargeSceneController.ShowExtend( ExtendSlotController.E_EXTEND_TYPE.TYPE_PET );
			}
		}
		else
		{
			if( mLastSelectedSlot != null )
			{
				mLastSelectedSlot.ShowHighlightenBox( false );
				mLastSelectedSlot = null;
				mMainDesc.setVisible( false );
			}
			if( slot.HasChara )
			{
				mLastSelectedSlot = slot;
				slot.ShowHighlightenBox( true );
				mSoundController.PlaySe( "se_choose", false );
				mMainDesc.setVisible( true );
				mMainDesc.SetDesc( slot.mChara, true );
			}
		}
	}
	
	void OnSlotBeginDrag( object sender, object context )
	{
		LockTab( true );
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
			mLastSelectedSlot = null;
		}
		mMainDesc.setVisible( false );
	}
	
	void OnSlotOnDrop( object sender, object context )
	{
		LockTab( false );
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
		}
		mLastSelectedSlot = sender as NvCharaSlot;
		mLastSelectedSlot.ShowHighlightenBox( true );
		mSoundController.PlaySe( "se_put", false );
		// When a source slot is passed as context, the description shows the pet it holds.
		// Otherwise it shows the pet in the receiving slot.
		NvFormingProxy.FormingCharacter chara = context != null ? ( context as NvCharaSlot ).mChara : ( sender as NvCharaSlot ).mChara;
		mMainDesc.setVisible( true );
		mMainDesc.SetDesc( chara, true );
	}
	
	void OnSlotOnDropExchange( object sender, object context )
	{
		LockTab( false );
		NvCharaSlot fromSlot = context as NvCharaSlot;
		NvCharaSlot toSlot = sender as NvCharaSlot;
		// After the swap, toSlot holds the dragged pet, which is then highlighted and described.
		toSlot.Exchange( fromSlot );
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
		}
		mLastSelectedSlot = toSlot;
		toSlot.ShowHighlightenBox( true );
		mSoundController.PlaySe( "se_choose", false );
		mMainDesc.setVisible( true );
		mMainDesc.SetDesc( toSlot.mChara, true );
	}
	
	void ApplyFormingCharacterOffField( NvFormingProxy.FormingCharacter chara, NvCharaSlot slot, NvFormingProxy.FormingCharacter shouldhightlightchara = null )
	{
		if( chara != null )
		{
			slot.Show( chara );
			slot.SlotAvailable = true;
			// A pet is identified by the pair characterId and reg_date, because copies of one
			// character share an id.
			if( shouldhightlightchara != null && chara.characterId == shouldhightlightchara.characterId && chara.reg_date == shouldhightlightchara.reg_date )
			{
				mLastSelectedSlot = slot;
				mLastSelectedSlot.ShowHighlightenBox( true );
				mMainDesc.SetDesc( mLastSelectedSlot.mChara, true );
			}
		}
	}
	
	void ApplyCharaInventory( NvFormingProxy.FormingCharacter shouldhightlightchara = null )
	{
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
			mLastSelectedSlot = null;
			mMainDesc.setVisible( false );
		}
		// Slot i on a page maps to pets[i + (page-1)*12], e.g. page 2, slot 3 maps to index 15.
		NvFormingProxy.FormingCharacter[] pets = mFormingProxy.AllAdvancePets;
		int slotCount = mCurrentPlayer.pet_slot;
		if( shouldhightlightchara != null )
		{
			// Passing a pet moves the view to its page so the highlight lands on a visible slot.
			mCurrentPortraitPage = GetCharaCurPage( shouldhightlightchara );
		}
		int page = mCurrentPortraitPage;
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		for( int i = 0; i < mCharasInventory.Length; i++ )
		{
			int index = i + ( page - 1 ) * 12;
			if( index < pets.Length )
			{
				ApplyFormingCharacterOffField( pets[ index ], mCharasInventory[ i ], shouldhightlightchara );
				foreach( NvCharaSlot slot in mLineageCharas )
				{
					// A pet already placed in a lineage slot is blanked here, so it is never shown
					// in two places.
					if( slot.HasChara && pets[ index ].characterId == slot.mChara.characterId && pets[ index ].reg_date == slot.mChara.reg_date )
					{
						mCharasInventory[ i ].Show( null );
						mCharasInventory[ i ].SlotAvailable = true;
					}
				}
			}
			else
			{
				mCharasInventory[ i ].Show( null );
				// Past the pets list, slots below pet_slot stay open and the rest become
				// unavailable, which OnSlotSelect treats as purchasable.
				mCharasInventory[ i ].SlotAvailable = index < slotCount;
			}
		}
	}
	
	/// <summary>
	/// The last matching index wins. With no match or a null argument the result is page 1, and
	/// index 13 gives 13/12+1 = 2.
	/// </summary>
	int GetCharaCurPage( NvFormingProxy.FormingCharacter shouldhightlightchara )
	{
		NvFormingProxy.FormingCharacter[] pets = mFormingProxy.AllAdvancePets;
		int found = 0;
		if( shouldhightlightchara != null )
		{
			for( int i = 0; i < pets.Length; i++ )
			{
				if( pets[ i ] != null && pets[ i ].characterId == shouldhightlightchara.characterId && pets[ i ].reg_date == shouldhightlightchara.reg_date )
				{
					found = i;
				}
			}
		}
		return found / 12 + 1;
	}
	
	void OnFadeDone( NvUIFader fader )
	{
		// Each finished fader is removed. Once none remain, the shake step runs.
		if( fader != null && m_WaitForOverFade.Contains( fader ) )
		{
			m_WaitForOverFade.Remove( fader );
		}
		if( m_WaitForOverFade.Count <= 0 )
		{
			RealFadeDone();
		}
	}
	
	void RealFadeDone()
	{
		m_WaitForOverFade.Clear();
		for( int i = 0; i < mPasserFader.Length; i++ )
		{
			mPasserFader[ i ].Reset();
		}
		for( int i = 1; i < 3; i++ )
		{
			mLineageCharas[ i ].Show( null );
			mLineageCharas[ i ].transform.localPosition = mOriginPos[ i ];
		}
		// Random direction and a strength between 0.02 and 0.05 vary the shake of the result slot
		// each time.
		float angle = Random.Range( 0f, 360f );
		float strength = Random.Range( 0.02f, 0.05f );
		Vector3 amount = new Vector3( strength * Mathf.Cos( angle ), strength * Mathf.Sin( angle ), 0f );
		// iTween calls OnShakeDone on this object when the 0.2 s shake ends.
		Hashtable args = iTween.Hash( "oncompletetarget", gameObject, "oncomplete", "OnShakeDone", "amount", amount, "time", 0.2f );
		iTween.ShakePosition( mLineageCharas[ 0 ].gameObject, args );
		mLineageCharas[ 0 ].ImgRank.setVisible( false );
	}
	
	void OnShakeDone()
	{
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
		}
		mLastSelectedSlot = mLineageCharas[ 0 ];
		mLastSelectedSlot.ShowHighlightenBox( true );
		mLastSelectedSlot.ImgRank.setVisible( true );
		mMainDesc.setVisible( true );
		mMainDesc.SetDesc( mLineagedChr, true );
		Unlock();
		LockTab( false );
		mSuccessPopup.setVisible( true );
		mSuccessPopup.Play( mLineagedChr );
	}
	
	void OnPasserTransitionDone( UITweener tw )
	{
		tw.enabled = false;
		if( tw != null )
		{
			int index = -1;
			// The finished tween is matched by its object. Only when both source slots have
			// arrived do the faders start.
			for( int i = 0; i < m_WaittoTransform.Count; i++ )
			{
				if( tw.gameObject == m_WaittoTransform[ i ] )
				{
					index = i;
					break;
				}
			}
			if( index >= 0 )
			{
				m_WaittoTransform.RemoveAt( index );
			}
			if( m_WaittoTransform.Count <= 0 )
			{
				RealPasserTransitionDone();
			}
		}
	}
	
	void RealPasserTransitionDone()
	{
		// Both faders start together and are recorded, so OnFadeDone waits for each of them.
		mPasserFader[ 0 ].Play();
		mPasserFader[ 1 ].Play();
		m_WaitForOverFade.Add( mPasserFader[ 0 ] );
		m_WaitForOverFade.Add( mPasserFader[ 1 ] );
	}
	
	void ApplyLineage( NvFormingProxy.FormingCharacter ToChr )
	{
		( Singlton.getInstance( "NvSoundController" ) as NvSoundController ).PlaySeAndFadeBgm( "se_inherit" );
		mLineagedChr = ToChr;
		if( mLastSelectedSlot != null )
		{
			// A highlight left on a source slot is cleared, since that slot will be emptied by the
			// animation.
			if( mLastSelectedSlot == mLineageCharas[ 1 ] || mLastSelectedSlot == mLineageCharas[ 2 ] )
			{
				mLastSelectedSlot.ShowHighlightenBox( false );
				mLastSelectedSlot = null;
				mMainDesc.setVisible( false );
			}
		}
		mLineageCharas[ 0 ].Show( ToChr );
		for( int i = 1; i < 3; i++ )
		{
			if( mLineageCharas[ i ] != null && mLineageCharas[ i ].HasChara )
			{
				// Each occupied source slot slides onto slot 0 in 0.2 s and reports to
				// OnPasserTransitionDone.
				TweenPosition tp = TweenPosition.Begin( mLineageCharas[ i ].gameObject, 0.2f, mLineageCharas[ 0 ].transform.localPosition );
				tp.style = UITweener.Style.Once;
				tp.eventReceiver = gameObject;
				tp.callWhenFinished = "OnPasserTransitionDone";
				mLineageCharas[ i ].ImgRank.setVisible( false );
				mLineageCharas[ i ].ShowHighlightenBox( false );
				m_WaittoTransform.Add( mLineageCharas[ i ].gameObject );
			}
		}
		// These locks stay held through the tween, fade and shake chain until OnShakeDone releases
		// them.
		Lock();
		LockTab( true );
	}
	
	public void OnPlayerDataOk( NvPlayer player, uint msgId, object msgObj, object userObj )
	{
		// Locks are released for any reply, successful or not. Only successful replies change the
		// view.
		MsgBase msg = msgObj as MsgBase;
		LockTab( false );
		Unlock();
		if( msg.isSuccess )
		{
			switch( (NetworkUtils.ENetworkCmd)msgId )
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
				ApplyCharaInventory();
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_PET_ADVANCE:
				object[] userData = (object[])userObj;
				// Element 2 of the request's user data carries the resulting pet.
				ApplyLineage( userData[ 2 ] as NvFormingProxy.FormingCharacter );
				break;
			}
		}
	}
	
	public void OnPlayerDataFailed( NvPlayer player, uint msgId, string errMessage, object userObj )
	{
		LockTab( false );
		Unlock();
	}
	
	public void Update()
	{
		if( mLineageCharas[ 1 ].HasChara && mLineageCharas[ 2 ].HasChara && mLineageCharas[ 1 ].mChara.characterId == mLineageCharas[ 2 ].mChara.characterId )
		{
			// Cost is 1000*(rank+2)^2 of the first source pet, e.g. rank 1 costs 9000 and rank 3
			// costs 25000. The label is rewritten only when the value changes.
			int gold = 1000 * ( mLineageCharas[ 1 ].mChara.rank + 2 ) * ( mLineageCharas[ 1 ].mChara.rank + 2 );
			if( gold != m_ConsumeGold )
			{
				m_ConsumeGold = gold;
				mLblConsumeGold.text = gold.ToString();
			}
		}
		else if( m_ConsumeGold != 0 )
		{
			m_ConsumeGold = 0;
			mLblConsumeGold.text = "0";
		}
		// The cost label turns red whenever the player's money is below the current cost,
		// including after money changes elsewhere.
		if( mCurrentPlayer.money < m_ConsumeGold )
		{
			mLblConsumeGold.fontColor = Color.red;
		}
		else
		{
			mLblConsumeGold.fontColor = Color.white;
		}
	}
	
	void OnPetStrengthen()
	{
		if( m_Owner != null && !NvCursorManager.getInstance().IsDragging )
		{
			// Forwards the request to the owning form by message, and only when no drag is in
			// progress.
			m_Owner.gameObject.SendMessage( "OnPetStrengthen" );
		}
	}
	
	void LinOkPlayAnim()
	{
		Vector3 pos = mLineageCharas[ 0 ].gameObject.transform.localPosition;
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
			mLastSelectedSlot = null;
		}
		// The result slot is shifted 20 units on z before tweening over 0.3 s to the bag position,
		// then OnLinOkAnimEnd runs.
		pos.z = pos.z - 20f;
		mLineageCharas[ 0 ].gameObject.transform.localPosition = pos;
		TweenPosition tp = TweenPosition.Begin( mLineageCharas[ 0 ].gameObject, 0.3f, mLinOkMoveToBagPos.localPosition );
		tp.style = UITweener.Style.Once;
		tp.eventReceiver = gameObject;
		tp.callWhenFinished = "OnLinOkAnimEnd";
		mLineageCharas[ 0 ].ImgRank.setVisible( false );
		Lock();
		LockTab( true );
	}
	
	void OnLinOkAnimEnd()
	{
		PlaySuccessEfx();
		// The result pet is read before the slots are cleared, so the inventory can open on its
		// page and highlight it.
		NvFormingProxy.FormingCharacter chara = mLineageCharas[ 0 ].mChara;
		for( int i = 0; i < 3; i++ )
		{
			mLineageCharas[ i ].Show( null );
			mLineageCharas[ i ].transform.localPosition = mOriginPos[ i ];
		}
		ApplyCharaInventory( chara );
	}
	
	void PlaySuccessEfx()
	{
		( Singlton.getInstance( "NvSoundController" ) as NvSoundController ).PlaySe( "se_fly", false );
		( Singlton.getInstance( "SceneManager" ) as SceneManager ).AddScene( "FormSuccessScene", null, false );
		// Releases the locks taken by LinOkPlayAnim once the success scene has been added.
		Unlock();
		LockTab( false );
	}
}
