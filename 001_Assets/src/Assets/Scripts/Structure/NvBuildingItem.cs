/*
 * List item showing a building icon; SetSprite stores the sprite name and applies it at once.
 */
using UnityEngine;

public class NvBuildingItem : NvUIListItemBase
{
	public NvUIImage mAlreadyBuiltIcon;
	public NvUIImage mBuildingIcon;
	public NvUIImage mHightlighten;
	public int mBuildingId;

	private string mSpriteName = string.Empty;

	public void SetSprite(string spriteName)
	{
		mSpriteName = spriteName;
		Apply();
	}

	private void Apply()
	{
		// A null name leaves the current icon in place, while an empty string is still applied.
		if( mSpriteName != null ){
			mBuildingIcon.spriteName = mSpriteName;
		}
	}
}
