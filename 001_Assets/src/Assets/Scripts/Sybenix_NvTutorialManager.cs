/*
 * Loads the tutorial scene through a state machine that advances one step per frame in Update.
 * Awake sets the init state, and the first Update fetches the scene manager. While the player
 * level is below mTutorialEndLevel, the ready step either adds "Scene_Tutorial" or reuses a
 * tutorial already kept. onSceneLoaded stores the NvTutorial it finds, initialises it, keeps it
 * across scene loads and moves to the loaded state. That state waits until the scene manager stops
 * loading, runs the optional callback and rests in idle. The static flags are shared with other
 * classes, and ResetTutorial restarts the whole sequence.
 */
using UnityEngine;

public class NvTutorialManager : MonoBehaviour
{
    public static bool DEBUG_FLAG = true;
    public static bool TUTORIAL_FLAG = false;
    public static bool TUTORIAL_LOADED = false;
    public static bool TUTORIAL_MAINHOUSE_CLOSED = true;
    /// <summary>
    /// Levels at or above this value skip loading. For example, a player at level 18 with this
    /// value at 18 goes straight from ready to loaded with TUTORIAL_FLAG cleared.
    /// </summary>
    public static int mTutorialEndLevel = 18;        //  튜토리얼 종료 레벨

    private NvTutorial mCurrentTutorial = null;
    public NvTutorial CurrentTutorial
    {
        get
        {
            return mCurrentTutorial;
        }
    }
    /// <summary>
    /// Starts at -1, which is below the end level. The tutorial scene is therefore added unless a
    /// caller sets the real level before the ready step runs.
    /// </summary>
    public int mPlayerLevel = -1;

    public delegate void Loadcallback();
    /// <summary>
    /// Invoked once each time the loaded state finishes, after the scene manager reports no
    /// loading. It may be null.
    /// </summary>
    public Loadcallback mLoadCallback;


    public static NvTutorialManager getInstance()
    {
        return Singlton.getInstance("NvTutorialManager") as NvTutorialManager;
    }

    private SceneManager sceneMgr;

    //------------------------------------------------------
    private enum E_STATUS : int
    {
        E_INIT = 0,     //  매니저 초기화 단계
        E_READY,        //  튜토리얼 시퀀스 시작 전 처리
        E_LOADING,      //  튜토리얼 로딩 중
        E_LOADED,       //  튜토리얼 로딩 완료
        E_IDOL,         //  튜토리얼 로딩 완료 상태에서 휴식.
        _E_NUM
    };
    /// <summary>
    /// Awake replaces this initial value with E_INIT, so the sequence always starts from init on
    /// the first Update.
    /// </summary>
    NvTutorialManager.E_STATUS mStatus = NvTutorialManager.E_STATUS.E_IDOL;
    //------------------------------------------------------

    public void SetCallback(Loadcallback cb)
    {
        mLoadCallback = cb;
    }

    private void Awake()
    {
        mStatus = NvTutorialManager.E_STATUS.E_INIT;
    }

	void Start ()
    {
	}

    private void Update()
    {
        switch (mStatus)
        {
            case NvTutorialManager.E_STATUS.E_INIT:
                {
                    // The ready step below calls into sceneMgr, so it must be fetched first.
                    sceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
                    mStatus = NvTutorialManager.E_STATUS.E_READY;
                    break;
                }
            case NvTutorialManager.E_STATUS.E_READY:
                {                                        
                    if (mPlayerLevel < mTutorialEndLevel)
                    {
                        if (mCurrentTutorial == null)
                        {
                            sceneMgr.AddScene("Scene_Tutorial", onSceneLoaded, true);
                            mStatus = NvTutorialManager.E_STATUS.E_LOADING;
                        }
                        else
                        {
                            // A tutorial kept from an earlier load is reused without adding the
                            // scene again; its content is closed and its collider disabled.
                            mCurrentTutorial.CloseAll();
                            mCurrentTutorial.mCollider.enabled = false;
                            mStatus = NvTutorialManager.E_STATUS.E_LOADED;
                        }
                    }
                    else
                    {
                        TUTORIAL_FLAG = false;
                        mStatus = NvTutorialManager.E_STATUS.E_LOADED;
                    }
                    break;
                }
            case NvTutorialManager.E_STATUS.E_LOADED:
                {
                    // While scenes are still loading, the state stays here and is checked again on
                    // the next frame.
                    if (!sceneMgr.IsLoading())
                    {
                        if (mLoadCallback != null)
                        {
                            mLoadCallback();
                        }

                        if (mCurrentTutorial != null)
                        {
                            mCurrentTutorial.mCollider.enabled = false;
                        }

                        mStatus = NvTutorialManager.E_STATUS.E_IDOL;
                    }

                    // This runs on every frame spent in this state, whether or not loading has
                    // finished. The TUTORIAL_LOADED guard makes it take effect once.
                    if (mPlayerLevel >= mTutorialEndLevel && !TUTORIAL_LOADED)
                    {
                        // 튜토리얼 끝
                        TUTORIAL_FLAG = false;
                        TUTORIAL_LOADED = true;
                    }
                    break;
                }
            case NvTutorialManager.E_STATUS.E_IDOL:
                {
                    // 잘려버린 튜토리얼 강제 종료
                    if (mPlayerLevel >= mTutorialEndLevel && TUTORIAL_FLAG)
                    {
                        TUTORIAL_FLAG = false;
                    }
                    break;
                }
        }
    }

    void onSceneLoaded(string name)
    {
        // Expects the added scene to contain an NvTutorial. Setting the loaded state here lets the
        // next Update run the callback.
        mCurrentTutorial = Object.FindObjectOfType(typeof(NvTutorial)) as NvTutorial;
        mCurrentTutorial._init();
        Object.DontDestroyOnLoad(mCurrentTutorial.gameObject);

        mStatus = NvTutorialManager.E_STATUS.E_LOADED;
    }

    public void QuitTutorial()
    {
        // The reference is cleared even when nothing is destroyed, so the next ready step adds the
        // tutorial scene again.
        if (mCurrentTutorial != null && mCurrentTutorial.gameObject != null)
        {
            Destroy(mCurrentTutorial.gameObject);
        }
        mCurrentTutorial = null;
    }

    public void ResetTutorial()
    {
        // Restarting from init fetches the scene manager again. A tutorial that is still kept is
        // reused in the ready step.
        mStatus = NvTutorialManager.E_STATUS.E_INIT;
    }
}
