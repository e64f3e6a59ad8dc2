using System.Collections.Generic;
using UnityEngine;

// The description panel of a pet on the forming pages (pets, recruit, lineage, strengthen, advance): its name in
// its rank's colour, quality, kind, level, experience out of the next level's (with the "full" hint when it can
// take no more; extraHintsWhenPtsIsFull picks the longer hint) and the attributes it adds to the team.
public class NvUIPetDesc : NvUIBase
{
	public NvUILabel mLabelName;
	public NvUILabel mLabelQuality;
	public NvUILabel mLabelSchool;
	public NvUILabel mLabelLevel;
	public NvUILabel mLabelExp;
	public NvUILabel mLabelAttrs;
	public Color mTextColor = Color.white;

	private string ConvertColor2Text
	{
		get
		{
			string red = System.Convert.ToString((int)(mTextColor.r * 255), 16);
			if (red.Length == 1) red = "0" + red;
			string green = System.Convert.ToString((int)(mTextColor.g * 255), 16);
			if (green.Length == 1) green = "0" + green;
			string blue = System.Convert.ToString((int)(mTextColor.b * 255), 16);
			if (blue.Length == 1) blue = "0" + blue;
			return "[" + red + green + blue + "]";
		}
	}

	bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase n = tr.GetComponent<NvUIBase>();
		if (n != null)
		{
			n.setVisible(flag);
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
		if (chr == null)
		{
			return;
		}
		NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		string color = ConvertColor2Text;

		mLabelName.text = Utility.Rank2ColorCode(chr.rank) + chr.name;
		mLabelQuality.text = color + locMgr.GetValue(Utility.Rank2LocKey(chr.rank));
		if (mLabelSchool != null)
		{
			mLabelSchool.text = color + locMgr.GetValue(Utility.School2LocKey(chr.school));
		}
		mLabelLevel.text = locMgr.GetValue("Level") + color + chr.characterLv;

		string expText = color + chr.exp + "/" + chr.max_exp;
		if (chr.max_exp > 0 && chr.exp >= chr.max_exp)
		{
			expText += locMgr.GetValue(extraHintsWhenPtsIsFull ? "PtsIsFull1" : "PtsIsFull");
		}
		mLabelExp.text = locMgr.GetValue("ExpValue") + expText;

		if (mLabelAttrs != null)
		{
			string attrs = string.Empty;
			foreach (KeyValuePair<string, NvPetAttrItem> pair in NvGlobalFunc.GetPetAttrsList(chr, true))
			{
				if (attrs.Length > 0)
				{
					attrs += "\n";
				}
				attrs += color + pair.Value.attrname + pair.Value.attrvalue;
			}
			mLabelAttrs.text = attrs;
		}
	}
}
