/*
 * Displays a material icon from a caller-given atlas and sprite. Only material ids in the 30xxxx
 * range get rank stars, taken from the id's hundreds digit; other ids show none. Showing the
 * widget also shows its children through the setVisible override.
 */
using UnityEngine;

public class NvMaterialAniBase : NvUIBase
{
    public NvUIImage mMatericalIcon;
    public NvUIImage[] mRankStar;

	public void SetImage(int material_id, UIAtlas iconAtlas, string iconSpriteName)
	{
        setVisible(true);
        mMatericalIcon.atlas = iconAtlas;
        mMatericalIcon.spriteName = iconSpriteName;
        // Integer division accepts only ids 300000 to 309999, e.g. 301234 / 10000 = 30 and 301234
        // / 100 % 10 = 2, which gives two stars. Any other id passes -1, which ShowRank's default
        // case turns into no stars.
        if (material_id / 10000 == 30)
        {
            ShowRank(material_id / 100 % 10);
        }
        else {
            ShowRank(-1);
        }
	}

    private void ShowRank(int level)
    {
        switch (level)
        {
            case 0:
            case 1:
                mRankStar[0].setVisible(true);
                mRankStar[1].setVisible(false);
                mRankStar[2].setVisible(false);
                break;
            case 2:
                mRankStar[0].setVisible(true);
                mRankStar[1].setVisible(true);
                mRankStar[2].setVisible(false);
                break;
            case 3:
                mRankStar[0].setVisible(true);
                mRankStar[1].setVisible(true);
                mRankStar[2].setVisible(true);
                break;
            default:
                mRankStar[0].setVisible(false);
                mRankStar[1].setVisible(false);
                mRankStar[2].setVisible(false);
                break;
        }
    }

    /// <summary>
    /// Runs for each child transform that enumWidgets visits. A child with its own NvUIBase handles
    /// the flag itself and the call returns true. Otherwise the collider and game object are
    /// toggled directly and the call returns false.
    /// </summary>
    private bool setVisibleCallback(Transform tr, object args)
    {
        bool flag = (bool)args;
        NvUIBase ui = tr.GetComponent<NvUIBase>();
        if (ui != null)
        {
            ui.setVisible(flag);
            return true;
        }
        else
        {
            if (tr.collider != null)
            {
                tr.collider.enabled = flag;
            }
            tr.gameObject.active = flag;
            return false;
        }
    }
    public override void setVisible(bool flag)
    {
        base.setVisible(flag);
        Utility.enumWidgets(this.transform, setVisibleCallback, flag);
    }
}
