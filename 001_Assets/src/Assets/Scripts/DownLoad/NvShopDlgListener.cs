/*
 * Loads the shop scene on demand, then opens the found dialog once and enables its parent cameras.
 * Open clears the flags so the next Update reopens it, OnCallShopDlgClose disables the cameras,
 * and OnCloseDlg drops the dialog reference.
 */
using UnityEngine;

public class NvShopDlgListener : MonoBehaviour 
{
	private NvShopDlgNew m_ShopDlg;

    private Camera mCamera;
    private UICamera mUIcamera;

    /// <summary>
    /// Keeps Update from requesting the scene again every frame while it loads; only Open clears
    /// it.
    /// </summary>
    private bool isLoadingDlg = false;
    private bool isDlgOpened = false;
    public bool isDlgClosed = false;

	void Update () 
	{
        if (m_ShopDlg != null)
        {
            if (!isDlgOpened)
            {
                isDlgOpened = true;

                if(mCamera != null)
                {
                    mCamera.enabled = true;
                    mUIcamera.enabled = true;
                }

                m_ShopDlg.Open();
            }
        }
        else if (m_ShopDlg == null && !isLoadingDlg)
        {
            isLoadingDlg = true;
            (Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_ShopNew", new SceneLoadItem.delegateCallBack(OnShopDlgSceneLoaded), true);
        }
	}

	private void OnShopDlgSceneLoaded(string sceneName)
	{
		if (sceneName == "Scene_ShopNew")
		{
			m_ShopDlg = FindObjectOfType(typeof(NvShopDlgNew)) as NvShopDlgNew;
			
            if(m_ShopDlg != null)
            {
                // The cameras come from the dialog's parent object; if it has no Camera, the
                // mCamera checks skip all toggling.
                mCamera = m_ShopDlg.transform.parent.gameObject.GetComponent<Camera>();
                mUIcamera = m_ShopDlg.transform.parent.gameObject.GetComponent<UICamera>();
            }
		}
	}

    public void OnCallShopDlgClose()
    {
        if(mCamera != null)
        {
            mCamera.enabled = false;
            mUIcamera.enabled = false;
        }
        isDlgClosed = true;
    }

    public void Open()
    {
        isDlgOpened = false;
        isLoadingDlg = false;
        isDlgClosed = false;
    }

	public void OnCloseDlg()
	{	
		// With the dialog null, Update loads the scene again only after Open has cleared
		// isLoadingDlg.
		m_ShopDlg = null;
	}
}
