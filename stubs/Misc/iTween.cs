// Stand-in for iTween (Bob Berkebile's tweening library, a Plugins script): not the library itself, only the members
// the game calls. A tween is an iTween component on its target that runs over game time from Start, and calls
// "onupdate" (with the current value for ValueTo) and "oncomplete" on their targets by SendMessage, as iTween does.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlike iTween, this stub ignores a "looptype" argument: each tween runs once, then removes its
/// own component before it calls "oncomplete". Only the two ease types above exist, and ValueTo
/// accepts only float "from" and "to" values.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutExpo, linear }

	static readonly List<iTween> s_Tweens = new List<iTween>();

	Hashtable m_Args;
	string m_Type;
	float m_Time, m_StartAt, m_RunningTime, m_Percentage;
	EaseType m_Ease;
	bool m_Local, m_IsRunning, m_Disposed;
	float m_FromValue, m_ToValue;
	Vector3 m_From, m_To;

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
		Hashtable h = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) h.Add(args[i], args[i + 1]);
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		if (!args.Contains("onupdate") || !(args["from"] is float) || !(args["to"] is float))
		{
			Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and float 'from' and 'to' properties in this stand-in!");
			return;
		}
		Launch(target, args, "value");
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "scale"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "shake"); }

	public static void Stop()
	{
		foreach (iTween t in s_Tweens.ToArray()) t.Dispose();
		s_Tweens.Clear();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	// iTween uses floats only and lower-case keys.
	static Hashtable CleanArgs(Hashtable args)
	{
		Hashtable clean = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args)
		{
			object v = e.Value;
			if (v is int i) v = (float)i;
			else if (v is double d) v = (float)d;
			clean[e.Key.ToString().ToLower()] = v;
		}
		return clean;
	}

	static void Launch(GameObject target, Hashtable args, string type)
	{
		iTween t = target.AddComponent<iTween>();
		t.m_Args = args;
		t.m_Type = type;
		// A "speed" argument is never read here, unlike iTween, which works out the duration from
		// it in place of "time". Without "time", a tween here always lasts 1 second.
		t.m_Time = args["time"] is float time ? time : 1f;
		t.m_StartAt = Time.time + (args["delay"] is float delay ? delay : 0f);
		t.m_Ease = args["easetype"] is EaseType ease ? ease : EaseType.easeOutExpo;
		t.m_Local = args["islocal"] is bool local && local;
		s_Tweens.Add(t);
	}

	void Update()
	{
		if (m_Args == null || m_Disposed) return;
		if (!m_IsRunning)
		{
			if (Time.time < m_StartAt) return;
			TweenStart();
		}
		if (m_Percentage < 1f) TweenUpdate();
		else TweenComplete();
	}

	void TweenStart()
	{
		m_IsRunning = true;
		if (m_Type != "value")
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.m_IsRunning && !other.m_Disposed && other.m_Type == m_Type) other.Dispose();
		switch (m_Type)
		{
			case "value": m_FromValue = (float)m_Args["from"]; m_ToValue = (float)m_Args["to"]; break;
			case "move": m_From = Position; m_To = m_Args["position"] is Vector3 p ? p : m_From; break;
			case "scale": m_From = transform.localScale; m_To = m_Args["scale"] is Vector3 s ? s : m_From; break;
			case "shake": m_From = Position; m_To = m_Args["amount"] is Vector3 a ? a : Vector3.zero; break;
		}
		CallBack("onstart");
	}

	void TweenUpdate()
	{
		Apply();
		CallBack("onupdate");
		m_RunningTime += Time.deltaTime;
		m_Percentage = m_RunningTime / m_Time;
	}

	void TweenComplete()
	{
		m_Percentage = 1f;
		Apply();
		if (m_Type == "value") CallBack("onupdate");
		Dispose();
		CallBack("oncomplete");
	}

	Vector3 Position
	{
		get { return m_Local ? transform.localPosition : transform.position; }
		set { if (m_Local) transform.localPosition = value; else transform.position = value; }
	}

	void Apply()
	{
		float p = m_Percentage;
		switch (m_Type)
		{
			case "value":
				m_Args["onupdateparams"] = p >= 1f ? m_ToValue : Ease(m_FromValue, m_ToValue, p);
				break;
			case "move":
				Position = p >= 1f ? m_To : new Vector3(Ease(m_From.x, m_To.x, p), Ease(m_From.y, m_To.y, p), Ease(m_From.z, m_To.z, p));
				if (m_Args["looktarget"] is Vector3 look) transform.LookAt(look);
				else if (m_Args["looktarget"] is Transform lookAt) transform.LookAt(lookAt);
				break;
			case "scale":
				transform.localScale = p >= 1f ? m_To : new Vector3(Ease(m_From.x, m_To.x, p), Ease(m_From.y, m_To.y, p), Ease(m_From.z, m_To.z, p));
				break;
			case "shake":
				float k = 1f - Mathf.Clamp01(p);
				Position = m_From + new Vector3(Random.Range(-m_To.x, m_To.x) * k, Random.Range(-m_To.y, m_To.y) * k, Random.Range(-m_To.z, m_To.z) * k);
				break;
		}
	}

	float Ease(float start, float end, float t)
	{
		if (m_Ease == EaseType.linear) return start + (end - start) * t;
		return (end - start) * (-Mathf.Pow(2f, -10f * t) + 1f) + start;
	}

	void CallBack(string name)
	{
		if (!(m_Args[name] is string method)) return;
		GameObject target = m_Args.Contains(name + "target") ? m_Args[name + "target"] as GameObject : gameObject;
		if (target != null) target.SendMessage(method, m_Args[name + "params"], SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		m_Disposed = true;
		s_Tweens.Remove(this);
		Destroy(this);
	}

	void OnDestroy() { s_Tweens.Remove(this); }
}
