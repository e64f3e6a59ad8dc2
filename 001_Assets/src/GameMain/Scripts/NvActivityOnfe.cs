/*
 * Serializable groups of UI references, edited in the Unity inspector, for a reward button popup
 * and the invite-friend panel; they hold only fields and their starting values.
 */
using System;
using UnityEngine;

[Serializable]
public class NvRewardBtnPopUp {
    public UISprite number;
    public NvUILabel str;
}

[Serializable]
public class NvInviteFriendInfo{
    public UILabel mLblInviteCodeCDTime;
    public UIInput mInpInviteCodeInput;
    public float   mIntInviteCodeCDTime = -1;

    public UISprite mImgBeenInvitedGiftIcon;
    public UILabel mImgBeenInvitedGiftName;
    public UISprite mImgBeenInvitedGiftStatus;
    public UILabel mLblInviteRewardNotice;
    public UILabel mLblPlayerInviteCode;
    public NvImgNumber mNumPlayerInviteNumber;
    public UILabel mLblInviteRequest;

    public GameObject mTrInviteInput;

    public string mTimeStr = string.Empty;
}
