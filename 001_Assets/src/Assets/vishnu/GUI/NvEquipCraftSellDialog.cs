/*
 * A confirmation dialog for selling or exchanging an item that shows the item's name, icon, price,
 * coin name and up to three rank stars. init resets the local transform and points both anchors at
 * the manager's system UI camera. Play fills every widget from an NvItemInfo, makes the dialog
 * visible and derives the star count from the item id. The setVisible override passes the flag,
 * with setVisibleCallback, to Utility.enumWidgets so the children are toggled along with the
 * dialog.
 */
using System.Collections.Generic;

public class NvEquipCraftSellDialog : NvUIBase
{
    public NvUILabel  mLblTitle;                      // 道具名

    public NvUIImage  mImgIcon;                        // 道具图片

    public NvUILabel mLblCoinName;							  //绿钱名

    public NvUILabel  mLblCoinNum;                    // 交换硬币数

    /// <summary>
    /// Raw integer price copied in Play, kept apart from the label text.
    /// </summary>
    public int        mItemPrice;                     // 硬币数(计算用 显示变换用) 

    public NvUIButton mBtnOk;

    public NvUIButton mBtnCanel;

    public UIAnchor mMainAr;

    public UIAnchor mBtnAr;

    public List<NvUIImage> mRankStar = new List<NvUIImage>();//星级图标
    /// <summary>
    /// Resetting position, rotation and scale places the dialog at its parent's origin, and the
    /// anchors then lay out against mgr.SystemUICamera.
    /// </summary>
    public void init(NvCommonUIManager mgr)
    {
        // 位置调整
        gameObject.transform.localPosition = UnityEngine.Vector3.zero;
        gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
        gameObject.transform.localScale = UnityEngine.Vector3.one;

        mMainAr.uiCamera = mgr.SystemUICamera;
        mBtnAr.uiCamera = mgr.SystemUICamera;
    }
    
    /// <summary>
    /// 刷新显示现在的交换信息
    /// 出售画面
    /// </summary>
    /// <param name="info"></param>
    /// <param name="rank"></param>
    public void Play(NvItemInfo info, int rank = -1)
    {
        // A null info changes nothing, not even visibility.
        if (info != null)
        {
            setVisible(true);
            if (rank < 0)
            {
                mLblTitle.text = info.itemName;
            }
            else
            {
                // The prefix from SetItemQualityColor colours the name, and "[-]" closes that
                // colour so later text is not tinted.
                mLblTitle.text = Utility.SetItemQualityColor(rank) + info.itemName + "[-]";
            }
            mImgIcon.spriteName = info.iconName;
            mItemPrice = info.itemPrice;

            // Concatenating with string.Empty turns the integer price into label text.
            mLblCoinNum.text = string.Empty + info.itemPrice;
            mLblCoinName.text = info.coinName;

            if (info.itemId == -1)
            {
                ShowRank(-1);
            }
            else
            {
                // Takes the hundreds digit of the id, for example 12345 / 100 = 123, then 123 % 10
                // = 3, which shows three stars.
                ShowRank(info.itemId / 100 % 10);
            }
        }
    }
    /// <summary>
    /// A transform that has an NvUIBase delegates to that component's setVisible and returns true.
    /// Any other transform has its collider, if present, and its gameObject toggled, and returns
    /// false.
    /// </summary>
    private bool setVisibleCallback(UnityEngine.Transform tr, object args)
    {
        bool flag = (bool) args;

        NvUIBase obj = tr.GetComponent<NvUIBase>();
        if (obj != null)
        {
            obj.setVisible(flag);
            return true;
        }
        else if (tr.collider != null)
        {
            tr.collider.enabled = flag;
        }

        tr.gameObject.active = flag;
        return false;
    }
    public override void setVisible(bool flag)
    {
        base.setVisible(flag);
        Utility.enumWidgets(transform, new Utility.widgetCallback(setVisibleCallback), flag);
    }

    /// <summary>
    /// 显示星级
    /// </summary>
    /// <param name="level"></param>
    private void ShowRank(int level)
    {
        // Levels 0 and 1 both show one star, and any value outside 0–3 hides all three; mRankStar
        // must hold at least three entries.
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
