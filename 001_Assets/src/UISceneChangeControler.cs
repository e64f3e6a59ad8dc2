/*
 * Base for controllers that open a UI scene either by replacing the current scene or by adding it
 * over the construction site. Subclasses name the scene and its root object. Open loads the scene,
 * OnNoticeSceneLoaded records its root, and Close either changes back to the construction site or
 * destroys the root and fires the close callback once.
 */
using UnityEngine;


/*************************
 * 其他场景单例控制器的基类
* **********************/
public class UISceneChangeControler : MonoBehaviour //不推荐单例和MONO的双重继承...
{
    public delegate void OnCloseAreaCallBack();

    protected GameObject currSceneRoot = null;
    protected bool bChangeSceneMode = false;
    protected bool bIsConstructionScene = false;
    protected bool bLoadingScene = false;            //是否正在加载场景

    //view状态通知部分
    public Object m_Listener = null;
    public OnCloseAreaCallBack m_CloseAreaCallBack = null;

    private NvCommonUIManager  m_CommonUIManager;
	private SceneManager m_SceneMgr = null;    //切换/添加场景的依赖对象

	protected virtual void Awake ()
    {
		m_SceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
		m_CommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
	}
	
	/////////////外部接口部分//////////
	
	public bool IsChangeScene()
	{
		return bChangeSceneMode;
	}
	
	public virtual void Open(bool bChangeScene=false, Object listener = null, OnCloseAreaCallBack callbakc = null)
	{
		// A second Open is ignored while the root exists or a load is pending. Away from the
		// construction site the scene always replaces the current one; on it, bChangeScene
		// decides.
		if(currSceneRoot != null || bLoadingScene == true)
		{
			return;
		}

        m_Listener = listener;
        m_CloseAreaCallBack = callbakc;

		if( Application.loadedLevelName != AllowAddSceneName )
		{
			bIsConstructionScene = false;
			bChangeSceneMode = true;
		}
		else
		{
			bIsConstructionScene = true;
			bChangeSceneMode = bChangeScene;
		}

		SceneManager sManager = Singlton.getInstance("SceneManager") as SceneManager;
		if(bChangeSceneMode)
		{
			bLoadingScene = true;	//加载开始
			sManager.ChangeScene(currSceneName, OnNoticeSceneLoaded, true);
		}
		else
		{
			bLoadingScene = true;	//加载开始
			sManager.AddScene(currSceneName, OnNoticeSceneLoaded, true);
		}
	}

	
	public virtual void Close()
	{
		// A replaced scene is left by changing back to the construction site, and an added one is
		// removed by destroying its root.
		if(bChangeSceneMode)
		{
			(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene(AllowAddSceneName, null, false);
		}
		else
		{
			CloseEndCallback();
		}
	}

	//////////内部逻辑/////////////
    //若添加情景请被继承方继承这个函数实现
	protected virtual void CloseEndCallback()
	{
        Destroy(currSceneRoot);
		currSceneRoot = null;

		// The callback fires only when both a listener and a callback were given, and both are
		// cleared so it runs once.
		if (m_Listener != null && m_CloseAreaCallBack != null)
        {
            m_CloseAreaCallBack();
            m_Listener = null;
            m_CloseAreaCallBack = null;
        }


	}

    public virtual void OnNoticeSceneLoaded(string name)
    {
		bLoadingScene = false;	//载入完毕
		// The root is found by name with GameObject.Find, so it must be active and named
		// currSceneRootName in the loaded scene.
		currSceneRoot = GameObject.Find(currSceneRootName);
    }

    protected virtual string AllowAddSceneName
    {
 		get { return "Scene - ConstructionSite"; }
    }

    protected virtual string currSceneName
    {
 		get { return string.Empty; }
    }

    protected virtual string currSceneRootName
    {
 		get { return string.Empty; }
    }

}
