using System.Collections.Generic;
using UnityEngine;

// The panel shown when a lineage (training a ninja by feeding it others) succeeded: the ninja's portrait, frame
// and rank, its level and seal power before and after (green when they grew, the bar at the new seal power, the
// "full" hint when it can take no more) and the attributes that changed. The page's close button calls OnClose.
public class NvUILineageSuccess : NvUIBase
{
	public NvUIImage mImgProtrait;
	public NvUIImage mImgProtraitFrame;
	public NvUIImage mImgProtraitRank;
	public NvUILabel mLblName;
	public NvUILabel mLblLevelFrom;
	public NvUILabel mLblLevelTo;
	public NvUILabel mLblPtsFrom;
	public NvUILabel mLblPtsTo;
	public NvUIProgressBar mPBPts;
	public ShowAttrsLine[] mAttrLines = new ShowAttrsLine[11];	// one for each attribute a character may have

	private bool mPlaying = false;

	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase uibase = tr.GetComponent<NvUIBase>();
		if (uibase != null)
		{
			uibase.setVisible(flag);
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
		Utility.enumWidgets(this.transform, new Utility.widgetCallback(this.setVisibleCallback), flag);
	}

	public void Play(NvFormingProxy.FormingCharacter fromChr, NvFormingProxy.FormingCharacter toChr)
	{
		if (mPlaying || fromChr == null || toChr == null)
		{
			return;
		}
		mPlaying = true;

		mImgProtrait.spriteName = toChr.protraitName;
		mImgProtraitFrame.spriteName = Utility.School2SpriteName(toChr.school);
		mImgProtraitRank.spriteName = Utility.Rank2SpriteName(toChr.rank);
		if (mLblName != null)
		{
			mLblName.text = Utility.Rank2ColorCode(toChr.rank) + toChr.name;
		}

		mLblLevelFrom.text = "[000000]" + fromChr.characterLv;
		mLblLevelTo.text = (toChr.characterLv != fromChr.characterLv ? "[00ff00]" : "[000000]") + toChr.characterLv;
		mLblPtsFrom.text = "[000000]" + fromChr.pts;
		mLblPtsTo.text = (toChr.pts != fromChr.pts ? "[00ff00]" : "[000000]") + toChr.pts;

		mPBPts.MaxValue = toChr.max_pts;
		mPBPts.Value = toChr.pts;
		if (toChr.max_pts > 0 && toChr.pts >= toChr.max_pts)
		{
			mPBPts.valueText = "[000000]" + (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("PtsIsFull");
		}
		else
		{
			mPBPts.valueText = string.Empty;
		}

		// the attributes the ninja has after it, with what it had before
		Dictionary<string, NvPetAttrItem> fromAttrs = NvGlobalFunc.GetPetAttrsList(fromChr, false);
		Dictionary<string, NvPetAttrItem> toAttrs = NvGlobalFunc.GetPetAttrsList(toChr, false);
		int iLine = 0;
		foreach (KeyValuePair<string, NvPetAttrItem> pair in toAttrs)
		{
			if (iLine >= mAttrLines.Length)
			{
				break;
			}
			NvPetAttrItem before;
			mAttrLines[iLine].m_IsVisable = true;
			mAttrLines[iLine].m_AttrName = pair.Value.attrname;
			mAttrLines[iLine].m_FromValue = fromAttrs.TryGetValue(pair.Key, out before) ? before.attrvalue : 0;
			mAttrLines[iLine].m_ToValue = pair.Value.attrvalue;
			mAttrLines[iLine].ApplyAttrLine();
			iLine++;
		}
		for (; iLine < mAttrLines.Length; iLine++)
		{
			mAttrLines[iLine].m_IsVisable = false;
			mAttrLines[iLine].ApplyAttrLine();
		}
	}

	public void OnClose()
	{
		setVisible(false);
		mPlaying = false;
	}
}
