/*
 * Shows which side strikes first and then closes itself. Call SetIsMyFirst before the open effect
 * starts, since Apply picks the "our" or "adversary" sprite when that effect begins. A coroutine
 * closes the dialog one second after init, and EventOnCloseAnimEnd fires once the close effect
 * finishes.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NvUIBattleFirstAttackShow : NvUIDialogBase
{
    [SerializeField]
    public UISprite m_ShowSprite;
    /// <summary>
    /// Defaults to true, so the "our" sprite is shown unless SetIsMyFirst(false) is called before
    /// opening.
    /// </summary>
    private bool m_IsMyFirstAttack = true;

    public delegate void CloseHandler();
    public event CloseHandler EventOnCloseAnimEnd;

    protected override void OnDlgCreate()
    {
    }

    protected override void OnDlgInit()
    {
        WaitToClose(1f);
    }

    void WaitToClose(float timepass)
    {
        StartCoroutine(DoWaitToClose(timepass));
    }

    IEnumerator DoWaitToClose(float timepass)
    {
        yield return new WaitForSeconds(timepass);
        closeDialog();
    }

    protected override void OnDlgBeginEffect(EDialogEffect effect)
    {
        if (effect == EDialogEffect.eDE_OpenEffect)
        {
            Apply();
        }
    }

    protected override void OnDlgEndEffect(EDialogEffect effect)
    {
        if (effect == EDialogEffect.eDE_CloseEffect && EventOnCloseAnimEnd != null)
            EventOnCloseAnimEnd();
    }

    private void Apply()
    {
        if (m_IsMyFirstAttack)
        {
            m_ShowSprite.spriteName = "our";
        }
        else
        {
            m_ShowSprite.spriteName = "adversary";
        }
    }

    public void SetIsMyFirst(bool ismyfirst)
    {
        m_IsMyFirstAttack = ismyfirst;
    }
}
