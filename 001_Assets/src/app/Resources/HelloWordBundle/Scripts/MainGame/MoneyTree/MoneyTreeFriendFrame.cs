/*
 * Fills one friend row of a money-tree list from a FriendWaterData record: the head icon, name and
 * level text, then which help button or no-tree label shows and whether the head and background
 * are grayed, chosen by can_water. DisableFrame gives the grayed look with no buttons, and it
 * leaves the stored data alone.
 */
using UnityEngine;

public class MoneyTreeFriendFrame : MonoBehaviour
{
	public UISlicedSprite mImgBG;
	public UISprite mImgHead;
	public UILabel mLblName;
	public UILabel mLblLv;
	public UILabel mLblNoTree;

	public NvUIButton mBtnHelp;
	public NvUIButton mBtnHelpBack;

	public FriendWaterData data;
	/// <summary>
	/// Mid gray at about half intensity per channel tints the head and background for friends
	/// already watered and for disabled rows; EmptyColor is white, so sprites show untinted.
	/// </summary>
	private Color GrayColor = new Color(0.49803922f,0.49803922f,0.49803922f,1.0f);
	private Color EmptyColor = new Color(1.0f,1.0f,1.0f,1.0f);

	void Start ()
	{
	
	}
	void Update ()
	{
	
	}

	/// <summary>
	/// Null input leaves both the frame and its stored data as they were. A can_water value outside
	/// 0 to 3 still sets the icon and texts, but the buttons, colors and label keep whatever the
	/// previous call set.
	/// </summary>
	public void SetFrameInfo(FriendWaterData _data)
	{
		if(_data == null)
			return;
		data = _data;
		mImgHead.spriteName = Utility.GetPlayerIconSpriteName(data.school,data.gender);
		mLblName.text = data.nickname;
		mLblLv.text = "Lv: " + data.lv;
		if(data.can_water == 0)  //已经浇过
		{
			mBtnHelp.setVisible(false);
			mBtnHelpBack.setVisible(false);
			mImgHead.color = GrayColor;
			mImgBG.color = GrayColor;
			mLblNoTree.gameObject.SetActiveRecursively(false);
		}
		else if(data.can_water == 1) //可浇
		{
			mBtnHelp.setVisible(true);
			mBtnHelpBack.setVisible(false);
			mImgHead.color = EmptyColor;
			mImgBG.color = EmptyColor;
			mLblNoTree.gameObject.SetActiveRecursively(false);
		}
		else if(data.can_water == 2) //被援助
		{
			mBtnHelp.setVisible(false);
			mBtnHelpBack.setVisible(true);
			mImgHead.color = EmptyColor;
			mImgBG.color = EmptyColor;
			mLblNoTree.gameObject.SetActiveRecursively(false);
		}
		else if(data.can_water == 3) //没有聚财树
		{
			mBtnHelp.setVisible(false);
			mBtnHelpBack.setVisible(false);
			mImgHead.color = EmptyColor;
			mImgBG.color = EmptyColor;
			mLblNoTree.gameObject.SetActiveRecursively(true);
		}
		// Resizes the head sprite to the native pixel size of the sprite just assigned above.
		mImgHead.MakePixelPerfect();
	}

	public void DisableFrame()
	{
		mBtnHelp.setVisible(false);
		mBtnHelpBack.setVisible(false);
		mImgHead.color = GrayColor;
		mImgBG.color = GrayColor;
		mLblNoTree.gameObject.SetActiveRecursively(false);
	}
}
