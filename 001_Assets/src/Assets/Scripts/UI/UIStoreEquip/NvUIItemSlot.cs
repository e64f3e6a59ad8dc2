using UnityEngine;

// A bag or equipment slot of the older drag and drop (items carried by the cursor between slots):
// - a tap sends OnItemSelected(this slot) to the dialog controller;
// - dragging a slot that holds an item and is not locked (LockCheck) puts it on the cursor (uiCursor): DragImpl,
//   then PostCursor(false);
// - dropped on another slot that is not locked, that slot's DropImpl gets the dragged slot's object, the cursor
//   is emptied and PostCursor(true) follows; a drag that nothing takes ends with PostCursor(true) on its slot.
public class NvUIItemSlot : NvUIBase
{
	public object itemData;
	public int index = -1;
	public int aimID = -1;
	public GameObject dialogController;

	public NvCursorManager uiCursor
	{
		get { return NvCursorManager.getInstance(); }
	}

	// Takes the item of the slot go that was dropped here.
	protected virtual void DropImpl(GameObject go)
	{
	}

	// The item of this slot was picked up by the cursor.
	protected virtual void DragImpl()
	{
	}

	// Whether the slot is locked (takes no drag and no drop).
	protected virtual bool LockCheck()
	{
		return false;
	}

	// The cursor took an item (isDrop false) or let it go (isDrop true).
	protected virtual void PostCursor(bool isDrop)
	{
	}

	void OnClick()
	{
		if (!uiCursor.IsDragging && dialogController != null)
		{
			dialogController.SendMessage("OnItemSelected", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDrag(Vector2 delta)
	{
		NvCursorManager cursor = uiCursor;
		if (cursor.IsDragging || itemData == null || LockCheck())
		{
			return;
		}
		cursor.BeginDrag(gameObject, CancelDrag);
		DragImpl();
		PostCursor(false);
	}

	void OnPress(bool pressed)
	{
		if (!pressed)
		{
			uiCursor.Release(gameObject);
		}
	}

	void OnDrop(GameObject go)
	{
		NvCursorManager cursor = uiCursor;
		if (go == null || cursor.DragObject != go)
		{
			return;
		}
		if (go == gameObject || LockCheck())
		{
			cursor.Reset();
			return;
		}
		DropImpl(go);
		cursor.Clear();
		PostCursor(true);
	}

	// Nothing took the dragged item: the cursor lets it go.
	void CancelDrag()
	{
		PostCursor(true);
	}
}
