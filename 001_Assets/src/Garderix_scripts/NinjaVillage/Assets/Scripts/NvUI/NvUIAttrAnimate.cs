/*
 * Animates an attribute gain. Play arms a state machine that Update advances once per frame: it
 * fills the progress bar from the start value toward the target, then reveals the from, arrow and
 * to labels and possibly the full marker. On the following frame it raises eventOnFinish and
 * stops. AwakeImpl must run first, since it collects the labels that the reveal step and
 * setVisible walk.
 */
using System.Collections.Generic;

using UnityEngine;

public class NvUIAttrAnimate:NvUIBase
{
    public float mInterval = 0.01f;
    public int mStep = 1;
    bool mPlaying;

    int mToVal;
    int mFromVal;
    int mCurrentVal;
    float mTicks;

    /// <summary>
    /// Update stage: -1 idle, 0 filling the bar, 1 revealing labels, 2 raising the finish event.
    /// </summary>
    int mState = -1;

    List<NvUIBase> mValueLabels = new List<NvUIBase>();

    public NvUIProgressBar mPBAttr;

    public NvUIImage mImgArrow;
    public NvUILabel mLblFromPts;
    public NvUILabel mLblToPts;

    public NvUILabel mStaticLblPtsFull;

    public NvUILabel mStaticLabel;

    public event OnElementTriggered eventOnFinish;

    public bool IsPlaying
    {
        get { return mPlaying; }
    }

    protected override void AwakeImpl()
    {
        base.AwakeImpl();

        mValueLabels.Add(mLblFromPts);
        mValueLabels.Add(mImgArrow);
        mValueLabels.Add(mLblToPts);
    }

    public void Play(int fromValue, int toValue, int maxValue)
    {
        // A call while an animation runs is ignored; after Stop clears mPlaying, a new Play starts
        // over at stage 0.
        if (!mPlaying)
        {
            mPlaying = true;
            mToVal = toValue;
            mFromVal = fromValue;

            mCurrentVal = fromValue;

            mLblFromPts.text = "[000000]" + fromValue.ToString();
            mLblToPts.text = "[00ff00]" + toValue.ToString();

            mTicks = 0;

            mState = 0;

            if (mPBAttr != null)
            {
                mPBAttr.MaxValue = maxValue;
                // The bar starts at zero but jumps to fromValue on the first Update, because
                // mCurrentVal already holds it.
                mPBAttr.Value = 0;
            }
        }
    }

    public void Stop()
    {
        if (mPlaying)
        {
            mPlaying = false;
        }
    }

    void Update()
    {
        if (mPlaying)
        {
            if (mState == 0) // update bar
            {
                if (mCurrentVal < mToVal)
                {
                    mTicks += Time.deltaTime;
                    // mTicks resets to zero, so at most one step is added per frame however long
                    // the frame was; e.g. 3 to 7 with mStep 2 goes 3, 5, 7, and stage 1 begins on
                    // the next frame.
                    if (mTicks > mInterval)
                    {
                        mTicks = 0;

                        mCurrentVal += mStep;
                    }
                }
                else
                {
                    mState = 1;
                }

                if (mPBAttr != null) mPBAttr.Value = mCurrentVal;
            }
            else if (mState == 1) // pop pts panel
            {
                foreach (NvUIBase elem in mValueLabels)
                {
                    elem.setVisible(true);

                    // When the value did not change, only the first entry, the from label, is
                    // shown; the arrow and to label keep their previous visibility.
                    if (mFromVal == mToVal)
                    {
                        break;
                    }
                }

                if (mPBAttr != null && mToVal == mPBAttr.MaxValue)
                {
                    mStaticLblPtsFull.setVisible(true);
                }

                mState = 2;
            }
            else if (mState == 2)
            {
                if (eventOnFinish != null)
                {
                    eventOnFinish(this, null);
                }

                mState = -1;
                mPlaying = false;
            }
        }
    }

    public override void setVisible(bool flag)
    {
        base.setVisible(flag);

        if (mPBAttr != null)
        {
            mPBAttr.setVisible(flag);
        }

        foreach (NvUIBase elem in mValueLabels)
        {
            elem.setVisible(flag);
        }

        mStaticLabel.setVisible(flag);
        mStaticLblPtsFull.setVisible(flag);
    }

    public void ShowPtsPanel(bool flag)
    {
        foreach (NvUIBase elem in mValueLabels)
        {
            elem.setVisible(flag);
        }
    }
}
