/*
 * Tracks three reward-status values and drives a reward dialog that lives in a separately loaded
 * scene. While no dialog is held, Update asks SceneManager to add that scene. Once
 * OnRewardGetDlgSceneLoaded has found the dialog and its parent's cameras, Update enables those
 * cameras, opens the dialog and raises m_OnOpen a single time. OnCallRewardDlgClose turns the
 * cameras off, sets isDlgClosed and raises m_OnClose; Reset clears the flags and statuses so the
 * cycle can run again.
 */
using UnityEngine;

public class NvRewardGetListener : MonoBehaviour {
	public enum ENUM_REWARD_STATUS{
		UNKNOWN = 0,
		NONE_REWARD,
		SOME_REWARD,
		_STATUS_NUMBER,
	}
	
	private int mDailyRewardStatus = 0;
	private int mEventRewardStatus = 0;
	private int mGiftRewardStatus = 0;
	
	private NvRewardGetDlg mRewardGetDlg;

	#region Properties
	public int DailyRewardStatus
	{
		get{ return mDailyRewardStatus; }
	}
	
	public int EventRewardStatus
	{
		get{ return mEventRewardStatus; }
	}
	
	public int GiftRewardStatus
	{
		get{ return mGiftRewardStatus; }
	}
	#endregion
	
	#region Functions
	/// <summary>
	/// 關閉 Dlg
	/// </summary>
	public void CloseRewardDlg(){
		// Only drops the reference. Because isLoadingDlg stays true, Update will not load the
		// scene again until Reset clears it.
		mRewardGetDlg = null;
	}
	#endregion
	
	// Dialog Opening & Closing
	public System.EventHandler m_OnOpen;
	public System.EventHandler m_OnClose;
	
	Camera mCamera;
	UICamera mUIcamera;
	
	void Update(){
		if( mRewardGetDlg != null && !mRewardGetDlg.IsOpened ){
			// isDlgOpened guards this block so that the cameras, Open and m_OnOpen run once per
			// cycle, not on every frame while the dialog still reports it is closed.
			if( !isDlgOpened ){
				// Trigger on open events only once.
				isDlgOpened = true;
				
				if( mCamera != null ){
					mCamera.enabled = true;
					mUIcamera.enabled = true;
				}
				
				// Open dialog.
				mRewardGetDlg.Open(0);
				if( m_OnOpen != null )
					m_OnOpen( this, System.EventArgs.Empty );
			}
		}
		else if( mRewardGetDlg == null && !isLoadingDlg ){
			// Set before the request so the scene is asked for once, not on every frame while the
			// load is still pending.
			isLoadingDlg = true;
			
			// Load Scene_RewardGet.
			SceneManager sceneManager = Singlton.getInstance("SceneManager") as SceneManager;
			sceneManager.AddScene( "Scene_RewardGet", OnRewardGetDlgSceneLoaded, true );
		}
	}

	void OnRewardGetDlgSceneLoaded( string sceneName ){
		if( sceneName == "Scene_RewardGet" ){
			mRewardGetDlg = FindObjectOfType( typeof(NvRewardGetDlg) ) as NvRewardGetDlg;
			
			if( mRewardGetDlg != null ){
				// The cameras sit on the dialog's parent object and stay off except while the
				// dialog is shown.
				mCamera = mRewardGetDlg.transform.parent.gameObject.GetComponent<Camera>();
				mUIcamera = mRewardGetDlg.transform.parent.gameObject.GetComponent<UICamera>();
			}
		}
	}
	
	/// <summary>
	/// Expects at least three entries: index 0 is daily, 1 is event and 2 is gift. True maps to
	/// NONE_REWARD (1) and false to SOME_REWARD (2), so a status stays 0 (UNKNOWN) only until this
	/// is called.
	/// </summary>
	public void OnCallRewardStatus(bool[] rewardNumStatus)
	{
		if (rewardNumStatus[0] == true)
		{
			mDailyRewardStatus = (int)ENUM_REWARD_STATUS.NONE_REWARD;
		}
		else if (rewardNumStatus[0] == false)
		{
			mDailyRewardStatus = (int)ENUM_REWARD_STATUS.SOME_REWARD;
		}
		
		if (rewardNumStatus[1] == true)
		{
			mEventRewardStatus = (int)ENUM_REWARD_STATUS.NONE_REWARD;
		}
		else if (rewardNumStatus[1] == false)
		{
			mEventRewardStatus = (int)ENUM_REWARD_STATUS.SOME_REWARD;
		}
		
		if (rewardNumStatus[2] == true)
		{
			mGiftRewardStatus = (int)ENUM_REWARD_STATUS.NONE_REWARD;
		}
		else if (rewardNumStatus[2] == false)
		{
			mGiftRewardStatus = (int)ENUM_REWARD_STATUS.SOME_REWARD;
		}
	}
	
	public void OnCallRewardDlgClose()
	{
		if( mCamera != null ){
			mCamera.enabled = false;
			mUIcamera.enabled = false;
		}
		
		isDlgClosed = true;
		if( m_OnClose != null ){
			m_OnClose( this, System.EventArgs.Empty );
		}
	}
	
	private bool isDlgOpened = false;
	private bool isLoadingDlg = false;
	public bool isDlgClosed = false;

	public void Reset(){
		isDlgOpened = false;
		isLoadingDlg = false;
		isDlgClosed = false;
		
		ClearRewardStatus();
	}
	
	public void ClearRewardStatus()
	{
		// Back to 0, which is ENUM_REWARD_STATUS.UNKNOWN.
		mDailyRewardStatus = 0;
		mEventRewardStatus = 0;
		mGiftRewardStatus = 0;
	}
}
