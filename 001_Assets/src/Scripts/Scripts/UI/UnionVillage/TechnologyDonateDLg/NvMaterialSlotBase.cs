/*
 * Manages a drag-and-drop UI slot that displays one material's icon and amount and keeps its own
 * copy of that material's data. Show(mat) is the single place that sets or clears the stored
 * material, so the base class's drag hooks route through it: a drop copies the source slot's
 * material in, a cancelled drag redisplays the widgets, and a slot whose item was dropped
 * elsewhere is emptied. The drop and exchange tests depend only on whether this slot currently
 * holds a material.
 */
using UnityEngine;

public class NvMaterialSlotBase : NvDraggableItemBase
{   
    public UISprite mItem;
	public UILabel mItemNumerLabel;
	public UISprite mItemNumberBG;
    public UISprite mItemSelect;
	
    /// <summary>
    /// Null means the slot is empty; HasMaterial, DropTest and ExchangeTest all read this field.
    /// </summary>
    public MaterialListItemData mMaterial;
    
    public bool HasMaterial
    {
        get
        {
            return null != mMaterial;
        }
    }
    
    /// <summary>
    /// 就数据显示
    /// </summary>
    /// <param name="mat"></param>
	public void Show(MaterialListItemData mat)
	{
		if (mat != null)
		{
			// mMaterial still holds the previous value here, so the explicit Lock(false) below is
			// what unlocks a slot that was empty.
			Show ();
			mItem.spriteName = mat.material_icon;
			if(mItemNumerLabel != null)
			    mItemNumerLabel.text = mat.amount.ToString();
            if (mItemNumberBG != null)
                mItemNumberBG.enabled = true;
        
            // Stores a clone, so later edits to the caller's object or to another slot's data do
            // not change this slot's amount or icon.
            mMaterial = mat.Clone ();
            Lock(false);
		}
		else
		{
			mMaterial = null;
			Hide();
			Lock(true);
		}
	}
	/// <summary>
	/// 显示
	/// </summary>
	public virtual void Show()
	{
        mItem.enabled = true;
        if (mItemNumerLabel != null)
            mItemNumerLabel.enabled = true;
        if (mItemNumberBG != null)
            mItemNumberBG.enabled = true;
        // Unlocks only when data is held, so showing an empty slot leaves it locked.
        if (mMaterial != null)
            Lock(false);
	}
	/// <summary>
	/// 隐藏
	/// </summary>
	public virtual void Hide()
	{
        mItem.enabled = false;
        if (mItemNumerLabel != null)
            mItemNumerLabel.enabled = false;
        if (mItemNumberBG != null)
            mItemNumberBG.enabled = false;
		Lock(true);
	}
    
    protected override void InitImpl ()
    {
        // Starts locked with the label, background and selection frame hidden, although the icon
        // sprite stays enabled.
        Lock(true);
		mItem.enabled = true;
		if (mItemNumerLabel != null)
			mItemNumerLabel.enabled = false;
        if (mItemNumberBG != null)
               mItemNumberBG.enabled = false;
        if (mItemSelect != null)
            mItemSelect.enabled = false;
    }
    
    protected override void ApplyFromImpl (NvDraggableItemBase source)
    {
		NvMaterialSlotBase materialSlot = source as NvMaterialSlotBase;
	    if (materialSlot != null) {
		    // If the source slot is empty, this clears this slot through Show(null).
		    Show(materialSlot.mMaterial);
	    }
    }
    
    protected override void CancelDragImpl ()
    {
		Show();
    }
    
    protected override void ClearWhenDropped ()
    {
        Show(null);
    }
    
    public override bool DropTest (NvDraggableItemBase source)
    {
        // Accepts a drop only into an empty slot.
        return !HasMaterial;
    }
    
    
    
    public override bool ExchangeTest(NvDraggableItemBase source)
    {
        // Offers an exchange only when this slot is occupied; the source is not inspected.
        bool ans = HasMaterial;
        return ans;
    }
    /// <summary>
    /// 显示高亮框内
    /// </summary>
    /// <param name="flag"></param>
	public void ShowHighlightenBox(bool flag)
	{
        if (mItemSelect != null)
            mItemSelect.enabled = flag;
	}

    public virtual void Exchange ( NvMaterialSlotBase source )
    {
        Debug.LogError("Exchange");
        if (source != null)
        {
            // Saved before source.Show overwrites it. For example, if A holds X and B holds Y,
            // A.Exchange(B) leaves B showing a clone of X and A showing a clone of Y.
            var tmpItem = source.mMaterial;
            source.Show ( mMaterial );
            Show ( tmpItem );
        }
    }

    public override void setVisible(bool flag) {
        // After the base handling, copies the flag onto the icon, label and background; unassigned
        // optional widgets are skipped.
        base.setVisible(flag);
        mItem.enabled = flag;
	    if (mItemNumerLabel != null)
		    mItemNumerLabel.enabled = flag;
        if (mItemNumberBG != null)
               mItemNumberBG.enabled = flag;
    }

    public override void SetActive(bool flag) {
        base.SetActive(flag);
        mItem.enabled = flag;
	    if (mItemNumerLabel != null)
		    mItemNumerLabel.enabled = flag;
        if (mItemNumberBG != null)
               mItemNumberBG.enabled = flag;
    }
    
}
