// Stand-in for NGUI (2.x): UICheckbox. A click toggles it; a change shows or hides the check sprite, unchecks the
// other checkboxes under the same radio root, and notifies onStateChange and eventReceiver.functionName(bool).
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public static UICheckbox current;

	public delegate void OnStateChange(bool state);

	public UISprite checkSprite;
	public bool startsChecked = true;
	[System.ComponentModel.DefaultValue(null)] public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	[System.ComponentModel.DefaultValue(null)] public GameObject eventReceiver;
	public string functionName = "OnActivate";
	[System.NonSerialized] public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted = false;

	// Within a radio group a checked box cannot be unchecked directly unless optionCanBeNone.
	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Awake()
	{
		if (checkSprite != null) checkSprite.alpha = startsChecked ? 1f : 0f;
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		}
		else if (mChecked != state)
		{
			if (radioButtonRoot != null && state)
			{
				foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
					if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
			}

			mChecked = state;

			if (checkSprite != null)
			{
				Color c = checkSprite.color;
				c.a = mChecked ? 1f : 0f;
				TweenColor.Begin(checkSprite.gameObject, 0.2f, c);
			}

			current = this;
			if (onStateChange != null) onStateChange(mChecked);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
	}
}
