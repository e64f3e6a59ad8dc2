using UnityEngine;

// Put on an effect (a level-up, forge, bomb ... scene): once its animation has stopped playing it tells
// mOnFinsih and destroys its object (unless mbNeedDestroy was turned off, then the object stays).
public class AutoDestroyAfterAnim : MonoBehaviour
{
	public delegate void OnFinish();

	public Animation mAnim;
	public bool mbNeedDestroy = true;
	public event OnFinish mOnFinsih;

	private bool mbFinished = false;

	void Start()
	{
		if (mAnim == null)
		{
			mAnim = animation;
		}
	}

	void Update()
	{
		if (mbFinished)
		{
			return;
		}
		if (mAnim == null || !mAnim.isPlaying)
		{
			mbFinished = true;
			if (mOnFinsih != null)
			{
				mOnFinsih();
			}
			if (mbNeedDestroy)
			{
				Destroy(gameObject);
			}
		}
	}
}
