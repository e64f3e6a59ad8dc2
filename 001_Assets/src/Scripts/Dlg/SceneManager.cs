using UnityEngine;
using System.Collections.Generic;

// Loads the game's scenes one after another: ChangeScene replaces the current level, AddScene adds a scene
// (a dialog or an effect) to it. The engine loads a level at the end of the frame it is asked for, so a load is
// finished on the next frame: then the switch listeners hear OnSceneSwitch and the caller's callback gets the
// scene name. Listeners hear OnPreSceneSwitch just before a level is replaced.
// The loading progress bar (the common UI's loading screen) is shown while a scene asked with bShowPgBar loads; it
// fades out when the load ends, unless the loaded scene said it fades it out itself (SetShouldFadeOutPgBar(false) ...
// SetFadeOutPgBar()).
public class SceneManager : MonoBehaviour
{
	const float PGBAR_FADE_TIME = 0.5f;

	public string msNextLevel = string.Empty;		// the level the last ChangeScene loads
	public string msPreSceneName = string.Empty;	// the level that was current before it
	public bool IsPauseToMain = false;

	private List<SceneLoadItem> m_WaitingList = new List<SceneLoadItem>();
	private SceneLoadItem m_LoadingItem = null;
	private int m_LoadingFrame = 0;
	private int m_FrameCount = 0;
	private List<string> m_AddedScenes = new List<string>();
	private List<SceneSwitchListener> m_Listeners = new List<SceneSwitchListener>();

	private bool m_ShouldFadeOutPgBar = true;
	private bool m_PgBarShow = false;
	private bool m_PgBarFading = false;
	private float m_PgBarAlpha = 0f;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void ChangeScene(string sceneName, SceneLoadItem.delegateCallBack callBack = null, bool bShowPgBar = false)
	{
		m_WaitingList.Add(new SceneLoadItem(sceneName, false, callBack, bShowPgBar));
		if (m_LoadingItem == null)
		{
			LoadNext();
		}
	}

	public void AddScene(string sceneName, SceneLoadItem.delegateCallBack callBack = null, bool bShowPgBar = false)
	{
		m_WaitingList.Add(new SceneLoadItem(sceneName, true, callBack, bShowPgBar));
		if (m_LoadingItem == null)
		{
			LoadNext();
		}
	}

	public bool IsLoading()
	{
		return m_LoadingItem != null || m_WaitingList.Count > 0;
	}

	// the scene was added to the current level (and the level has not been replaced since)
	public bool IsSceneIsAdd(string sceneName)
	{
		return m_AddedScenes.Contains(sceneName);
	}

	public void SetFadeOutPgBar()
	{
		if (m_PgBarShow)
		{
			m_PgBarFading = true;
		}
	}

	public void SetShouldFadeOutPgBar(bool bShould)
	{
		m_ShouldFadeOutPgBar = bShould;
	}

	public void registerCallbackListener(SceneSwitchListener listener)
	{
		if (listener != null && !m_Listeners.Contains(listener))
		{
			m_Listeners.Add(listener);
		}
	}

	public void unregisterCallbackListener(SceneSwitchListener listener)
	{
		m_Listeners.Remove(listener);
	}

	void Update()
	{
		if (m_LoadingItem != null && m_FrameCount > m_LoadingFrame)
		{
			SceneLoadItem item = m_LoadingItem;
			m_LoadingItem = null;
			OnLoaded(item);
		}
		if (m_LoadingItem == null && m_WaitingList.Count > 0)
		{
			LoadNext();
		}

		if (m_PgBarFading)
		{
			m_PgBarAlpha -= Time.deltaTime / PGBAR_FADE_TIME;
			if (m_PgBarAlpha <= 0f)
			{
				m_PgBarAlpha = 0f;
				m_PgBarShow = false;
				m_PgBarFading = false;
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, true);
			}
		}
	}

	void LateUpdate()
	{
		m_FrameCount++;
	}

	private void LoadNext()
	{
		SceneLoadItem item = m_WaitingList[0];
		m_WaitingList.RemoveAt(0);
		m_LoadingItem = item;
		m_LoadingFrame = m_FrameCount;

		if (item.m_ShowPgBar)
		{
			m_PgBarShow = true;
			m_PgBarFading = false;
			m_PgBarAlpha = 1f;
		}

		if (item.m_IsAdd)
		{
			if (!m_AddedScenes.Contains(item.m_SceneName))
			{
				m_AddedScenes.Add(item.m_SceneName);
			}
			Application.LoadLevelAdditive(item.m_SceneName);
		}
		else
		{
			msPreSceneName = Application.loadedLevelName;
			msNextLevel = item.m_SceneName;
			foreach (SceneSwitchListener listener in Listeners())
			{
				if (m_Listeners.Contains(listener))
				{
					listener.OnPreSceneSwitch(item.m_SceneName);
				}
			}
			m_AddedScenes.Clear();
			Application.LoadLevel(item.m_SceneName);
		}
		if (m_PgBarShow)
		{
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, true);
		}
	}

	private void OnLoaded(SceneLoadItem item)
	{
		if (!item.m_IsAdd)
		{
			foreach (SceneSwitchListener listener in Listeners())
			{
				if (m_Listeners.Contains(listener))
				{
					listener.OnSceneSwitch(item.m_SceneName);
				}
			}
		}

		if (m_PgBarShow && m_ShouldFadeOutPgBar)
		{
			m_PgBarFading = true;
		}

		if (item.m_CallBack != null)
		{
			item.m_CallBack(item.m_SceneName);
		}
	}

	// the listeners still registered and alive (a listener destroyed with its scene is dropped)
	private List<SceneSwitchListener> Listeners()
	{
		m_Listeners.RemoveAll(delegate(SceneSwitchListener l)
		{
			Object obj = l as Object;
			return !ReferenceEquals(obj, null) && obj == null;
		});
		return new List<SceneSwitchListener>(m_Listeners);
	}
}
