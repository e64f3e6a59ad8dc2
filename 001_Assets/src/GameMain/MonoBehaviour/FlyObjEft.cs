/*
 * Plays a float-away effect on m_FlyRoot: Play shows it and starts three tweens tracked in
 * m_Tweeners, and each tween's finish removes it from the list. When the last one ends, the root
 * gets back the local position and scale of m_OrigTr and is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlyObjEft : MonoBehaviour {

    public GameObject m_FlyRoot = null;
    public Transform m_OrigTr = null;
    private List<UITweener> m_Tweeners = new List<UITweener>();
    private float m_FlyTime = 0.8f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void AttachObj(GameObject o) {
        m_FlyRoot = o;
    }

    public void Play()
    {
        m_FlyRoot.SetActiveRecursively(true);

        Utility.DebugLog("------------>im flying");

        // A 0.1 s pop to 1.1 scale, while the other two run for m_FlyTime (0.8 s).
        TweenScale tScale = TweenScale.Begin(m_FlyRoot, 0.1f, new Vector3(1.1f, 1.1f, 1.0f));
        tScale.eventReceiver = this.gameObject;
        tScale.callWhenFinished = "TweenAnimeEnd";
        m_Tweeners.Add(tScale);

        // The target is 200 units above where the root is when Play is called.
        TweenPosition t = TweenPosition.Begin(m_FlyRoot, m_FlyTime, m_FlyRoot.transform.localPosition + new Vector3(0.0f, 200.0f, 0.0f));
        t.eventReceiver = this.gameObject;
        t.callWhenFinished = "TweenAnimeEnd";
        m_Tweeners.Add(t);

        TweenAlphas tAlphas = TweenAlphas.Begin(m_FlyRoot, m_FlyTime, 1.0f, 0.0f);
        tAlphas.eventReceiver = this.gameObject;
        tAlphas.callWhenFinished = "TweenAnimeEnd";
        m_Tweeners.Add(tAlphas);
    }

    private void TweenAnimeEnd(UITweener uit) {
        m_Tweeners.Remove(uit);

        Utility.DebugLog("------------------<> flying over, left = " + m_Tweeners.Count);

        // Three tweens mean three calls; the first two only shrink the list, leaving 2, then 1.
        if (m_Tweeners.Count == 0){
            FadeEnd();
        }

        Object.Destroy(uit);
    }

    private void FadeEnd(){
        m_FlyRoot.transform.localPosition = m_OrigTr.localPosition;
        m_FlyRoot.transform.localScale = m_OrigTr.localScale;
        
        m_FlyRoot.SetActiveRecursively(false);
    }
}
