/*
 * Shows a list of characters in up to eight slots along with the first one's details, plus an
 * optional extra reward item. Play hides the detail widgets, fills the slots, highlights the first
 * filled slot and describes it through ApplyDescription, then shows or hides the reward line.
 * Handlers for the close button and slot selection are hooked on the first Play with a non-empty
 * list. Selecting a slot moves the highlight kept in mLastSelectedSlot and describes that
 * character, and closing deactivates the whole object.
 */
using UnityEngine;

public class NvUIContinuousResult : NvUIBase
{
    public NvUIButton mBtnClose;
    public NvCharaSlot[] mSearchCharas = new NvCharaSlot[8];
    public NvUIImage mItemIcon;
    public NvUILabel mRewardItem;
    /// <summary>
    /// Slot that is currently highlighted, kept so the next selection can clear its box.
    /// </summary>
    private NvCharaSlot mLastSelectedSlot;
    public NvUILabel mLblExtraReward;

    public NvUIAttrPanel mAttrPanel;
    public NvUIPetDesc mPetDescPanel;

    public NvUILabel mNinjaName;

    public NvUILabel mNinjaSchool;

    public NvUILabel mNinjaLevelValue;

    public NvUILabel mNinjaLevel;

    /// <summary>
    /// Guards Init so handlers are added only once, however often Play is called.
    /// </summary>
    private bool mInited = false;

    public void Play(NvFormingProxy.FormingCharacter[] charalist,NvItemInfo info, bool isReward)
    {
        mNinjaName.setVisible(false);

        mNinjaSchool.setVisible(false);

        mNinjaLevel.setVisible(false);

        mNinjaLevelValue.setVisible(false);

        mAttrPanel.setVisible(false);

        mPetDescPanel.setVisible(false);


        // With an empty list, the slots keep whatever they showed before and Init does not run.
        if (charalist.Length > 0)
        {
            if (!mInited)
            {
                mInited = true;

                Init();
            }

            for (int i = 0; i < mSearchCharas.Length; i++)
            {
                // Entries past the end of the list, and null entries, leave the slot empty;
                // characters beyond eight are not shown.
                if (i < charalist.Length && charalist[i] != null)
                {
                    ApplyFormingCharacterOffField(charalist[i], mSearchCharas[i]);
                }
                else
                {
                    mSearchCharas[i].Show(null);
                    mSearchCharas[i].SlotAvailable = true;
                    mSearchCharas[i].ShowHighlightenBox(false);
                }
            }
        }
        // The first slot is described only when it holds a character; otherwise the detail widgets
        // stay hidden from the start of Play.
        if (mSearchCharas[0] != null && mSearchCharas[0].HasChara)
        {
            mSearchCharas[0].ShowHighlightenBox(true);
            ApplyDescription(mSearchCharas[0].mChara);
            mLastSelectedSlot = mSearchCharas[0];
        }

        // info is read only in this branch, so it may be null when isReward is false. The text is
        // the item name, a plus and the max count, e.g. a count of 3 ends in "+3".
        if(isReward)
        {
            mLblExtraReward.setVisible(true);
            mRewardItem.setVisible(true);
            mItemIcon.setVisible(true);
            mLblExtraReward.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("ExtraReward");
            mItemIcon.spriteName = info.iconName;
            mRewardItem.text = info.itemName + "+" + info.itemMaxNum;

        }
        else
        {
            mLblExtraReward.setVisible(false);
            mRewardItem.setVisible(false);
            mItemIcon.setVisible(false);
        }

    }

    void ApplyFormingCharacterOffField(NvFormingProxy.FormingCharacter chara, NvCharaSlot slot)
    {
        if (chara != null)
        {
            slot.Show(chara);

            slot.SlotAvailable = true;

            slot.ShowHighlightenBox(false);


        }
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    void Init()
    {
        if (mBtnClose != null)
        {
             mBtnClose.eventOnClick += new OnElementTriggered(OnClose);

        }

         foreach (var slot in mSearchCharas)
         {
             slot.eventOnSelected += new OnElementTriggered(OnSlotSelect);
         }
    }

    void OnSlotSelect(System.Object sender, System.Object context)
    {
        NvCharaSlot slot = sender as NvCharaSlot;

        // Reacts only to a slot that is not marked available and holds a character; any other
        // click leaves the highlight and details unchanged.
        if (!slot.SlotAvailable && slot.HasChara) // is formed item
        {
            if (mLastSelectedSlot != null)
            {
                mLastSelectedSlot.ShowHighlightenBox(false);
            }

            mLastSelectedSlot = slot;
            slot.ShowHighlightenBox(true);

            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_choose");

            ApplyDescription(slot.mChara);
        }
        
    }

    private void ApplyDescription(NvFormingProxy.FormingCharacter chr)
    {
        if (chr != null)
        {
            // Characters get name, school, level and the attribute panel, while pets get only the
            // pet panel. Any other type leaves the widgets as they were.
            if(chr.charaType == (int)NvFormingProxy.FormingCharacterType.Chara) // char
            {
                mNinjaName.setVisible(true);
			
			    mNinjaSchool.setVisible(true);
			
				mNinjaLevel.setVisible(true);
			
				mNinjaLevelValue.setVisible(true);
			
					            NvLocalizationManager localizationMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			
					            string value = Utility.School2LocKey(chr.school);
			
					
			
					            mNinjaName.text = Utility.Rank2ColorCode(chr.rank) + chr.name;
			
					            mNinjaSchool.text = "[000000]" + localizationMgr.GetValue(value);
			
					            mNinjaLevel.text = localizationMgr.GetValue("Level");
			
					            mNinjaLevelValue.text = "[000000]" + chr.characterLv.ToString();
			
					
			
					            mAttrPanel.setVisible(true);
			
					            mAttrPanel.SetAttr(chr, null);
			
					            mPetDescPanel.setVisible(false);
			

            }
            else if(chr.charaType == (int)NvFormingProxy.FormingCharacterType.Pet) //pet
            {
                mNinjaName.setVisible(false);

                mNinjaSchool.setVisible(false);

                mNinjaLevel.setVisible(false);

                mNinjaLevelValue.setVisible(false);

                mAttrPanel.setVisible(false);

                mPetDescPanel.setVisible(true);

                mPetDescPanel.SetDesc(chr, false);
            }
        }
        else
        {
            // No character hides every detail widget.
            mNinjaName.setVisible(false);

            mNinjaSchool.setVisible(false);

            mNinjaLevel.setVisible(false);

            mNinjaLevelValue.setVisible(false);

            mAttrPanel.setVisible(false);

            mPetDescPanel.setVisible(false);
        }

    }

    /// <summary>
    /// Deactivates this object together with all its children.
    /// </summary>
    void OnClose(System.Object sender, System.Object context)
    {
        this.gameObject.SetActiveRecursively(false);

    }
}
