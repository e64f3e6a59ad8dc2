/*
 * Drives a money tree dialog page. It wires the shake buttons, requests the tree's state through
 * player proxies, and fills labels and a friend list from the replies that arrive in
 * OnPlayerDataOk. lazyUpdateImpl runs a small state machine: REFRESH builds friend frames,
 * RESORTING and WAITING wait for the draggable panel's spring to stop, and NORMAL sends refresh
 * requests raised by LateUpdate and recolours the coin cost. A shake or water request locks the
 * page, and its reply starts a tree or watering animation. The animation's end may load a luck
 * scene, and OnDisplayItemUse finally shows the first reward and unlocks. The static open flag
 * makes these late callbacks do nothing once the dialog is closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvMoneyTreeSceneView : NvUIDialogTabPage, IPlayerDataListener
{
	public NvUILabel mLblFreeShakeTimes;
	public NvUILabel mLblMCoinPerTime;
	public NvUILabel mLblNetworkMsg;
	public NvUILabel mLblHelpedTimes;
	public NvUILabel mLblRemainHelpTimes;
	public NvUILabel mLblNoFriendsData;
	public NvUIButton mBtnFreeShake;
	public NvUIButton mBtnMCoinShake;
	public UIDraggablePanel mUIDraggablePanel;
	public NvMoneyTreeShow mMoneyTreeShow;
	public UITable mFriendsTab;
	public Object mFriendFramePerfab;
	public Transform mFriendListOffsetTop;
	public Transform mFriendListOffsetBottom;
	public NvItemUseMessage mItemUseMsg;
	public GameObject mItemUseMsgPrefab;

	/// <summary>
	/// Set when a shake request is sent, and cleared on a failed shake reply or when the rewards
	/// start showing, so a second click in between sends nothing.
	/// </summary>
	private bool isUsing = false;
	/// <summary>
	/// Set by the shake and water replies. OnAniEnd ignores animation-end callbacks while it is
	/// false, and OnDisplayItemUse clears it.
	/// </summary>
	private bool isWatering = false;
	private enum E_SHAKE_TYPE : int
	{
		TYPE_FREE = 0,
		TYPE_MCOIN,
		_TYPE_NUMBER,
	}
	/// <summary>
	/// Holds one viewport rectangle per visible friend row; mWateringPosition (0 to 2) picks the
	/// one that frames the watering scene.
	/// </summary>
	public NvWateringTransformGroup[] mWaterGroup = new NvWateringTransformGroup[3];
	private MoneyTreeFriendFrame mCurrentFrame;
	private List<NvItemInfo> mRewardList = new List<NvItemInfo>();
	/// <summary>
	/// Index into the reward proxy's list of the reward shown now. It is reset to 0 before the
	/// first one plays and advanced by each OK click.
	/// </summary>
	private int mRewardNum = -1;
	private int mMCoinPerTime = -1;
	/// <summary>
	/// Coin balance seen when the cost label was last coloured; a change makes the NORMAL state
	/// recolour it.
	/// </summary>
	private int mMcoinOld = -1;
	/// <summary>
	/// Set by LateUpdate when the list is pulled; the NORMAL state consumes it to request the tree
	/// data again.
	/// </summary>
	private bool mNeedRefresh;
	private ChargeSceneController	m_ChargeSceneCtrl;

	private SceneManager mSceneMgr;
	private NvLocalizationManager mLocalMgr;
	private NvCommonUIManager mCommonUIManager;
	private bool isMoneyTreeSpawned = false;
	private Camera mCamera;
	private NvPlayer mCurrentPlayer;
	private NvGetRewardProxy mGetRewardProxy;
	private NvMoneyTreeProxy mMoneyTreeProxy;
	private GameObject mMoneyRoot;
	private GameObject mAniRoot;
	private Camera mSrcCamera;
	/// <summary>
	/// Stays -1 until a friend's help button is clicked; onSceneLoaded falls back to 1 when it is
	/// outside 0..2.
	/// </summary>
	private int mWateringPosition = -1;

	/// <summary>
	/// Last seen local y of the draggable panel, used to turn a friend frame's position into its
	/// on-screen row.
	/// </summary>
	private float mDraggablePanelY = 0;

	/// <summary>
	/// Height of one of three rows between the top and bottom list markers, scaled by the screen
	/// ratio.
	/// </summary>
	private float mFrameHeight;

	private enum E_STATE : int
	{
		STATE_INIT = 0,
		STATE_NORMAL = 1,
		STATE_REQUESTING = 2,
		STATE_WAITING = 3,
		STATE_REFRESH = 4,
		STATE_RESORTING = 5,
		_STATE_NUM = 6,
	}
	private E_SHAKE_TYPE mShakeType = E_SHAKE_TYPE.TYPE_FREE;
	private E_STATE mState = E_STATE.STATE_INIT;
	/// <summary>
	/// Shared through the static isOpen getter. Late scene and animation callbacks check it and
	/// return once it is false.
	/// </summary>
	private static bool mIsOpen = false;
	public static bool isOpen
	{
		get { return mIsOpen; }
	}
	// Use this for initialization
	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		isMoneyTreeSpawned = false;
		mIsOpen = false;
		mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		m_ChargeSceneCtrl	= NvPlayerManager.getInstance().ChargeController;
		mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
		mBtnFreeShake.eventOnClick += OnFreeShakeClicked;
		mBtnMCoinShake.eventOnClick += OnMCoinShakeClicked;
		// Looked up by name, so an object named MoneyTreeCamera must exist when the dialog is
		// created.
		mCamera = GameObject.Find("MoneyTreeCamera").GetComponent<Camera>();
	}

	protected override void OnDlgInit()
	{
		base.OnDlgInit();
		mIsOpen = true;
		mState = E_STATE.STATE_INIT;
		mNeedRefresh = false;
		if (mMoneyTreeShow != null)
		{
			mMoneyTreeShow.SourceCamera = mCamera;
			isMoneyTreeSpawned = true;
		}
		isWatering = false;
		mMoneyRoot = GameObject.Find("MoneyTreeRoot");
		// for item use msg
		GameObject itemUseRoot = Utility.Instantiate(mItemUseMsgPrefab) as GameObject;
		itemUseRoot.name = mItemUseMsgPrefab.name;
		if (itemUseRoot.GetComponent<UIPanel>() != null)
		{
			Object.Destroy(itemUseRoot.GetComponent<UIPanel>());
		}
		NvGlobalFunc.SetLayer(itemUseRoot, "UILayer");
		itemUseRoot.transform.parent = mCommonUIManager.SystemUICameraTransform;
		mItemUseMsg = itemUseRoot.GetComponent<NvItemUseMessage>();
		mItemUseMsg.init(mCommonUIManager);
		mItemUseMsg.mBtnOk.eventOnClick += OnItemUseOk;
		mItemUseMsg.setVisible(false);
		// mMoneyRoot must exist here; its camera later becomes the source camera of the watering
		// scene's viewport.
		Transform treeCamera = mMoneyRoot.transform.FindChild("MoneyTreeCamera");
		mSrcCamera = treeCamera.GetComponent<Camera>();
		// Example: a top marker at y 300 and a bottom marker at y -60 give 360, so each of the
		// three rows is 120 before scaling.
		mFrameHeight = mFriendListOffsetTop.localPosition.y - mFriendListOffsetBottom.localPosition.y;
		mFrameHeight /= 3f;
		mFrameHeight *= Utility.GetScreenRatio().y;
	}

	/// <summary>
	/// Called from the first lazy update that finds the current player. Proxies are fetched only if
	/// not already held, then listeners are registered and the tree data requested.
	/// </summary>
	private void InternalInit()
	{
		if (mCurrentPlayer != null && mGetRewardProxy == null)
		{
			mGetRewardProxy = mCurrentPlayer.GetProxy(27) as NvGetRewardProxy;
		}
		if (mCurrentPlayer != null && mMoneyTreeProxy == null)
		{
			mMoneyTreeProxy = mCurrentPlayer.GetProxy(31) as NvMoneyTreeProxy;
		}
		registerProxy();
	}

	/// <summary>
	/// Listeners are registered before the request so the reply reaches OnPlayerDataOk. The page
	/// stays locked until that reply or a failure unlocks it.
	/// </summary>
	private void registerProxy()
	{
		if (mGetRewardProxy != null)
		{
			mGetRewardProxy.RegisterPlayerDataListener(70102u, this);
			mGetRewardProxy.RegisterPlayerDataListener(70103u, this);
			mGetRewardProxy.LoadLocalMgr(mLocalMgr);
		}

		if (mMoneyTreeProxy != null)
		{
			mMoneyTreeProxy.RegisterPlayerDataListener(70101u, this);
			mMoneyTreeProxy.RequestInitMoneyTree(1);
			Lock();
		}
	}

	private void unregisterProxy()
	{
		if (mGetRewardProxy != null)
		{
			mGetRewardProxy.UnregisterPlayerDataListener(70102u, this);
			mGetRewardProxy.UnregisterPlayerDataListener(70103u, this);
		}

		if (mMoneyTreeProxy != null)
		{
			mMoneyTreeProxy.UnregisterPlayerDataListener(70101u, this);
		}
	}

	/// <summary>
	/// Listeners are removed first so no reply touches the page while its objects are destroyed.
	/// The objects are destroyed only when DialogDie is false.
	/// </summary>
	protected override void OnDlgClose()
	{
		base.OnDlgClose();
		mIsOpen = false;
		unregisterProxy();
		mMoneyTreeShow.Clear();
		//for item use msg
		mItemUseMsg.mBtnOk.eventOnClick -= OnItemUseOk;
		if (!DialogDie)
		{
			if (mItemUseMsg != null)
			{
				Destroy(mItemUseMsg.gameObject);
				mItemUseMsg = null;
			}
			if (mMoneyTreeShow != null)
			{
				Destroy(mMoneyTreeShow.gameObject);
				mMoneyTreeShow = null;
			}
			if (mMoneyRoot != null)
			{
				Destroy(mMoneyRoot.gameObject);
				mMoneyRoot = null;
			}
		}
	}

	/// <summary>
	/// Lazily binds the player and draws the tree once after init. It also hides the popup while a
	/// message box is open, tracks the panel's y, and then steps the state machine.
	/// </summary>
	protected override void lazyUpdateImpl()
	{
		base.lazyUpdateImpl();
		if (mCurrentPlayer == null)
		{
			mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
			InternalInit();
		}
		if (isMoneyTreeSpawned)
		{
			isMoneyTreeSpawned = false;
			mMoneyTreeShow.UpdateMoneyTreeView(0);
			mMoneyTreeShow.SetOnWateringEndHandler(OnAniEnd);
		}
		// CloseSubUIWhenMsgOpened also calls Unlock, so this runs on every update while a message
		// box stays open.
		if (mCommonUIManager != null && mCommonUIManager.IsMessageBoxOpen)
		{
			CloseSubUIWhenMsgOpened();
		}
		if (mUIDraggablePanel != null)
		{
			if (mDraggablePanelY != mUIDraggablePanel.transform.localPosition.y)
			{
				mDraggablePanelY = mUIDraggablePanel.transform.localPosition.y;
			}
		}

		switch (mState)
		{
			case E_STATE.STATE_REFRESH:
				InitFriendFrames();
				break;
			// New frames were just added, so the table is repositioned. The state then waits in
			// WAITING while the spring still moves the panel, else returns to NORMAL.
			case E_STATE.STATE_RESORTING:
				mFriendsTab.repositionNow = true;
				SpringPanel sp1 = mUIDraggablePanel.GetComponent<SpringPanel>();
				if (sp1 == null)
				{
					mState = E_STATE.STATE_NORMAL;
				}
				else
				{
					if (!sp1.enabled)
					{
						mState = E_STATE.STATE_NORMAL;
					}
					else
					{
						mState = E_STATE.STATE_WAITING;
					}
				}
				break;
			case E_STATE.STATE_NORMAL:
				if (mNeedRefresh)
				{
					mNeedRefresh = false;
					// State and lock change only when the request is actually sent. If it returns
					// false, the page stays in NORMAL with the flag already cleared.
					if (mMoneyTreeProxy.RequestInitMoneyTree())
					{
						mState = E_STATE.STATE_REQUESTING;
						Lock();
					}
				}
				// Runs only when the balance has changed. It colours the cost red when the player
				// cannot pay and black otherwise. Example: a cost of 50 with a balance of 30 gives
				// red; a later balance of 80 turns it black.
				if (mMcoinOld != mCurrentPlayer.mCoin)
				{
					if (mMCoinPerTime > mCurrentPlayer.mCoin)
					{
						mLblMCoinPerTime.text = "[ff0000]" + mMCoinPerTime.ToString() + "[-]";
					}
					else
					{
						mLblMCoinPerTime.text = "[000000]" + mMCoinPerTime.ToString() + "[-]";
					}
					mMcoinOld = mCurrentPlayer.mCoin;
				}
				break;
			case E_STATE.STATE_WAITING:
				SpringPanel sp = mUIDraggablePanel.GetComponent<SpringPanel>();
				if (sp == null)
				{
					mState = E_STATE.STATE_NORMAL;
				}
				else
				{
					if (!sp.enabled)
					{
						mState = E_STATE.STATE_NORMAL;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Acts only in NORMAL. While the spring is active and its target y is below the panel's
	/// current y, the list was pulled past its end, so a refresh is flagged for the next lazy
	/// update.
	/// </summary>
	private void LateUpdate()
	{
		if (mState != E_STATE.STATE_NORMAL)
		{
			return;
		}
		SpringPanel sp = mUIDraggablePanel.GetComponent<SpringPanel>();
		if (sp == null)
		{
			return;
		}
		if (sp.enabled)
		{
			if (sp.target.y - mUIDraggablePanel.transform.localPosition.y < 0)
			{
				mNeedRefresh = true;
			}
		}
	}

	/// <summary>
	/// On resume the popup is hidden, the page unlocked, and any luck or watering scene root
	/// destroyed. On mobile the open flag is also cleared, which makes later animation callbacks
	/// return early.
	/// </summary>
	private void OnApplicationPause(bool bPause)
	{
		if (!bPause)
		{
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				mIsOpen = false;
			}
			CloseSubUIWhenMsgOpened();
			if (mAniRoot != null)
			{
				Destroy(mAniRoot);
				mAniRoot = null;
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		mIsOpen = false;
	}

	/// <summary>
	/// Handles the replies to the three requests this page sends. Each case refreshes labels from
	/// proxy data; the shake and water cases start an animation instead of unlocking.
	/// </summary>
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd)
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_INIT_MONEY_TREE:
				mLblFreeShakeTimes.text = mLocalMgr.GetValue("MoneyTreeFreeShakeTimes") + mMoneyTreeProxy.FreeShakeNum;
				mBtnFreeShake.setEnable(mMoneyTreeProxy.FreeShakeNum != 0);
				mMCoinPerTime = mMoneyTreeProxy.MCoin;
				mMcoinOld = mCurrentPlayer.mCoin;
				if (mMCoinPerTime > mCurrentPlayer.mCoin)
				{
					mLblMCoinPerTime.text = "[ff0000]" + mMCoinPerTime.ToString() + "[-]";
				}
				else
				{
					mLblMCoinPerTime.text = "[000000]" + mMCoinPerTime.ToString() + "[-]";
				}
				mLblNetworkMsg.text = mMoneyTreeProxy.NetworkMsg;
				mLblHelpedTimes.text = mLocalMgr.GetValue("MoneyTreeHelpedTimes") + mMoneyTreeProxy.WateredNum.ToString();
				string temp = mLocalMgr.GetValue("MoneyTreeRemainHelpTimes");
				mLblRemainHelpTimes.text = temp.Replace("%1", mMoneyTreeProxy.RemainWaterNum.ToString());
				mState = E_STATE.STATE_REFRESH;
				Unlock();
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_SHAKE_MONEY_TREE:
				// A failed shake clears the busy flag and unlocks, so the buttons work again.
				if (!mGetRewardProxy.isSuccess)
				{
					isUsing = false;
					Unlock();
					break;
				}
				int freeShakeTimes;
				if (mShakeType == E_SHAKE_TYPE.TYPE_FREE)
				{
					// Decrements the proxy's count locally and clamps the shown value at 0; the
					// button is disabled once it reaches 0.
					freeShakeTimes = --mMoneyTreeProxy.FreeShakeNum;
					freeShakeTimes = freeShakeTimes < 0 ? 0 : freeShakeTimes;
					mBtnFreeShake.setEnable(freeShakeTimes != 0);
					mLblFreeShakeTimes.text = mLocalMgr.GetValue("MoneyTreeFreeShakeTimes") + freeShakeTimes.ToString();
				}
				else if (mShakeType == E_SHAKE_TYPE.TYPE_MCOIN)
				{
					mMCoinPerTime = mGetRewardProxy.MCoin;
					if (mMCoinPerTime > mCurrentPlayer.mCoin)
					{
						mLblMCoinPerTime.text = "[ff0000]" + mMCoinPerTime.ToString() + "[-]";
					}
					else
					{
						mLblMCoinPerTime.text = "[000000]" + mMCoinPerTime.ToString() + "[-]";
					}
				}
				// When the tree animation ends it calls OnAniEnd, through the handler set in the
				// first lazy update.
				mMoneyTreeShow.WateringOfTree();
				isWatering = true;
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_WATER_MONEY_TREE:
				// Decremented locally and clamped at 0 rather than read from the reply.
				mMoneyTreeProxy.RemainWaterNum--;
				if (mMoneyTreeProxy.RemainWaterNum <= 0) { mMoneyTreeProxy.RemainWaterNum = 0; }
				string s = mLocalMgr.GetValue("MoneyTreeRemainHelpTimes");
				mLblRemainHelpTimes.text = s.Replace("%1", mMoneyTreeProxy.RemainWaterNum.ToString());
				if (mCurrentFrame != null)
				{
					mCurrentFrame.DisableFrame();
					mCurrentFrame = null;
				}
				// onSceneLoaded places the watering scene's viewport over the friend row that was
				// clicked.
				mSceneMgr.AddScene("WateringScene", onSceneLoaded, false);
				isWatering = true;
				break;
		}
	}

	/// <summary>
	/// A failed request only unlocks the page; busy flags and state are left as they were.
	/// </summary>
	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
		Unlock();
	}

	/// <summary>
	/// Sets drag behaviour and the empty-list label, then instantiates one frame per friend once
	/// the frame prefab's atlases are preloaded. The state becomes RESORTING right after the
	/// preload call, whether or not its callback has run yet.
	/// </summary>
	private void InitFriendFrames()
	{
		if (mFriendFramePerfab == null || mFriendsTab == null) { return; }
		if (mMoneyTreeProxy.HaveNextFriendListPage)
		{
			mUIDraggablePanel.disableDragIfFits = false;
		}
		else
		{
			mUIDraggablePanel.disableDragIfFits = true;
		}
		if (mMoneyTreeProxy.FriendList.Count == 0)
		{
			mLblNoFriendsData.text = mLocalMgr.GetValue("MoneyTreeNoFriendsData");
		}
		else
		{
			mLblNoFriendsData.text = string.Empty;
		}
		NvAtlasRecorder atlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
		AtlasHoldTable holdTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;

		string[] needAtlas = atlasRecorder.GetUINeedAtlas(mFriendFramePerfab.name);
		// The callback adds each frame under the table, scaled by screen ratio and stripped of its
		// UIPanel, and hooks both of its help buttons to OnFriendHelpClicked.
		holdTable.PreLoadAtlasTex(needAtlas, delegate()
		{
			foreach (FriendWaterData data in mMoneyTreeProxy.FriendList)
			{
				GameObject frameObj = Utility.Instantiate(mFriendFramePerfab) as GameObject;
				if (frameObj != null)
				{
					NvGlobalFunc.AddAtlasTexture(mFriendFramePerfab.name);
					NvAtlasUnLoader atlasUnLoader = frameObj.AddComponent<NvAtlasUnLoader>();
					atlasUnLoader.m_RecorderName = mFriendFramePerfab.name;

					frameObj.name = mFriendFramePerfab.name;
					frameObj.transform.parent = mFriendsTab.transform;
					frameObj.transform.localPosition = new Vector3(0, 0, -15f);
					frameObj.transform.localRotation = Quaternion.identity;
					frameObj.transform.localScale = Utility.GetScreenRatio();
					if (frameObj.GetComponent<UIPanel>() != null)
					{
						Object.Destroy(frameObj.GetComponent<UIPanel>());
					}
					MoneyTreeFriendFrame frame = frameObj.GetComponent<MoneyTreeFriendFrame>();
					frame.SetFrameInfo(data);
					frame.mBtnHelp.eventOnClick += OnFriendHelpClicked;
					frame.mBtnHelpBack.eventOnClick += OnFriendHelpClicked;
				}
			}
			mFriendsTab.repositionNow = true;
			mFriendsTab.Reposition();
		});
		mState = E_STATE.STATE_RESORTING;
	}

	private void CloseSubUIWhenMsgOpened()
	{
		if (mItemUseMsg != null)
		{
			mItemUseMsg.setVisible(false);
		}
		Unlock();
	}

	private void OnCloseItemUseMsg(int number, object obj)
	{
		mRewardNum = 0;
		mItemUseMsg.setVisible(false);
		if (mGetRewardProxy.RewardList.Count > mRewardNum)
		{
			mItemUseMsg.Play(mGetRewardProxy.RewardList[mRewardNum]);
		}
		else
		{
			Utility.DebugLogWarning("=====> reward list is empty", null, false);
		}
		isUsing = false;
	}

	/// <summary>
	/// Each OK hides the popup and shows the next reward; after the last reward the popup stays
	/// hidden.
	/// </summary>
	private void OnItemUseOk(object sender, object context)
	{
		mItemUseMsg.setVisible(false);
		mRewardNum++;
		if (mRewardNum < mGetRewardProxy.RewardList.Count)
		{
			mItemUseMsg.Play(mGetRewardProxy.RewardList[mRewardNum]);
		}
	}

	private void OnFreeShakeClicked(object sender, object context)
	{
		if (!isUsing)
		{
			isUsing = true;
			mShakeType = E_SHAKE_TYPE.TYPE_FREE;
			mGetRewardProxy.RequestGetRewardAfterShakeMoneyTree((int)mShakeType);
			Lock();
		}
	}

	/// <summary>
	/// If the balance is below the cost, the charge flow runs instead of a request. Otherwise it
	/// sends the request as the free shake does, with the coin type.
	/// </summary>
	private void OnMCoinShakeClicked(object sender, object context)
	{
		if (mCurrentPlayer.mCoin < mMCoinPerTime)
		{
			OnNotEnoughMsgEnd();
			return;
		}
		else
		{
			if (!isUsing)
			{
				isUsing = true;
				mShakeType = E_SHAKE_TYPE.TYPE_MCOIN;
				mGetRewardProxy.RequestGetRewardAfterShakeMoneyTree((int)mShakeType);
				Lock();
			}
		}
	}

	/// <summary>
	/// Uses the charge controller if one is available now; if not, ASyncBuy waits for it.
	/// </summary>
	private void OnNotEnoughMsgEnd()
	{
		if( m_ChargeSceneCtrl == null )
		{
			m_ChargeSceneCtrl	= NvPlayerManager.getInstance().ChargeController;
			if( m_ChargeSceneCtrl == null )
			{
				StartCoroutine( "ASyncBuy" );
				return;
			}
		}
		
		m_ChargeSceneCtrl.InsuffientNCoin();
	}
	
	/// <summary>
	/// Polls once per frame until the player manager exposes a charge controller, then calls it.
	/// The loop never ends if none appears.
	/// </summary>
	IEnumerator ASyncBuy()
	{
		while( m_ChargeSceneCtrl == null )
		{
			yield return new WaitForEndOfFrame();
			m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		}
		
		m_ChargeSceneCtrl.InsuffientNCoin();
	}

	/// <summary>
	/// The clicked button's grandparent must carry the friend frame. With no waterings left, a
	/// message box is shown and nothing is sent. The request goes out only when the friend can be
	/// watered, but the row index is computed in either case.
	/// </summary>
	private void OnFriendHelpClicked(object sender, object context)
	{
		if (sender != null)
		{
			if (mMoneyTreeProxy.RemainWaterNum == 0)
			{
				string s = mLocalMgr.GetValue("MoneyTreeNoRemainTimes");
				mCommonUIManager.showMessageBox(s, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
				return;
			}
			MoneyTreeFriendFrame frame = ((sender as NvUIButton).transform.parent.parent).GetComponent<MoneyTreeFriendFrame>();
			if (frame.data.can_water != 0)
			{
				mGetRewardProxy.RequestGetRewardAfterWaterFriendMoneyTree(frame.data.player_id);
				mCurrentFrame = frame;
				Lock();
			}
			// Turns the frame's position into a distance down from the top marker. Example: top
			// marker y 300, row height 120, panel y 0 and frame y 60 give selfY = (60 + 0 - 300) *
			// -1 = 240, which is within 300 + 120 = 420, so row 0.
			float selfY = ((frame.transform.localPosition.y + mDraggablePanelY - mFriendListOffsetTop.localPosition.y) * (-1));
			if (selfY <= mFriendListOffsetTop.localPosition.y + mFrameHeight)
			{
				mWateringPosition = 0;
			}
			else if (selfY <= mFriendListOffsetTop.localPosition.y + mFrameHeight * 2)
			{
				mWateringPosition = 1;
			}
			else if (selfY <= mFriendListOffsetTop.localPosition.y + mFrameHeight * 3)
			{
				mWateringPosition = 2;
			}
		}
	}

	/// <summary>
	/// Acts only while the page is open and an animation started by a shake or water reply is
	/// pending. Some reward drop ids load a luck scene whose end shows the rewards; any other
	/// reward shows them at once.
	/// </summary>
	private void OnAniEnd()
	{
		if (!isWatering) { return; }
		if (!mIsOpen) { return; }
		if (mGetRewardProxy.Reward != null)
		{
			if (mGetRewardProxy.Reward.drop_id == 762007 || mGetRewardProxy.Reward.drop_id == 762005)
			{
				mSceneMgr.AddScene("LuckScene", onSceneLoaded, false);
				return;
			}
			if (mGetRewardProxy.Reward.drop_id == 762008 || mGetRewardProxy.Reward.drop_id == 762006)
			{
				mSceneMgr.AddScene("HugeLuckScene", onSceneLoaded, false);
				return;
			}
		}
		OnDisplayItemUse();
	}

	/// <summary>
	/// Hooks the loaded scene's AutoDestroyAfterAnim so its end continues the flow. Removing the
	/// handler before adding it keeps it from being registered twice.
	/// </summary>
	private void onSceneLoaded(string name)
	{
		if (!mIsOpen) { return; }
		AutoDestroyAfterAnim animation = FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
		mAniRoot = null;
		if (name == "LuckScene" || name == "HugeLuckScene")
		{
			mAniRoot = GameObject.Find("LuckSceneRoot");
			animation.mOnFinsih -= OnDisplayItemUse;
			animation.mOnFinsih += OnDisplayItemUse;
		}
		else if (name == "WateringScene")
		{
			mAniRoot = GameObject.Find("WateringRoot");
			animation.mOnFinsih -= OnAniEnd;
			animation.mOnFinsih += OnAniEnd;
			//For viewport
			GameObject watering = GameObject.Find("WateringRoot");
			Transform LinkCamera = watering.transform.FindChild("Camera");
			UIViewport vp = LinkCamera.GetComponent<UIViewport>();
			vp.sourceCamera = mSrcCamera;
			if (mWateringPosition != 0
				&& mWateringPosition != 1
				&& mWateringPosition != 2)
			{
				mWateringPosition = 1;
			}
			// Places the watering scene's viewport over the clicked friend row.
			vp.topLeft = mWaterGroup[mWateringPosition].mWateringTopLeft;
			vp.bottomRight = mWaterGroup[mWateringPosition].mWateringBottomRight;
		}
	}

	/// <summary>
	/// Shows the first reward, unlocks and ends watering. The busy flag is cleared only when a
	/// reward exists.
	/// </summary>
	private void OnDisplayItemUse()
	{
		if (!mIsOpen) { return; }
		mRewardNum = 0;
		if (mGetRewardProxy.RewardList.Count > mRewardNum)
		{
			mItemUseMsg.Play(mGetRewardProxy.RewardList[mRewardNum]);
			isUsing = false;
		}
		else
		{
			Utility.DebugLogWarning("=====> reward list is empty", null, false);
		}
		Unlock();
		isWatering = false;
	}
}
