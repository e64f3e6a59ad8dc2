// Stand-in for NGUI (2.x): UIInput, a text field. There is no keyboard: it keeps the text the code (or a test)
// sets and shows it on its label; the label's own starting text is the default shown while the input is empty.
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[System.ComponentModel.DefaultValue(null)] public UILabel label;
	public int maxChars = 0;

	string mText = "";
	string mDefaultText = "";
	bool mDoInit = true;

	public string defaultText { get { Init(); return mDefaultText; } set { Init(); mDefaultText = value ?? ""; } }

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

	// Typed text, as UICamera hands it to the selected input (the Player's send … OnInput <text>).
	void OnInput(string input) { text = text + input; }

	void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label == null) label = NGUITools.ExistingInChildren<UILabel>(gameObject);
		if (label != null) mDefaultText = label.text;
	}
}
