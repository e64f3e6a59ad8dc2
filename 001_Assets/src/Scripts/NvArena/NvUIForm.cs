/*
 * Runs the forming screen as a set of tabbed pages, where only one page is shown at a time.
 * NvUIForm keeps the chosen TeamTabType, and each of its Apply calls marks just that TeamTab open
 * and every other one closed. A TeamTab builds its page object the first time it opens, either
 * from an object the atlas holder already has or by loading and instantiating its prefab
 * asynchronously. From then on, its Apply shows or hides that page and its ApplyChoosedBtn sets
 * the checked look of the page's buttons. Closing the dialog asks every built page to finalize,
 * and destroying it destroys the page objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;


[Serializable] //标记此类可以序列化
public class TeamTabBtnItem
{
    public List<UISprite> m_TabBtnList = new List<UISprite>();
    public TeamTabType m_TabType = TeamTabType.MAX;
}


[Serializable] //标记此类可以序列化
public class TeamTab
{
    public TeamTabBtnItem m_TabBtn = null;
    public TeamTabType m_TabType = TeamTabType.MAX;
    public string m_TabPerfabName = null;
    public string m_TabScript = null;       // the page's script on the tab prefab
    [System.ComponentModel.DefaultValue(null)]     // none: the tab's prefab is loaded by its name
    public UnityEngine.Object m_TabPrefab = null;
    [HideInInspector]
    public NvUIFormTabBase m_TabObj = null;
    [HideInInspector]
    public bool m_IsOpen = false;
    [HideInInspector]
    public bool m_IsInit = false;
    /// <summary>
    /// Does nothing until RealInit has run, so an Apply that comes before an asynchronous
    /// instantiation finishes has no effect. The instantiation callback calls Apply again once the
    /// page exists. An open page is activated and then refreshed through ApplyTab, and a closed
    /// page gets CloseTab before it is deactivated.
    /// </summary>
    public void Apply() {
        if (m_TabPerfabName == null || m_TabPerfabName == String.Empty)
        {
            return;
        }
        if (m_IsInit && m_TabObj != null)
        {
            if (m_IsOpen)
            {
                SetVisable(true);
                m_TabObj.gameObject.SetActiveRecursively(true);
                UIPanel up = m_TabObj.gameObject.GetComponent<UIPanel>();
                m_TabObj.ApplyTab();
            }
            else
            {
                m_TabObj.CloseTab();
                m_TabObj.gameObject.SetActiveRecursively(false);
            }
        }
    }
    void SetParent() {
        // Depends on RealInit having already set the owner through SetOwner.
        NvUIForm frm = m_TabObj.TabOwner as NvUIForm;
        if (m_TabObj.transform.parent != frm.m_TabsParent)
        {
			// The recruit page is parented under the UI manager's camera link instead of
			// m_TabsParent. The check above only keeps a page from being reparented when it
			// already sits under m_TabsParent.
			if(m_TabObj.GetType() == typeof(NvUIRecruitTabPage2)){
				//此面板需要跟animNode处于同一染色中以确保染色与动画一致
				m_TabObj.transform.parent = ((NvGameUIManager)(Singlton.getInstance("NvGameUIManager"))).GameUILayoutCameraLinkNotScale;
				// The transform.parent setter keeps the world scale, so localScale is reset to one
				// to make the page take on the new parent's scale.
				m_TabObj.transform.localScale = Vector3.one;
			}
			else{
				m_TabObj.transform.parent = frm.m_TabsParent;
            	m_TabObj.transform.localScale = Vector3.one;
			}
        }
    }
    /// <summary>
    /// Sets every button sprite's checked state to match m_IsOpen, and logs and skips any null
    /// entry.
    /// </summary>
    public void ApplyChoosedBtn()
    {
        if (m_TabBtn != null)
        {
            for (int i = 0; i < m_TabBtn.m_TabBtnList.Count; i++)
            {
                if (m_TabBtn.m_TabBtnList[i] == null)
                {
                    Utility.DebugLogError("========> m_TabBtn.m_TabBtnList[i] == null m_TabType : " + m_TabType);
                    continue;
                }
                NvGlobalFunc.SetCheckSpriteList(m_TabBtn.m_TabBtnList[i], m_IsOpen);
            }
        }
    }


    /// <summary>
    /// isactive has to be a boxed bool, since the unboxing cast throws for any other type.
    /// </summary>
    void SetObjDisActive(GameObject objtmp, object isactive) {
        bool setactive = (bool)isactive;
        if (objtmp != null)
        {
            objtmp.active = setactive;
        }
    }
    public void SetVisable(bool vis)
    {
        if (m_TabObj != null) {
            m_TabObj.gameObject.SetActiveRecursively(vis);
        }
    }
    /// <summary>
    /// Called by NvUIForm.Apply when a tab opens for the first time. If the atlas holder already
    /// has the prefab's object, it is bound right away, and the caller's Apply then shows it.
    /// Otherwise m_TabPrefab is loaded by path when it wasn't set in the inspector, and it is
    /// instantiated asynchronously.
    /// </summary>
    public void InitTab(NvUIForm form)
    {
        if (m_TabPerfabName == null || m_TabPerfabName == String.Empty)
        {
            return;
        }
        NvConstructionAtlasHolder holder = Singlton.getInstance("NvConstructionAtlasHolder") as NvConstructionAtlasHolder;
		GameObject tabobj = holder.GetPerfab(m_TabPerfabName);
        if (tabobj == null)
        {
            if (m_TabPrefab == null)
            {
                m_TabPrefab = NvGlobalFunc.ResourceLoad(m_TabPerfabName);
            }
            Utility.InstantiateAsyn(m_TabPrefab, (realobj) =>
            {
                // The callback adds NvAtlasAdd, names the instance after the prefab, binds it, and
                // then applies the open or closed state, since the form's Apply call has already
                // gone by.
                tabobj = realobj as GameObject;
                tabobj.AddComponent<NvAtlasAdd>();
                tabobj.name = m_TabPrefab.name;
                RealInit(tabobj, form);
                Apply();
            });
        }
        else
        {//如果已经有了那么久直接绑定
            RealInit(tabobj, form);
        }
    }
    /// <summary>
    /// The page component is looked up by the type name in m_TabScript. The owner must be set
    /// before SetParent, which reads it.
    /// </summary>
    void RealInit(GameObject tabobj, NvUIForm form) {
        tabobj.SetActiveRecursively(true);
        NvUIFormTabBase tabBase = tabobj.GetComponent(m_TabScript) as NvUIFormTabBase;
        if (tabBase == null)
        {
            Utility.DebugLogWarning("======>tabobj: " + tabobj);
        }
        m_TabObj = tabBase;
        m_TabObj.SetOwner(form);
        SetParent();
        if (m_TabObj.m_TabBtn.m_TabType != m_TabType)
        {
            Utility.DebugLogError("Check it! m_TabObj.m_TabBtn.m_TabType==m_TabType : " + m_TabType);
        }
        else
        {
            // Adds the page's own button sprites into this tab's list, skipping nulls and sprites
            // already in the list. The merged list object then becomes the page's m_TabBtn, so
            // both sides share one list.
            for (int i = 0; i < m_TabObj.m_TabBtn.m_TabBtnList.Count; i++)
            {
                UISprite sp = m_TabObj.m_TabBtn.m_TabBtnList[i];
                if (sp != null && m_TabBtn.m_TabBtnList.Contains(sp) == false)
                {
				    m_TabBtn.m_TabBtnList.Add(sp);
                }
            }
            m_TabObj.m_TabBtn = m_TabBtn;
        }
        // Leaves the page hidden and marks the tab initialized, so the next Apply decides whether
        // it is shown.
        SetVisable(false);
        m_IsInit = true;
    }

    // the forming screen's tabs, one a TeamTabType, each a prefab under "UI Prefabs/Forming/" holding its page script
    static readonly string[] TabScripts = { "NvUIRecruitTabPage2", "NvUIFormingNinjaTabPage2", "NvUIFormingPetTabPage2", "NvUILineageTabPage2",
        "NvUIRetrainingTabPage2", "NvUIFormingNinjaEvolutionPage", "NvUIPetStrengthenTabPage2", "NvUIPetAdvanceTabPage2" };
    /// <summary>
    /// Entry i gets TeamTabType i, the page script TabScripts[i], and the prefab path "UI
    /// Prefabs/Forming/" followed by that script name. For example, entry 0 is the recruit page
    /// loaded from "UI Prefabs/Forming/NvUIRecruitTabPage2".
    /// </summary>
    public static TeamTab[] FormTabs()
    {
        TeamTab[] tabs = new TeamTab[TabScripts.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i] = new TeamTab { m_TabType = (TeamTabType)i, m_TabPerfabName = "UI Prefabs/Forming/" + TabScripts[i], m_TabScript = TabScripts[i] };
        }
        return tabs;
    }
}

[Serializable] //标记此类可以序列化
public class NvUIForm : NvFormTabPage
{
    /// <summary>
    /// NvUIForm.Apply indexes this array from 0 up to TeamTabType.MAX, so entry i must be the tab
    /// for TeamTabType i.
    /// </summary>
    public TeamTab[] m_Tabs = TeamTab.FormTabs();
    public Transform m_TabsParent = null;
    public Transform m_AnimNode = null;
    TeamTabType m_CurChoosedTab = TeamTabType.RECURIT;
    /// <summary>
    /// Both are rebuilt by each Apply and then used by CloseTabs.
    /// </summary>
    TeamTab m_NeedOpenTab = null;
    List<TeamTab> m_NeedCloseTabs = new List<TeamTab>();
    NvSoundController mSoundCtr = null;
	public NvTutorial mTutorial;
    NvFormingProxy mFormingProxy = null;
	// Use this for initialization
    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();

		// The tutorial and forming proxy are cached once, when the dialog is created.
		mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
        NvPlayer plr = NvPlayerManager.getInstance().CurrentPlayer;
        mFormingProxy = plr.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;
    }

	bool IsHaveAnim() { 
        // The type is compared exactly, so this returns true only for an effector whose type is
        // NvUIDialogAnimate itself and which has an event receiver.
        if(m_dialogEffector != null && m_dialogEffector.GetType() == typeof(NvUIDialogAnimate)){
            NvUIDialogAnimate animOpenClose = m_dialogEffector as NvUIDialogAnimate;
            if(animOpenClose.eventReceiver != null){
			    return true;
            }
        }
		return false;
	}
	protected override void  OnDlgBeginEffect(NvUIDialogBase.EDialogEffect effect)
    {
        switch (effect)
        {
            case EDialogEffect.DIALOG_EFFECT_ENTER:
                break;
        }
    }

	protected override void  OnDlgInit()
    {
        base.OnDlgInit();
        // Each initialization starts back on the recruit tab.
        m_CurChoosedTab = TeamTabType.RECURIT;
        Apply();
    }

    /// <summary>
    /// With m_CurChoosedTab set to FORM_PET, only that index is opened and all the others go into
    /// m_NeedCloseTabs. With MAX, nothing is opened and every tab is closed. This also fetches
    /// mSoundCtr, which the tab handlers need.
    /// </summary>
    public void Apply()
    {
        m_NeedOpenTab = null;
        m_NeedCloseTabs.Clear();
        mSoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
        for (int i = 0; i < (int)TeamTabType.MAX; i++)
        {
            m_Tabs[i].m_IsOpen = (i == (int)m_CurChoosedTab ? true : false);
            if (m_Tabs[i].m_IsOpen)
            {
                if (m_Tabs[i].m_IsInit == false)
                {
                    m_Tabs[i].InitTab(this);
                }
                m_NeedOpenTab = m_Tabs[i];
            }
            else
            {
                m_NeedCloseTabs.Add(m_Tabs[i]);
            }
        }
		if (m_NeedOpenTab != null) {
			// The chosen page is applied first, and then the other pages close and every button's
			// checked state is refreshed.
			m_NeedOpenTab.Apply ();
			CloseTabs();
		} else {
			CloseTabs();
		}
    }

    /// <summary>
    /// When run as a coroutine, this puts off closing the other tabs until the end of the current
    /// frame.
    /// </summary>
    IEnumerator WaitOpen()
    {
        yield return new WaitForEndOfFrame();
        CloseTabs();
    }
    void CloseTabs() { 
        for (int i = 0; i < m_NeedCloseTabs.Count; i++)
        {
            m_NeedCloseTabs[i].Apply();
            m_NeedCloseTabs[i].ApplyChoosedBtn();
        }
        if (m_NeedOpenTab != null)
            m_NeedOpenTab.ApplyChoosedBtn();
    }

     /// <summary>
     /// A null collider is ignored, and enabled is only written when its value changes.
     /// </summary>
     public override void Lock()
    {
        if (m_LockDownCollider != null)
        {
            if (!m_LockDownCollider.enabled)
            {
                m_LockDownCollider.enabled = true;
            }
        }
    }

     public override void Unlock()
    {
        if (m_LockDownCollider != null)
        {
            if (m_LockDownCollider.enabled)
            {
                m_LockDownCollider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Each tab handler ignores a click on the tab that is already chosen, so there is no sound and
    /// no Apply. The handlers use mSoundCtr, which Apply sets.
    /// </summary>
    void OnRecruit()
    {
        if (m_CurChoosedTab != TeamTabType.RECURIT)
        {
			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.RECURIT;
            Apply();
        }
    }
    public void OnNinjaLineage()
    {
        if (m_CurChoosedTab != TeamTabType.NINJA_LINEAGE)
        {
			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.NINJA_LINEAGE;
			// Lets the tutorial know the lineage screen was opened.
			if(mTutorial != null){
				mTutorial.TutorialChkActive("LineageUI");
			}
            Apply();
        }
    }
    public void OnNinjaEvolution()
    {
        if (m_CurChoosedTab != TeamTabType.NINJA_EVOLUTION)
        {
			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.NINJA_EVOLUTION;
            Apply();
        }
    }
    public void OnNinjaRetrain()
    {
        if (m_CurChoosedTab != TeamTabType.NINJA_RETRAIN)
        {
			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.NINJA_RETRAIN;
            Apply();
        }
    }
    public void OnFormNinja()
    {
        if (m_CurChoosedTab != TeamTabType.FORM_NINJA)
        {
			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.FORM_NINJA;
			if(mTutorial != null){
				mTutorial.TutorialChkActive("FormingUI");
			}
            Apply();
        }
    }
    public void OnFormPet()
    {
        if (m_CurChoosedTab != TeamTabType.FORM_PET)
        {
			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.FORM_PET;
            Apply();
        }
    }
    public void OnPetStrengthen()
    {
        if (m_CurChoosedTab != TeamTabType.PET_STRENGTHEN)
        {
			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.PET_STRENGTHEN;
            Apply();
        }
    }

    public void OnPetAdvance()
    {
        if (m_CurChoosedTab != TeamTabType.PET_ADVANCE)
        {

			mSoundCtr.PlaySe("se_click" , false);
            m_CurChoosedTab = TeamTabType.PET_ADVANCE;
            Apply();
        }
    }

    void OnPressQuit()
    {
        // Choosing MAX makes Apply close every page and uncheck every button before the dialog or
        // the forming scene is closed.
        m_CurChoosedTab = TeamTabType.MAX;
        Apply(); 
        mSoundCtr.PlaySe("se_quit" , false);
        // NvConst.IsChangeSceneOpenForm picks the close path: the forming scene controller when it
        // is set, or just this dialog when it is not.
        if (NvConst.IsChangeSceneOpenForm)
        {
            FormingSceneSingltonControler ctl = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
            ctl.Close();
        }
        else
        {
            closeDialog();
        }
		NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
		if (tutorial != null)
		{
			tutorial.CloseAnimalTutorial();
		}
    }

     protected override void OnDlgClose()
    {
        base.OnDlgClose();

        if (mFormingProxy != null)
        {
            mFormingProxy.ResetAccessCode();
        }
        
        for (int i = 0; i < m_Tabs.Length; i++)
        {
            if (m_Tabs[i] != null && m_Tabs[i].m_TabObj != null)
            {
                // DontRequireReceiver keeps a page that has no Finialize method from raising an
                // error.
                m_Tabs[i].m_TabObj.gameObject.SendMessage("Finialize", SendMessageOptions.DontRequireReceiver);
            }
        }
		if (mTutorial != null) {	
			mTutorial.TutorialSignClose("FormingUI");
		}
        NvGlobalFunc.SetLockLitTime();
	}

     protected override void OnDestroy()
    {
        base.OnDestroy();

        // Only entries that have a page object are destroyed and set to null.
        for (int i = 0; i < m_Tabs.Length; i++)
        {
            if (m_Tabs[i] != null && m_Tabs[i].m_TabObj != null)
            {
                Destroy(m_Tabs[i].m_TabObj.gameObject);
                m_Tabs[i].m_TabObj = null;
                m_Tabs[i] = null;
            }
        }
    }

    void LateUpdate() {
        // Runs after each frame's updates while the dialog animates. It pins the recruit page,
        // entry 0, to m_TabsParent and passes it the animation node's position.
        if (IsHaveAnim() && m_Tabs[0].m_TabObj != null)
        {//强制 锁定动画节点
            m_Tabs[0].m_TabObj.transform.position = m_TabsParent.position;
            NvUIRecruitTabPage2 recruit = m_Tabs[0].m_TabObj.GetComponent<NvUIRecruitTabPage2>();
            recruit.SetAnimNodeTrans(m_AnimNode.position);
        }
    }
}
