/*
 * Shows one reward entry as an NGUI frame with an icon, a title and a live expiry countdown, in
 * either a normal layout or a compact easy layout. SetRewardData copies the caller's RewardData,
 * fills the labels for the current Style and unlocks the per-frame work in Update. Each Update
 * reapplies the layout only when Style has changed. It then counts mRemainTimeNumber down in
 * seconds and rewrites the localized time text, disabling the fetch button in the normal layout
 * when the reward has not started or has less than a minute left. Clicks are passed to
 * mFrameClickHandle.
 */
using UnityEngine;

[System.Serializable]
public class RewardData
{
	public	bool 	mEnableFetch = false;
	public 	string 	mIconName = null;
	public 	double 	mRemainTimeNumber = -1.0f;
	public	string 	mRewardTitleTest = null;
	public	int	   	mRewardID = -1;
	public	int		mRewardRegData = -1;
	public 	string	mRewardDescribe = null;
	public	int		mGiftType = 0;
	public double	mStartTime = -1.0f;
	public int		mRewardEventID = -1;
}

public class RewardFrame : MonoBehaviour {
	
	
	public delegate void OnFrameClick( RewardFrame frame );
	
	public UISprite mIcon = null;
	public UILabel	mRewardTitle  = null;
	public UILabel	mRemainTime= null;
	public UILabel 	mRemainNoneTime = null;
	public NvUIButton mBtnGet	   = null;
	bool			isDataSetten = false;
	
	public RewardData	mData = null;
	
	public FrameStyle Style = FrameStyle.STYLE_NORMAL;
	/// <summary>
	/// Last layout applied. UpdateStyle compares it with Style so widgets are toggled only on a
	/// change, and ClearStyle resets it to force the layout to be applied again.
	/// </summary>
	FrameStyle mStyle = FrameStyle.STYLE_NIL;
	RewardStyle mRewardStyle = RewardStyle.STYLE_NIL;
	
	public UISprite		mIconBase;	
	public UISprite		mImgBubble;
	public UILabel		mRewardEasyTitle;
	public UILabel      mRewardEasyTIme;
	public UISprite		mRewardEasyBG;
	public UISprite		mRewardSelectFrame;
	bool	mIsValid = true;
	public bool IsValid {
		get {
			return mIsValid;
		}
	}
	string hours = string.Empty;
	string minut = string.Empty;
	string expireMsg = string.Empty;
	
	public OnFrameClick mFrameClickHandle = null;
	// Use this for initialization
	void Start () {
	}
	
	public void ClearStyle()
	{
		mStyle = FrameStyle.STYLE_NIL;
	}
	
	void UpdateStyle()
	{
		if (mStyle == Style)
			return;
		
		mStyle = Style;
		switch(Style)
		{
		case FrameStyle.STYLE_NORMAL:
			if (mBtnGet != null)
			{
				mBtnGet.gameObject.SetActiveRecursively(true);
			}
			
			if (mRemainTime != null)
			{
				mRemainTime.gameObject.SetActiveRecursively(true);
			}
			
			if (mRemainNoneTime != null)
			{
				mRemainNoneTime.gameObject.SetActiveRecursively(true);
			}
			
			if (mRewardTitle != null)
			{
				mRewardTitle.gameObject.SetActiveRecursively(true);
			}
			
			if (mIconBase != null)
			{
				mIconBase.gameObject.SetActiveRecursively(true);
			}
			
			if (mRewardEasyTitle != null)
			{
				mRewardEasyTitle.gameObject.SetActiveRecursively(false);
			}	
			
			if (mRewardEasyBG != null)
			{
				mRewardEasyBG.gameObject.SetActiveRecursively(false);
			}
			
			if (mRewardSelectFrame != null)
			{
				mRewardSelectFrame.gameObject.SetActiveRecursively(false);
			}
			
			if (mRewardEasyTIme != null)
			{
				mRewardEasyTIme.gameObject.SetActiveRecursively(false);
			}
			break;
		case FrameStyle.STYLE_EASY:
			if (mBtnGet != null)
			{
				mBtnGet.gameObject.SetActiveRecursively(false);
			}
			
			if (mRemainTime != null)
			{
				mRemainTime.gameObject.SetActiveRecursively(false);
			}
			
			if (mRemainNoneTime != null)
			{
				mRemainNoneTime.gameObject.SetActiveRecursively(false);
			}
			
			if (mRewardTitle != null)
			{
				mRewardTitle.gameObject.SetActiveRecursively(false);
			}
			
			if (mIconBase != null)
			{
				mIconBase.gameObject.SetActiveRecursively(false);
			}
			
			if (mRewardEasyTitle != null)
			{
				mRewardEasyTitle.gameObject.SetActiveRecursively(true);
			}	
			
			if (mRewardEasyBG != null)
			{
				mRewardEasyBG.gameObject.SetActiveRecursively(true);
			}
			
			if (mRewardSelectFrame != null)
			{
				mRewardSelectFrame.gameObject.SetActiveRecursively(false);
			}
			
			if (mRewardEasyTIme != null)
			{
				mRewardEasyTIme.gameObject.SetActiveRecursively(true);
			}
			
			BoxCollider kBoxCollider = gameObject.GetComponent<BoxCollider>();
			if (kBoxCollider != null)
			{
				Vector3 kCenter = kBoxCollider.size;
				// Easy frames make the click area 100 units tall and keep its width and depth.
				kCenter.y = 100.0f;
				kBoxCollider.size = kCenter;
			}
			break;
		}
		
		if (mImgBubble != null)
		{
			// Before SetRewardData runs, mRewardStyle is STYLE_NIL, so this test stops short and
			// the still-null mData is never read.
			if (mRewardStyle == RewardStyle.STYLE_GIFT && mData.mEnableFetch)
				mImgBubble.gameObject.SetActiveRecursively(true);
			else
				mImgBubble.gameObject.SetActiveRecursively(false);
		}
	}
	
	void Update () {
		UpdateStyle();

		if (mData == null ||
			mIcon == null)
		{
			return;
		}
		
		if (!isDataSetten)
		{
			return;
		}
		
		if (mBtnGet == null ||
			mRemainTime == null ||
			mRemainNoneTime == null ||
			mRewardTitle == null ||
			mIconBase == null)
		{
			return;
		}
		
        // A start time of 0 or less, such as the default -1, skips the not-yet-started check.
        if (mData.mStartTime > 0)
        {
			// In this waiting state Update returns before the countdown, so no remaining time is
			// spent until the start time has passed and fetching is enabled.
			if (mData.mStartTime > Utility.ConvertToUnixTimestamp(System.DateTime.Now) || !mData.mEnableFetch)
			{
				mIsValid = false;
				expireMsg = "[000000]" + (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("RewardTimeUnstart") + "[-]";
				mRemainNoneTime.text = expireMsg;
				if (mBtnGet != null)
				{
					switch(Style)
					{
						case FrameStyle.STYLE_NORMAL:
							mBtnGet.setEnable(false);
						break;
						case FrameStyle.STYLE_EASY:
						break;
					}
				}
				
				return;
			}
        }

		mData.mRemainTimeNumber -= Time.deltaTime;
		
		// The value is clamped at 59 so it stops falling. The time label is hidden and only the
		// no-expiry message shows.
		if (mData.mRemainTimeNumber <= 59.0f)
		{
			mIsValid = true;
			mData.mRemainTimeNumber = 59.0f;
			mRemainTime.gameObject.SetActiveRecursively(false);
			expireMsg = "[000000]" + (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("RewardTimeNoneExpire") + "[-]";;
			mRemainNoneTime.text = expireMsg;
			if (mBtnGet != null)
			{
				switch(Style)
				{
					case FrameStyle.STYLE_NORMAL:
						mBtnGet.setEnable(false);
					break;
					case FrameStyle.STYLE_EASY:
					break;
				}
			}
		}
		else
		{
			mIsValid = true;
			// The cast binds before the division, so whole seconds are divided. For example, 90000
			// seconds gives 25 hours, which the branch below shows as 1 day.
			int kRemain = (int)mData.mRemainTimeNumber /(60 * 60);
			if (kRemain >= 24)
			{
				expireMsg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("RewardTimeExpireTooLong");
				expireMsg = expireMsg.Replace("%1", (kRemain/24).ToString());
			}
			else
			{
				hours = string.Format("{0:00}", kRemain );
				// For 5430 seconds: 5430/3600 gives 1 hour, and 5430/60 = 90 with 90 % 60 = 30, so
				// the labels read "01" and "30".
				minut = string.Format("{0:00}", (int)mData.mRemainTimeNumber /60 %60);
				expireMsg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("RewardTimeExpire");
				expireMsg = expireMsg.Replace("%1", hours);
				expireMsg = expireMsg.Replace("%2", minut);
			}
			mRemainNoneTime.text = string.Empty;
			// Reaching this point means more than 59 seconds remain, so red covers only the span
			// from 59 to 120 seconds. The bracketed hex prefixes are NGUI colour codes, each
			// closed by [-].
			if (mData.mRemainTimeNumber <= 120)
			{
				switch(Style)
				{
					case FrameStyle.STYLE_NORMAL:
						mRemainTime.text = "[ff0000]" + expireMsg + "[-]";
					break;
					case FrameStyle.STYLE_EASY:
						mRewardEasyTIme.text = "[ff0000]" + expireMsg + "[-]";
					break;
				}
			}
			else
			{
				switch(Style)
				{
					case FrameStyle.STYLE_NORMAL:
						mRemainTime.text = "[000000]" + expireMsg + "[-]";
					break;
					case FrameStyle.STYLE_EASY:
						mRewardEasyTIme.text = "[000000]" + expireMsg + "[-]";
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets a UIAnchor's enabled flag from args, which must be a boxed bool or the cast throws. The
	/// method always returns false.
	/// </summary>
	bool EnableAnchors(Transform tr, object args)
	{
		UIAnchor kLink = tr.GetComponent<UIAnchor>();
		if (kLink != null)
		{
			kLink.enabled = (bool)args;
		}
		return false;
	}
	
	public void SetRewardData( RewardData data, RewardStyle style )
	{
		// Field-by-field copy, so the countdown in Update and ResetTime changes this frame's
		// instance and not the caller's object.
		mData = new RewardData();
		mData.mIconName = data.mIconName;
		mData.mRemainTimeNumber = data.mRemainTimeNumber;
		mData.mRewardTitleTest = data.mRewardTitleTest;
        mData.mRewardID = data.mRewardID;
        mData.mRewardRegData = data.mRewardRegData;
        mData.mRewardDescribe = data.mRewardDescribe;
        mData.mGiftType = data.mGiftType;
		mData.mStartTime = data.mStartTime;
		mData.mRewardEventID = data.mRewardEventID;
		mData.mEnableFetch = data.mEnableFetch;
		
		// mIcon must be assigned before this is called, or this line throws.
		mIcon.spriteName = mData.mIconName;
		mRewardStyle = style;
		switch(Style)
		{
		case FrameStyle.STYLE_NORMAL:
			SetRewardNormalStyle();
			break;
		case FrameStyle.STYLE_EASY:
			SetRewardEasyStyle();
			break;
		}
		
		// Set last, so Update starts counting down only after the labels are filled.
		isDataSetten = true;
	}
	
	void SetRewardNormalStyle()
	{
		if ( mRemainTime == null || 
			mRewardTitle == null )
			return;
		
		// Unlike Update, this has no day branch: 90000 seconds shows as 25 hours until the next
		// Update rewrites the label.
		hours = string.Format("{0:00}", (int)mData.mRemainTimeNumber /(60 * 60));
		minut = string.Format("{0:00}", (int)mData.mRemainTimeNumber /60 %60);
		expireMsg = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("RewardTimeExpire");
		expireMsg = expireMsg.Replace("%1", hours);
		expireMsg = expireMsg.Replace("%2", minut);
		mRemainTime.text = expireMsg;
		mRewardTitle.text = mData.mRewardTitleTest;
	}
	
	void OnClick() 
	{
		if (mFrameClickHandle != null)
			mFrameClickHandle(this);
	}
	
	void SetRewardEasyStyle()
	{
		// Needs mRewardEasyTitle to be assigned. The easy time text is filled later by Update.
		mRewardEasyTitle.text = mData.mRewardTitleTest;
	}
	
	public void ResetTime(double intervalTime)
	{
		// Takes seconds, the same unit Update subtracts each frame, and needs SetRewardData to
		// have run first.
		mData.mRemainTimeNumber -= intervalTime;
	}
}
