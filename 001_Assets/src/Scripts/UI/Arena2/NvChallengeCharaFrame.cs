/*
 * Displays one challenge opponent as a card with name, level, ID, portrait and challenge button.
 * The card starts hidden on awake. SetData stores the FriendBase, fills the labels and picks a
 * portrait sprite from school and gender. Only then does it show all six widgets together through
 * SetFrameVisible.
 */
using UnityEngine;

public class NvChallengeCharaFrame : NvUIBase
{
    public NvUIImage mFrameBase;

    public NvUILabel mPlayerName;

    public NvUILabel mPlayerLv;

    public NvUILabel mPlayerID;

    public NvUIImage mPlayerPortrait;

    public NvUIButton BtnChallenge;

    public FriendBase mData;

    protected override void AwakeImpl()
    {
        base.AwakeImpl();
        // Hidden on awake so a slot with no opponent never shows empty labels or a usable button.
        this.SetFrameVisible(false);
    }

    public void SetFrameVisible(bool flag)
    {
        this.mPlayerName.setVisible(flag);
        this.mPlayerLv.setVisible(flag);
        this.mPlayerID.setVisible(flag);
        this.mPlayerPortrait.setVisible(flag);
        this.BtnChallenge.setVisible(flag);
        this.mFrameBase.setVisible(flag);
    }

    public void SetData(FriendBase data)
    {
        this.mData = data;
        this.mPlayerName.text = data.nickname;
        // Labels get fixed prefixes; for example, lv 12 and player_id 3456 give "LV:12" and
        // "ID:3456".
        this.mPlayerLv.text = "LV:" + data.lv;
        this.mPlayerID.text = "ID:" + data.player_id;
        // crow_m is the portrait kept for any school value other than 1, 2 or 3. Inside each of
        // those schools, gender 0 picks the _m sprite and every other gender value picks the _f
        // one.
        string gender = "crow_m";
        this.mPlayerPortrait.spriteName = gender;
        switch (data.school)
        {
            case 1:
                if (data.gender == 0)
                {
                    this.mPlayerPortrait.spriteName = "crow_m";
                }
                else
                {
                    this.mPlayerPortrait.spriteName = "crow_f";
                }
                break;
            case 2:
                if (data.gender == 0)
                {
                    this.mPlayerPortrait.spriteName = "shark_m";
                }
                else
                {
                    this.mPlayerPortrait.spriteName = "shark_f";
                }
                break;
            case 3:
                if (data.gender == 0)
                {
                    this.mPlayerPortrait.spriteName = "lizard_m";
                }
                else
                {
                    this.mPlayerPortrait.spriteName = "lizard_f";
                }
                break;
            default:
                break;
        }
        this.SetFrameVisible(true);
    }
}
