/*
 * Fills a player frame's portrait, school cover, name, level and ID from a UserBaseData, and
 * leaves the frame unchanged when given null.
 */
using UnityEngine;

public class NvRaidBossPlayerFrame : MonoBehaviour 
{
	public UISprite mImgHead;
	public UISprite mImgCover;
	public UILabel mLblName;
	public UILabel mLblLv;
	public UILabel mLblID;
	
	public void SetFrameInfo(UserBaseData data)
	{
		if(data == null)
		{
			return;
		}
		
		mImgHead.spriteName = data.portraitName;
		mImgCover.spriteName = Utility.School2SpriteName(data.school);
		mLblName.text = data.nickname;
		mLblLv.text = "LV:" + data.lv.ToString();
		mLblID.text = "ID:" + data.player_id.ToString();
	}
}
