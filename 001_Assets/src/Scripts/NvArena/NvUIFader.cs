/*
 * Fades every active widget under this object to zero alpha, one TweenColor each, and reports once
 * all of them have finished. Play collects the started tweens in mTweenColorList, and each tween
 * calls OnDone when it ends. OnDone removes that tween; the last one sends callWhenFinished to
 * eventReceiver and, if resetWhenFinished is set, restores full alpha through Reset.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 将所接收到的组件设为不可见
/// </summary>

public class NvUIFader : MonoBehaviour
{
    public enum EFadeStyle
    {
        eFadeStyle_FadeIn = 0,
        eFadeStyle_FadeOut,
    };

    public GameObject eventReceiver = null;
    bool mPlaying = false;
    public EFadeStyle style = EFadeStyle.eFadeStyle_FadeOut;
    public float duration = 0.2f;
    public string callWhenFinished = "OnFadeDone";
    public bool resetWhenFinished = true;
    List<TweenColor> mTweenColorList = new List<TweenColor>();
    bool mIsCaniTween = true;

    bool PlayCallback(Transform tr, object args)
    {
        UIWidget w = tr.GetComponent<UIWidget>();
        // Inactive widgets get no tween, so they never hold up the finish message.
        if (w != null && tr.gameObject.active)
        {
            Color col = w.color;
            col.a = 0.0f;
            TweenColor tc = TweenColor.Begin(tr.gameObject, duration, col);
            tc.eventReceiver = this.gameObject;
            tc.callWhenFinished = "OnDone";
            tc.style = UITweener.Style.Once;
            mTweenColorList.Add(tc);
        }
        else if( !tr.gameObject.active)
        {
        }
        return false;
    }
    void HasUIWidgetNeediTween()
    {
        mIsCaniTween = true;
        Utility.enumWidgets(this.transform, PlayCallback, null);
    }

    bool IsCaniTween(Transform tr, object args)
    {
        bool fade = true;
        UIWidget w = tr.GetComponent<UIWidget>();
        if (w != null && tr.gameObject.active)
        {
            mIsCaniTween &= fade;
        }
        else
        {
            mIsCaniTween = false;
        }
        return false;
    }

    bool ResetCallback(Transform tr, object args)
    {
        UIWidget w = tr.GetComponent<UIWidget>();
        if (w != null)
        {
            Color col = w.color;
            col.a = 1.0f;
            w.color = col;
        }
        return false;
    }

    public void Play() {
        if (!mPlaying)
        {
            mPlaying = true;
            int n = mTweenColorList.Count;
            Utility.enumWidgets(this.transform, PlayCallback, null);
            // If no tween was started, no OnDone will ever arrive, so mPlaying is cleared here to
            // let a later Play run.
            int subn = mTweenColorList.Count - n;
            if (subn <= 0)
            {
                mPlaying = false;
            }
        }
        else { 
            
        }
    }
   public void Reset()
   {
       // Sets alpha to 1 on all widgets, inactive ones included, and keeps their RGB.
       Utility.enumWidgets(this.transform, ResetCallback, null);
   }

    void OnDone(TweenColor tc)
    {
        mTweenColorList.Remove(tc);            
        if (mTweenColorList.Count <= 0)
        {
            // A null receiver or an empty method name skips the message, but the fade still ends
            // and resets normally.
            if (eventReceiver != null && callWhenFinished != string.Empty)
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
            mPlaying = false;
            if (resetWhenFinished)
            {
                Reset();
            }
        }
    }
}
