/*
 * Fills one invite-reward row from an InviteGiftData, and shows the status sprite with its
 * children only when the gift has been fetched.
 */
using UnityEngine;

public class InviteGiftFrame : MonoBehaviour
{

    public UILabel mLblInviteNumber;
    public UISprite mImgGiftIcon;
    public UILabel mLblGiftName;
    public UISprite mImgGiftStatus;


    public void SetInviteGiftData(InviteGiftData data)
    {
        mLblInviteNumber.text = data.gift_num;
        mImgGiftIcon.spriteName = data.iconImgName;
        mLblGiftName.text = data.iconName;
        mImgGiftStatus.gameObject.SetActiveRecursively(data.is_fetched);
    }

	void Start () 
    {
	    
	}
	
	void Update () 
    {
	
	}
}
