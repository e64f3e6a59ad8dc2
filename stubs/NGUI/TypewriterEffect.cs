// Stand-in for NGUI (2.x): TypewriterEffect, with the game's changes (BeginEft starts the effect, m_CallBack is
// called when it ends). After BeginEft the label's text is shown one character more each 1/charsPerSecond
// seconds of game time (four times as long after . ! ? and line breaks); at the end the full text stays,
// m_CallBack is called and the effect stops until the next BeginEft.
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
	public delegate void OnFinish();

	public int charsPerSecond = 40;
	[System.NonSerialized] public OnFinish m_CallBack;

	UILabel mLabel;
	string mText;
	int mOffset = 0;
	float mNextChar = 0f;
	bool mPlaying = false;

	// Starts typing the label's current text from its first character.
	public void BeginEft()
	{
		mLabel = GetComponent<UILabel>();
		mText = mLabel != null ? mLabel.text : "";
		mOffset = 0;
		mNextChar = 0f;
		mPlaying = true;
		if (mLabel != null) mLabel.text = "";
		enabled = true;
	}

	void Update()
	{
		if (!mPlaying) return;
		if (mOffset < mText.Length)
		{
			if (mNextChar <= Time.time)
			{
				charsPerSecond = Mathf.Max(1, charsPerSecond);
				float delay = 1f / charsPerSecond;
				char c = mText[mOffset];
				if (c == '.' || c == '\n' || c == '!' || c == '?') delay *= 4f;
				mNextChar = Time.time + delay;
				mLabel.text = mText.Substring(0, ++mOffset);
			}
		}
		else
		{
			mPlaying = false;
			if (m_CallBack != null) m_CallBack();
		}
	}
}
