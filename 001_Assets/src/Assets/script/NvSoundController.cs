using UnityEngine;
using System.Collections.Generic;

// The game's sound player: two BGM tracks (the active one and the one fading out, for cross fading) and a set of
// SE tracks. Clips are loaded from Resources "Sound/Bgm/<name>" and "Sound/Se/<name>" and played on an AudioSource
// of each track; the controller keeps what each track plays, its volume, fades (over frames, on game time) and play
// time. A one-shot SE frees its track once its clip has played through; BGM and looped SE play until they are stopped.
public class NvSoundController : MonoBehaviour
{
	const string BGM_PATH = "Sound/Bgm/";
	const string SE_PATH = "Sound/Se/";
	const int BGM_TRACK_NUM = 2;
	const int SE_TRACK_NUM = 8;
	const float BGM_DUCK_FADE_TIME = 0.3f;	// how fast the BGM goes down and back up around a jingle (PlaySeAndFadeBgm)

	class SndTrack
	{
		public string m_Name = string.Empty;
		public AudioClip m_Clip;
		public bool m_IsPlaying;
		public bool m_Loop;
		public float m_PlayTime;
		public float m_Volume;
		public float m_TargetVolume;
		public float m_FadeSpeed;		// volume per second while fading, 0 when not fading
		public bool m_StopAtSilence;	// stop once a fade out reaches 0
		public float m_StartDelay;		// seconds to wait before starting (BGM waiting for the old one to fade out)
		public AudioSource m_Source;

		public void Play(string name, AudioClip clip, bool loop, float volume)
		{
			m_Name = name;
			m_Clip = clip;
			m_Loop = loop;
			m_IsPlaying = true;
			m_PlayTime = 0f;
			m_Volume = volume;
			m_TargetVolume = volume;
			m_FadeSpeed = 0f;
			m_StopAtSilence = false;
			m_StartDelay = 0f;
			m_Source.clip = clip;
			m_Source.loop = loop;
			m_Source.volume = volume;
			m_Source.Play();
		}

		/// <summary>
		/// The speed comes from the current distance. For example, 0.2 to 1 over 2 s is 0.4 per
		/// second. When the track is already silent, it stops here, because Tick only checks for
		/// silence while fading.
		/// </summary>
		public void FadeTo(float volume, float time, bool stopAtSilence)
		{
			m_TargetVolume = volume;
			m_StopAtSilence = stopAtSilence;
			if (time <= 0f)
			{
				m_Volume = volume;
				m_FadeSpeed = 0f;
				if (stopAtSilence && volume <= 0f)
				{
					Stop();
				}
			}
			else
			{
				m_FadeSpeed = Mathf.Abs(m_Volume - volume) / time;
				if (m_FadeSpeed <= 0f && stopAtSilence && volume <= 0f)
				{
					Stop();
				}
			}
		}

		public void Stop()
		{
			m_IsPlaying = false;
			m_Name = string.Empty;
			m_Clip = null;
			m_Volume = 0f;
			m_TargetVolume = 0f;
			m_FadeSpeed = 0f;
			m_StopAtSilence = false;
			m_StartDelay = 0f;
			m_PlayTime = 0f;
			m_Source.Stop();
		}

		public void Tick(float dt)
		{
			if (!m_IsPlaying)
			{
				return;
			}
			// The source is already playing. While it waits, its volume stays at the 0 it started
			// with, and play time does not count.
			if (m_StartDelay > 0f)
			{
				m_StartDelay -= dt;
				if (m_StartDelay > 0f)
				{
					return;
				}
				m_StartDelay = 0f;
			}
			m_PlayTime += dt;
			if (m_FadeSpeed > 0f)
			{
				m_Volume = Toward(m_Volume, m_TargetVolume, m_FadeSpeed * dt);
				// Exact comparison works because Toward returns the target itself on the last
				// step.
				if (m_Volume == m_TargetVolume)
				{
					m_FadeSpeed = 0f;
					if (m_StopAtSilence && m_Volume <= 0f)
					{
						Stop();
					}
				}
			}
			m_Source.volume = m_Volume;
		}
	}

	public bool m_CrossFade = true;
	public int m_ActiveBgmTrack = 0;

	private SndTrack[] m_BgmTracks = new SndTrack[BGM_TRACK_NUM];
	private SndTrack[] m_SeTracks = new SndTrack[SE_TRACK_NUM];
	private Dictionary<string, AudioClip> m_ClipCache = new Dictionary<string, AudioClip>();
	private int m_DuckSeTrack = -1;	// the SE the BGM is faded down for
	private float m_BgmDuck = 1f;
	private bool m_IsInit = false;

	void Awake()
	{
		for (int i = 0; i < m_BgmTracks.Length; i++)
		{
			m_BgmTracks[i] = new SndTrack();
			m_BgmTracks[i].m_Source = gameObject.AddComponent<AudioSource>();
		}
		for (int i = 0; i < m_SeTracks.Length; i++)
		{
			m_SeTracks[i] = new SndTrack();
			m_SeTracks[i].m_Source = gameObject.AddComponent<AudioSource>();
		}
		m_IsInit = true;
	}

	public bool IsInit()
	{
		return m_IsInit;
	}

	void Update()
	{
		float dt = Time.deltaTime;

		// the BGM goes down while the jingle of PlaySeAndFadeBgm plays and comes back when it has ended
		float duckTarget = (m_DuckSeTrack >= 0 && m_SeTracks[m_DuckSeTrack].m_IsPlaying) ? 0f : 1f;
		if (duckTarget > 0f)
		{
			m_DuckSeTrack = -1;
		}
		m_BgmDuck = Toward(m_BgmDuck, duckTarget, dt / BGM_DUCK_FADE_TIME);

		foreach (SndTrack track in m_BgmTracks)
		{
			track.Tick(dt);
			// Set after Tick so the dip multiplies the track's own fade volume, overriding what
			// Tick wrote.
			track.m_Source.volume = track.m_Volume * m_BgmDuck;
		}
		foreach (SndTrack track in m_SeTracks)
		{
			if (!track.m_IsPlaying)
			{
				continue;
			}
			track.Tick(dt);
			// A looped SE's source never stops playing, so it stays until it is stopped or its
			// track is taken.
			if (track.m_IsPlaying && !track.m_Source.isPlaying)
			{
				// a one-shot SE has played its clip through
				track.Stop();
			}
		}
	}

	// value moved toward target by at most step
	private static float Toward(float value, float target, float step)
	{
		if (Mathf.Abs(target - value) <= step)
		{
			return target;
		}
		return value + Mathf.Sign(target - value) * step;
	}

	public void PlayBgm(string name, float volume, float fadeTime)
	{
		SndTrack active = m_BgmTracks[m_ActiveBgmTrack];
		// The same BGM playing and not fading out is only refaded. A same-name BGM that is fading
		// out starts anew.
		if (active.m_IsPlaying && active.m_Name == name && !active.m_StopAtSilence)
		{
			active.FadeTo(volume, fadeTime, false);
			return;
		}

		AudioClip clip = LoadClip(BGM_PATH, name);
		if (clip == null)
		{
			Utility.DebugLogWarning("NvSoundController: no bgm " + name);
			return;
		}

		bool oldPlaying = active.m_IsPlaying;
		if (oldPlaying)
		{
			active.FadeTo(0f, fadeTime, true);
		}

		// The two tracks alternate. Play on the next track cuts whatever was still fading out
		// there.
		m_ActiveBgmTrack = (m_ActiveBgmTrack + 1) % m_BgmTracks.Length;
		SndTrack next = m_BgmTracks[m_ActiveBgmTrack];
		next.Play(name, clip, true, 0f);
		next.FadeTo(volume, fadeTime, false);
		if (!m_CrossFade && oldPlaying)
		{
			// without cross fading the new BGM starts when the old one has faded out
			next.m_StartDelay = fadeTime;
		}
	}

	public void StopBgm(float fadeTime)
	{
		foreach (SndTrack track in m_BgmTracks)
		{
			if (track.m_IsPlaying)
			{
				track.FadeTo(0f, fadeTime, true);
			}
		}
	}

	public void PlaySe(string name, bool loop = false)
	{
		PlaySeOnTrack(name, loop);
	}

	// plays a jingle with the BGM faded down until it has ended
	public void PlaySeAndFadeBgm(string name)
	{
		int track = PlaySeOnTrack(name, false);
		if (track >= 0)
		{
			m_DuckSeTrack = track;
		}
	}

	public void StopAllSe()
	{
		foreach (SndTrack track in m_SeTracks)
		{
			track.Stop();
		}
		m_DuckSeTrack = -1;
	}

	public void StopAllSndImmediately()
	{
		foreach (SndTrack track in m_BgmTracks)
		{
			track.Stop();
		}
		StopAllSe();
		m_BgmDuck = 1f;
	}

	// play time of the BGM on the active track, in seconds
	public float GetBgmPlayTime()
	{
		SndTrack active = m_BgmTracks[m_ActiveBgmTrack];
		return active.m_IsPlaying ? Mathf.Max(0f, active.m_PlayTime) : 0f;
	}

	// the first SE track that plays nothing, -1 when all are busy
	public int GetFreetSeTrack()
	{
		for (int i = 0; i < m_SeTracks.Length; i++)
		{
			if (!m_SeTracks[i].m_IsPlaying)
			{
				return i;
			}
		}
		return -1;
	}

	// the volume the active BGM plays at now (its fade and the dip under a jingle included)
	public float GetRealBGMVol()
	{
		SndTrack active = m_BgmTracks[m_ActiveBgmTrack];
		if (!active.m_IsPlaying || active.m_StartDelay > 0f)
		{
			return 0f;
		}
		return active.m_Volume * m_BgmDuck;
	}

	private int PlaySeOnTrack(string name, bool loop)
	{
		AudioClip clip = LoadClip(SE_PATH, name);
		if (clip == null)
		{
			Utility.DebugLogWarning("NvSoundController: no se " + name);
			return -1;
		}
		int track = GetFreetSeTrack();
		if (track < 0)
		{
			// all tracks busy: the SE that has played longest gives its track up
			track = 0;
			for (int i = 1; i < m_SeTracks.Length; i++)
			{
				if (m_SeTracks[i].m_PlayTime > m_SeTracks[track].m_PlayTime)
				{
					track = i;
				}
			}
		}
		// An SE always starts at full volume.
		m_SeTracks[track].Play(name, clip, loop, 1f);
		return track;
	}

	private AudioClip LoadClip(string folder, string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		string path = folder + name;
		AudioClip clip;
		// A cached clip that Unity has since unloaded is loaded again. A failed load is not
		// cached, so it is tried again on each call.
		if (!m_ClipCache.TryGetValue(path, out clip) || clip == null)
		{
			clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			if (clip != null)
			{
				m_ClipCache[path] = clip;
			}
		}
		return clip;
	}
}
