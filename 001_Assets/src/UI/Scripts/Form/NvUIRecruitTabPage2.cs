/*
 * Drives a recruit tab that shows a paged, twelve-slot inventory of ninjas or pets taken from the
 * forming proxy. The player can select, drag, swap and dismiss entries, and a list of search
 * buttons sends random-draw requests to the server. ApplyTab wires the slot and button events
 * once, resets every widget, registers this object as a data listener on the proxy and requests
 * the character list. Server replies arrive in OnPlayerDataOk, which redraws the inventory, clears
 * a dismissed slot or starts the draw presentation. A single draw loads an avatar, plays the
 * lottery and then scales in a card and the hire button; a multi-draw plays the lottery and then
 * the continuous-result panel. CloseTab removes the listener and event registrations that ApplyTab
 * and RealInit added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvUIRecruitTabPage2 : NvUIFormTabBase, IPlayerDataListener
{
	
	public NvUIButton mButtonDismiss;	
	public NvUIButton mButtonContinuousOK;
	public NvUIButton mButtonHire;
	
	public UISprite mButtonNinjaSprite;
	public UISprite mButtonPetSprite;
	
	/// <summary>
	/// One page of inventory slots. The paging math below hard-codes twelve entries per page and
	/// offsets by (page - 1) * 12 while looping over this array's length, so the array length and
	/// that constant must stay equal.
	/// </summary>
	public NvCharaSlot[] mCharaInventory = new NvCharaSlot[12];
	
	public NvSearchButton[] mSearchButtons = new NvSearchButton[3];
	
	public NvUIAttrPanel mAttrPanel;	
	public NvUIPetDesc mPetDescPanel;
	
	/// <summary>
	/// Prefab cloned once per search button in ApplySearchButtons. Its name is also the key used to
	/// look up which atlases to preload before the clones are shown.
	/// </summary>
	public Object mSearchButtonFrame;
	
	public UITable mGrid;
	
	public NvUILabel mNinjaName;
	public NvUILabel mNinjaSchool;
	public NvUILabel mNinjaLevelValue;
	public NvUILabel mNinjaLevel;
	public NvUILabel maturityValue;
	public NvUILabel mcoinValue;
	public NvUILabel mPortraitPage;
	
	public NvAvatarShow mCharaGachaAvatar;
	public NvAvatarShow mPetGachaAvatar;
	
	public NvUILottery mLottery;
	public NvUIContinuousResult mContinuousResult;
	
	/// <summary>
	/// Transforms that SetAnimNodeTrans moves together to one world position.
	/// </summary>
	public Transform[] mNode;
	
	/// <summary>
	/// Set in OnPlayerDataOk to either mCharaGachaAvatar or mPetGachaAvatar, based on the generated
	/// character's charaType. It stays null until the first single draw reply, and OnGachaFinish,
	/// BeginScaleAvatarShow and ApplyHire all read it.
	/// </summary>
	private NvAvatarShow mGachaAvatar;
	
	/// <summary>
	/// Guards the one-time event subscriptions in ApplyTab, so opening the tab again does not
	/// attach the slot and button handlers a second time.
	/// </summary>
	private bool mInited = false ;
	private NvPlayer mCurrentPlayer;
	
	private NvFormingProxy mFormingProxy;
	
	/// <summary>
	/// Records the kind of the last drawn result (character or pet), separately from isNinjaTab,
	/// which records the kind the inventory is currently showing.
	/// </summary>
	private bool	isRecruitChara = true;					//是否获得的是人物
	
	
	#region 卡片
	/// <summary>
	/// These card components are fetched from mGachaAvatar on first need in OnGachaFinish and then
	/// kept for later draws.
	/// </summary>
	private NvCardProtrait mCardProtrait;						//获得人物的卡片类对象
	private NvCardPetProtrait mCardPetProtrait;					//宠物卡牌
	private NvCardBG mCardBG;									//卡背景对象
	#endregion 卡片
	
	
	/// <summary>
	/// The slot that currently shows a highlight box. Each path that changes the selection first
	/// turns this slot's box off, then replaces it or sets it to null.
	/// </summary>
	private NvCharaSlot mLastSelectedSlot = null;
	
	private NvTutorial mTutorial;
	private bool			isNinjaTab = true; 					//当前显示是否是忍者	

	//当前背包页数
	private int mCurrentPortraitPage = 1;	
	/// <summary>
	/// One-based page counter paired with a maximum read from the player's cost settings
	/// (storage_ninja_page or storage_pet_page, depending on the tab).
	/// </summary>
	private int mMaxPortraitPage = 10;
	
	/// <summary>
	/// Set when a single-draw reply arrives and cleared in OnAvatarLoaded, so only an avatar load
	/// that follows a draw starts the lottery.
	/// </summary>
	private bool mPlayGacha = false;
	/// <summary>
	/// First element of the draw reply's user object. It is passed to mLottery.Play, and 0 selects
	/// the regular search sound while any other value selects the special one.
	/// </summary>
	private int mGachaType;
	
	/// <summary>
	/// Set once a draw request is sent; while set, OnBtnSearch returns at once. Hiring, the
	/// continuous-result OK button, reopening the tab, or an error reply for message 63002 clears
	/// it.
	/// </summary>
	private bool mDoSearch = false;
	
	private ChargeSceneController mChargeSceneController;
	private NvSoundController mSoundController;
	
	protected NvGameUIManager m_gameUIManager;
	private NvKeyChecker m_keyChecker;
	
	GameObject formAnchor;
	
	/// <summary>
	/// Reveal tweens still running. The avatar is made visible again once this list empties.
	/// </summary>
	private List<TweenScale> mTweenScales = new List<TweenScale>();
	
	/// <summary>
	/// Runs each time the tab is shown. The one-time block caches the player and proxy and wires
	/// handlers. The rest resets the view to an empty first ninja page, registers for replies, and
	/// asks RealInit to request the list that fills the page.
	/// </summary>
	public override void ApplyTab()
	{
		base.ApplyTab();
		
		if( mInited == false )
		{
			mInited = true;
			
			mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
			
			mFormingProxy = mCurrentPlayer.GetProxy(24) as NvFormingProxy;
			
			if( mButtonDismiss != null )
			{
				mButtonDismiss.eventOnClick += OnBtnDismissClicked;
			}
			
			if( mButtonContinuousOK != null )
			{
				mButtonContinuousOK.eventOnClick += OnBtnContinuousOKClicked;
			}
			
			if( mButtonHire != null )
			{
				mButtonHire.eventOnClick += OnBtnHireClicked;
			}
			
			foreach( NvCharaSlot slot in mCharaInventory )
			{
				if( slot != null )
				{
					slot.eventOnSelected += OnSlotSelect;
					slot.eventOnDropExchange += OnSlotOnDropExchange;
					slot.eventOnDrop += OnSlotOnDrop;
					slot.eventOnBeginDrag += OnSlotBeginDrag;
				}
			}
		}
		
		// The singletons are looked up again on every open, and SetPauseLinsten depends on
		// m_keyChecker being set here first.
		m_keyChecker = Singlton.getInstance("NvKeyChecker") as NvKeyChecker;
		m_gameUIManager = Singlton.getInstance("NvGameUIManager") as NvGameUIManager ;
		
		
		SetScaleLink();
		
		SetPauseLinsten();
		
		// Both gacha avatars, the hire and dismiss buttons, the lottery and the description
		// widgets are hidden, so the tab always opens on the bare inventory.
		mCharaGachaAvatar.setVisible( false );
		mCharaGachaAvatar.SetAvatarVisible( false );
		
		mPetGachaAvatar.setVisible( false );
		mPetGachaAvatar.SetAvatarVisible( false );
		
		if( mButtonHire != null )
		{
			mButtonHire.setVisible( false );
		}
		
		if( mButtonDismiss != null )
		{
			mButtonDismiss.setVisible( false );
		}
		
		if( mLottery != null )
		{
			mLottery.setVisible( false );
		}
		
		if( mAttrPanel != null )
		{
			mAttrPanel.setVisible( false );
		}
		
		if( mPetDescPanel != null )
		{
			mPetDescPanel.setVisible( false );
		}
		if( mNinjaName != null )
		{
			mNinjaName.setVisible( false );
		}
		
		if( mNinjaSchool != null )
		{
			mNinjaSchool.setVisible( false );
		}
		
		if( mNinjaLevel != null )
		{
			mNinjaLevel.setVisible( false );
		}
		
		if( mNinjaLevelValue != null )
		{
			mNinjaLevelValue.setVisible( false );
		}

		
		if( mButtonContinuousOK != null )
		{
			mButtonContinuousOK.setVisible( false );
		}
		
		
		if( mContinuousResult != null )
		{
			mContinuousResult.gameObject.SetActiveRecursively(false);
		}
		
		// The tab resets to page 1 of the ninja view. The page label reads "current/max", for
		// example "1/10" when storage_ninja_page is 10.
		mCurrentPortraitPage = 1;
		mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_ninja_page;
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		
		isNinjaTab = true;
		
		NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite,true);
		NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite,false);
		
		
		// Slots are emptied and marked available until the character list reply arrives and
		// ApplyCharaInventory fills them.
		foreach( NvCharaSlot slot in mCharaInventory )
		{
			if( slot != null )
			{
				slot.Show( null );
				slot.SlotAvailable = true;
				slot.ShowHighlightenBox( false );
				slot.SetInit();
			}
		}
		
		// These three message ids must match the three that CloseTab unregisters, or replies would
		// keep reaching a closed tab.
		mFormingProxy.RegisterPlayerDataListener(60001u,this);
		
		mFormingProxy.RegisterPlayerDataListener(60013u,this);
		
		mFormingProxy.RegisterPlayerDataListener(63002u,this);
		
		// A selection left over from an earlier visit is dropped, since the slot contents are
		// about to be replaced.
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
			mLastSelectedSlot = null;
		}
		
		mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
		
		// This clears a search flag that could still be set if the tab closed while a draw was
		// pending.
		mDoSearch = false;
		
		mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;

		// RealInit runs after mTutorial and mSoundController are set, and the tutorial check comes
		// only after the list request is sent.
		RealInit ();
	
		
		if( mTutorial != null )
		{
			mTutorial.TutorialChkActive( "RecruitUI" );
		}
		
	}
	
	
	
	
	/// <summary>
	/// Lock is called only when RequestCharaList reports that a request was sent. The reply's
	/// OnPlayerDataOk or OnPlayerDataFailed unlocks it again. If a charge controller was already
	/// cached, its extension callback and the static balance event are attached again here.
	/// </summary>
	private void  RealInit ()
	{		
		if( mFormingProxy.RequestCharaList( 0 ) )
		{
			Lock();
		}
		
		if(mChargeSceneController != null)
		{
			mChargeSceneController.m_ExtendCtrl.m_CustomCB = new ChargeSceneModel.ReqFinishCb(OnUnlockSlot);
		}
		
		if (mChargeSceneController != null && mChargeSceneController.m_IxdalorBalanceCtrl != null) {
			// IxdalorBalanceController.m_EventOK is static, so this handler stays attached beyond
			// this object until CloseTab removes it under the same condition.
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
	}
	
	private void SetPauseLinsten()
	{
		if(m_keyChecker!= null)
		{
			// The handler is removed before it is added, so repeated ApplyTab calls leave exactly
			// one subscription.
			m_keyChecker.eventOnResume -= PauseCallBack;
			m_keyChecker.eventOnResume += PauseCallBack;
		}
	}
	
	
	private void ResetPauseLinsten()
	{
		if(m_keyChecker!= null)
		{
			m_keyChecker.eventOnResume -= PauseCallBack;
		}
	}
	
	private void PauseCallBack(object sender, System.EventArgs e)
	{
		
		
	}
	
	
	
	private void SetScaleLink()
	{
		if(m_gameUIManager != null)
		{
		}
	}
	
	/// <summary>
	/// When the balance controller reports success, the search buttons are rebuilt so the shown
	/// maturity, coin values and button states match the new balance.
	/// </summary>
	void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK (string message)
	{
		StartCoroutine( ApplySearchButtons() );
	}
	
	void OnDestroy ()
	{
		
	}
	
	/// <summary>
	/// Undoes what ApplyTab and RealInit set up: the proxy listeners, the created gacha avatars,
	/// the resume handler and the static balance event.
	/// </summary>
	public override void CloseTab()
	{
		base.CloseTab();
		
		if( mFormingProxy != null )
		{
			mFormingProxy.UnregisterPlayerDataListener(60001u,this);
			mFormingProxy.UnregisterPlayerDataListener(60013u,this);
			mFormingProxy.UnregisterPlayerDataListener(63002u,this);
		}
		
		if( mCharaGachaAvatar != null )
		{
			mCharaGachaAvatar.Clear(true);			
		}
		
		if( mPetGachaAvatar != null )
		{
			mPetGachaAvatar.Clear(true);			
		}

		if( m_gameUIManager != null )
		{
		}
		
		ResetPauseLinsten();
		
		if (mChargeSceneController != null && mChargeSceneController.m_IxdalorBalanceCtrl != null) {
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
	}
	
	/// <summary>
	/// Dismisses the multi-draw result. The view always returns to the first ninja page, whatever
	/// was drawn, and the search buttons are rebuilt with the new balances.
	/// </summary>
	private void OnBtnContinuousOKClicked( object sender, object context )
	{
		mContinuousResult.gameObject.SetActiveRecursively(false);
		
		mLottery.setVisible( false );
		mButtonContinuousOK.setVisible(false);
		
		mDoSearch = false;
		
		mCurrentPortraitPage = 1;
		ApplyNinjaInventory();
		StartCoroutine( ApplySearchButtons() );		
	}
	
	/// <summary>
	/// Only acts on a selected slot that holds a character. A ninja (charaType 0) that carries
	/// equipment or crafts gets an OK-only notice and cannot be dismissed. Any other entry gets an
	/// OK/Cancel prompt whose answer goes to OnMessageBoxEndModal.
	/// </summary>
	private void OnBtnDismissClicked( object sender, object context )
	{
		if( mLastSelectedSlot != null && mLastSelectedSlot.HasChara == true )
		{	
			string okText = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Dismiss");
			
			string msg = string.Empty;
			
			NvFormingProxy.FormingCharacter chr = mLastSelectedSlot.mChara;
			if (chr.charaType == 0 && chr.hasEquipmentsOrCrafts)
			{
				msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("CantDismissDueToEquipmentsOrCrafts").Replace("%1", chr.name);
				
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(msg, 
					okText, 
					NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
					null, 
					false , 
					true);
				
			}
			else
			{
				msg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("ConfirmFireRecruit");
				// The %s placeholder becomes the name in square brackets, preceded by the rank
				// colour code and followed by the "[000000]" code, which switches the text back to
				// black.
				msg = msg.Replace( "%s", "[" + Utility.Rank2ColorCode( mLastSelectedSlot.mChara.rank ) + mLastSelectedSlot.mChara.name + "[000000]]")  ;
				
				// A character that is in a formation can still be dismissed; only a red warning
				// line is appended to the prompt.
				if( mFormingProxy.IsInForming(chr) == true )
				{
					string charaOnForming = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("CharaIsOnForming");
					msg += (System.Environment.NewLine + "[ff0000]" + charaOnForming);
				}
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(msg, 
				                                                            okText, 
				                                                            NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, 
				                                                            OnMessageBoxEndModal, 
				                                                            false , 
				                                                            true);
			}
		}
	}
	
	
	private void OnLittleNinjaTab( object sender )
	{
		// The tab switch is ignored while a drag is in progress or when the view already shows
		// this kind, and the switch always lands on page 1.
		if( !isNinjaTab && !NvCursorManager.getInstance().IsDragging )
		{
			mSoundController.PlaySe("se_click");
			mCurrentPortraitPage = 1;
			ApplyNinjaInventory();
		}
		
	}
	
	private void OnLittlePetTab( object sender )
	{
		if( isNinjaTab && !NvCursorManager.getInstance().IsDragging )
		{
			mSoundController.PlaySe("se_click");
			mCurrentPortraitPage = 1;
			ApplyPetInventory();
		}
	}
	
	private void ApplyNinjaInventory()
	{		
		isNinjaTab = true;
		
		NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite,true);
		NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite,false);
		mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_ninja_page;
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		ApplyCharaInventory();
		ApplyDescription( null );
	}
	
	private void ApplyPetInventory()
	{		
		isNinjaTab = false;
		
		NvGlobalFunc.SetCheckSpriteList(mButtonNinjaSprite,false);
		NvGlobalFunc.SetCheckSpriteList(mButtonPetSprite,true);
		
		mMaxPortraitPage = mCurrentPlayer.CostSettings.storage_pet_page;
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
		ApplyCharaInventory();
		ApplyDescription( null );
	}

	
	private void OnLeftArrow( object sender )
	{
		// Steps back one page; nothing happens on page 1 or during a drag.
		if( mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging )
		{
			mSoundController.PlaySe("se_click");
			mCurrentPortraitPage --;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
	private void OnRightArrow( object sender )
	{
		// Steps forward one page, bounded by mMaxPortraitPage, and nothing happens during a drag.
		if( mCurrentPortraitPage < mMaxPortraitPage && !NvCursorManager.getInstance().IsDragging )
		{
			mSoundController.PlaySe("se_click");
			mCurrentPortraitPage ++;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
	private void OnLeftArrow1( object sender )
	{
		// Jumps to page 1 when not already there.
		if( mCurrentPortraitPage > 1 && !NvCursorManager.getInstance().IsDragging )
		{
			mSoundController.PlaySe("se_click");
			mCurrentPortraitPage = 1;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
	/// <summary>
	/// Jumps to the page that holds the last owned entry, using ceiling division by 12. For
	/// example, 25 ninjas give (25 + 11) / 12 = 3, and 0 pets give 0, which the clamp below raises
	/// to 1.
	/// </summary>
	private void OnRightArrow1( object sender )
	{
		if(!NvCursorManager.getInstance ().IsDragging)
		{
			mSoundController.PlaySe("se_click");
			if(isNinjaTab)
			{
				mCurrentPortraitPage = (mFormingProxy.AllCharas.Length + 12 - 1) / 12;
			}
			else
			{
				mCurrentPortraitPage = (mFormingProxy.AllPets.Length + 12 - 1) /12;
			}
			mCurrentPortraitPage = mCurrentPortraitPage < 1 ? 1 : mCurrentPortraitPage;
			mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			ApplyCharaInventory();
		}
	}
	
	/// <summary>
	/// Checks in a fixed order before sending a draw. Room for the whole batch is checked in both
	/// bags, since a draw may yield either kind. With chara_slot 30, 25 ninjas and Consec_num 5,
	/// the test is 30 &lt;= 29, which is false, so there is room. With 26 ninjas, 30 &lt;= 30 is
	/// true and the bag is full. Bag checks come before cost checks.
	/// </summary>
	private void OnBtnSearch( object sender, object context )
	{
		if( NvCursorManager.getInstance().IsDragging || mDoSearch )
		{
			return;
		}
		
		bool needCallServer = false;
		int tipsType = 0;		
		// The clicked NvUIButton sits on a child object, so the NvSearchButton holding the draw
		// parameters is read from its parent.
		NvSearchButton btn = (((sender as NvUIButton).gameObject.transform.parent).gameObject.GetComponent<NvSearchButton>() as NvSearchButton);		
		
		if(mCurrentPlayer.chara_slot <= mFormingProxy.AllCharas.Length + btn.Consec_num - 1
			&& mCurrentPlayer.pet_slot <= mFormingProxy.AllPets.Length + btn.Consec_num - 1)  // 人满
		{
			tipsType = 2;
		}
		else if(mCurrentPlayer.chara_slot <= mFormingProxy.AllCharas.Length + btn.Consec_num - 1)  // 没位置放忍者
		{
			tipsType = 3;
		}
		else if(mCurrentPlayer.pet_slot <= mFormingProxy.AllPets.Length + btn.Consec_num - 1)  // 没位置放宠物
		{
			tipsType = 4;
		}
		else if(btn.Gacha_type == 0 && mCurrentPlayer.maturity < btn.Price)  // 成熟度无法满足
		{
			tipsType = 0;
		}
		else if(btn.Gacha_type == 1 && mCurrentPlayer.mCoin < btn.Price)  // 忍币无法满足
		{
			tipsType = 1;
		}
		else
		{						
			// Once the request is sent, the screen is locked, further searches are blocked by
			// mDoSearch, and the pending-event-score flag stays set until a finish handler or an
			// error reply clears it.
			if (mTutorial != null)
			{
				mTutorial.TutorialChkInside( "RecruitUI" );
			}
			
			mFormingProxy.RequestGetRandomList(btn.Gacha_type, btn.Consec_num, btn.Event_id, btn.Step, btn.New_gacha_flag);
			
			Lock();
			
			needCallServer = true;
			
			mDoSearch = true;
			
			NvPlayerManager.getInstance().m_PendingEvnetScore = true;
		}
		
		if(!needCallServer)
		{
			string content = string.Empty;
			
			if(tipsType == 0)
			{
				content = "NotEnoughMaturityToSearch";
			}
			else if(tipsType == 1)
			{
				content = "NotEnough";
			}
			else if(tipsType == 2)
			{
				content = "NinjaPetBagFull";
			}
			else if(tipsType == 3)
			{
				content = "NinjaBagFull";
			}
			else if(tipsType == 4)
			{
				content = "PetBagFull";
			}
			
			// Each shortfall except coins shows a localized OK-only box titled "Recruit". Lacking
			// coins instead opens the charge flow, through a coroutine that first waits for the
			// charge controller when none is cached yet.
			if(tipsType != 1)
			{
				string title = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Recruit");			
				string contentLoc = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue(content);				
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(contentLoc, 
			                                                                title, 
			                                                                NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
			                                                                null, 
			                                                                false , 
			                                                                true);
			}
			else
			{
				if(mChargeSceneController != null)
				{
					mChargeSceneController.InsuffientNCoin();
				}
				else
				{
					mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
					// This coroutine is started by its method name, so renaming
					// AsyncInsuffientNCoin breaks the call without a compile error.
					StartCoroutine("AsyncInsuffientNCoin");
				}
			}			
		}
	}
	
	private void OnMessageBoxEndModal( int result , object userContext )
	{
		// A result of 1 is taken as confirmation. The fire request locks the screen, and the
		// eNC_MSG_FIRE_CHARA reply clears the slot.
		if( result == 1 && mLastSelectedSlot != null )
		{
			NvFormingProxy.FormingCharacter chr = mLastSelectedSlot.mChara;
			if( chr != null )
			{			
				mFormingProxy.RequestFire( chr );
				
				Lock();
			}
		}
	}
	
	
	/// <summary>
	/// The drawn character is already in the proxy's lists at this point. ApplyHire redraws the
	/// matching page, and then the description is set to the new character, after ApplyHire's
	/// inventory switch has cleared it.
	/// </summary>
	private void OnBtnHireClicked( object sender, object context )
	{
		ApplyHire();
		ApplyDescription( mFormingProxy.mGeneratedCharacter );
		mDoSearch = false;
		
		if (mTutorial != null)
		{
			mTutorial.TutorialChkInside( "RecruitUI" );
		}
	}
	
	/// <summary>
	/// Polls each frame until the player manager provides a charge controller. Outside the editor
	/// it also waits for the balance controller, then attaches the static balance event. It sets
	/// the extension callback so that a finished extension calls OnUnlockSlot, and then opens the
	/// extension dialog for the kind the tab is showing.
	/// </summary>
	private IEnumerator UnlockSlot()
	{
		while (mChargeSceneController == null)
		{
			yield return new WaitForEndOfFrame();
			
			mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
		}
		
		if (!Application.isEditor)
		{
			while (mChargeSceneController.m_IxdalorBalanceCtrl == null)
			{
				yield return new WaitForEndOfFrame();
			}
			
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		
		mChargeSceneController.m_ExtendCtrl.m_CustomCB = new ChargeSceneModel.ReqFinishCb(OnUnlockSlot);
		
		if( isNinjaTab )
		{
			mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
			
		}
		else
		{
			mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_PET);			 
		}	
	}
	
	/// <summary>
	/// Waits for the charge controller in the same way as UnlockSlot, then shows the coin shortfall
	/// flow with the same callback and balance-event wiring.
	/// </summary>
	private IEnumerator AsyncInsuffientNCoin()
	{
		while (mChargeSceneController == null)
		{
			yield return new WaitForEndOfFrame();
			
			mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
		}
		
		if (!Application.isEditor)
		{
			while (mChargeSceneController.m_IxdalorBalanceCtrl == null)
			{
				yield return new WaitForEndOfFrame();
			}
			
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		
		mChargeSceneController.m_ExtendCtrl.m_CustomCB = new ChargeSceneModel.ReqFinishCb(OnUnlockSlot);
		
		mChargeSceneController.InsuffientNCoin();
	}
	
	/// <summary>
	/// A slot that is neither available nor holding a character opens the slot extension. A slot
	/// that is unavailable but holds a character becomes the selection. Any other slot does
	/// nothing.
	/// </summary>
	private void OnSlotSelect( object sender, object context )
	{	
		NvCharaSlot slot = sender as NvCharaSlot;
		
		if( !slot.SlotAvailable && !slot.HasChara )
		{	
			// When no controller is cached, UnlockSlot is started by name to wait for one.
			// Otherwise the dialog opens at once without wiring the callbacks again.
			if(mChargeSceneController == null)
			{
				mChargeSceneController = NvPlayerManager.getInstance().ChargeController;
				StartCoroutine("UnlockSlot");
			}
			else
			{
				if( isNinjaTab )
				{
					mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJA);
				}
				else
				{
					mChargeSceneController.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_PET);
				}	
			}
		}
		else if( !slot.SlotAvailable && slot.HasChara )
		{
			if( mLastSelectedSlot != null )
			{
				mLastSelectedSlot.ShowHighlightenBox( false );
			}
			
			mLastSelectedSlot = slot;
			slot.ShowHighlightenBox( true );
			
			mSoundController.PlaySe("se_choose");
			
			ApplyDescription( slot.mChara );
			
			// The dismiss button follows the rule in CheckCharaCanbeDismissed, so protected
			// characters can be selected but never offered for dismissal.
			if( CheckCharaCanbeDismissed( slot.mChara ) )
			{
				mButtonDismiss.setVisible( true );
			}
			else
			{
				mButtonDismiss.setVisible( false );
			}
		}
	}
	
	/// <summary>
	/// After an extension, jumps to the page that holds the last owned slot. For example, 36 slots
	/// give (36 + 11) / 12 = 3, and 37 give 4. mMaxPortraitPage is not read again here.
	/// </summary>
	private void OnUnlockSlot()
	{		
		if( isNinjaTab )
		{
			mCurrentPortraitPage = (mCurrentPlayer.chara_slot + 12 -1) / 12;
		}
		else
		{
			mCurrentPortraitPage = (mCurrentPlayer.pet_slot + 12 -1) /12;
		}
		mPortraitPage.text = mCurrentPortraitPage.ToString() + "/" + mMaxPortraitPage.ToString();
			
		ApplyCharaInventory();	
		
		StartCoroutine( ApplySearchButtons() );	
	}
	
	
	/// <summary>
	/// Returns false for null and for any characterId from 500001 through
	/// NvConst.kPlayerCharaIdRangeMax inclusive, and true otherwise.
	/// </summary>
	private bool CheckCharaCanbeDismissed( NvFormingProxy.FormingCharacter chr )
	{
		if( chr == null )
		{
			return false;
		}

		if( chr.characterId >= 500001 && chr.characterId <= NvConst.kPlayerCharaIdRangeMax)
		{
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// During a drag the tab is locked and the selection is cleared. The dragged character's
	/// description stays shown, but the dismiss button is hidden.
	/// </summary>
	private void OnSlotBeginDrag( object sender, object context )
	{
		LockTab(true);
		
		NvCharaSlot slot = sender as NvCharaSlot;
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
			mLastSelectedSlot = null;
		}
		ApplyDescription( slot.mChara );
		
		mButtonDismiss.setVisible( false );
	}
	
	private void OnSlotOnDrop( object sender, object context )
	{
		LockTab(false);

		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
		}
		
		mLastSelectedSlot = sender as NvCharaSlot;
		mLastSelectedSlot.ShowHighlightenBox( true );
		
		mSoundController.PlaySe("se_put");
 		
 		// When the drop passes a slot as context, that slot's character drives both the dismiss
 		// button and the description; otherwise the dropped-on sender's character does. The
 		// highlight always goes to the sender.
 		NvFormingProxy.FormingCharacter chr = ( context != null ) ?  ( context as NvCharaSlot ).mChara : ( sender as NvCharaSlot ).mChara;
		if( CheckCharaCanbeDismissed( chr ) )
		{
			mButtonDismiss.setVisible( true );
		}
		else
		{
			mButtonDismiss.setVisible( false );
		}
		
		if( context != null )
		{
			ApplyDescription( (context as NvCharaSlot).mChara );
		}
		else
		{
			ApplyDescription( (sender as NvCharaSlot).mChara );
		}
	}
	
	private void OnSlotOnDropExchange( object sender, object context )
	{
		LockTab(false);

		NvCharaSlot draggingTarget = context as NvCharaSlot;
		NvCharaSlot originTarget = sender as NvCharaSlot;
		// The exchange runs before anything is read back, so the highlight, description and
		// dismiss state all reflect the sender's character after the swap.
		originTarget.Exchange( draggingTarget );
		
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
		}
		
		mLastSelectedSlot = originTarget;
		originTarget.ShowHighlightenBox( true );
		
		ApplyDescription( originTarget.mChara );
		
		
		if( CheckCharaCanbeDismissed( originTarget.mChara ) )
		{
			mButtonDismiss.setVisible( true );
		}
		else
		{
			mButtonDismiss.setVisible( false );
		}
	}
	
	
	/// <summary>
	/// The panels shown depend on isNinjaTab, not on the character's own type. The ninja view shows
	/// name, school, level and the attribute panel. The pet view shows only the pet description,
	/// and null hides all of them.
	/// </summary>
	private void ApplyDescription( NvFormingProxy.FormingCharacter chr )
	{
		if( isNinjaTab )
		{	
			if( chr != null )
			{
				//Name
				mNinjaName.setVisible( true );
				mNinjaSchool.setVisible( true );
				mNinjaLevel.setVisible( true );
				mNinjaLevelValue.setVisible( true );
			
				
				NvLocalizationManager mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
				string schoolKey = Utility.School2LocKey(chr.school);
				
				
				mNinjaName.text = Utility.Rank2ColorCode(chr.rank) + chr.name ;
				// The "[000000]" prefix is an inline colour code that renders the school and level
				// text in black.
				mNinjaSchool.text = "[000000]" + mLocalMgr.GetValue(schoolKey);
				
				
				mNinjaLevel.text = mLocalMgr.GetValue("Level");
				mNinjaLevelValue.text = "[000000]" + chr.characterLv.ToString();
				
				mAttrPanel.setVisible(true);
				// Attributes are computed with the pets currently on the field passed in alongside
				// the character.
				mAttrPanel.SetAttr( chr, mFormingProxy.PetsOnField );
				mPetDescPanel.setVisible(false);
			}
			else
			{
				mNinjaName.setVisible( false );
				mNinjaSchool.setVisible( false );
				mNinjaLevel.setVisible( false );
				mNinjaLevelValue.setVisible( false );
				
				
				mAttrPanel.setVisible(false);
				mPetDescPanel.setVisible(false);
			}
		}
		else
		{
			if( chr != null )
			{
				mPetDescPanel.setVisible( true );
				mPetDescPanel.SetDesc( chr, true );
				mAttrPanel.setVisible(false);
				
				
				mNinjaName.setVisible( false );
				mNinjaSchool.setVisible( false );
				mNinjaLevel.setVisible( false );
				mNinjaLevelValue.setVisible( false );
			}
			else
			{
				mPetDescPanel.setVisible( false );
				mNinjaName.setVisible( false );
				mNinjaSchool.setVisible( false );
				mNinjaLevel.setVisible( false );
				mNinjaLevelValue.setVisible( false );
				mAttrPanel.setVisible( false );
			}
		}
	}
	
	/// <summary>
	/// Returns without touching the slot when either argument is null. Otherwise the slot is filled
	/// and marked available.
	/// </summary>
	private void ApplyFormingCharacterOffField( NvFormingProxy.FormingCharacter chara, NvCharaSlot slot )
	{
		if( chara == null || slot == null )
		{
			return;
		}
		
		slot.Show( chara );
		slot.SlotAvailable = true;
	}
	
	
	private void DestroySearchButtons()
	{
		// Searches the whole scene, not just this tab. Each button is detached before Destroy,
		// because Unity defers the actual destruction to the end of the frame and the parent would
		// otherwise still count it until then.
		NvSearchButton[] buttons = FindObjectsOfType( typeof ( NvSearchButton ) ) as NvSearchButton[];
		if( buttons.Length > 0 )
		{
			foreach( NvSearchButton btn in buttons )
			{
				btn.gameObject.transform.parent = null;
				Destroy( btn.gameObject );
			}
		}
	}
	
	/// <summary>
	/// Caches search button clones by one-based position, so each position is instantiated only
	/// once and later refreshes reuse it.
	/// </summary>
	private Dictionary<int,GameObject> searchButtonDic;
	
	/// <summary>
	/// Coroutine that updates the maturity and coin labels, preloads the atlases the search button
	/// prefab needs, then places and fills one clone per entry in SearchButtons. It is started from
	/// several handlers, including the balance event and the finish of each draw.
	/// </summary>
	private IEnumerator ApplySearchButtons()
	{
		maturityValue.text = "[FFFFFF]" + mCurrentPlayer.maturity.ToString();
		mcoinValue.text = "[FFFFFF]" + mCurrentPlayer.mCoin.ToString();
		
		FormingSearchButton[] buttonList = mFormingProxy.SearchButtons;
		int index = 0;
		NvAtlasRecorder m_AtlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
		AtlasHoldTable m_AtlasTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
		string[] needatlas = m_AtlasRecorder.GetUINeedAtlas(mSearchButtonFrame.name);//获得小图的图集；
		
		bool isgetatlasok = false;
		m_AtlasTable.PreLoadAtlasTex(needatlas,delegate(){
			isgetatlasok = true;
		});
		// Polls every 0.1 seconds, and the loop ends only once the preload callback has set the
		// flag.
		while(isgetatlasok == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		foreach( FormingSearchButton btn in buttonList )
		{
			
			index ++;
			GameObject temp = null;
			if (searchButtonDic != null && searchButtonDic.ContainsKey(index))
			{
				temp = searchButtonDic[index];
			}
			else
			{
				temp = Utility.Instantiate( mSearchButtonFrame ) as GameObject;
				if( searchButtonDic == null )
				{
					searchButtonDic = new Dictionary<int, GameObject>();
				}
				
				searchButtonDic.Add(index,temp);
			}
			
			if( temp != null )
			{						
				temp.name = mSearchButtonFrame.name;
				temp.transform.parent = this.mGrid.transform;
				
				temp.transform.localPosition = Vector3.zero ;
				temp.transform.localRotation = Quaternion.identity;
				temp.transform.localScale = Utility.GetScreenRatio();
				
				// Any UIPanel on the clone is destroyed.
				if( temp.GetComponent<UIPanel>() != null )
				{
					Destroy ( temp.GetComponent<UIPanel>() );
				}
				
				
				NvSearchButton searchButton = temp.GetComponent<NvSearchButton>();
				if( searchButton != null )
				{			
					searchButton.show( btn , mCurrentPlayer.maturity , mCurrentPlayer.mCoin);
					if( searchButton.mButton != null )
					{
						// The handler is removed before it is added, because reused clones pass
						// through here on every refresh and would otherwise collect duplicate
						// handlers.
						searchButton.mButton.eventOnClick -= OnBtnSearch;
						searchButton.mButton.eventOnClick += OnBtnSearch;
					}
				}
			}
		}
		
		// The grid is repositioned at once. The surrounding draggable panel is reset only when it
		// has children and is active.
		mGrid.repositionNow = true;
		mGrid.Reposition();
		
		UIDraggablePanel panel = this.mGrid.transform.parent.GetComponent<UIDraggablePanel>();
		if (panel.transform.childCount > 0 && panel.gameObject.active) {
			panel.ResetPosition();
		}
	}
	
	/// <summary>
	/// Fills the twelve slots for mCurrentPortraitPage. Entry index is slot index + (page - 1) *
	/// 12, so page 2 maps slots 0 to 11 onto entries 12 to 23. A position past the list is emptied,
	/// and it counts as available only below the owned slot count. With chara_slot 30 on page 3,
	/// positions 24 to 29 (slots 0 to 5) are available and slots 6 to 11 are locked.
	/// </summary>
	private void ApplyCharaInventory()
	{
		// Any selection is cleared first, because the slot it points at is about to show a
		// different entry.
		if( mLastSelectedSlot != null )
		{
			mLastSelectedSlot.ShowHighlightenBox( false );
			mLastSelectedSlot = null;
			ApplyDescription( null );
			mButtonDismiss.setVisible( false );
		}
		
		// 得到在背包中的忍者或者宠物
		NvFormingProxy.FormingCharacter[] chrList = null;
		int slot = 0;
		
		if( isNinjaTab )
		{
			chrList = mFormingProxy.AllCharas;
			slot = mCurrentPlayer.chara_slot;
		}
		else
		{
			chrList = mFormingProxy.AllPets;
			slot = mCurrentPlayer.pet_slot;
		}
		
		if (mTutorial != null)
		{
			// The tutorial gets a flag for whether exactly one entry is owned.
			mTutorial.TutorialSafeChk( chrList.Length == 1 );
		}
		
		int page = mCurrentPortraitPage;
		
		for( int index = 0; index < mCharaInventory.Length; index++ )
		{
			if( ( index + ( page - 1 ) * 12 ) < chrList.Length )
			{
				ApplyFormingCharacterOffField( chrList[index + ( page - 1 ) * 12] , mCharaInventory[index] );
			}
			else
			{
				mCharaInventory[index].Show( null );
				
				if( ( index + ( page - 1 ) * 12 ) < slot )
				{
					mCharaInventory[index].SlotAvailable = true;
				}
				else
				{
					mCharaInventory[index].SlotAvailable = false;
				}
			}				
		}
	}
	
	
	
	
	////////////////////////////////////////////////////////////////////////////////////////////////////////
	
	private void OnContinuousGachaFinish( object sender , object context )
	{
		// Runs when the lottery ends after a multi-draw. It clears the pending-event-score flag,
		// shows the result panel and OK button, and then releases both locks taken in
		// OnPlayerDataOk.
		mLottery.ShowCover( true );
		NvPlayerManager.getInstance().m_PendingEvnetScore = false ;
		mContinuousResult.gameObject.SetActiveRecursively(true);
		mButtonContinuousOK.setVisible(true);
		
		// Playback of the results starts one frame after the panel is activated.
		StartCoroutine(AsyncInit());
		
		LockTab(false);
		
		Unlock();
	}
	
	/// <summary>
	/// Yielding 0 waits one frame before the results are passed to the panel.
	/// </summary>
	private IEnumerator AsyncInit()
	{
		yield return 0;
		mContinuousResult.Play( mFormingProxy.RandomCharas , mFormingProxy.mRewardItemInfo ,mFormingProxy.isReward );
	}
	
	/// <summary>
	/// Runs when the lottery ends after a single draw. It fetches the card components on first use,
	/// sets the background rank, and shrinks the avatar to 0.01 scale so BeginScaleAvatarShow can
	/// grow it back. Search buttons are refreshed and both locks are released.
	/// </summary>
	private void OnGachaFinish( object sender , object context )
	{
		mLottery.ShowCover( true );
		NvPlayerManager.getInstance().m_PendingEvnetScore = false ;
		 
		if( isRecruitChara == true )
		{
			if( mCardProtrait == null )
			{		
				mCardProtrait = mGachaAvatar.AvatarConverScript.GetComponent<NvCardProtrait>();
			}
		}
		else
		{
			if(mCardPetProtrait == null)
			{
				mCardPetProtrait = mGachaAvatar.AvatarConverScript.GetComponent<NvCardPetProtrait>();
			}
		}
		
		if(mCardBG == null)
		{		
			mCardBG = mGachaAvatar.AvatarBGScript as NvCardBG;
		}
		
		if(mCardBG != null)
		{		
			mCardBG.SetRank(mFormingProxy.mGeneratedCharacter.rank);
		}
		
		if( (isRecruitChara == true && mCardProtrait != null ) 
			|| (isRecruitChara == false && mCardPetProtrait != null) )
		{
			mGachaAvatar.transform.localScale = new Vector3(0.01f,0.01f,1f);
			
			Utility.DebugLog("show card~~~~~~~~");
			
			// Started by method name, so renaming BeginScaleAvatarShow breaks this call without a
			// compile error.
			StartCoroutine( "BeginScaleAvatarShow" );
		}
		
		StartCoroutine( ApplySearchButtons() );
		
		LockTab(false);
		
		Unlock();
	}
	
	/// <summary>
	/// Waits until the end of the frame, shows the avatar and hire button, and fills the card. It
	/// then starts two 0.2-second tweens from 0.01 to full scale. Each tween reports to
	/// OnTweenScaleFinished through a message by method name, and both are tracked in mTweenScales.
	/// </summary>
	private IEnumerator BeginScaleAvatarShow()
	{
		yield return new WaitForEndOfFrame();
		
		Utility.DebugLog("BeginScaleAvatarShow");
		
		mGachaAvatar.setVisible(true);
		mGachaAvatar.SetAvatarVisible( true );
		mButtonHire.setVisible( true );
		
		if( isRecruitChara == true )
		{
			//show card and set info
			mCardProtrait.SetAttr( mFormingProxy.mGeneratedCharacter );
			mCardProtrait.OnCardBackInit();
			mCardProtrait.playerChatBt.SetActive(false);
		}
		else
		{
			mCardPetProtrait.SetAttr( mFormingProxy.mGeneratedCharacter );		
		}
		
		// show card anim
		
		TweenScale AvatarShowScaleTween = TweenScale.Begin(mGachaAvatar.gameObject, 0.2f, Vector3.one);
		AvatarShowScaleTween.from = new Vector3(0.01f,0.01f,1f);
		AvatarShowScaleTween.eventReceiver = this.gameObject;
		AvatarShowScaleTween.callWhenFinished = "OnTweenScaleFinished";
		mTweenScales.Add(AvatarShowScaleTween);
		
		TweenScale HireButtonScaleTween = TweenScale.Begin(mButtonHire.gameObject, 0.2f, Vector3.one);
		HireButtonScaleTween.from = new Vector3(0.01f,0.01f,1f);
		HireButtonScaleTween.eventReceiver = this.gameObject;
		HireButtonScaleTween.callWhenFinished = "OnTweenScaleFinished";
		mTweenScales.Add(HireButtonScaleTween);
	}
	
	/// <summary>
	/// Removes each finished tween. When both the avatar tween and the hire button tween have
	/// finished, the list is empty and the avatar is made visible.
	/// </summary>
	private void OnTweenScaleFinished(TweenScale tw)
	{
		if(mTweenScales.Count > 0)
		{
			mTweenScales.Remove(tw);
		}
		if(mTweenScales.Count == 0)
		{
			mGachaAvatar.SetAvatarVisible( true );
		}
	}
	
	/// <summary>
	/// Hides the draw presentation, switches to the inventory kind that was drawn, and jumps to the
	/// last occupied page. For example, 13 ninjas give (13 + 11) / 12 = 2. It then highlights the
	/// slot whose characterId and reg_date both match the generated character, and the first such
	/// slot on the page wins.
	/// </summary>
	private void ApplyHire()
	{
		mLottery.setVisible( false );

		mGachaAvatar.setVisible(false);
		mGachaAvatar.Clear(false);
		
		mGachaAvatar.SetAvatarVisible( false );
		
		mButtonHire.setVisible( false );
		
		if( isRecruitChara )
		{
			mCurrentPortraitPage = (mFormingProxy.AllCharas.Length + 12  - 1) / 12;
			ApplyNinjaInventory();
		}
		else
		{
			mCurrentPortraitPage = (mFormingProxy.AllPets.Length + 12 - 1) /12;
			ApplyPetInventory();
		}
		
		foreach( NvCharaSlot slot in mCharaInventory )
		{
			if( slot.HasChara == true 
				&& ( ( slot.mChara.characterId == mFormingProxy.mGeneratedCharacter.characterId ) && ( slot.mChara.reg_date == mFormingProxy.mGeneratedCharacter.reg_date ) ) )
			{			
				if( mLastSelectedSlot != null )
				{
					mLastSelectedSlot.ShowHighlightenBox( false );
				}
				
				mLastSelectedSlot = slot;
				slot.ShowHighlightenBox( true );
				
				if( CheckCharaCanbeDismissed( mFormingProxy.mGeneratedCharacter ) )
				{
					mButtonDismiss.setVisible( true );
				}
				else
				{
					mButtonDismiss.setVisible( false );
				}
				
				break;
			}
		}
		
		StartCoroutine( ApplySearchButtons() );
	}

	/// <summary>
	/// Every reply releases both locks before it is dispatched. A draw reply carries an object
	/// array whose second element is the batch size: 1 takes the single-draw path, and more than 1
	/// takes the multi-draw path. Both locks are then taken again until the matching lottery end
	/// handler releases them.
	/// </summary>
	public void OnPlayerDataOk( NvPlayer player, uint msgId, object msgObj, object userObj )
	{
		MsgBase mb = msgObj as MsgBase;
		
		LockTab(false);
		Unlock();
				
		if( mb.isSuccess )
		{
			switch( (NetworkUtils.ENetworkCmd)msgId )
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
			{
				ApplyCharaInventory();
				StartCoroutine( ApplySearchButtons() );
				break;
			}
			case NetworkUtils.ENetworkCmd.eNC_MSG_GET_RANDOM_CHARA_AND_PET:
			{
				object[] objList = userObj as object[];
				mGachaType = (int)objList[0];				
				
				if( (int)objList[1] == 1 )
				{
					mPlayGacha = true;
					
					
					if( mFormingProxy.mGeneratedCharacter.charaType == 0 )
					{
						isRecruitChara = true;
						mGachaAvatar = mCharaGachaAvatar;
					}
					else if( mFormingProxy.mGeneratedCharacter.charaType == 1 )
					{
						isRecruitChara = false;
						mGachaAvatar = mPetGachaAvatar;
					}
					
				
					
					// When the avatar show has not been created yet, it is created first, and its
					// callback loads the drawn character's avatar hidden. OnAvatarLoaded then
					// starts the lottery.
					if( !mGachaAvatar.IsCreatOk() )
					{
						mGachaAvatar.CreateAvatarShow((obj)=>{
							// The handler is removed before it is added, so each creation leaves
							// only one subscription.
							mGachaAvatar.eventOnAvatarLoaded -= OnAvatarLoaded;
							mGachaAvatar.eventOnAvatarLoaded+=OnAvatarLoaded;										
							mGachaAvatar.SetAvatarVisible( false );										
							mGachaAvatar.CreateAvatar( mFormingProxy.mGeneratedCharacter.characterId , 1 , mFormingProxy.mGeneratedCharacter.rank  );
						});
					}
				
					
					
				}
				else if( (int)objList[1] > 1 )
				{
					// Both end handlers are removed before the multi-draw one is added, so a
					// previous single draw's handler cannot fire for this lottery.
					mLottery.eventOnEnd -= this.OnGachaFinish;
					mLottery.eventOnEnd -= OnContinuousGachaFinish;
					mLottery.eventOnEnd += OnContinuousGachaFinish;
					mLottery.Play( null , mGachaType , true );
				}
				
				if( mGachaType == 0 )
				{
					(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm("se_search");
				}
				else
				{
					(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm("se_specialsearch");
				}
				
				
				Lock();
				LockTab(true);
				
				break;
			}
			case NetworkUtils.ENetworkCmd.eNC_MSG_FIRE_CHARA:
			{
				ApplyDescription( null );
				mButtonDismiss.setVisible( false );
				if( mLastSelectedSlot != null )
				{
					mLastSelectedSlot.ShowHighlightenBox( false );
					mLastSelectedSlot.Show( null );
				}
				mLastSelectedSlot = null;
				break;
			}
			}
		}
		else
		{
			// For a failed reply to message 63002 the pending-event-score flag is cleared, and
			// searching is unblocked only when the reply object is a MsgError.
			if(msgId == 63002u)
			{
				NvPlayerManager.getInstance().m_PendingEvnetScore = false ;
				MsgError errObj = msgObj as MsgError;
				if(errObj != null)
				{
					mDoSearch = false;
				}
			}			
		}
	}
	
	
	/// <summary>
	/// A transport failure only releases the locks. mDoSearch and the pending-event-score flag are
	/// left as they are.
	/// </summary>
	public void OnPlayerDataFailed( NvPlayer player, uint msgId, string errMessage, object userObj )
	{
		LockTab(false);
		
		Unlock();
		
	}
	
	/// <summary>
	/// Acts only after a single-draw reply has set mPlayGacha. It releases the locks, swaps the
	/// lottery end handler to OnGachaFinish, and plays the lottery for the generated character.
	/// </summary>
	private void OnAvatarLoaded( object sender, object context )
	{
		if( mPlayGacha )
		{
			LockTab(false);
			
			Unlock();
			
			mPlayGacha = false;
			mLottery.eventOnEnd -= OnContinuousGachaFinish;
			mLottery.eventOnEnd -= this.OnGachaFinish;
			mLottery.eventOnEnd += this.OnGachaFinish;
			
			mLottery.Play( mFormingProxy.mGeneratedCharacter , mGachaType , false );
		}
	}
	/// <summary>
	/// 设置动画节点
	/// </summary>
	public void  SetAnimNodeTrans(Vector3 vec)  
	{
		// Sets the world position, not the local position, of every node in mNode.
		for (int i =0;i<mNode.Length;i++)
		{
			mNode[i].transform.position = vec;
		}
	}

}
