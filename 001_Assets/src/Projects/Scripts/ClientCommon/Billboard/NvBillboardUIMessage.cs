/*
 * Shows or hides a set of UI elements when activated and, while needTick is set, refreshes them
 * every frame. Each frame, every non-null target gets lazyUpdate, and so does every NvUIBase that
 * Utility.enumWidgets visits under that target's transform.
 */
using UnityEngine;

public class NvBillboardUIMessage : MonoBehaviour
{
    public NvUIBase[] targets;
    public bool needTick = true;

    /// <summary>
    /// Passes flag to setVisible on every target. Unlike Update, it does not skip null entries.
    /// </summary>
    void OnActivate(bool flag)
    {
        if(targets!=null)
        {
            foreach(NvUIBase target in targets)
            {
                target.setVisible(flag);
            }
        }
    }

    void Update()
    {
        if(needTick)
        {
            if(targets!=null)
            {
                foreach(NvUIBase target in targets)
                {
                    if(target != null)
                    {
                        target.lazyUpdate();
                        // Reaches nested NvUIBase widgets below the target. The target itself was
                        // already refreshed on the line above.
                        Utility.enumWidgets(target.transform,LazyUpdateCallback);
                    }
                }
            }
        }
    }

    bool LazyUpdateCallback(Transform tr, object args)
    {
        NvUIBase uiBase = tr.GetComponent<NvUIBase>();
        if(uiBase!=null)
            uiBase.lazyUpdate();
        return false;
    }
}
