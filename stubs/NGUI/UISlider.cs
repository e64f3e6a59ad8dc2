// Stand-in for NGUI (2.x): UISlider, a value in [0, 1] (snapped to numberOfSteps when set). A change scales the
// foreground along the slider's direction, moves the thumb to its end, and notifies
// eventReceiver.functionName(float) and onValueChange. There is no dragging.
using UnityEngine;

/// <summary>
/// Reads rawValue back snapped to the steps (5 steps: 0.6 reads 0.5), so Set moves and notifies
/// only when the snapped value changes, or once from Start; current is this slider during
/// notification.
/// </summary>
public class UISlider : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }

	public delegate void OnValueChange(float val);

	public static UISlider current;

	public Transform foreground;
	public Transform thumb;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[System.NonSerialized] public OnValueChange onValueChange;
	public int numberOfSteps = 0;
	[HideInInspector][SerializeField] float rawValue = 1f;

	bool mInitDone = false;
	Vector3 mSize = Vector3.zero;

	public float sliderValue
	{
		get
		{
			float val = rawValue;
			if (numberOfSteps > 1) val = (float)System.Math.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return val;
		}
		set { Set(value, false); }
	}

	void Init()
	{
		mInitDone = true;
		if (foreground != null) mSize = foreground.localScale;
	}

	void Awake() { Init(); }

	void Start() { Set(rawValue, true); }

	void Set(float input, bool force)
	{
		if (!mInitDone) Init();
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		float prevStep = sliderValue;
		rawValue = val;
		float nextStep = sliderValue;

		if (force || prevStep != nextStep)
		{
			Vector3 scale = mSize;
			if (direction == Direction.Horizontal) scale.x *= nextStep;
			else scale.y *= nextStep;
			if (foreground != null) foreground.localScale = scale;

			if (thumb != null)
			{
				Vector3 pos = thumb.localPosition;
				if (direction == Direction.Horizontal) pos.x = scale.x;
				else pos.y = scale.y;
				thumb.localPosition = pos;
			}

			current = this;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, nextStep, SendMessageOptions.DontRequireReceiver);
			if (onValueChange != null) onValueChange(nextStep);
			current = null;
		}
	}
}
