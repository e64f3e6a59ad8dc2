using UnityEngine;

// The background of a character card (NvAvatarShow.AvatarBGScript): one background per rank (lower … shadow),
// SetRank shows the one of the card's rank. setVisible shows or hides the card's background as a whole.
public class NvCardBG : NvUIBase
{
	// the backgrounds by rank (Utility's ranks 0..5)
	public GameObject[] mRankBGs;

	private int mRank = 0;

	public void SetRank(int rank)
	{
		mRank = rank;
		ApplyRank();
	}

	private void ApplyRank()
	{
		if (mRankBGs == null || mRankBGs.Length == 0)
		{
			return;
		}
		int index = Mathf.Clamp(mRank, 0, mRankBGs.Length - 1);
		for (int i = 0; i < mRankBGs.Length; ++i)
		{
			if (mRankBGs[i] != null)
			{
				mRankBGs[i].SetActive(m_visible && i == index);
			}
		}
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		ApplyRank();
	}
}
