/*
 * Draws one reward tier: its maturity threshold with a suffix, the item name and icon, and a base
 * sprite plus a marker that show whether the tier is gotten.
 */
using UnityEngine;
public class NvRankBonusView : MonoBehaviour
{
    public UISprite BaseImage;
    public UISprite GottenImage;
    public UISprite ItemIcon;
    public UILabel RewardLable;
    public UILabel MaturityLbl;
    public string ExtarMaturity;

    public string[] BaseImageNames;

    
    public void setBonuInfo(NvReputeRankingBonusInfo info, bool gotten)
    {
        // If any widget is unassigned or info is null, the whole view stays unchanged.
        if (info == null || BaseImage == null || GottenImage == null || RewardLable == null || MaturityLbl == null || ItemIcon == null)
            return;

        MaturityLbl.text = info.maturity.ToString() + ExtarMaturity;
        RewardLable.text = info.ItemName;
        ItemIcon.spriteName = info.ItemIconName;
        ItemIcon.MakePixelPerfect();

        // Index 0 is the gotten base sprite and index 1 the not-gotten one. An empty array skips
        // the sprite and marker but keeps the text and icon set above.
        if (BaseImageNames.Length <= 0)
            return;

        if(gotten)
        {
            GottenImage.enabled = true;
            BaseImage.spriteName = BaseImageNames[0];
        }
        else
        {
            GottenImage.enabled = false;
            BaseImage.spriteName = BaseImageNames[1];
        }
    }
}
