/*
 * Shows one village shop slot. SetInfo fills the icon, stock count and locked state by comparing
 * the item's required level with the current shop level, and it stores a click callback.
 * OnItemClick reports the slot's index back through that callback. Start runs a coroutine that
 * reads the flag set by SetInfo, so the effect plays only if SetInfo ran before Start.
 */
using UnityEngine;
using System.Collections;
using System;

public class NvVillageShopItem : MonoBehaviour 
{
    public UISprite mIcon;
    public UISprite mNumberBase;
    public UISprite mSelect;
	public UILabel  mNumber;
    public UILabel mNoUse;
    public UISprite mMask;

    public GameObject mBase;
    public GameObject mEffect;
    public GameObject mStar;
	
	public VillageShopItemData mData;
	public int mIndex;
	
    public delegate void OnClickEventHandler(int index);
    public event OnClickEventHandler m_ClickEventHanlder;

    private bool mEffectFlag;

    void Start()
    {
        StartCoroutine("WaitForEffect");
    }

    void Update()
    {

    }

    public void Clear()
    {
    }

    public void SetInfo(int Shop_Level, int index, VillageShopItemData data, OnClickEventHandler clickEvent)
    {
        mIndex = index;
        mData = data;
        mIcon.spriteName = data.item_icon_name;
        // Only the first callback is kept. Later SetInfo calls do not replace it.
        if (m_ClickEventHanlder == null)
        {
            m_ClickEventHanlder += clickEvent;
        }

        if (data.shop_level_require <= Shop_Level)
        {
            mNoUse.gameObject.SetActive(false);
            mMask.gameObject.SetActive(false);
            
            mNumber.gameObject.SetActive(true);
            mNumberBase.gameObject.SetActive(true);

            mBase.gameObject.SetActive(true);
            mEffectFlag = true;

            // Counts of 1000 or more show as "999+". For example, 1500 gives "999+" and 999 gives
            // "999".
            mNumber.text = data.remain_num >= 1000 ? "999+" : data.remain_num.ToString();
        }
        else
        {
            mNoUse.gameObject.SetActive(true);
            mMask.gameObject.SetActive(true);

            mNumber.gameObject.SetActive(false);
            mNumberBase.gameObject.SetActive(false);

            mBase.gameObject.SetActive(true);
            mEffectFlag = false;

            NvLocalizationManager local_mgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            // The "XXX" placeholder in the localized text becomes the required level.
            mNoUse.text = local_mgr.GetValue("VillageShopOpenLevel").Replace("XXX", data.shop_level_require.ToString());
        }

        mSelect.gameObject.SetActive(false);
    }

    public void SetChoose(bool bChoose)
    {
        mSelect.gameObject.SetActive(bChoose);
    }

    public void OnItemClick()
    {
        if (m_ClickEventHanlder != null)
        {
            m_ClickEventHanlder(mIndex);
        }
    }

    IEnumerator WaitForEffect()
    {
        if (mEffectFlag)
        {
            // The loop waits counter+1 frames, so the delay is staggered by index. Index 3 gives 6
            // and waits 7 frames, and index 5 gives 0 and waits 1 frame. The pattern repeats every
            // five indices.
            int counter = mIndex * 2 % 10;
            while (counter-- >= 0)
            {
                yield return new WaitForEndOfFrame();
            }
            mBase.gameObject.SetActive(false);
            mEffect.gameObject.SetActive(true);
        }
        else
        {
            // Locked slots hide both the effect and the star.
            mEffect.gameObject.SetActive(false);
            mStar.gameObject.SetActive(false);
        }
    }
}
