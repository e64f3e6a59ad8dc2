/*
 * Builds a fight dialog under this object: Awake instantiates the HurtList prefab as a child and
 * adds an NvUIList under its Panel. Start then moves the list onto the Dialogblack child's
 * position and sets the started flag.
 */
using UnityEngine;

public class NvFightDialog : NvUIBase
{
    private bool m_started;
    GameObject obj;
    Transform mPanelTr;
    Transform mSlideTr;
    NvUIList mList;

    /// <summary>
    /// Awake runs before Start, so mPanelTr and mSlideTr are set by the time Start reads them.
    /// </summary>
    void Awake()
    {
        GameObject prefab = NvGlobalFunc.ResourceLoad("UI Prefabs/Prefabs/FightTest/HurtList", null) as GameObject;
        obj = Utility.Instantiate(prefab) as GameObject;
        // Renaming drops Unity's "(Clone)" suffix so the instance carries the prefab's name.
        obj.name = prefab.name;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        mPanelTr = obj.transform.FindChild("Panel");
        // FindChild searches only Panel's direct children.
        mSlideTr = mPanelTr.transform.FindChild("Dialogblack");

        GameObject list = new GameObject("UIList");
        mList = list.AddComponent<NvUIList>();
        mList.transform.parent = mPanelTr;
        list.transform.localPosition = Vector3.zero;
        list.transform.localRotation = Quaternion.identity;
        list.transform.localScale = Vector3.one;
    }

    // Use this for initialization
    void Start()
    {
        // The list and Dialogblack share Panel as parent, so copying the local position overlays
        // the list on that child.
        mList.transform.localPosition = mSlideTr.transform.localPosition;
        m_started = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Update does nothing until Start has run.
        if (!m_started)
        {
            return;
        }
        
    }
}
