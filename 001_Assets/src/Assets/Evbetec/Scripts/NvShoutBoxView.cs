/*
 * Scrolls one shout text from right to left across a clipped NGUI panel, then asks its owner for
 * the next one. ShowShoutText measures the text, sets a target to the left of the start position
 * and begins the scroll. FixedUpdate moves the label until it passes that target. MovingFinished
 * then clears the label and, after NextSpaceTime seconds, GoToNextShoutText passes this view to
 * showNextShoutDelegate. Pause, Hide and Show stop or resume that cycle, and Update rescales the
 * label, clip area and banner when the screen ratio changes.
 */
using UnityEngine;

public class NvShoutBoxView : MonoBehaviour 
{
    public float DisplayDistance = 400.0f;
    public float ShowSpeed = 10.0f;
    public float NextSpaceTime = 1.0f;
    public float DisplaySoftClipX = 20.0f;
	public UILabel label = null; //text label
	public UISprite bgSprite = null; //banner
    public UIPanel labelPanel = null;
    public Camera ShoutBoxCamera = null;
    /// <summary>
    /// Called with this view once a scroll has ended and the NextSpaceTime gap has passed.
    /// </summary>
    public delegate void ShowNextShoutDelegate(NvShoutBoxView view);
    public ShowNextShoutDelegate showNextShoutDelegate = null;

    private float mTextLength = 0.0f;
    private Transform mLableTrf = null;
    private Transform mLableLinkTrf = null;
    private Transform mLablePanelTrf = null;

    private Vector3 mStartPos = Vector3.zero;
    private Vector3 mTargetPos = Vector3.zero;
    private bool mNeedUpdateMoving = false;
    private bool mPause = false;

    public void ShowShoutText(string text)
    {
        if (string.IsNullOrEmpty(text) || label == null || mLableTrf == null)
            return;

        // A new text is ignored while one is still scrolling; the caller has to wait for the
        // delegate.
        if (mNeedUpdateMoving)
            return;

        // With zero speed the label would never reach its target, so nothing starts.
        if (ShowSpeed == 0.0f)
            return;
			
        if (ShoutBoxCamera != null && ShoutBoxCamera.enabled == false)
            ShoutBoxCamera.enabled = true;

        // The scroll restarts from the position captured in Start. It runs left by the measured
        // width plus DisplayDistance; with a width of 44 and a distance of 400, a start x of 0
        // gives a target x of -444.
        mTargetPos = mStartPos;
        mLableTrf.localPosition = mStartPos;
        mTextLength = 0.0f;

        mTextLength = TextLength(text);
        ratio = Utility.GetScreenRatio();
        mTargetPos.x -= (mTextLength + DisplayDistance);

        if (mTargetPos != mStartPos)
        {
            // Drops a pending next-shout request, so the delegate cannot fire in the middle of
            // this scroll.
            this.CancelInvoke("GoToNextShoutText");
            mNeedUpdateMoving = true;
        }
    }

    public bool Pause
    {
        get { return mPause; }
        set
        {
            if (mPause == value) return;

            mPause = value;
            if (mPause)
            {
                // Pausing during the gap between shouts cancels the pending request; pausing
                // mid-scroll only freezes UpdateMoving.
                if (!mNeedUpdateMoving && this.IsInvoking("GoToNextShoutText"))
                    this.CancelInvoke("GoToNextShoutText");
            }
            else
            {
                // Unpausing between shouts asks for the next one at once instead of waiting out
                // the gap.
                if (!mNeedUpdateMoving)
                    GoToNextShoutText();
            }
        }
    }

    public bool isUpdateMoving
    {
        get { return mNeedUpdateMoving; }
    }

    public void Hide()
    {
        this.Pause = true;

        if (ShoutBoxCamera != null && ShoutBoxCamera.enabled)
            ShoutBoxCamera.enabled = false;

        if (label != null)
            label.enabled = false;

        if (bgSprite != null)
            bgSprite.enabled = false;
    }

    public void Show()
    {
        if (label != null)
            label.enabled = true;

        if (bgSprite != null)
            bgSprite.enabled = true;

        this.Pause = false;
    }

    #region Monobehaviour

	void Start() 
    {
        if (label == null)
            label = this.gameObject.GetComponent<UILabel>();

        ratio = Utility.GetScreenRatio();

        if (label != null)
        { 
            mLableTrf = label.transform;
            mLableLinkTrf = mLableTrf.parent;
            // Scales the label's parent, not the label itself, so TextLength keeps reading the
            // label's own scale.
            mLableLinkTrf.localScale = ratio;
            mStartPos = mLableTrf.localPosition; 
        }

        if (labelPanel != null && labelPanel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            range = labelPanel.clipRange;
            // The visible clip width follows DisplayDistance scaled by the horizontal screen
            // ratio.
            range.z = ratio.x * DisplayDistance;
            labelPanel.clipRange = range;

            clipSoftness = labelPanel.clipSoftness;
            clipSoftness.x = ratio.x * DisplaySoftClipX;
            labelPanel.clipSoftness = clipSoftness;
        }

        if (bgSprite != null)
            mLablePanelTrf = bgSprite.transform.parent;
	}
	
	void Update() 
    {
        UpdateScreenChange();
	}

    void FixedUpdate()
    {
        UpdateMoving();
    }

    #endregion

    #region Logic

    private void UpdateMoving()
    {
        if (Pause)
            return;

        if (mNeedUpdateMoving == false)
            return;

        if (mLableTrf == null)
        {
            mNeedUpdateMoving = false;
            return;
        }

        dis = ShowSpeed * Time.deltaTime;
        mLableTrf.localPosition -= Vector3.right * dis;

        // Compares magnitudes, so the scroll ends once the label's x goes beyond the target's
        // distance from the panel origin.
        if (Mathf.Abs(mLableTrf.localPosition.x) > Mathf.Abs(mTargetPos.x))
        {
            MovingFinished();
            mNeedUpdateMoving = false;
        }
    }

    private float dis = 0.0f;
    private Vector3 ratio = Vector3.one;
    private Vector4 range = Vector4.zero;
    private Vector2 clipSoftness = Vector3.zero;
    private void UpdateScreenChange()
    {
        if (mPause)
            return;

        // Skipped while paused, so a hidden box is not rescaled until it is shown again.
        ratio = Utility.GetScreenRatio();

        if (mLableLinkTrf != null && mLableLinkTrf.localScale != ratio)
        {
            mLableLinkTrf.localScale = ratio;

            if (labelPanel != null && labelPanel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                range = labelPanel.clipRange;
                range.z = ratio.x * DisplayDistance;
                labelPanel.clipRange = range;

                clipSoftness = labelPanel.clipSoftness;
                clipSoftness.x = ratio.x * DisplaySoftClipX;
                labelPanel.clipSoftness = clipSoftness;
            }
        }

        if (mLablePanelTrf != null && mLablePanelTrf.localScale != ratio)
            mLablePanelTrf.localScale = ratio;
    }

    /// <summary>
    /// Estimates the pixel width of the first line only, since it stops at the first newline.
    /// Letters count half the per-character step. With spacing 2 and scale x 20 the step is 22, so
    /// "Hi!" gives 11 + 11 + 22 = 44.
    /// </summary>
    private int TextLength(string text)
    {
        if (label == null)
            return 0;

        // Also puts the text on the label, so measuring and displaying happen together.
        label.text = text;

        int len = text.Length;
        int num = 0;
        int num2 = 0;

        for (; num < len; num++)
        {
            char ch = text[num];

            if (ch == '\n')
                return num2;

            // When encoding is on, "[-]" and eight-character bracketed tags add no width.
            if (label.supportEncoding && ch == '[' && (num + 2) < len)
            {
                if (text[num + 1] == '-' && text[num + 2] == ']')
                {
                    num += 2;
                    continue;
                }
                else if ((num + 7) < len && text[num + 7] == ']')
                {
                    num += 7;
                    continue;
                }
            }

            int ofs = label.font.horizontalSpacing + (int)label.transform.localScale.x;

            if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z'))
                num2 += ofs / 2;
            else
                num2 += ofs;
        }

        return num2;
    }

    private void MovingFinished()
    {
        // Empties the label so nothing stays visible during the gap before the next shout.
        label.text = string.Empty;
        Invoke("GoToNextShoutText", NextSpaceTime);
    }

    private void GoToNextShoutText()
    {
        if (showNextShoutDelegate != null)
            showNextShoutDelegate(this);
    }

    #endregion
}
