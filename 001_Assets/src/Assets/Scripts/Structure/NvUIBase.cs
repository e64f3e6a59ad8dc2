using UnityEngine;

// The base of the game's own UI elements (NvUI*): a timer listener (NvTimerController.SetTimer takes it) with
// visibility, enable state and a lazy update. setVisible/setEnable act on the element's own object (its collider);
// each element hides its own parts, and containers walk their children with Utility.enumWidgets.
public class NvUIBase : NvTimerListener
{
	protected bool m_visible = true;
	protected bool m_enabled = true;

	public bool visible
	{
		get { return m_visible; }
	}

	void Awake()
	{
		AwakeImpl();
		OnAwake();
	}

	// The element's own setup (widgets look up their NGUI parts here), run at Awake before OnAwake.
	protected virtual void AwakeImpl()
	{
	}

	// The concrete dialog's or view's initialisation, run at Awake after AwakeImpl.
	public virtual void OnAwake()
	{
	}

	void Update()
	{
		lazyUpdate();
	}

	// Runs the element's periodic work while it is shown (called every frame, and by billboards that tick their targets).
	public void lazyUpdate()
	{
		if (m_visible)
		{
			lazyUpdateImpl();
		}
	}

	// The element's periodic work; nothing for a bare element.
	protected virtual void lazyUpdateImpl()
	{
	}

	// Shows or hides the element: a hidden element takes no touches.
	public virtual void setVisible(bool flag)
	{
		m_visible = flag;
		if (collider != null)
		{
			collider.enabled = flag && m_enabled;
		}
	}

	// Lets the element take touches or not.
	public virtual void setEnable(bool flag)
	{
		m_enabled = flag;
		if (collider != null)
		{
			collider.enabled = flag && m_visible;
		}
	}

	public virtual void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}
}
