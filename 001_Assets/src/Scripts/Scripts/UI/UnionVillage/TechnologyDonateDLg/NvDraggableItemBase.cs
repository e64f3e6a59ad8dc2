using UnityEngine;

// A slot whose content can be selected and dragged onto another slot (NGUI sends OnClick, OnDrag, OnPress and,
// to the object under the finger at release, OnDrop with the dragged object).
// - A tap raises eventOnSelected (when mCanSelect), locked or not: a locked empty slot is tapped to buy it.
// - A drag of an unlocked slot (CanDrag) starts with BeginDragImpl and eventOnBeginDrag; the cursor holds it.
// - Dropped on a slot whose DropTest passes: that slot raises eventOnDrop(target, source), takes the source's
//   content (ApplyFromImpl), the source is emptied (ClearWhenDropped), then eventAfterDrop(target, source).
//   Else if ExchangeTest passes: eventOnDropExchange(target, source) (its handlers swap the contents).
// - Otherwise the drag is cancelled: the source gets CancelDragImpl and raises eventOnDrop(source, null).
public class NvDraggableItemBase : NvUIBase
{
	public bool mCanSelect = true;
	public bool mCanDrag = true;

	private bool m_Locked = false;

	public event OnElementTriggered eventOnSelected;
	public event OnElementTriggered eventOnBeginDrag;
	public event OnElementTriggered eventOnDrop;
	public event OnElementTriggered eventOnDropExchange;
	public event OnElementTriggered eventAfterDrop;

	public virtual bool CanDrag
	{
		get { return mCanDrag && !m_Locked && m_visible; }
	}

	// A locked slot cannot be dragged (it is empty, sealed or its content may not move).
	public void Lock(bool flag)
	{
		m_Locked = flag;
	}

	// Puts the slot in its initial, empty state.
	public void SetInit()
	{
		InitImpl();
	}

	protected virtual void InitImpl()
	{
	}

	// Shows the content of source in this slot.
	protected virtual void ApplyFromImpl(NvDraggableItemBase source)
	{
	}

	protected virtual void BeginDragImpl()
	{
	}

	protected virtual void CancelDragImpl()
	{
	}

	// Empties the slot after its content was dropped elsewhere.
	protected virtual void ClearWhenDropped()
	{
	}

	// Whether source's content may be dropped here.
	public virtual bool DropTest(NvDraggableItemBase source)
	{
		return false;
	}

	// Whether source's content may be swapped with this slot's.
	public virtual bool ExchangeTest(NvDraggableItemBase source)
	{
		return false;
	}

	void OnClick()
	{
		if (mCanSelect && !NvCursorManager.getInstance().IsDragging && eventOnSelected != null)
		{
			eventOnSelected(this, null);
		}
	}

	void OnDrag(Vector2 delta)
	{
		NvCursorManager cursor = NvCursorManager.getInstance();
		if (cursor.IsDragging || !CanDrag)
		{
			return;
		}
		cursor.BeginDrag(gameObject, CancelDrag);
		BeginDragImpl();
		if (eventOnBeginDrag != null)
		{
			eventOnBeginDrag(this, null);
		}
	}

	void OnPress(bool pressed)
	{
		if (!pressed)
		{
			NvCursorManager.getInstance().Release(gameObject);
		}
	}

	void OnDrop(GameObject go)
	{
		NvCursorManager cursor = NvCursorManager.getInstance();
		if (go == null || cursor.DragObject != go)
		{
			return;
		}
		NvDraggableItemBase source = go.GetComponent<NvDraggableItemBase>();
		if (source == null || source == this)
		{
			cursor.Reset();
			return;
		}
		if (DropTest(source))
		{
			cursor.Clear();
			if (eventOnDrop != null)
			{
				eventOnDrop(this, source);
			}
			ApplyFromImpl(source);
			source.ClearWhenDropped();
			if (eventAfterDrop != null)
			{
				eventAfterDrop(this, source);
			}
		}
		else if (ExchangeTest(source))
		{
			cursor.Clear();
			if (eventOnDropExchange != null)
			{
				eventOnDropExchange(this, source);
			}
		}
		else
		{
			cursor.Reset();
		}
	}

	// The drag of this slot was cancelled: its content comes back.
	void CancelDrag()
	{
		CancelDragImpl();
		if (eventOnDrop != null)
		{
			eventOnDrop(this, null);
		}
	}
}
