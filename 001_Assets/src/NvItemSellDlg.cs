/*
 * A dialog that shows an item's name, icon, price and quantity before a sale. init resets the
 * local transform and points both anchors at the manager's system UI camera. Play fills the labels
 * from an NvItemInfo and resets the quantity to 1. setVisible applies visibility to this object
 * and then to each widget found under it.
 */
using UnityEngine;

public class NvItemSellDlg : NvUIBase
{
	public NvUILabel mLblTitle;
	public NvUIImage mImgIcon;
	public NvUILabel mLblCoinName;
	public NvUILabel mLblCoinNum;
	public NvUILabel mLblItemNum;
	public int mItemNum = 1;
	public int mItemMaxNum = 0;
	public int mItemPrice = 0;
	public NvUIButton mBtnOk;
	public NvUIButton mBtnCancel;
	public NvUIButton mBtnPlus;
	public NvUIButton mBtnDecrease;
	public NvUIButton mBtnMin;
	public NvUIButton mBtnMax;

	public UIAnchor mMainAr;
	public UIAnchor mBtnAr;

	public void init(NvCommonUIManager mgr)
	{
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localRotation = Quaternion.identity;	
		this.gameObject.transform.localScale = Vector3.one;
		this.mMainAr.uiCamera = mgr.SystemUICamera;
		this.mBtnAr.uiCamera = mgr.SystemUICamera;
	}

	public void Play(NvItemInfo info)
	{
		// A null info does nothing, so the dialog keeps its previous contents and visibility.
		if(info != null)
		{
			this.setVisible(true);
			this.mItemNum = 1;
			this.mLblTitle.text = info.itemName;
			this.mImgIcon.spriteName = info.iconName;
			this.mImgIcon.transform.localScale = info.iconScale;
			// Prepending string.Empty turns the number into label text, so a quantity of 1 shows
			// as "1".
			this.mLblItemNum.text = string.Empty + this.mItemNum;
			this.mItemMaxNum = info.itemMaxNum;
			this.mItemPrice = info.itemPrice;
			this.mLblCoinNum.text = string.Empty + info.itemPrice;
			this.mLblCoinName.text = info.coinName;
		}
	}
	
	/// <summary>
	/// A transform with an NvUIBase gets its own setVisible and returns true. Any other transform
	/// has its collider enabled state and active flag set directly, and returns false.
	/// </summary>
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase ui = tr.GetComponent<NvUIBase>();
		if(ui != null)
		{
			ui.setVisible(flag);
			return true;			
		}
		if(tr.collider != null) tr.collider.enabled = flag;
		tr.gameObject.active = flag;
		return false;
	}
	
	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		// The base visibility is applied first, and then Utility.enumWidgets passes the same flag
		// to setVisibleCallback for each widget under this transform.
		Utility.enumWidgets(this.transform, setVisibleCallback, flag);
	}
}
