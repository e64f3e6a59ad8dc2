/*
 * Shows the result panel after a character evolves. Play stores the before and after characters,
 * shows the new one in the slot and calls Apply, which lists each compared stat that changed and
 * starts the PlayAnim coroutine. PlayAnim places and restarts the star animation, then reveals one
 * row of m_AttrList per changed stat, waiting passtime seconds between rows while mPlaying is set.
 * m_BoxCollider stays enabled during the reveal. mPlaying blocks any new Play until OnClose or
 * OnForceOverAnim clears it, because reaching the end of the reveal leaves it set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NvUIEvolutionSuccess : MonoBehaviour
{
    /// <summary>
    /// Eleven stat kinds, with MAX as their count; MAX sizes m_AttrList so it has room for all
    /// eleven stats that Apply compares.
    /// </summary>
    public enum AttrType
    {
        HP = 0,
        LI,
        ZHI,
        FANG,
        KANG,
        MING,
        HUO,
        SHUI,
        FENG,
        TU,
        LEI,
        MAX,
    };

    public NvCharaSlot m_Slot = null;

    public BoxCollider m_BoxCollider;

    public EvolutionSucShowAttrItem[] m_AttrList = new EvolutionSucShowAttrItem[(int)AttrType.MAX];
    public Animation m_StarNodeAnim = null;
    public Transform[] m_Pos = new Transform[3];
    public Transform m_StarGroupMidPos = null;
    public Transform m_StarGroupTopPos = null;
    public UILabel m_ShowTextLab = null;

	public NvCharaStarGroup m_StarGroupLast = null;
	public NvCharaStarGroup m_StarGroupNew = null;
    NvFormingProxy.FormingCharacter mFromChr;
    NvFormingProxy.FormingCharacter mToChr;

    bool mPlaying = false;

    /// <summary>
    /// Seconds waited after the star animation starts and after each revealed row.
    /// </summary>
    float passtime = 0.3f;

    public void setVisible(bool flag)
    {
        gameObject.SetActive(flag);
    }
    /// <summary>
    /// One changed stat: its value before and after evolution and its localized name, as handed to
    /// a row's Apply.
    /// </summary>
    public class attritem
    {
        public int m_LastNum = 0;
        public int m_CurNum = 0;
        public string m_AttrName = String.Empty;
        public attritem(int lastnum, int curnum, string name)
        {
            m_AttrName = name;
            m_LastNum = lastnum;
            m_CurNum = curnum;
        }
    }

    public void Play(NvFormingProxy.FormingCharacter fromChr, NvFormingProxy.FormingCharacter toChr)
    {
        if (mPlaying)
        { // 前次の播放はまだ完了していない		
            return;
        }

        mPlaying = true;
        gameObject.SetActive(true);

		if (null == fromChr || null == toChr) {
			return;
		}
        
        mFromChr = fromChr;
		mToChr = toChr;

        // The slot is optional; when it is set, it is reset and shown with the evolved character.
        if (m_Slot != null)
        {
            m_Slot.SetInit();
            m_Slot.gameObject.SetActive(true);
            m_Slot.SetActive(true);
            m_Slot.setVisible(true);
            m_Slot.Show(mToChr);
        }
        
        Apply();        
    }


    void Apply()
    {
        m_ShowTextLab.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("EvolutionSuccessShowText");
        
        List<attritem> attrs = new List<attritem>();
        NvLocalizationManager loc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // Enabled only for the reveal; OnAttrAnimateFinish or OnForceOverAnim disables it again.
        m_BoxCollider.enabled = true;
        // Stats are compared in this fixed order and only differing ones are kept, so rows follow
        // this order; e.g. if only HP and DEX changed, the list holds two items with HP first.
        if (mFromChr.hp != mToChr.hp)
        {
            attrs.Add(new attritem(mFromChr.hp, mToChr.hp, loc.GetValue("HP")));
        }
        if (mFromChr.str != mToChr.str)
        {
            attrs.Add(new attritem(mFromChr.str, mToChr.str, loc.GetValue("STR")));
        }
        if (mFromChr.wiz != mToChr.wiz)
        {
            attrs.Add(new attritem(mFromChr.wiz, mToChr.wiz, loc.GetValue("WIZ")));
        }
        if (mFromChr.def != mToChr.def)
        {
            attrs.Add(new attritem(mFromChr.def, mToChr.def, loc.GetValue("DEF")));
        }
        if (mFromChr.res != mToChr.res)
        {
            attrs.Add(new attritem(mFromChr.res, mToChr.res, loc.GetValue("RES")));
        }
        if (mFromChr.dex != mToChr.dex)
        {
            attrs.Add(new attritem(mFromChr.dex, mToChr.dex, loc.GetValue("DEX")));
        }
        if (mFromChr.fire != mToChr.fire)
        {
            attrs.Add(new attritem(mFromChr.fire, mToChr.fire, loc.GetValue("FIRE")));
        }
        if (mFromChr.water != mToChr.water)
        {
            attrs.Add(new attritem(mFromChr.water, mToChr.water, loc.GetValue("WATER")));
        }
        if (mFromChr.air != mToChr.air)
        {
            attrs.Add(new attritem(mFromChr.air, mToChr.air, loc.GetValue("AIR")));
        }
        if (mFromChr.earth != mToChr.earth)
        {
            attrs.Add(new attritem(mFromChr.earth, mToChr.earth, loc.GetValue("EARTH")));
        }
        if (mFromChr.thunder != mToChr.thunder)
        {
            attrs.Add(new attritem(mFromChr.thunder, mToChr.thunder, loc.GetValue("THUNDER")));
        }
        

        // Every row is hidden first so rows from an earlier, longer result do not linger; PlayAnim
        // then shows only the first attrs.Count rows.
        for (int i = 0; i < m_AttrList.Length; i++)
        {
            m_AttrList[i].SetVisable(false);
        }

        StartCoroutine(PlayAnim(attrs));
    }

    IEnumerator PlayAnim(List<attritem> attrs)
    {
        float[] xpos = new float[2];
        // More than six changes use two columns, at the x of m_Pos[0] and m_Pos[2]; six or fewer
        // put both entries at m_Pos[1], so every row lands in one column.
        if (attrs.Count > 6)
        {
            xpos[0] = m_Pos[0].position.x;
            xpos[1] = m_Pos[2].position.x;
        }
        else
        {
            xpos[0] = m_Pos[1].position.x;
            xpos[1] = m_Pos[1].position.x;
        }

        int index = 0;
        if (attrs.Count < 1)
        { // 没有属性变化
            m_StarNodeAnim.gameObject.transform.position = m_StarGroupMidPos.position;
        }
        else
        {
            m_StarNodeAnim.gameObject.transform.position = m_StarGroupTopPos.position;
        }
		m_StarGroupLast.SetStar(mFromChr.starNum, mFromChr.star_exp, mFromChr.star_exp_max);
       	m_StarGroupNew.SetStar(mToChr.starNum, mToChr.star_exp, mToChr.star_exp_max);
        // Stopped and rewound to time 0 so a repeated Play restarts the clip from its start.
        m_StarNodeAnim.Stop();
        m_StarNodeAnim[m_StarNodeAnim.clip.name].time = 0;
        m_StarNodeAnim.Play(m_StarNodeAnim.clip.name);
        yield return new WaitForSeconds(passtime);


        for (int i = 0; i < attrs.Count; i++)
        {
            m_AttrList[i].SetVisable(true);
            // Only x is changed, so rows keep their scene y and z; index equals i, so with 8
            // changes rows 0 to 5 take the first column and rows 6 and 7 the second.
            m_AttrList[i].transform.position = new Vector3(index < 6 ? xpos[0] : xpos[1], m_AttrList[i].transform.position.y, m_AttrList[i].transform.position.z);
            m_AttrList[i].Apply(attrs[i].m_LastNum, attrs[i].m_CurNum, attrs[i].m_AttrName, mPlaying);
            // mPlaying is read on every row, so after OnForceOverAnim the remaining rows are
            // placed without waiting; with 4 changes and no skip there are five waits, 1.5 s,
            // before OnAttrAnimateFinish.
            if (mPlaying)
            {
                yield return new WaitForSeconds(passtime);
            }
            ++index;
        }
        OnAttrAnimateFinish();
    }

    /// <summary>
    /// Clearing mPlaying cuts the remaining waits in PlayAnim and lets the next Play run.
    /// </summary>
    void OnForceOverAnim()
    {
        mPlaying = false;
        m_BoxCollider.enabled = false;
    }

    void OnAttrAnimateFinish()
    {
        m_BoxCollider.enabled = false;
    }

    public void OnClose()
    {
        mPlaying = false;
        gameObject.SetActive(false);
    }
}
