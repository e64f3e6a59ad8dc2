// One scene load queued by SceneManager: the scene, whether it is added to the current one or replaces it,
// whether the loading progress bar is shown, and the callback run with the scene name once it has loaded.
public class SceneLoadItem
{
	public delegate void delegateCallBack(string sceneName);

	public string m_SceneName;
	public bool m_IsAdd;
	public bool m_ShowPgBar;
	public delegateCallBack m_CallBack;

	public SceneLoadItem(string sceneName, bool isAdd, delegateCallBack callBack, bool showPgBar)
	{
		m_SceneName = sceneName;
		m_IsAdd = isAdd;
		m_CallBack = callBack;
		m_ShowPgBar = showPgBar;
	}
}
