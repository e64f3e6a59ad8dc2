/*
 * Shows one character's six attribute rows in two modes, basic stats or elemental stats; each row
 * pairs a localized name label with a value label. SetAttr stores the character and the pets on
 * the field and resets to basic mode, and the more-attributes button toggles the mode. Both paths
 * end in setAttr, which rebuilds every row from the stored data, with the pets' values summed per
 * attribute and shown as a bonus after the character's own value. Awake must run before SetAttr,
 * since it builds the row list that setAttr indexes by attribute position.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class NvUIAttrPanel : NvUIBase
{
    public NvUILabel mLblHP;

    public NvUILabel mLblStr;

    public NvUILabel mLblInt;

    public NvUILabel mLblDef;

    public NvUILabel mLblRes;

    public NvUILabel mLblDex;

    public NvUILabel mStaticLblHP;

    public NvUILabel mStaticLblStr;

    public NvUILabel mStaticLblInt;

    public NvUILabel mStaticLblDef;

    public NvUILabel mStaticLblRes;

    public NvUILabel mStaticLblDex;

    public NvUIButton mButtonMoreAttr;

    public NvCharaStarGroup m_StarGroup;

    /// <summary>
    /// Each entry is {name label, value label}; the order added in Awake fixes which attribute
    /// lands in which row, because setAttr reads mLabelList[i] for attribute i.
    /// </summary>
    private List<NvUILabel[]> mLabelList = new List<NvUILabel[]>();
    
    private NvFormingProxy.FormingCharacter chr;

    private NvFormingProxy.FormingCharacter[] petsOnfield;

    private bool showBasicAttr = true;

    void Awake()
    {
        showBasicAttr = true;

        mLabelList.Add(new NvUILabel[] {mStaticLblHP,mLblHP});
        mLabelList.Add(new NvUILabel[] {mStaticLblStr,mLblStr});
        mLabelList.Add(new NvUILabel[] {mStaticLblInt,mLblInt});
        mLabelList.Add(new NvUILabel[] {mStaticLblDef,mLblDef});
        mLabelList.Add(new NvUILabel[] {mStaticLblRes,mLblRes});
        mLabelList.Add(new NvUILabel[] {mStaticLblDex,mLblDex});

        // The button stays hidden until SetAttr is called with a character.
        if (mButtonMoreAttr != null)
        {
            mButtonMoreAttr.setVisible(false);

            if (mButtonMoreAttr != null)
            {
                mButtonMoreAttr.eventOnClick += new OnElementTriggered(OnBtnMoreAttrClicked);
            }
        }
    }

    void OnBtnMoreAttrClicked(System.Object sender, System.Object context)
    {
        showBasicAttr = !showBasicAttr;

        // Background image 0 marks basic mode and image 1 elemental mode; only one is shown at a
        // time.
        if (showBasicAttr)
        {
            mButtonMoreAttr.Background.getImage(0).setVisible(true);
            mButtonMoreAttr.Background.getImage(1).setVisible(false);
        }
        else
        {
            mButtonMoreAttr.Background.getImage(1).setVisible(true);
            mButtonMoreAttr.Background.getImage(0).setVisible(false);
        }

        if (m_StarGroup != null)
        {
            // Stars are shown only in basic mode.
            m_StarGroup.SetVisable(showBasicAttr);
        }

        setAttr();
    }

    /// <summary>
    /// Shows or hides the button and star group together with the rows, whichever mode is active.
    /// </summary>
    public override void setVisible(bool flag)
    {
        base.setVisible(flag);

        foreach (NvUILabel[] allLbl in mLabelList)
        {
            foreach (NvUILabel lbl in allLbl)
            {
                if (lbl != null)
                {
                    lbl.setVisible(flag);
                }
            }
        }

        if (mButtonMoreAttr != null)
        {
            mButtonMoreAttr.setVisible(flag);
        }

        if (m_StarGroup != null)
        {
            m_StarGroup.SetVisable(flag);
        }
        
    }

    /// <summary>
    /// Only the row labels change here; the button and star group keep their enabled state.
    /// </summary>
    public override void setEnable(bool flag)
    {
        base.setEnable(flag);

        foreach (NvUILabel[] allLbl in mLabelList)
        {
            foreach (NvUILabel lbl in allLbl)
            {
                if (lbl != null)
                {
                    lbl.setEnable(flag);
                }
            }
        }
    }

    /// <summary>
    /// 设置状态
    /// </summary>
    public void SetAttr(NvFormingProxy.FormingCharacter Chr, NvFormingProxy.FormingCharacter[] PetsOnfield)
    {
        // Every new character starts in basic mode, whatever mode the previous one was left in.
        showBasicAttr = true;

        mButtonMoreAttr.setVisible(true);
        mButtonMoreAttr.Background.getImage(0).setVisible(true);
        mButtonMoreAttr.Background.getImage(1).setVisible(false);

        chr = Chr;
        petsOnfield = PetsOnfield;

        setAttr();
    }

    void setAttr()
    {
        // With no character stored nothing is updated, so the labels keep their earlier text.
        if (chr != null)
        {
            NvLocalizationManager localizationMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

            if(showBasicAttr && m_StarGroup)
            {
               m_StarGroup.SetStar(chr.starNum, chr.star_exp, chr.star_exp_max);
            }
            
            int[] attrs;

            if (showBasicAttr)
            {
                attrs = new int[] { chr.hp, chr.str, chr.wiz, chr.def, chr.res, chr.dex };
            }
            else
            {
                // Elemental mode has five values; the sixth slot is zero and its row is hidden
                // further down.
                attrs = new int[] { chr.fire, chr.water, chr.air, chr.earth, chr.thunder, 0 };
            }

            // Holds the sum over non-null pets for each row; it stays all zero when there are no
            // pets, so only the character's own values appear.
            int[] attr_adds = new int[6];


            if (petsOnfield != null)
            {
                if(showBasicAttr)
                {
                    foreach (NvFormingProxy.FormingCharacter pet in petsOnfield)
                    {
                        if (pet != null)
                        {
                            attr_adds[0] += pet.hp;
                            attr_adds[1] += pet.str;
                            attr_adds[2] += pet.wiz;
                            attr_adds[3] += pet.def;
                            attr_adds[4] += pet.res;
                            attr_adds[5] += pet.dex;
                        }
                    }
                }
                else
                {
                    foreach (NvFormingProxy.FormingCharacter pet in petsOnfield)
                    {
                        if(pet != null)
                        {
                            attr_adds[0] += pet.fire;
                            attr_adds[1] += pet.water;
                            attr_adds[2] += pet.air;
                            attr_adds[3] += pet.earth;
                            attr_adds[4] += pet.thunder;
                        }
                    }
                }
                
            }//Add pet's attr

            for (int i = 0; i < attrs.Length; ++i)
            {
                NvUILabel[] labels = mLabelList[i];
                if (labels[1] != null)
                {
                    // Only a positive pet sum is shown as a bonus, e.g. a STR of 12 with pets
                    // adding 3 reads 12 +3, with the bonus under its own color tag. Otherwise a
                    // zero base value shows the localized "showAttrNull" text instead of 0.
                    if (attr_adds[i] > 0)
                    {
                        labels[1].text = "[000000]" + attrs[i].ToString() + "[008F05] +" + attr_adds[i].ToString();
                    }
                    else
                    {
                        string value = localizationMgr.GetValue("showAttrNull");
                        labels[1].text = "[000000]" + (attrs[i] == 0 ? value : attrs[i].ToString());
                    }
                }
            }

            if(showBasicAttr)
            {
                mStaticLblHP.text = "[000000]" + localizationMgr.GetValue("HP") + localizationMgr.GetValue("Colon");
                mStaticLblStr.text = "[000000]" + localizationMgr.GetValue("STR") + localizationMgr.GetValue("Colon");
                mStaticLblInt.text = "[000000]" + localizationMgr.GetValue("WIZ") + localizationMgr.GetValue("Colon");
                mStaticLblDef.text = "[000000]" + localizationMgr.GetValue("DEF") + localizationMgr.GetValue("Colon");
                mStaticLblRes.text = "[000000]" + localizationMgr.GetValue("RES") + localizationMgr.GetValue("Colon");
                mStaticLblDex.text = "[000000]" + localizationMgr.GetValue("DEX") + localizationMgr.GetValue("Colon");

                mStaticLblDex.setVisible(true);
                mLblDex.setVisible(true);
            }
            else
            {
                mStaticLblHP.text = "[000000]" + localizationMgr.GetValue("FIRE") + localizationMgr.GetValue("Colon");
                mStaticLblStr.text = "[000000]" + localizationMgr.GetValue("WATER") + localizationMgr.GetValue("Colon");
                mStaticLblInt.text = "[000000]" + localizationMgr.GetValue("AIR") + localizationMgr.GetValue("Colon");
                mStaticLblDef.text = "[000000]" + localizationMgr.GetValue("EARTH") + localizationMgr.GetValue("Colon");
                mStaticLblRes.text = "[000000]" + localizationMgr.GetValue("THUNDER") + localizationMgr.GetValue("Colon");

                // The sixth row has no elemental attribute, so both its labels are hidden;
                // switching back to basic mode shows them again.
                mStaticLblDex.setVisible(false);
                mLblDex.setVisible(false);
            }

            
        }
    }
}
