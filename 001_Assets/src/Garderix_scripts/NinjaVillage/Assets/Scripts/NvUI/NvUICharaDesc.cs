/*
 * Shows a battle character's name, level, school icon, HP, MP and up to four buff icons. SetDesc
 * fills all of them at once. SetHP and SetMP either jump straight to a new value or set a target
 * and a per-frame step, which Update then applies each frame until the label reaches the target.
 * Init blanks every label and icon and zeroes the animation state.
 */
using System;
using System.Linq;

using UnityEngine;

public class NvUICharaDesc : NvUIBase
{
    public UILabel mLabelName;
    public UILabel mLabelLevel;
    public UILabel mLabelHP;
    public UILabel mLabelMP;
    public UISprite mImgSchool;
    public UISprite[] mImgStatus = new UISprite[4];
    public UISprite mImgStatusNO;

    /// <summary>
    /// Index 0 is the value shown, index 1 the step added per frame (0 when idle), index 2 the
    /// target.
    /// </summary>
    int[] mHP = new int[3];
    int[] mMP = new int[3];
    int mHPMax = 0, mMPMax = 0;
    int mTimer = 0;

    public override void setVisible(bool flag)
    {
        base.setVisible(flag);

        Utility.enumWidgets(transform, setVisibleCallback, flag);
    }

    private bool setVisibleCallback(Transform tr, System.Object args)
    {
        bool _visible = (bool)args;

        NvUIBase nvElement = tr.GetComponent<NvUIBase>();

        if (nvElement != null)
        {
            nvElement.setVisible(_visible);

            return true;
        }
        else
        {
            if (tr.collider != null)
            {
                tr.collider.enabled = _visible;
            }

            tr.gameObject.active = _visible;

            return false;
        }
    }

    public void Init()
    {
        mLabelName.text = string.Empty;
        mLabelLevel.text = string.Empty;
        mLabelHP.text = string.Empty;
        mLabelMP.text = string.Empty;

        mImgSchool.gameObject.SetActive(false);

        mImgStatusNO.gameObject.SetActive(false);
        for (int i = 0; i < 4; i++)
            mImgStatus[i].gameObject.SetActive(false);

        mTimer = 0;
        mHP[0] = mHP[1] = mHP[2] = 0;
        mMP[0] = mMP[1] = mMP[2] = 0;
        mHPMax = mMPMax = 0;
    }

    void Update()
    {
        ++mTimer;

        // Animates only while a step is pending, rewriting the label each frame as current value
        // over maximum.
        if (mHP[1] != 0)
        {
            step_it(ref mHP[0], mHP[2], ref mHP[1]);

            mLabelHP.text = mHP[0].ToString() + "/" + mHPMax.ToString();
        }

        if (mMP[1] != 0)
        {
            step_it(ref mMP[0], mMP[2], ref mMP[1]);

            mLabelMP.text = mMP[0].ToString() + "/" + mMPMax.ToString();
        }
    }

    public void SetDesc(BattleCharaDesc data)
    {
        // Both the description and its form data must be present; SetBrief, SetHP, SetMP and
        // SetBuff called directly do not check this.
        if (data == null || data.mFormData == null)
            return;

        SetBrief(data);
        // Passing true shows the values at once instead of counting toward them.
        SetHPMP(data, true);

        SetBuff(data);
    }

    public void SetBrief(BattleCharaDesc data)
    {
        NvFormingProxy.FormingCharacter chara = data.mFormData;

        mLabelName.text = Utility.Rank2ColorCode(chara.rank) + chara.name + "[-]";
        mLabelLevel.text = chara.characterLv.ToString();

        mImgSchool.gameObject.SetActive(true);
        mImgSchool.spriteName = Utility.School2IconSpriteName(chara.school);
    }

    public void SetHP(BattleCharaDesc data, bool bImmed = false)
    {
        NvFormingProxy.FormingCharacter chara = data.mFormData;

        mHPMax = chara.hp;

        if (bImmed)
        {
            mHP[0] = mHP[2] = data.mHP;
            mHP[1] = 0;
            mLabelHP.text = data.mHP.ToString() + "/" + chara.hp.ToString();
        }
        else
        {
            mHP[2] = data.mHP;
            // Takes one tenth of the gap, at least 1 in the right direction. Current 100 and
            // target 55 give -45/10 = -4, so the label drops by 4 a frame and snaps to 55 once 4
            // or less remains. Equal values give -1, which step_it finishes in one frame.
            mHP[1] = (mHP[2] - mHP[0]) / 10;
            mHP[1] = mHP[2] > mHP[0] ? Mathf.Max(1, mHP[1]) : Mathf.Min(-1, mHP[1]);
        }
    }
    public void SetMP(BattleCharaDesc data, bool bImmed = false)
    {
        NvFormingProxy.FormingCharacter chara = data.mFormData;

        mMPMax = chara.mp;

        if (bImmed)
        {
            mMP[0] = mMP[2] = data.mMP;
            mMP[1] = 0;
            mLabelMP.text = data.mMP.ToString() + "/" + chara.mp.ToString();
        }
        else
        {
            mMP[2] = data.mMP;
            mMP[1] = (mMP[2] - mMP[0]) / 10;
            mMP[1] = mMP[2] > mMP[0] ? Mathf.Max(1, mMP[1]) : Mathf.Min(-1, mMP[1]);
        }
    }

    public void SetHPMP(BattleCharaDesc data, bool bImmed = false)
    {
        SetHP(data, bImmed);
        SetMP(data, bImmed);
    }

    public void SetBuff(BattleCharaDesc data)
    {
        for (int i = 0; i < 4; i++)
            mImgStatus[i].gameObject.SetActive(false);

        // With no buffs only the no-status icon shows. Otherwise the first four buffs in
        // enumeration order fill the slots and any others are not shown.
        if (data.mDictBuff.Count <= 0)
        {
            mImgStatusNO.gameObject.SetActive(true);
        }
        else
        {
            mImgStatusNO.gameObject.SetActive(false);

            int i = 0;
            foreach (var one in data.mDictBuff)
            {
                var buff = one.Value;

                string icon = buff.m_IconRes;

                mImgStatus[i].gameObject.SetActive(true);
                mImgStatus[i].spriteName = icon;

                if (++i >= 4)
                    break;
            }
        }
    }

    /// <summary>
    /// Moves start one step toward end, or onto end and clears the step once the remaining distance
    /// is no larger than the step, so it never overshoots.
    /// </summary>
    private void step_it(ref int start, int end, ref int step)
    {
        int dis = end - start;

        if (Mathf.Abs(dis) <= Mathf.Abs(step))
        {
            start = end;
            step = 0;
        }
        else
        {
            start = start + step;
        }
    }
}
