/*
 * A list item showing a character head with base, cover, mask, star and on-team icons. Its
 * visibility override walks every child widget so the whole item shows or hides together.
 */
using UnityEngine;

public class NvCharaHeadItem : NvUIListItemBase
{
	public NvUIImage			mBaseIcon;
	public NvUIImage			mHeadIcon;
	public NvUIImage			mCoverIcon;
	public NvUIImage			mMaskIcon;
	
	public NvUIImage			mOnTeamIcon;
	
	public NvCharaStarGroup		starGroup;
	public int					mCharaID;
	
	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		
		mOnTeamIcon.setVisible(false);
	}

	public void SetHeadSprite(string headSpriteName, string coverSpriteName)
	{
		// A null name leaves the current sprite unchanged.
		if (headSpriteName != null)
		{
			mHeadIcon.spriteName = headSpriteName;
		}
		
		if (coverSpriteName != null)
		{
			mCoverIcon.spriteName = coverSpriteName;
		}
	}
	
	
	public void SetStar(int starnum, int curstar, int maxstar)
	{
		if (starGroup!=null)
		{
			starGroup.SetVisable(true);
			starGroup.SetStar(starnum, curstar, maxstar);
		}
	}
	
	public void SetOnTeamVisible(bool flag)
	{
		mOnTeamIcon.setVisible(flag);
	}
	
	/// <summary>
	/// Returns true when an NvUIBase on the transform handled visibility; otherwise it toggles the
	/// collider and GameObject directly and returns false.
	/// </summary>
	bool setVisibleCallback(Transform tr, object args)
	{
		bool runagain = (bool)args;
		NvUIBase ubase = tr.GetComponent<NvUIBase>();
		if (ubase != null)
		{
			ubase.setVisible(runagain);
			return true;
		}
		if (tr.collider != null) {
			tr.collider.enabled = runagain;
		}
		tr.gameObject.active = runagain;
		
		return false;
	}
		
	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		Utility.enumWidgets(this.transform, setVisibleCallback ,flag);
	}
}
