/*
 * A dialog tab container built on NvUIDialogBase. OnDlgInit caches the current tutorial once, and
 * OnDlgClose clears the isCache flags of the four scene views, closes the "EquipCraft" tutorial
 * sign and calls SetLockLitTime. Lock and Unlock switch the inherited blocking collider on and
 * off.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvEquipCraftUITab : NvUIDialogBase
{
    private bool mInited = false;
    public static NvCharaListDataCache mCraftListDataCache;
    public NvUITab m_Tab;

    private NvTutorial mTutorial = null;

    // 忍具数据
    public static NvCharaListDataCache mEquipListDataCache = null;    // 角色列表数据（装备界面部门与角色列表使用）

    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();
    }

    System.Collections.IEnumerator WaitForSetActive()
    {
        yield return 1;
    }

    public void CreateTab()
    {
        m_Tab.SetActiveTab(true);
    }
    /// <summary>
    /// mTutorial is captured on the first init only, so a tutorial that starts later is not seen
    /// here.
    /// </summary>
    protected override void OnDlgInit()
    {
        // 在第一次覆盖前执行一次的初始化
        if (!mInited)
        {
            mInited = true;
            mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
        }
    }

    // 当对话框关闭时触发的事件
    protected override void OnDlgClose()
    {
        base.OnDlgClose();

        NvEquipmentUISceneView.isCache = false;
        NvNinjutsuUISceneView.isCache = false;
        NvEnchantUISceneView.isCache = false;
        NvCompoundUISceneView.isCache = false;

        // mTutorial is null when no tutorial was current at the first init, and then the tutorial
        // steps are skipped.
        if (mTutorial != null)
        {
            mTutorial.TutorialSignClose("EquipCraft");

            mTutorial.TutorialCancleStrength();
        }

        NvGlobalFunc.SetLockLitTime();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// If there is no lock collider, Lock and Unlock do nothing.
    /// </summary>
    public override void Lock()
    {
        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = true;
        }
    }

    public override void Unlock()
    {
        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = false;
        }
    }
}
