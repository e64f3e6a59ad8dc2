using UnityEngine;
using System.Collections.Generic;

// The system UI above every scene (Singlton "NvCommonUIManager"): its camera ("SystemUICamera", layer "UILayer",
// where popups such as the item-use message hang), the message boxes (showMessageBox: one box at a time, the
// others wait their turn), the loading indicator, the baffles that block taps (EnableBaffle over everything,
// EnableUIBaffle over the game UI) and the shout box banner. The network layer pushes the server's notices
// (pushInfoMessage) and errors (pushFailedMessage) here. Reset() clears it all before a scene switch.
public class NvCommonUIManager : MonoBehaviour
{
	// the parts of a server error to show (title and text) with the error itself
	public class MessageDescriptor
	{
		public MsgError errorBase;
		public string title;
		public string details;
	}

	private const string UI_LAYER = "UILayer";
	private const string MESSAGE_BOX_PREFAB = "UI Prefabs/Common/MessageBox";
	private const string SHOUT_BOX_PREFAB = "UI Prefabs/Common/ShoutBox";

	// whether the wait indicator may show while the network works (the chat polls without it)
	[HideInInspector]
	public bool m_IsNeedShowWait = true;
	// true while a request to the platform (Ixdalor) is going on
	[HideInInspector]
	public bool m_IsRequestingPlatform = false;

	protected Transform mNGUI2DDialogCameraTr = null;

	private Camera m_SystemUICamera = null;
	private GameObject m_Baffle = null;
	private GameObject m_UIBaffle = null;
	private GameObject m_LoadingIndicator = null;
	private GameObject m_LoadingBg = null;
	private GameObject m_ShoutBox = null;
	private NvMessageBox m_CurrentBox = null;
	private List<NvMessageBox> m_WaitingBoxes = new List<NvMessageBox>();
	private bool m_IsInit = false;

	public Camera SystemUICamera
	{
		get { return m_SystemUICamera; }
	}

	public Transform SystemUICameraTransform
	{
		get { return m_SystemUICamera.transform; }
	}

	// a box is shown or waits to be
	public bool IsMessageBoxOpen
	{
		get { return m_CurrentBox != null || m_WaitingBoxes.Count > 0; }
	}

	protected virtual void Awake()
	{
		int layer = LayerMask.NameToLayer(UI_LAYER);

		GameObject camObj = new GameObject("SystemUICamera");
		camObj.layer = layer;
		camObj.transform.parent = transform;
		m_SystemUICamera = camObj.AddComponent<Camera>();
		// Draws only the UI layer, clears just depth so the scene stays beneath, and the highest
		// depth renders it after every other camera.
		m_SystemUICamera.cullingMask = 1 << layer;
		m_SystemUICamera.clearFlags = CameraClearFlags.Depth;
		m_SystemUICamera.depth = float.MaxValue;

		mNGUI2DDialogCameraTr = CreatePart("NGUI2DDialog", false, true).transform;
		// Both baffles start off; when switched on, their screen-sized colliders catch the taps.
		m_UIBaffle = CreatePart("UIBaffle", true, false);
		m_Baffle = CreatePart("Baffle", true, false);
		m_LoadingBg = CreatePart("LoadingBg", false, false);
		m_LoadingIndicator = CreatePart("LoadingIndicator", false, false);
		m_IsInit = true;
	}

	private GameObject CreatePart(string partName, bool withCollider, bool active)
	{
		GameObject part = new GameObject(partName);
		part.layer = m_SystemUICamera.gameObject.layer;
		part.transform.parent = m_SystemUICamera.transform;
		part.transform.localPosition = Vector3.zero;
		part.transform.localScale = Vector3.one;
		if (withCollider)
		{
			BoxCollider box = part.AddComponent<BoxCollider>();
			// Sized to the screen in pixels at creation; a later resolution change does not resize
			// it.
			box.size = new Vector3(Screen.width, Screen.height, 1f);
		}
		part.SetActive(active);
		return part;
	}

	// the system UI is built (the title waits for it)
	public bool IsInit()
	{
		return m_IsInit;
	}

	#region message box

	// Shows a message box, or queues it while another one is shown. callback gets the chosen button's code
	// (NvMessageBox.EMessageBoxButton: OK 1, Cancel 2, Yes 3, No 4) and userContext. A modal box blocks the taps
	// on what is behind it; playSe plays the click of its buttons; eventReceiver (an object) gets OnDlgClose(box)
	// when the box has closed; a priority box is shown before the boxes already waiting.
	public NvMessageBox showMessageBox(string text, string title = "",
		NvMessageBox.EMessageBoxStyle style = NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
		NvUIDialogBase.OnEndModal callback = null, bool modal = false, bool playSe = true,
		object userContext = null, object eventReceiver = null, bool priority = false)
	{
		NvMessageBox box = CreateMessageBox();
		// A null text or title becomes an empty string.
		box.SetMessage(this, text ?? string.Empty, title ?? string.Empty, style, callback, modal, playSe, userContext, eventReceiver);

		// Only one box is shown at a time; priority puts a box at the head of the queue, never
		// over the one shown.
		if (m_CurrentBox == null)
		{
			ShowBox(box);
		}
		else if (priority)
		{
			m_WaitingBoxes.Insert(0, box);
		}
		else
		{
			m_WaitingBoxes.Add(box);
		}
		return box;
	}

	private NvMessageBox CreateMessageBox()
	{
		GameObject prefab = Resources.Load(MESSAGE_BOX_PREFAB) as GameObject;
		// Without the prefab a bare object still gets an NvMessageBox below, so callers always
		// receive a box.
		GameObject go = prefab != null ? Instantiate(prefab) as GameObject : new GameObject();
		go.name = "MessageBox";
		go.layer = m_SystemUICamera.gameObject.layer;
		go.transform.parent = SystemUICameraTransform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		NvMessageBox box = go.GetComponent<NvMessageBox>();
		if (box == null)
		{
			box = go.AddComponent<NvMessageBox>();
		}
		// Every call instantiates a new box; none is reused.
		box.m_destroyOnClose = true;
		box.OnCreated();
		return box;
	}

	private void ShowBox(NvMessageBox box)
	{
		m_CurrentBox = box;
		box.openDialog(0);
	}

	// the shown box has closed: the next waiting one comes up
	internal void OnMessageBoxClosed(NvMessageBox box)
	{
		// Removed first, so a waiting box closed before its turn only leaves the queue.
		m_WaitingBoxes.Remove(box);
		if (m_CurrentBox != box)
		{
			return;
		}
		m_CurrentBox = null;
		// Destroyed boxes compare null and are skipped until one can be shown; an empty queue
		// leaves no box shown.
		while (m_WaitingBoxes.Count > 0)
		{
			NvMessageBox next = m_WaitingBoxes[0];
			m_WaitingBoxes.RemoveAt(0);
			if (next != null)
			{
				ShowBox(next);
				break;
			}
		}
	}

	// the server's notices of a reply, one box each
	public void pushInfoMessage(MsgBase msg)
	{
		if (msg == null || msg.msg == null)
		{
			return;
		}
		foreach (DialogList notice in msg.msg)
		{
			if (notice != null)
			{
				// Several notices in one reply are shown one after another through the queue.
				showMessageBox(notice.message, notice.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
			}
		}
	}

	// A refused request's error. A fatal one (the client cannot go on, e.g. 720087: too old a version) ends
	// the game once the player has read it, opening the new client's download address when the error names one.
	public void pushFailedMessage(MsgError err, bool fatal)
	{
		MessageDescriptor descriptor = new MessageDescriptor();
		descriptor.errorBase = err;
		descriptor.title = string.Empty;
		descriptor.details = string.Empty;
		// Without a message the title and text stay empty, and an empty box is still shown.
		if (err != null && err.err != null && err.err.message != null)
		{
			descriptor.title = err.err.message.title;
			descriptor.details = err.err.message.message;
		}
		if (fatal)
		{
			// Modal and priority, so it comes before the waiting boxes; the descriptor reaches
			// OnFatalErrorEnd as userContext.
			showMessageBox(descriptor.details, descriptor.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
				OnFatalErrorEnd, true, true, descriptor, null, true);
		}
		else
		{
			// Modal, without a callback, and queued behind the boxes already waiting.
			showMessageBox(descriptor.details, descriptor.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
				null, true, true, null, null, false);
		}
	}

	private void OnFatalErrorEnd(int result, object userContext)
	{
		MessageDescriptor descriptor = userContext as MessageDescriptor;
		if (descriptor != null && descriptor.errorBase != null && descriptor.errorBase.err != null
			&& !string.IsNullOrEmpty(descriptor.errorBase.err.download_url))
		{
			// The download address opens before quitting; the game quits whatever button was
			// chosen.
			Application.OpenURL(descriptor.errorBase.err.download_url);
		}
		Utility.QuitGame();
	}

	#endregion

	#region loading and baffles

	// The wait indicator (a network wait, when m_IsNeedShowWait) or, for a scene load, the loading screen.
	public void ShowLoadingIndicator(bool show, bool sceneLoading = false)
	{
		// For a scene load the indicator shows even when m_IsNeedShowWait is false; the background
		// shows only for a scene load.
		bool indicator = show && (sceneLoading || m_IsNeedShowWait);
		m_LoadingIndicator.SetActive(indicator);
		m_LoadingBg.SetActive(show && sceneLoading);
	}

	// blocks (true) or frees every tap on the screen
	public void EnableBaffle(bool flag)
	{
		m_Baffle.SetActive(flag);
	}

	// blocks (true) or frees the taps on the game UI (the system UI still takes them)
	public void EnableUIBaffle(bool flag)
	{
		m_UIBaffle.SetActive(flag);
	}

	#endregion

	// The shout box banner (its NvShoutBoxController) starts listening for the notices of the village's building list.
	public void RequestShoutBoxText()
	{
		// Built once and kept; later calls only send the message again.
		if (m_ShoutBox == null)
		{
			GameObject prefab = Resources.Load(SHOUT_BOX_PREFAB) as GameObject;
			m_ShoutBox = prefab != null ? Instantiate(prefab) as GameObject : new GameObject();
			m_ShoutBox.name = "ShoutBox";
			m_ShoutBox.transform.parent = SystemUICameraTransform;
			m_ShoutBox.transform.localPosition = Vector3.zero;
			m_ShoutBox.transform.localScale = Vector3.one;
			if (m_ShoutBox.GetComponent("NvShoutBoxController") == null)
			{
				m_ShoutBox.AddComponent("NvShoutBoxController");
			}
		}
		// DontRequireReceiver: no error when nothing on the object answers the message.
		m_ShoutBox.SendMessage("RequestShoutBoxText", SendMessageOptions.DontRequireReceiver);
	}

	// Before a scene switch: the boxes go (their callbacks are not called), the indicator and the baffles are off.
	public void Reset()
	{
		// Waiting boxes are destroyed before the queue is cleared, then the shown box goes.
		foreach (NvMessageBox box in m_WaitingBoxes)
		{
			if (box != null)
			{
				Destroy(box.gameObject);
			}
		}
		m_WaitingBoxes.Clear();
		if (m_CurrentBox != null)
		{
			Destroy(m_CurrentBox.gameObject);
		}
		m_CurrentBox = null;
		ShowLoadingIndicator(false, false);
		EnableBaffle(false);
		EnableUIBaffle(false);
	}
}
