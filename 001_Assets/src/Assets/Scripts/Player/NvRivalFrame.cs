/*
 * Fills one rival entry from a FriendBase with a portrait, school cover, rank-coloured name, level
 * and an optional rank number. It spreads visibility to child widgets the same way the number
 * control does.
 */
using UnityEngine;

public class NvRivalFrame : NvUIBase
{
	public NvUIImage mCharaIcon;
	public NvUIImage mCharaCover;
	public NvUILabel mRivalName;
	public NvUILabel mRivalLevel;
	public NvImgNumber mRivalRank;
	public NvUIButton mBtnChallenge;

	public FriendBase data;

	public void SetRivalInfo(FriendBase info, int playerRank = 0)
	{
		// A null info leaves the frame and its data untouched.
		if (info == null)
			return;

		data = info;

		mCharaIcon.spriteName = info.portraitName;
		mCharaCover.spriteName = Utility.School2SpriteName(info.school);

		string rankColorCode = Utility.RankBattleColorCode( info.chara_rank );
		mRivalName.text = rankColorCode + info.nickname + "[-]";
		mRivalLevel.text = "Lv." + info.lv;
		if( mRivalRank != null )
		{
			mRivalRank.mNumber = info.rank;
			// The rank turns red-orange when the player's rank is known (nonzero) and smaller than
			// the rival's, e.g. player 3 against rival 10. The colour is never reset here, so a
			// reused frame keeps it.
			if( playerRank != 0 && playerRank < info.rank )
			{
				mRivalRank.mColor = new Color( 255.0f/255, 40.0f/255, 0.0f, 1.0f );
			}
		}
	}

	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase control = tr.GetComponent<NvUIBase>();
		if (control != null) {
			control.setVisible(flag);
			return true;
		} else {
			if (tr.collider != null)
				tr.collider.enabled = flag;
			tr.gameObject.active = flag;
		}
		return false;
	}
	
	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		Utility.enumWidgets(transform, new Utility.widgetCallback(setVisibleCallback), flag);
	}
}
