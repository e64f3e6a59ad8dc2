/*
 * Base class for the forming screen's tab pages: TeamTab.RealInit calls SetOwner with the form,
 * and TeamTab.Apply calls ApplyTab or CloseTab as the tab opens or closes, both empty here for
 * pages to override.
 */
using UnityEngine;

[System.Serializable]
public class NvUIFormTabBase : MonoBehaviour {

    protected NvUIDialogBase m_Owner = null;
    public TeamTabBtnItem m_TabBtn = null;
    public Collider m_LockDownCollider;

    void Start()
    {
    }
    void Update() {
    }
    public NvUIDialogBase TabOwner {
        get { return m_Owner; }
    }
    public void Lock()
    {
        if (m_LockDownCollider != null)
        {
            if (!m_LockDownCollider.enabled)
            {
                m_LockDownCollider.enabled = true;
            }
        }
    }

    public virtual void Unlock()
    {
        if (m_LockDownCollider != null)
        {
            if (m_LockDownCollider.enabled)
            {
                m_LockDownCollider.enabled = false;
            }
        }
    }

    public virtual void LockTab(bool flag)
    {
        // Locks or unlocks the owning dialog, unlike Lock and Unlock, which toggle only this
        // page's m_LockDownCollider; with no owner nothing happens.
        NvUIDialogBase form = TabOwner;
        if (form != null)
        {
            if (flag)
            {
                form.Lock();
            }
            else
            {
                form.Unlock();
            }
        }        
    }

    public virtual void SetOwner(NvUIDialogBase Owner) { 
        m_Owner = Owner;
    }
    public virtual void ApplyTab() { 
        
    }

    public virtual void CloseTab() {
        
    }
}
