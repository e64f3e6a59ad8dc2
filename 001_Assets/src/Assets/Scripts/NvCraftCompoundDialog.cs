/*
 * Shows a crafted-item popup. init places the dialog under its parent and points its anchors at
 * the system UI camera. Play then fills the icon and info labels from caller-supplied strings and
 * lights rank stars from the craft id. Visibility cascades to child widgets through the setVisible
 * override.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvCraftCompoundDialog : NvUIBase
{
    public NvUIImage mItemIcon;
    public NvUIButton mBtnOk;
	public UIAnchor mMainAr;
    public UIAnchor mBtnAr;
    public List<NvUIImage> mRankStar = new List<NvUIImage>();
    public List<NvUILabel> mItemBaseInfo = new List<NvUILabel>();
    
    /// <summary>
    /// Resets the local transform so the dialog sits at its parent's origin with no rotation or
    /// scaling, and binds both anchors to the system UI camera; call before Play.
    /// </summary>
    public void init(NvCommonUIManager mgr)
    {
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;
        mMainAr.uiCamera = mgr.SystemUICamera;
        mBtnAr.uiCamera = mgr.SystemUICamera;
    }

    public void Play(string craftIconRes, List<string> craftBaseInfo, int craft_id)
    {
        // If either argument is null the call does nothing. craftBaseInfo is indexed by label
        // position, so it needs at least as many entries as mItemBaseInfo.
        if (craftIconRes!=null && craftBaseInfo!=null)
        {
            setVisible(true);
            mItemIcon.spriteName=craftIconRes;
            for (int i = 0; i < mItemBaseInfo.Count;i++)
            {
                if (mItemBaseInfo[i]!=null)
                {
                    mItemBaseInfo[i].text = craftBaseInfo[i];
                }
            }
            // The hundreds digit picks the rank, e.g. 30215 / 100 = 302, 302 % 10 = 2, so two
            // stars.
            ShowRank(craft_id / 100 % 10);
        }
    }
    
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

    private void ShowRank(int level)
    {
        // Levels 0 and 1 both show one star, and any value outside 0–3 hides all three; mRankStar
        // needs at least three entries.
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
}
