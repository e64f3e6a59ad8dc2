/*
 * Displays one shop item slot. SetInfo hides the slot when the data is null. Otherwise it fills
 * the icon, a capped count, optional green colouring and the new badge. It then starts
 * WaitForEffect, which swaps the base object for the effect after a delay based on the slot index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvVillageShopLvUpItem
                    : MonoBehaviour
{
	public UISprite				mIcon		= null;
	public UILabel				mNumber		= null;
	public GameObject			mNew		= null;
	public GameObject			mBase		= null;
	public GameObject			mEffect		= null;
	public VillageShopLvUpItemData	mData		= null;
	public int				mIndex;
	private bool				mIsNew		= false;

	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{

	}

	public void Clear()
	{
	}

	public void SetInfo(int index, VillageShopLvUpItemData data, bool isNew, bool isGreen = false)
	{
		mIndex	= index;
		if(data == null)
			gameObject.SetActive(false);
		else
		{
			gameObject.SetActive(true);
			mData		= data;
			mIcon.spriteName	= data.item_icon_name;

			// Counts of 1000 or more show as "999+". With isGreen the text is wrapped in NGUI
			// colour markup.
			mNumber.text	= (data.init_num >= 1000) ? "999+" : data.init_num.ToString();
			if(isGreen)
				mNumber.text = "[008000]" + mNumber.text + "[-]";

			mIsNew		= isNew;
			mNew.SetActive(mIsNew);

			mBase.gameObject.SetActive(true);
			mEffect.gameObject.SetActive(false);
			// Resets the effect animation so it replays each time the slot is filled.
			mEffect.GetComponent<UISpriteAnimation>().Reset();
			StartCoroutine("WaitForEffect");
		}
	}

	IEnumerator WaitForEffect()
	{
		// Waits a number of frames that depends on the slot, which staggers the effect across
		// slots. For example, index 3 waits 6 frames, index 5 waits 0 and index 7 waits 4.
		int counter = (mIndex * 2) % 10;
		while(counter-- > 0)
			yield return new WaitForEndOfFrame();
		
		mBase.gameObject.SetActive(false);
		mEffect.gameObject.SetActive(true);
	}
}
