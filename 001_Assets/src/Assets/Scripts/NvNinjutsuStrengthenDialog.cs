/*
 * Drives the ninjutsu upgrade popup. init places the dialog and resets its status. The caller
 * fills a NvNinjutsuStrengthenInfo and passes it to Play, which shows the dialog, marks it opened
 * and draws one of two layouts. The normal layout shows the current and next level as digit
 * sprites with a cost. The maximum-level layout hides the upgrade widgets and shows only the
 * current level. CloseView hides the dialog, returns the status to INIT and notifies any running
 * tutorial. isOpened exposes the status to other code.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Plain data read by Play. isMax selects the layout, and craftId supplies the rank digit for the
/// stars.
/// </summary>
public class NvNinjutsuStrengthenInfo
{
    public string craftName;
    public string iconName;
    public Vector3 iconScale;
    public int curLv;
    public int newLv;
    public string description;

    public string coinName;
    public string coinNum;
    public string baseLineTitle;
    public string baseLineLv;
    public bool isMax;
    public int craftId;
    public bool HasRate;
}

public class NvNinjutsuStrengthenDialog : NvUIBase
{
    public NvUILabel mLblTitle;
    public UISprite m_Bar;

    public NvUIImage[] mImgCurLv;
    public NvUIImage[] mImgNewLv;
    public NvUIImage[] mImgMaxLv;
    public NvUIImage mImgArrow;
    public NvUIImage mImgIcon;
    public NvUIImage mImgLv;
    public NvUILabel mLblDesc;

    public NvUILabel mLblBaseLineTitle;
    public NvUILabel mLblBaseLineLv;
    public NvUILabel mLblCoinName;
    public NvUILabel mLblCoinNum;
    public NvUIImage mImgCoin;
    public NvUIButton mBtnOk;
    public NvUIButton mBtnCancel;
    public NvUIButton mBtnEnsure;

    public UIAnchor mMainAr;
    public UIAnchor mBtnAr;
    public List<NvUIImage> mRankStar = new List<NvUIImage>();
    public BoxCollider mLockCollider;

    /// <summary>
    /// Set to INIT by init and CloseView and to OPENED by Play; isOpened reports OPENED.
    /// </summary>
    private STATUS mStatus;
    
    /// <summary>
    /// Resets the local transform to the parent's origin with no rotation or scaling, binds both
    /// anchors to the system UI camera, and starts in INIT; call before Play.
    /// </summary>
    public void init(NvCommonUIManager mgr)
    {
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;
        mMainAr.uiCamera = mgr.SystemUICamera;
        mBtnAr.uiCamera = mgr.SystemUICamera;

        mStatus = STATUS.STATUS_INIT;
    }

    public bool isOpened
    {
        get { return mStatus == STATUS.STATUS_OPENED; }
    }

    /// <summary>
    /// Turns mLockCollider on or off; Play always switches it off when it opens the dialog.
    /// </summary>
    public void LockStatus(bool flag)
    {
        mLockCollider.enabled = flag;
    }

    /// <summary>
    /// Status goes back to INIT before hiding, so isOpened is already false by the time the
    /// tutorial's TutorialStrength runs.
    /// </summary>
    public void CloseView()
    {
        mStatus = STATUS.STATUS_INIT;
        setVisible(false);
        NvTutorial mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
        if (mTutorial != null) mTutorial.TutorialStrength();
    }

    public void Play(NvNinjutsuStrengthenInfo info)
    {
        if (info != null)
        {
            // setVisible(true) first shows every child it reaches. Widgets hidden by an earlier
            // maximum-level call therefore reappear before this call hides its own set.
            setVisible(true);
            mLockCollider.enabled = false;

            mStatus = STATUS.STATUS_OPENED;

            mLblTitle.text = info.craftName;
            mImgIcon.spriteName = info.iconName;
            // Title and level share one label, so the separate level label and coin-count label
            // are hidden; the coin count is likewise merged into mLblCoinName below.
            mLblBaseLineTitle.text = string.Format("{0} {1}", info.baseLineTitle, info.baseLineLv);
            mLblBaseLineLv.setVisible(false);
            mLblCoinNum.setVisible(false);
            m_Bar.gameObject.SetActive(info.HasRate);
            // Rank comes from the hundreds digit of craftId, e.g. 10305 / 100 % 10 = 3 gives three
            // stars.
            ShowRank(info.craftId / 100 % 10);

            if (info.isMax == false)
            {
                for (int i = 0; i < mImgMaxLv.Length; i++)
                {
                    mImgMaxLv[i].setVisible(false);
                }
                mBtnEnsure.setVisible(false);

                // Levels are drawn as digit sprites named after the digit. Slot 0 holds the units
                // digit, and slot 1 holds a leading "1" for 10 to 19, e.g. 13 shows "1" and "3".
                if (info.curLv < 10)
                {
                    mImgCurLv[1].setVisible(false);
                    mImgCurLv[0].setVisible(true);
                    mImgCurLv[0].spriteName = string.Empty + info.curLv;
                }
                else if (info.curLv < 20)
                {
                    mImgCurLv[1].setVisible(true);
                    mImgCurLv[1].spriteName = "1";
                    mImgCurLv[0].setVisible(true);
                    mImgCurLv[0].spriteName = string.Empty + (info.curLv - 10);
                }

                if (info.newLv < 10)
                {
                    mImgNewLv[1].setVisible(false);
                    mImgNewLv[0].setVisible(true);
                    mImgNewLv[0].spriteName = string.Empty + info.newLv;
                }
                else if (info.newLv < 20)
                {
                    mImgNewLv[1].setVisible(true);
                    mImgNewLv[1].spriteName = "1";
                    mImgNewLv[0].setVisible(true);
                    mImgNewLv[0].spriteName = string.Empty + (info.newLv - 10);
                }

                mLblCoinName.text = string.Format("{0} {1}", info.coinName, info.coinNum);
            }
            else if (info.isMax == true)
            {
                // At maximum level the level digits, arrow, buttons, baseline, level image and
                // cost widgets are hidden. mBtnEnsure is not hidden in this branch.
                for (int i = 0; i < mImgCurLv.Length; i++)
                {
                    mImgCurLv[i].setVisible(false);
                }
                for (int i = 0; i < mImgNewLv.Length; i++)
                {
                    mImgNewLv[i].setVisible(false);
                }
                mImgArrow.setVisible(false);
                mBtnOk.setVisible(false);
                mBtnCancel.setVisible(false);
                mLblBaseLineTitle.setVisible(false);
                mLblBaseLineLv.setVisible(false);
                mImgLv.setVisible(false);
                mLblCoinName.setVisible(false);
                mLblCoinNum.setVisible(false);
                mImgCoin.setVisible(false);

                // mImgMaxLv[0] is always shown. Slot 1 carries the units digit of the current
                // level, and slot 2 carries the leading "1" when that level is two digits.
                mImgMaxLv[0].setVisible(true);

                if (info.curLv < 10)
                {
                    mImgMaxLv[2].setVisible(false);
                    mImgMaxLv[1].setVisible(true);
                    mImgMaxLv[1].spriteName = string.Empty + info.curLv;
                }
                else if (info.newLv < 20)
                {
                    mImgMaxLv[2].setVisible(true);
                    mImgMaxLv[2].spriteName = "1";
                    mImgMaxLv[1].setVisible(true);
                    mImgMaxLv[1].spriteName = string.Empty + (info.curLv - 10);
                }
            }

            mLblDesc.text = info.description;
        }
    }

    /// <summary>
    /// Runs for each child transform enumWidgets visits. A child with its own NvUIBase receives the
    /// flag, and the call returns true. Otherwise its collider and game object are toggled
    /// directly, and the call returns false.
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

    /// <summary>
    /// Levels 0 and 1 both show one star, and any value outside 0–3 hides all three; mRankStar must
    /// hold at least three images.
    /// </summary>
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
    /// _STATUS_NUM counts the real states and is never assigned to mStatus here.
    /// </summary>
    private enum STATUS
    {
        STATUS_INIT,
        STATUS_OPENED,
        _STATUS_NUM,
    }

}
