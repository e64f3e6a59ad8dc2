/*
 * Pops up briefly: a coroutine closes the dialog 0.1 seconds after init, and EventOnCloseAnimEnd
 * fires once the close effect ends.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NvUIBattleCraftUI : NvUIDialogBase
{
    public delegate void CloseHandler();
    public event CloseHandler EventOnCloseAnimEnd;

    protected override void OnDlgCreate()
    {
    }

    protected override void OnDlgInit()
    {
        WaitToClose(0.1f);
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

    protected override void OnDlgEndEffect(EDialogEffect effect)
    {
        // Fires only for the close effect, so listeners run after the dialog has finished closing.
        if (effect == EDialogEffect.eDE_CloseEffect && EventOnCloseAnimEnd != null)
            EventOnCloseAnimEnd();
    }
}
