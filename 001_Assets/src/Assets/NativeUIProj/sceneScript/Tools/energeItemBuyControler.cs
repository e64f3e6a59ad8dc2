/*
 * A lazily created singleton that opens the energy item dialog by loading the "NotifyEnerge"
 * scene. It stores the requested type and callbacks until the scene loads, then finds the root
 * object and hands the type to NvEnergeItemBuy.SetType. Close destroys that root and fires the
 * close callback.
 */
using UnityEngine;

public class NvEnergyItemBuyControler  
{
	private static NvEnergyItemBuyControler _inst = null;

	public delegate void OnCloseAreaCallBack();
	public readonly string currSceneRootName = "EnergeItemDlg";
	private GameObject currSceneRoot = null;

	private NvEnergeItemBuy.EnergyType openType = NvEnergeItemBuy.EnergyType.NOMAL_ENERGE;
	public OnCloseAreaCallBack m_CloseAreaCallBack;
	public System.Action refreshAction;

	public static NvEnergyItemBuyControler Inst
	{
		get
		{
			if(_inst == null)
			{
				_inst = new NvEnergyItemBuyControler();
			}
			return _inst;
		}
	}

	public void Open(NvEnergeItemBuy.EnergyType type, System.Action refreshAction = null
		, OnCloseAreaCallBack callback = null)
	{
		// currSceneRoot is set only in OnNoticeSceneLoaded, so this guard applies from the time
		// the scene loads until Close.
		if(currSceneRoot != null)  return ;
		m_CloseAreaCallBack = callback;
		this.refreshAction = refreshAction;
		openType = type;

		SceneManager scene = Singlton.getInstance("SceneManager") as SceneManager;
		scene.AddScene("NotifyEnerge", OnNoticeSceneLoaded, true);
	}
	
	public void RefreshEvt()
	{
		if (this.refreshAction != null)
			this.refreshAction();
	}
	
	public virtual void OnNoticeSceneLoaded(string name)
	{
		// The loaded scene must contain an object with this exact name that carries an
		// NvEnergeItemBuy component.
		currSceneRoot = GameObject.Find(currSceneRootName);
		NvEnergeItemBuy ctr = currSceneRoot.GetComponent<NvEnergeItemBuy>();
		ctr.SetType(openType);
	}

	public void Close()
	{
		Object.Destroy(currSceneRoot);
		currSceneRoot = null;

		if(m_CloseAreaCallBack != null)
		{
			m_CloseAreaCallBack();
			// The callback is cleared after it runs, so each Open fires it at most once.
			m_CloseAreaCallBack = null;
		}
	}
}
