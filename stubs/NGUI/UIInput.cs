// Stand-in for NGUI (2.x): UIInput, a text field. There is no keyboard: it keeps the text the code (or a test)
// sets and shows it on its label; the label's own starting text is the default shown while the input is empty.
// Typing comes as UICamera sends it: OnSelect(true) on a tap, then OnInput with the characters ('\b' erases one).
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[System.ComponentModel.DefaultValue(null)] public UILabel label;
	public int maxChars = 0;
	public Color activeColor = Color.white;

	string mText = "";
	string mDefaultText = "";
	Color mDefaultColor = Color.white;
	bool mDoInit = true;

	public string text
	{
		get { Init(); return mText; }
		set
		{
			Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			if (label != null) label.text = string.IsNullOrEmpty(mText) ? mDefaultText : mText;
		}
	}

	void Awake() { Init(); }

	void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label == null) label = NGUITools.ExistingInChildren<UILabel>(gameObject);
		if (label != null) { mDefaultText = label.text; mDefaultColor = label.color; }
	}

	void OnSelect(bool isSelected)
	{
		Init();
		if (label == null || !enabled) return;
		if (isSelected)
		{
			mText = label.text == mDefaultText ? "" : label.text;
			label.text = mText;
			label.color = activeColor;
		}
		else if (string.IsNullOrEmpty(mText))
		{
			label.text = mDefaultText;
			label.color = mDefaultColor;
		}
	}

	// Typed text, as UICamera hands it to the selected input (the Player's send … OnInput <text>).
	void OnInput(string input)
	{
		foreach (char c in input ?? "")
		{
			if (c == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); }
			else if (c >= ' ' && (maxChars <= 0 || mText.Length < maxChars)) mText += c;
		}
		if (label != null) label.text = mText;
	}
}
