/*
 * Displays one material slot: icon, count, name, selection frame, lock overlay and up to three
 * rank stars. Each slot is cleared on Awake. It is then shown empty, locked or filled through
 * ClearItem, LockItem or SetMaterialItem, which keep isLock in step with the visible sprites.
 * Pressing the slot passes it to dlgControllr as "OnDisplayItemSelected".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NvUIMaterialItem : NvUIBase
{
    public NvUIImage mMaterialImg;
    public NvUIImage mMaterialBase;
    public NvUIImage mMaterialNumBase;
    public NvUIImage mMaterialSelect;
    public NvUIImage mMaterialLock;
	public NvUILabel mMaterialNum;
	public NvUILabel mMaterialName;
	public List<NvUIImage> mMaterialStar = new List<NvUIImage>();

	public GameObject dlgControllr;

	public object itemData;

	public int index = -1;
	public bool isLock;

	protected override void AwakeImpl()
	{
		base.AwakeImpl();

		ClearItem();
	}

	public bool isEmpty
	{
		get
		{
			// A slot counts as empty when its icon object is inactive or its sprite name is empty.
			if (!mMaterialImg.gameObject.active || mMaterialImg.spriteName.Equals(string.Empty))
				return true;
			else
				return false;
		}
	}

	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;

		// A child NvUIBase widget handles its own visibility and returns true. Other transforms
		// have their collider toggled and their active flag set, then return false.
		NvUIBase widget = tr.GetComponent<NvUIBase>();
		if( widget != null )
		{
			widget.setVisible( flag );
			return true;
		}
		else if(tr.collider != null)
		{
			tr.collider.enabled = flag;
		}

		tr.gameObject.active = flag;
		return false;
	}

		public override void setVisible(bool flag)
	{
		base.setVisible(flag);

		Utility.enumWidgets(transform, new Utility.widgetCallback(setVisibleCallback), flag);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void ClearItem()
	{
		ShowRank(-1);
		mMaterialImg.setVisible(false);
		mMaterialSelect.setVisible(false);
		mMaterialNum.setVisible(false);
		mMaterialName.setVisible(false);
		if (mMaterialLock != null)
			mMaterialLock.setVisible(false);
		mMaterialNumBase.setVisible(true);
		itemData = null;
		isLock = false;
	}

	/// <summary>
	/// ロックアイテムを表示
	/// </summary>
	public void LockItem()
	{
		ShowRank(-1);
		mMaterialImg.setVisible(false);
		mMaterialSelect.setVisible(false);
		mMaterialNum.setVisible(false);
		mMaterialName.setVisible(false);
		if (mMaterialLock != null)
			mMaterialLock.setVisible(true);
		mMaterialNumBase.setVisible(false);
		itemData = null;
		isLock = true;
	}

	public void SetMaterialItem(string iconName, Vector3 scale, string number, string name, int material_id )
	{
		//ロックを隠す
		if (isLock)
		{
			isLock = false;
			if (mMaterialLock != null)
				mMaterialLock.setVisible(false);
			mMaterialNumBase.setVisible(true);
		}
		else
		{
			if (mMaterialLock != null && mMaterialLock.visible)
				mMaterialLock.setVisible(false);
		}

		mMaterialNum.setVisible(true);
		mMaterialName.setVisible(true);
		mMaterialImg.setVisible(true);
		mMaterialImg.spriteName = iconName;
		mMaterialNum.text = number;
		mMaterialName.text = name;

		if (mMaterialStar != null)
		{
			// Only ids 300000 to 309999 show stars, and the rank is the hundreds digit. For
			// example, 302315 / 100 = 3023, and 3023 % 10 = 3 gives three stars.
			if (mMaterialStar.Count > 0 && material_id / 10000 == 30)
			{
				int lv = (material_id / 100) % 10;
				ShowRank(lv);
			}else{
				ShowRank(-1);
			}
		}
		else
		{
			ShowRank(-1);
		}

	}

	private void ShowRank(int level)
	{
		// Past this check the list must hold at least three images, since indexes 0 to 2 are used
		// directly.
		if (mMaterialStar.Count == 0)
			return;

		switch (level)
		{
			// Ranks 0 and 1 both show a single star. Any value outside 0 to 3, such as the -1 used
			// by the clear paths, hides all three.
			case 0:
			case 1:
				mMaterialStar[0].setVisible(true);
				mMaterialStar[1].setVisible(false);
				mMaterialStar[2].setVisible(false);
				break;
			case 2:
				mMaterialStar[0].setVisible(true);
				mMaterialStar[1].setVisible(true);
				mMaterialStar[2].setVisible(false);
				break;
			case 3:
				mMaterialStar[0].setVisible(true);
				mMaterialStar[1].setVisible(true);
				mMaterialStar[2].setVisible(true);
				break;
			default:
				mMaterialStar[0].setVisible(false);
				mMaterialStar[1].setVisible(false);
				mMaterialStar[2].setVisible(false);
				break;
		}
	}

	/// <summary>
	/// 選択中アイテムの表示/非表示
	/// </summary>
	public void SelectItem(bool flag)
	{
		mMaterialSelect.setVisible(flag);
	}


	void OnPress(bool pressed)
	{
		// Only the press-down acts. DontRequireReceiver keeps SendMessage from reporting an error
		// when dlgControllr has no receiver.
		if (dlgControllr != null && pressed)
			dlgControllr.SendMessage("OnDisplayItemSelected", this, SendMessageOptions.DontRequireReceiver);
	}
}
