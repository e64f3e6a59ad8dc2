// Stand-in for the Unity engine (UnityEngine.dll): legacy Animation. The project has no clips, so a clip is blank
// (length 0 unless set) and a played state runs out on the engine's next animation tick, firing its events then.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public class TrackedReference { }

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
		public AnimationState animationState { get; internal set; }
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal bool m_Playing;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[System.NonSerialized] internal List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public AnimationCullingType cullingType { get; set; }
		public WrapMode wrapMode { get; set; }

		// A state asked for by name exists: the clip behind it is blank, as the project has no animation data.
		public AnimationState this[string name] { get { return State(name); } }

		AnimationState State(string name)
		{
			foreach (AnimationState s in m_States) if (s.name == name) return s;
			AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
			AnimationState state = new AnimationState { name = name, clip = c, wrapMode = wrapMode };
			m_States.Add(state);
			return state;
		}

		public AnimationClip GetClip(string name) { return State(name).clip; }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = State(newName);
			s.clip = clip;
		}

		public bool isPlaying { get { return m_States.Exists(s => s.m_Playing); } }
		public bool IsPlaying(string name) { return m_States.Exists(s => s.name == name && s.m_Playing); }

		public bool Play() { return Play(clip != null ? clip.name : "Default"); }

		// an animation on an inactive object does not play (Unity: Play returns false)
		public bool Play(string animation)
		{
			if (!gameObject.activeInHierarchy) return false;
			foreach (AnimationState s in m_States) s.m_Playing = false;
			AnimationState state = State(animation);
			state.time = 0f;
			state.m_Playing = true;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in m_States) { s.m_Playing = false; s.time = 0f; }
		}

		public void Stop(string name)
		{
			foreach (AnimationState s in m_States) if (s.name == name) { s.m_Playing = false; s.time = 0f; }
		}

		public void Sample() { }

		internal void Tick(float dt)
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Playing) continue;
				float from = s.time;
				s.time += dt * s.speed;
				foreach (AnimationEvent e in s.clip.m_Events.ToArray())
				{
					if (e.time < from || e.time > s.time) continue;
					e.animationState = s;
					gameObject.SendMessage(e.functionName, e, e.messageOptions);
				}
				if (s.time < s.length) continue;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : s.clip.wrapMode;
				if (mode == WrapMode.Loop && s.length > 0f) s.time %= s.length;
				else if (mode != WrapMode.ClampForever) { s.m_Playing = false; s.time = 0f; }
			}
		}

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}
}
