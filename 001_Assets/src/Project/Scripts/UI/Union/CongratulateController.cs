using UnityEngine;

// The congratulation show of "CongratulateScene" (object "Congratulation"), added over the screen when something
// levels up: SetType picks the show (its title object) and plays its animation; when the show is over mOnCallBack
// is called and the scene's objects go away.
public class CongratulateController : MonoBehaviour
{
	public enum CongratulateType
	{
		E_GUILD_LEVELUP = 0,
	}

	public delegate void OnCallBack();
	public event OnCallBack mOnCallBack;

	// the scene's root, removed when the show is over
	public GameObject mCongratulateObj;
	public Animation mAnim;
	// the title of each type, by CongratulateType
	public GameObject[] mTypeTitles;
	// how long the show lasts when there is no animation to wait for
	public float mShowTime = 2.5f;

	private CongratulateType mType = CongratulateType.E_GUILD_LEVELUP;
	private bool mPlaying = false;
	private float mTime;

	public void SetType(CongratulateType type)
	{
		mType = type;
		if (mTypeTitles != null)
		{
			for (int i = 0; i < mTypeTitles.Length; ++i)
			{
				if (mTypeTitles[i] != null)
				{
					mTypeTitles[i].SetActive(i == (int)mType);
				}
			}
		}
		if (mAnim != null)
		{
			mAnim.Play();
		}
		mTime = 0f;
		mPlaying = true;
	}

	void Update()
	{
		if (!mPlaying)
		{
			return;
		}
		mTime += Time.deltaTime;
		bool over = (mAnim != null && mAnim.clip != null) ? !mAnim.isPlaying : mTime >= mShowTime;
		if (over)
		{
			mPlaying = false;
			if (mOnCallBack != null)
			{
				mOnCallBack();
			}
			Destroy(mCongratulateObj != null ? mCongratulateObj : gameObject);
		}
	}
}
