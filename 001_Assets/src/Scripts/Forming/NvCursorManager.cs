using System;
using UnityEngine;

// The finger's cursor for drag and drop: it holds the object being dragged from the start of the drag until a
// drop target takes it (Clear) or the drag is cancelled (Reset: the dragged object's cancel runs and it goes back).
// A drag whose finger was lifted where nothing took it is cancelled at the end of that frame.
public class NvCursorManager : MonoBehaviour
{
	private GameObject m_DragObject;
	private Action m_OnCancel;
	private bool m_Released = false;

	public static NvCursorManager getInstance()
	{
		return Singlton.getInstance("NvCursorManager") as NvCursorManager;
	}

	public bool IsDragging
	{
		get { return m_DragObject != null; }
	}

	public GameObject DragObject
	{
		get { return m_DragObject; }
	}

	// Starts dragging go; onCancel puts it back if the drag is cancelled. A drag still going on is cancelled first.
	public void BeginDrag(GameObject go, Action onCancel)
	{
		if (IsDragging)
		{
			Reset();
		}
		m_DragObject = go;
		m_OnCancel = onCancel;
		m_Released = false;
	}

	// The finger that drags go was lifted.
	public void Release(GameObject go)
	{
		if (go != null && go == m_DragObject)
		{
			m_Released = true;
		}
	}

	// The dragged object was taken by a drop target: the cursor is empty again.
	public void Clear()
	{
		m_DragObject = null;
		m_OnCancel = null;
		m_Released = false;
	}

	// Cancels the drag going on, if any.
	public void Reset()
	{
		Action cancel = m_OnCancel;
		bool dragging = IsDragging;
		Clear();
		if (dragging && cancel != null)
		{
			cancel();
		}
	}

	void LateUpdate()
	{
		if (m_DragObject == null)
		{
			if (m_OnCancel != null)
			{
				Clear();
			}
		}
		else if (m_Released || !m_DragObject.activeInHierarchy)
		{
			Reset();
		}
	}
}
