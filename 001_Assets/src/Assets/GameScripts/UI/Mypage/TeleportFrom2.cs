using UnityEngine;

// On a draggable list (the friends search results): ApplyPostion puts the list back where it was laid out (its
// position and clipping as they were when the list came up), without the spring, so that new results show from
// their first line.
public class TeleportFrom2 : MonoBehaviour
{
	private Vector3 m_StartPosition;
	private Vector4 m_StartClipRange;
	private bool m_Recorded = false;

	void Awake()
	{
		Record();
	}

	private void Record()
	{
		if (m_Recorded)
		{
			return;
		}
		m_Recorded = true;
		m_StartPosition = transform.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			m_StartClipRange = panel.clipRange;
		}
	}

	public void ApplyPostion()
	{
		Record();
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null)
		{
			drag.DisableSpring();
		}
		transform.localPosition = m_StartPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipRange = m_StartClipRange;
		}
		if (drag != null)
		{
			drag.UpdateScrollbars(true);
		}
	}
}
