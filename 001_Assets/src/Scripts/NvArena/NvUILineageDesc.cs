/*
 * Fills a character description panel. SetDesc writes name, quality, school, experience, level,
 * seal power and stars from a FormingCharacter, and most values are prefixed with mTextColor as an
 * inline color tag. setVisible also walks the child widgets and hands any child that has its own
 * NvUIBase to that component's setVisible.
 */
using UnityEngine;

public class NvUILineageDesc : NvUIBase {
    public NvUILabel mLabelName;
    public NvUILabel mLabelQuality;
    public NvUILabel mLabelSchool;
    public NvUILabel mLabelExp;
    public NvUILabel mLabelLevel;
    public NvUILabel mLabelSealPower;
    public NvCharaStarGroup m_StartGroup = null;
    public Color mTextColor = Color.white;

    private string ConvertColor2Text
    {
        get
        {
            // Each channel is scaled to 0 to 255, truncated and written as two hex digits; e.g.
            // (1, 0.5, 0) gives 255, 127 and 0 and the tag "[ff7f00]".
            string temp = "[";
            string red = System.Convert.ToString((int)(mTextColor.r * 255), 16);
            if (red.Length == 1) red = "0" + red;
            string green = System.Convert.ToString((int)(mTextColor.g * 255), 16);
            if (green.Length == 1) green = "0" + green;
            string blue = System.Convert.ToString((int)(mTextColor.b * 255), 16);
            if (blue.Length == 1) blue = "0" + blue;
            temp = temp + red +  green +  blue + "]";
            return temp;
        }
    }

    bool setVisibleCallback(Transform tr, object args)
    {
        bool flag = (bool)args;
        NvUIBase n = tr.GetComponent<NvUIBase>();
        if (n != null)
        {
            n.setVisible(flag);
            // Such children are handled by their own setVisible and the callback returns true for
            // them; other children get their collider toggled and are activated or deactivated
            // here.
            return true;
        }

        if (tr.collider != null)
        {
            tr.collider.enabled = flag;
        }
        tr.gameObject.active = flag;
        return false;
    }

    public override void setVisible(bool flag)
    {
        base.setVisible(flag);
        Utility.enumWidgets(this.transform, setVisibleCallback, flag);
    }

    public void SetDesc(NvFormingProxy.FormingCharacter chr, bool extraHintsWhenPtsIsFull = false)
    {
        NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        string color = ConvertColor2Text;
        mLabelExp.text = locMgr.GetValue("ExpValue") + color + chr.exp;
        mLabelLevel.text = locMgr.GetValue("Level") + color + chr.characterLv;
        string ptsText = color + chr.pts + "/" + chr.max_pts;
        // When pts reaches or passes max_pts, a localized hint is appended: PtsIsFull1 if
        // extraHintsWhenPtsIsFull is set, PtsIsFull otherwise; e.g. 30 of 30 in white reads
        // "[ffffff]30/30" followed by the hint.
        if (chr.pts >= chr.max_pts)
        {
            if (extraHintsWhenPtsIsFull)
            {
                ptsText += locMgr.GetValue("PtsIsFull1");
            }
            else
            {
                ptsText += locMgr.GetValue("PtsIsFull");
            }
        }        
        mLabelSealPower.text = locMgr.GetValue("SealPower") + ptsText;            
        mLabelName.text = Utility.Rank2ColorCode(chr.rank) + chr.name;
        NvLocalizationManager loc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // mLabelSchool and m_StartGroup are optional, while the other labels must be assigned.
        if (mLabelSchool != null)
        {
            mLabelSchool.text = color + loc.GetValue(Utility.School2LocKey(chr.school));
        }        
        mLabelQuality.text =  color + loc.GetValue(Utility.Rank2LocKey(chr.rank));

		if (m_StartGroup != null) {
			m_StartGroup.SetStar(chr.starNum, chr.star_exp, chr.star_exp_max);
		}
    }
}
