/*
 * A two-tab panel that switches between an equipment view and an enchant view. It plays an opening
 * or closing animation and destroys its root object once closed. Awake registers it for
 * scene-switch callbacks, subscribes AnimStop to the animation stop event, plays the opening clip
 * and shows the equipment view. Tab clicks are throttled: Update adds time to m_Passtime, and a
 * click is refused until m_LockTime has passed. OnDlgClose closes with the animation and waits for
 * m_IsPlayAnim to clear before destroying. A scene switch goes through DestroyDlg and destroys at
 * once.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
public class NvEquipCraftUITab2 : NvTimerListener, SceneSwitchListener
{
    public enum ChooseType
    {
        equipment,//装备部门
        enchant,//强化部门
        max
    }

    public delegate void delegateOnClosedDlg();                      // 对话框关闭时触发事件的回调函数指针
    public event delegateOnClosedDlg m_EvtOnClosed;                  // 对话框关闭时触发的事件

    private bool mInited = false;
    public static NvCharaListDataCache mCraftListDataCache;
    
    public Animation m_Animation;//Tab动画
    /// <summary>
    /// Index 0 is the opening clip and index 1 the closing clip, as chosen by PlayAnim.
    /// </summary>
    public string[] m_AnimClipName = new string[2];//肯定为2个

    /// <summary>
    /// Index 0 is the equipment tab button and index 1 the enchant tab button.
    /// </summary>
    public UISprite[] m_TabBtn = new UISprite[2];//按钮

    public NvAnimListenStop m_AnimlistenStop;


    private NvTutorial mTutorial = null;
    public NvEquipmentUISceneView m_EquipView;
    public NvEnchantUISceneView m_EnchantUIview;

    public BoxCollider m_LockDownCollider = null;
    public bool m_IsPlayAnim;
    private bool m_IsFirstOpen = true;
    private float m_LockTime = 2.0f;//如果点击装备和强化用高级装备要触发2次。所以作为保护作用
    private ChooseType m_ChooseType;
    // 忍具数据
    public static NvCharaListDataCache mEquipListDataCache = null;    // 角色列表数据（装备界面部门与角色列表使用）

    private NvTimerController m_TimerCtr;

    private SceneManager mSceneMgr;


    /// <summary>
    /// Starts at 0, so clicks in the first two seconds after Awake are refused.
    /// </summary>
    private float m_Passtime;//过去了多久
    protected void Awake()
    {

        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_enter", false);
        // mSceneMgr must be set before registerCallbackListener, which dereferences it.
        mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
        registerCallbackListener();
        m_TimerCtr = Singlton.getInstance("NvTimerController") as NvTimerController;
        mInited = true;
        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
	    
        m_AnimlistenStop.evtAnimStop +=AnimStop ;
        m_ChooseType = ChooseType.equipment;
        PlayAnim(true);
        // Because isfirst is false, the equipment view is shown and the enchant view is hidden at
        // end of frame, while m_IsFirstOpen stays true.
        Apply(false);
    }


    //播放动画
    public void PlayAnim(bool isbegin)
    {
        int j = 0;
        if (isbegin)
        {
            j = 0;
        }
        else
        {
            j = 1;
        }

        // Stopping and rewinding to 0 restarts the clip from the start even if it is already
        // playing.
        m_Animation.Stop();

        m_Animation[m_AnimClipName[j]].time = 0;
        m_Animation.Play(m_AnimClipName[j]);
        // Stays true until m_AnimlistenStop raises AnimStop, and IsCanDestroy reads it to hold off
        // destruction.
        m_IsPlayAnim = true;
    }

    //动画没了
    void AnimStop(string animname, GameObject obj)
    {
        m_IsPlayAnim = false;
    }

    
    //正在播放动画
    public bool IsPlayingAnim()
    {
        return m_IsPlayAnim;
    }
    //打开tab界面
    public void Apply(bool isfirst)
    {
        // With isfirst true, the other view is hidden right away and m_IsFirstOpen is cleared.
        // Otherwise WaitForClose hides it after this frame.
        if (m_ChooseType == ChooseType.equipment)
        {
            m_EquipView.Apply(true);
            if (isfirst)
            {
                m_EnchantUIview.Apply(false);
            }
        }
        else
        {
            m_EnchantUIview.Apply(true);
            if (isfirst)
            {
                m_EquipView.Apply(false);
            }
        }
        if (!isfirst)
        {
            StartCoroutine(WaitForClose());
        }
        if (isfirst)
        {
            m_IsFirstOpen = false;
        }
        Unlock();
    }
    //之所以会有wait是因为，直接close会覆盖原本的active不能播放动画
    IEnumerator WaitForClose()
    {
        yield return new WaitForEndOfFrame();

        if (m_ChooseType == ChooseType.equipment)
        {
            m_EnchantUIview.Apply(false);
        }
        else
        {
            m_EquipView.Apply(false);
        }
    }
    public void OnDlgClose()//直接删掉对应的内容皆可。因为这两个view是唯一的
    {
        ClearView(true);
    }
    /// <summary>
    /// The view references are set to null after their OnDlgClose, so a second ClearView skips
    /// them.
    /// </summary>
    void ClearView(bool isanim)
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
        if (m_EquipView != null)
        {
            m_EquipView.OnDlgClose();
            m_EquipView = null;
        }
        if (m_EnchantUIview != null)
        {
            m_EnchantUIview.OnDlgClose();
            m_EnchantUIview = null;
        }

        NvEquipmentUISceneView.isCache = false;
        NvNinjutsuUISceneView.isCache = false;
        NvEnchantUISceneView.isCache = false;
        NvCompoundUISceneView.isCache = false;

        if (mTutorial != null)
        {
            mTutorial.TutorialSignClose("EquipCraft");
            mTutorial.TutorialCancleStrength();
        }

        NvGlobalFunc.SetLockLitTime();
        // Locking before the closing animation blocks input while the dialog is torn down.
        Lock();
        if (isanim)
        {
            PlayAnim(false);
            // Passes WaitForDestroy and IsCanDestroy to the timer controller; IsCanDestroy turns
            // true once AnimStop clears m_IsPlayAnim.
            m_TimerCtr.SetTimer(this, WaitForDestroy, null, IsCanDestroy, null);
        }
        else
        {
            WaitForDestroy(null);
        }
        
    }
    void DestroyDlg()
    {
        ClearView(false);
    }

    bool IsCanDestroy(object  arg)
    {
        return  !m_IsPlayAnim ;
    }
    

    void WaitForDestroy(object arg)
    {
        // The close event fires at most once, because it is cleared after it is raised.
        if (m_EvtOnClosed != null)
        {
            m_EvtOnClosed();
            m_EvtOnClosed = null;
        }

        // Destroys the whole root hierarchy, not just this component's object.
        GameObject.Destroy(gameObject.transform.root.gameObject);
    }

    public void Lock()
    {
        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = true;
        }
    }

    public void Unlock()
    {

        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = false;
        }
    }


    //装备按钮按下
    void OnEquipmentOk()
    {
         (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        // For example, a click 1.5 s after the last switch fails 1.5 < 2.0, so it shows the
        // "OperatorTooFast" message and returns.
        if (m_Passtime < m_LockTime)
        {
            string returnString0 =
                (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue(
                    "OperatorTooFast");
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).
                showMessageBox(returnString0,
                               "",
                               NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true,
                               true);
            return;
        }
        // Clicking the tab that is already selected does nothing and does not restart the
        // throttle.
        if (m_ChooseType != ChooseType.equipment)
        {
            m_Passtime = 0;
            m_ChooseType = ChooseType.equipment;
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[0],true);
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[1],false);
            Apply(m_IsFirstOpen);
        }
    }
    //强化按钮按下
    void OnEnchantOk()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        if (m_Passtime < m_LockTime)
        {
            string returnString0 =
                (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue(
                    "OperatorTooFast");
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).
                showMessageBox(returnString0,
                               "",
                               NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true,
                               true);
            return;
        }
        if (m_ChooseType != ChooseType.enchant)
        {
            m_Passtime = 0;
            m_ChooseType = ChooseType.enchant;
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[0], false);
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[1], true);
            Apply(m_IsFirstOpen);
        }
    }
    void Update()
    {
        // The counter stops once it reaches m_LockTime, so it cannot grow without bound.
        if (m_Passtime < m_LockTime)
        {
            m_Passtime += Time.deltaTime;
        }
    }
    void OnDestroy()
    {
        unregisterCallbackListener();
    }
    public void OnPreSceneSwitch(string levelName)
    {
        // On a scene switch, the closing animation is skipped and destruction happens at once.
        DestroyDlg();
    }

    public void OnSceneSwitch(string levelName)
    {
    }

    public void registerCallbackListener()
    {
        mSceneMgr.registerCallbackListener(this);
    }

    public void unregisterCallbackListener()
    {
        // Guards against a null mSceneMgr, which the as-cast in Awake allows.
        if (mSceneMgr != null)
        {
            mSceneMgr.unregisterCallbackListener(this);
        }
    }
}
