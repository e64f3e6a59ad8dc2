using UnityEngine;

// Receives the native side's weibo share reports (the Java/iOS plugin sends the message "OnWeiboShare" to the
// object "EventManager" with "<kind>,<report>", the numbers of WeiboShareKind and WeiboShareCBKind) and raises
// OnShare (WeiboShare listens). One instance, kept across scenes.
public class EventManager : MonoBehaviour
{
	public delegate void OnShareHandler(object sender, WeiboShareKind kind, WeiboShareCBKind cb);
	public event OnShareHandler OnShare;

	private static EventManager s_Instance = null;

	public static EventManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = GameObject.Find("EventManager");
				if (go == null)
				{
					go = new GameObject("EventManager");
				}
				s_Instance = go.GetComponent<EventManager>();
				if (s_Instance == null)
				{
					s_Instance = go.AddComponent<EventManager>();
				}
				DontDestroyOnLoad(go);
			}
			return s_Instance;
		}
	}

	void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	// "<kind>,<report>" from the native side
	public void OnWeiboShare(string message)
	{
		if (string.IsNullOrEmpty(message))
		{
			return;
		}
		string[] parts = message.Split(',');
		int kind;
		int cb;
		if (parts.Length < 2 || !int.TryParse(parts[0].Trim(), out kind) || !int.TryParse(parts[1].Trim(), out cb))
		{
			Utility.DebugLogWarning("EventManager: bad weibo report " + message);
			return;
		}
		if (OnShare != null)
		{
			OnShare(this, (WeiboShareKind)kind, (WeiboShareCBKind)cb);
		}
	}
}
