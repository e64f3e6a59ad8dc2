/*
 * Keeps lists of pending callbacks per listener and runs them from Update, either after a
 * countdown in seconds or once a caller-supplied predicate returns true. The SetTimer overloads
 * append Timer entries under the listener key, and ClearObjsTimer drops every entry for a
 * listener. Each frame Update copies all lists, runs the callbacks that are due, and only then
 * removes the fired timers from the live lists. Because of that order, a callback may add or clear
 * timers during Update without disturbing the loop. A listener's key stays in the dictionary with
 * an empty list until ClearObjsTimer removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvTimerController : MonoBehaviour {

    public delegate void OnCallBack(object arg);

    public delegate bool OnIsCanDo(object arg);

    public Dictionary<NvTimerListener,List<Timer>> m_Timers = new Dictionary<NvTimerListener,List<Timer>>();

    void Start()
    {

    }

    /// <summary>
    /// The predicate is tested once right away; if it already returns true, the callback runs
    /// synchronously and nothing is stored.
    /// </summary>
    public void SetTimer(NvTimerListener obj,OnCallBack callback,object arg, OnIsCanDo iscando, object arg2)
    {
        if(iscando(arg2))
        {
            callback(arg);
            return;
        }
        if (obj != null && callback != null)
        {
            // The time argument is 0 here, but Update sees a non-null predicate and polls it
            // instead of counting down.
            Timer timer = new Timer(obj, callback,arg,iscando,arg2,0.0f);
            if(!m_Timers.ContainsKey(obj))
            {
                m_Timers[obj] = new List<Timer>();
            }
            m_Timers[obj].Add(timer);
            Utility.DebugLog("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%===>>>SetTimer m_Timers[obj]:  "+m_Timers[obj].Count);
        }
    }

    /// <summary>
    /// Update fires the callback on the first frame where the remaining time drops below zero, so a
    /// timepass of 0 fires on the next Update with a positive deltaTime.
    /// </summary>
    public void SetTimer(NvTimerListener obj, OnCallBack callback, object arg, float timepass)
    {
        if (obj != null && callback != null)
        {
            Timer timer = new Timer(obj, callback, arg, null,null,timepass);
            if (!m_Timers.ContainsKey(obj))
            {
                m_Timers[obj] = new List<Timer>();
            }
            m_Timers[obj].Add(timer);
            Utility.DebugLog("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%===>>>SetTimer m_Timers[obj]:  " + m_Timers[obj].Count);
        }
    }

    public void ClearObjsTimer(NvTimerListener obj)
    {
        if(m_Timers.ContainsKey(obj))
        {
            m_Timers[obj].Clear();
            m_Timers.Remove(obj);
        }
    }
	// Update is called once per frame
	void Update () 
    {
        // Fired timers are collected here and removed only after both loops finish.
        Dictionary<NvTimerListener, List<Timer>> m_FinishTimer = new Dictionary<NvTimerListener, List<Timer>>();
        // Update iterates over this shallow copy, so callbacks that change m_Timers cannot break
        // the enumeration.
        Dictionary<NvTimerListener, List<Timer>> m_TmpTimers = new Dictionary<NvTimerListener, List<Timer>>();
        foreach (KeyValuePair<NvTimerListener, List<Timer>> pair in m_Timers)
        {
            if(m_TmpTimers.ContainsKey(pair.Key) == false)
            {
                m_TmpTimers[pair.Key] = new List<Timer>();
            }
            foreach(Timer timer in pair.Value)
            {
                m_TmpTimers[pair.Key].Add(timer);
            }
        }
        foreach (KeyValuePair<NvTimerListener, List<Timer>> pair in m_TmpTimers)
        {
            for(int i=0;i<pair.Value.Count;i++)
            {
                Timer timer = pair.Value[i];
                // A null predicate marks a countdown timer.
                if(timer.iscando == null)
                {
                    timer.m_PassTime -= Time.deltaTime;
                    if(timer.m_PassTime < 0f)
                    {
                        timer.callback(timer.m_arg);
                        if(!m_FinishTimer.ContainsKey(pair.Key))
                        {
                            m_FinishTimer[pair.Key] = new List<Timer>();
                        }
                        m_FinishTimer[pair.Key].Add(timer);
                        Utility.DebugLogWarning("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%===>>>m_Timers:timepass " + m_Timers.Count
                        + " pair.Value: " + pair.Value.Count +"  listern: "+ NvGlobalFunc.GetAllName(timer.m_Obj.gameObject)
                        +" type: "+timer.m_Obj.GetType().ToString());
                    }
                }
                else
                {
                    // The predicate is polled every frame until it returns true; the timer then
                    // fires once and is removed.
                    if (timer.iscando(timer.m_argiscando))
                    {
                        timer.callback(timer.m_arg);
                        if (!m_FinishTimer.ContainsKey(pair.Key))
                        {
                            m_FinishTimer[pair.Key] = new List<Timer>();
                        }
                        m_FinishTimer[pair.Key].Add(timer);
                        Utility.DebugLogWarning("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%===>>>m_Timers:iscando  " + m_Timers.Count  + " pair.Value: " + pair.Value.Count);
                    }
                }
            }
        }
        foreach( KeyValuePair<NvTimerListener, List<Timer>> pairfin in m_FinishTimer)
        {
            // The key may be gone if a callback called ClearObjsTimer this frame; those timers are
            // then skipped.
            if(m_Timers.ContainsKey(pairfin.Key))
            {
                foreach(Timer finTimer in pairfin.Value)
                {
                    if(m_Timers[pairfin.Key].Contains(finTimer))
                    {
                        m_Timers[pairfin.Key].Remove(finTimer);
                    }
                }
            }
        }
	}
    /// <summary>
    /// Plain data holder; a null iscando makes it a countdown timer, otherwise it is a predicate
    /// timer.
    /// </summary>
    public class Timer
    {
        public NvTimerListener m_Obj;
        public float m_PassTime;
        public OnCallBack callback;
        public object m_arg;
        public OnIsCanDo iscando;
        public object m_argiscando;
        public Timer(NvTimerListener obj, OnCallBack _callback, object arg,OnIsCanDo _iscando, object arg2, float time)
        {
            m_Obj = obj;
            m_arg = arg;
            callback = _callback;
            m_argiscando = arg2;
            iscando = _iscando;
            m_PassTime = time; 
        }
    }
}
