/*
 * Shows a scrollable list of boss-fight helpers and returns to the raid boss when OnOk runs.
 * SetHelper supplies the list, and Apply (run from OnDlgInit) binds each helper to a pooled item
 * built from a prefab under the grid. Apply then repositions the grid and resets its scroll panel.
 * On create, the dialog subscribes to the key checker's resume event so that the fight view's link
 * scale is set again on resume. On close it resets that scale, and OnDestroy removes the
 * subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NvUIBattleBossHelperShowDlg : NvUIDialogBase
{
    public GameObject m_FramePrefab;
    public UITable mGrid;
    public string m_FrameName = string.Empty;

    private NvFightController fightCtr;
    /// <summary>
    /// Apply reads this list; SetHelper swaps in the caller's list object itself rather than a
    /// copy.
    /// </summary>
    private List< BossFightHelper> m_HelperList = new List< BossFightHelper>();
    /// <summary>
    /// Pool of item objects kept across Apply calls; the n-th helper always gets the n-th pooled
    /// item, and new items are created only when the pool is short.
    /// </summary>
    private List<GameObject> m_ItemList = new List<GameObject>();
    private NvGameUIManager m_gameUIManager;

    private NvKeyChecker m_keyChecker;

    protected override void OnDlgCreate()
    {
        fightCtr = NvGlobalFunc.GetFightController();

        m_keyChecker = Singlton.getInstance("NvKeyChecker") as NvKeyChecker;
        SetPauseLinsten();
    }

    protected override void OnDlgInit()
    {
        Apply();
    }

    protected override void OnDlgClose()
    {
        fightCtr.m_FightView.ResetLinkScale();
    }

    protected override void OnDlgBeginEffect(EDialogEffect effect)
    {
        if (effect == EDialogEffect.eDE_OpenEffect)
        {
        }
    }

    protected override void OnDlgEndEffect(EDialogEffect effect)
    {
    }

    public void SetHelper(List<BossFightHelper> helpers)
    {
        m_HelperList = helpers;
    }

    private void Apply()
    {
        int i = 0;
        // Hide every pooled item first so that items beyond the new helper count stay hidden; e.g.
        // 5 pooled and 3 helpers leaves items 3 and 4 inactive.
        for (int j = 0; j < m_ItemList.Count; j++)
        {
            m_ItemList[j].SetActiveRecursively(false);
        }

        if (m_FramePrefab == null)
        {
            // The prefab is loaded by name only when none is assigned; if loading fails, the loop
            // below builds nothing and the grid is left empty.
            m_FramePrefab = NvGlobalFunc.ResourceLoad(m_FrameName) as GameObject;
        }

        foreach (BossFightHelper mHelperTemp in this.m_HelperList)
        {
            if (m_FramePrefab != null)
            {
                GameObject _item = null;
                if (i < m_ItemList.Count)
                {
                    _item = m_ItemList[i];
                    _item.SetActiveRecursively(true);
                }
                else
                {
                    _item = Utility.Instantiate(m_FramePrefab) as GameObject;
                    m_ItemList.Add(_item);
                }

                // Items are named from the prefab and their position, e.g. a prefab "Frame" gives
                // "Frame_0", "Frame_1".
                _item.name = (m_FramePrefab).name + "_" + i.ToString();
                _item.transform.parent = mGrid.transform;
                _item.transform.localPosition = Vector3.zero;
                _item.transform.localRotation = Quaternion.identity;
                _item.transform.localScale = Utility.GetScreenRatio();

                UIPanel m_ItemPanel = _item.GetComponent<UIPanel>();
                if (m_ItemPanel != null)
                {
                    // Strips any UIPanel that the prefab carries, so the item ends up with no
                    // panel of its own.
                    Destroy(m_ItemPanel);
                }
                NvRaidBossHelperItem mHItem = _item.GetComponent<NvRaidBossHelperItem>();
                if (mHItem != null)
                {
                    mHItem.SetPlayer(mHelperTemp);
                }

                i++;
            }
        }

        // Sets the reposition flag and also calls Reposition directly, so the layout is updated at
        // once rather than on a later frame.
        mGrid.repositionNow = true;
        mGrid.Reposition();

        // Expects the grid's parent to carry a UIDraggablePanel; the scroll position is reset only
        // when that panel has children and is active.
        UIDraggablePanel panel = mGrid.transform.parent.GetComponent<UIDraggablePanel>();
        if (panel.transform.childCount > 0 && panel.gameObject.active)
        {
            panel.ResetPosition();
        }
    }

    void OnOk()
    {
        fightCtr.ReturnRaidBoss();
    }

    private void SetPauseLinsten()
    {
        // Removing before adding keeps a single subscription even when this runs more than once.
        m_keyChecker.eventOnResume -= PauseCallBack;
        //监听系统Pause事件
        m_keyChecker.eventOnResume += PauseCallBack;
    }
    private void ResetPauseLinsten()
    {
        m_keyChecker.eventOnResume -= PauseCallBack;
    }
    private void PauseCallBack(object sender, EventArgs e)
    {
        fightCtr.m_FightView.SetLinkScale();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Drops the handler so that the key checker no longer calls into this dialog after it is
        // destroyed.
        ResetPauseLinsten();
    }

}
