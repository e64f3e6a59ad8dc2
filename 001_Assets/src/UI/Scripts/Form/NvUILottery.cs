using System.Collections;
using UnityEngine;

// The recruit (gacha) show of the recruit page: Play runs the show of the recruit's kind (mGachaShows by gacha
// type: 0 maturity, 1 coins) and, when its animation is over, raises eventOnEnd (sender: the show, context: the
// recruited character, null for a several-at-once recruit). ShowCover shows or hides the cover laid over the page
// behind the result; setVisible hides the whole show.
public class NvUILottery : NvUIBase
{
	public event OnElementTriggered eventOnEnd;

	public GameObject mCover;
	// the show of each gacha type, each an animated object played with its own clip
	public Animation[] mGachaShows;

	private bool mPlaying = false;

	/// <summary>
	/// Children with NvUIBase switch their own visibility. Other children get their collider and
	/// active state set directly.
	/// </summary>
	bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase n = tr.GetComponent<NvUIBase>();
		if (n != null)
		{
			n.setVisible(flag);
			return true;
		}
		if (tr.collider != null)
		{
			tr.collider.enabled = flag;
		}
		tr.gameObject.active = flag;
		return false;
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		Utility.enumWidgets(this.transform, setVisibleCallback, flag);
		if (!flag)
		{
			// Hiding stops a running show, so its eventOnEnd is never raised, and frees Play for
			// the next call.
			StopAllCoroutines();
			mPlaying = false;
		}
	}

	public void ShowCover(bool flag)
	{
		if (mCover != null)
		{
			mCover.SetActive(flag);
		}
	}

	public void Play(NvFormingProxy.FormingCharacter chr, int gachaType, bool multi)
	{
		// A Play during a running show is dropped.
		if (mPlaying)
		{
			return;
		}
		mPlaying = true;

		setVisible(true);
		ShowCover(false);

		Animation show = null;
		if (mGachaShows != null && mGachaShows.Length > 0)
		{
			// Out-of-range types are clamped. Type 5 with 2 shows uses index 1; a negative type
			// uses index 0.
			int index = Mathf.Clamp(gachaType, 0, mGachaShows.Length - 1);
			for (int i = 0; i < mGachaShows.Length; ++i)
			{
				if (mGachaShows[i] != null)
				{
					mGachaShows[i].gameObject.SetActive(i == index);
				}
			}
			show = mGachaShows[index];
		}

		StartCoroutine(PlayShow(show, multi ? null : chr));
	}

	private IEnumerator PlayShow(Animation show, NvFormingProxy.FormingCharacter chr)
	{
		if (show != null)
		{
			show.Play();
		}
		// Waits at least one frame. Without a show it ends and raises eventOnEnd after that frame.
		yield return null;
		while (show != null && show.isPlaying)
		{
			yield return null;
		}
		if (show != null)
		{
			show.gameObject.SetActive(false);
		}
		mPlaying = false;

		if (eventOnEnd != null)
		{
			eventOnEnd(this, chr);
		}
	}
}
