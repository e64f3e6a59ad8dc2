/*
 * Shows one daily win-bonus slot: the win count it needs as one or two digit sprites, the reward
 * as "+N", and an off or on look. init resets the slot to not earned from a ChallengeBonusInfo,
 * and BonusGotten switches it to earned. BonusStatus reports which of the two states the slot is
 * in.
 */
using UnityEngine;

public class NvDailyChallBonusItem : NvUIBase
{
    public bool BonusStatus
    {
        get
        {
            return this.isBonus;
        }
    }

    public NvUIImage mBaseIcon;

    public NvUIImage mWinIcon;

    public NvUIImage mGottenIcon;

    public NvUILabel mBonus;

    public NvUIImage[] mWinNum = new NvUIImage[2];

    private bool isBonus;

    protected override void AwakeImpl()
    {
        base.AwakeImpl();
        this.mGottenIcon.setVisible(false);
        this.mBaseIcon.spriteName = "ranking_off";
        this.isBonus = false;
    }

    public void init(ChallengeBonusInfo info)
    {
        this.mGottenIcon.setVisible(false);
        this.mBaseIcon.spriteName = "ranking_off";
        this.SetKONumDisplay(info.win_num);
        // maturity_min is shown with a plus sign, so 5 becomes "+5".
        this.mBonus.text = "+" + info.maturity_min;
        this.isBonus = false;
    }

    public void BonusGotten()
    {
        this.isBonus = true;
        this.mBaseIcon.spriteName = "ranking_on";
        this.mGottenIcon.setVisible(true);
    }

    /// <summary>
    /// Picks digit sprites by range. 7 shows "7" in slot 0 with slot 1 hidden, and 15 shows "10" in
    /// slot 1 and "5" in slot 0. 30 shows "3" in slot 1 and "10" in slot 0. Zero or negative counts
    /// leave both sprites unchanged.
    /// </summary>
    private void SetKONumDisplay(int KONum)
    {
        if ((KONum > 0) && (KONum <= 10))
        {
            this.mWinNum[1].setVisible(false);
            this.mWinNum[0].setVisible(true);
            this.mWinNum[0].spriteName = string.Empty + KONum;
        }
        else if ((KONum > 10) && (KONum < 20))
        {
            this.mWinNum[1].setVisible(true);
            this.mWinNum[1].spriteName = "10";
            this.mWinNum[0].setVisible(true);
            this.mWinNum[0].spriteName = string.Empty + (KONum - 10);
        }
        else if (KONum >= 20)
        {
            this.mWinNum[1].setVisible(true);
            this.mWinNum[1].spriteName = string.Empty + (KONum / 10);
            this.mWinNum[0].setVisible(true);
            this.mWinNum[0].spriteName = "10";
        }
    }
}
