/*
 * Base component for timer owners: when destroyed, it removes its pending timers from the
 * NvTimerController singleton, if that singleton has been created.
 */
using UnityEngine;

public class NvTimerListener : MonoBehaviour
{
    protected virtual void OnDestroy()
    {
        if(Singlton.IsCreatedInstance("NvTimerController"))
        {
            NvTimerController s_NvTimerController = Singlton.getInstance("NvTimerController") as NvTimerController;
            s_NvTimerController.ClearObjsTimer(this);
        }       
    }
}
