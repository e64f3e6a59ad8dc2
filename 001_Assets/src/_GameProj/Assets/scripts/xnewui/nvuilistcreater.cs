/*
 * Holds settings only, with no logic: a prefab, a data array, layout values and three optional
 * delegates, all public and defaulting to null or zero, except the check offset of 50 and the
 * limit of 4.
 */
using UnityEngine;

public class NvUIListCreaterItem
{
    public delegate void OnProcessInstanceObj(GameObject obj,object arg = null);
    public delegate void OnCreateInitOk();
    public delegate bool OnIsCanInstance(object arg);
    public OnProcessInstanceObj m_ProcessInstance = null;
    public OnCreateInitOk m_OnCreateInitOk = null;
    public OnIsCanInstance m_IsCanInstance = null;
    public object[] mdata;
    public GameObject prefab;
    public ArrangeDirection direction;
    //最多行数。
    public int m_MaxLine = 0;
    public UIPanel m_UIPanel = null;
    //第0行表示与边界的距离,第1行表示与内部元素直接的间距。
    public Vector2 m_Padding = Vector2.zero;
    public  float m_CheckPointOffset = 50.0f;
    public int m_MaxGCItem =4;
}
