/*
 * Shows one character's portrait, a frame chosen by the character's school and a rank image, or
 * hides all three when given null.
 */
using UnityEngine;

public class NvCharaStaticSlot : MonoBehaviour 
{
    public NvUIImage ImgProtrait;
    public NvUIImage ImgProtraitFrame;
    public NvUIImage ImgRank;
    public void Show(NvFormingProxy.FormingCharacter chara)
    {
        if (chara != null)
        {
            ImgProtrait.setVisible(true);
            ImgProtraitFrame.setVisible(true);

			ImgRank.setVisible(true);

            // The frame comes from the school, not the portrait, so characters of the same school
            // share a frame.
            string spritename = Utility.School2SpriteName(chara.school);

            ImgProtrait.spriteName = chara.protraitName;
            ImgProtraitFrame.spriteName = spritename;

            if(ImgRank != null)
            {
                ImgRank.spriteName = Utility.Rank2SpriteName(chara.rank);
            }
        }
        else
        {
            ImgProtrait.setVisible(false);
            ImgProtraitFrame.setVisible(false);

            ImgRank.setVisible(false);
        }
    }
}
