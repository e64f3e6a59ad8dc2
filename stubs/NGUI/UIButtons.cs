// Stand-in for NGUI (2.x): UIButtonColor, UIButton, UIImageButton and UIButtonMessage. UIButtonMessage sends its
// function to its target (itself when none) with the button's GameObject as argument when its trigger arrives
// (OnClick, OnPress, OnHover, OnDoubleClick, as UICamera sends them); UIButton's enabled state is its collider's.
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	[System.ComponentModel.DefaultValue(null)] public GameObject tweenTarget;

	protected Color mColor;
	protected bool mStarted = false;

	public Color defaultColor
	{
		get { Start(); return mColor; }
		set { Start(); mColor = value; }
	}

	void Start()
	{
		if (!mStarted)
		{
			Init();
			mStarted = true;
		}
	}

	protected void Init()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = NGUITools.Existing<UIWidget>(tweenTarget);
		if (widget != null) mColor = widget.color;
		else
		{
			Renderer ren = NGUITools.Existing<Renderer>(tweenTarget);
			mColor = ren != null ? ren.material.color : Color.white;
		}
	}

	void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenColor tc = NGUITools.Existing<TweenColor>(tweenTarget);
			if (tc != null)
			{
				tc.color = mColor;
				tc.enabled = false;
			}
		}
	}
}

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	// A button is enabled when its collider is (no collider: disabled), as in NGUI 2.x.
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (col == null) return;
			if (col.enabled != value)
			{
				col.enabled = value;
				UpdateColor(value, false);
			}
		}
	}

	// Tweens the target to its normal or disabled colour; immediate sets it at once.
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (tweenTarget == null) return;
		if (!mStarted) { mStarted = true; Init(); }
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate)
		{
			tc.color = c;
			tc.enabled = false;
		}
	}
}

// Shows its normal sprite on its target.
public class UIImageButton : MonoBehaviour
{
	[System.ComponentModel.DefaultValue(null)] public UISprite target;
	public string normalSprite;

	void OnEnable()
	{
		if (target == null) target = NGUITools.ExistingInChildren<UISprite>(gameObject);
		SetSprite(normalSprite);
	}

	void SetSprite(string spriteName)
	{
		if (target == null || string.IsNullOrEmpty(spriteName)) return;
		target.spriteName = spriteName;
		target.MakePixelPerfect();
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	[System.ComponentModel.DefaultValue(null)] public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;

		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
