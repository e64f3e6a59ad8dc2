/*
 * Drives loading and opening of the server list dialog from outside it. Update loads
 * Scene_ServerDivide when no dialog is known, then enables its cameras and opens it once. The
 * dialog reports back through OnCallServerDivideDlgClose, which disables the cameras and raises
 * m_OnClose, and through OnCloseDlg, which drops the reference. Open resets the flags so that the
 * next Update loads the scene again.
 */
using UnityEngine;
using System;

/// <summary>
/// 监听ServerDivide场景的UI
/// </summary>
public class NvServerDivideDlgListener : MonoBehaviour
{		
	/// <summary>
	/// 外部关闭后发出通知
	/// </summary>
	public System.EventHandler m_OnClose;
	
	//监听的Dlg
	private NvServerDivideDlg m_ServerDivideDlg;
	private Camera mCamera;
	private UICamera mUIcamera;
	private bool isLoadingDlg;
	private bool isDlgOpened;
	public  bool isDlgClosed;
	
	
	void Update()
	{
		if(m_ServerDivideDlg!=null && !m_ServerDivideDlg.IsOpened)
		{
			if(!isDlgOpened)
			{
				isDlgOpened = true;
				if(mCamera != null)
				{
					mCamera.enabled = true;
					mUIcamera.enabled = true;
				}
				m_ServerDivideDlg.Open();
			}
		}
		else if(m_ServerDivideDlg == null && !isLoadingDlg)
		{
			// isLoadingDlg stays true after the dialog closes, so no reload happens until Open
			// clears it.
			isLoadingDlg = true;
			(Singlton.getInstance("SceneManager") 
				as SceneManager).AddScene("Scene_ServerDivide",new SceneLoadItem.delegateCallBack(OnServerDivideDlgSceneLoaded),true);
		}
	}
	
	void OnServerDivideDlgSceneLoaded(string sceneName)
	{
		if(sceneName == "Scene_ServerDivide")
		{
			m_ServerDivideDlg = (FindObjectOfType(typeof(NvServerDivideDlg)) as NvServerDivideDlg);
			if(m_ServerDivideDlg!=null)
			{
				mCamera = m_ServerDivideDlg.transform.parent.gameObject.GetComponent<Camera>();
				mUIcamera = m_ServerDivideDlg.transform.parent.gameObject.GetComponent<UICamera>();
			}
		}
	}
		
	public void OnCallServerDivideDlgClose()
	{
		if(mCamera != null)
		{
			mCamera.enabled = false;
			mUIcamera.enabled = false;
		}
		isDlgClosed = true;
		if(m_OnClose!=null)
		{
			m_OnClose(this,EventArgs.Empty);
		}
	}
	
	/// <summary>
	/// 打开服务器列表界面，判断是否自动跳转到选服界面
	/// </summary>
	public void Open()
	{
		isDlgOpened = false;
		isLoadingDlg = false;
		isDlgClosed = false;
	}
	
	public void OnCloseDlg()
	{
		m_ServerDivideDlg = null;
	}
}
