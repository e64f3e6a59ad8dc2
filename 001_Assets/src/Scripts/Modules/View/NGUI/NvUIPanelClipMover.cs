/*
 * Keeps a clipped UIPanel's visible area in place while the panel is shifted by m_Offset. Three
 * seconds after Start it records the panel's clip center and local position. From then on, each
 * Update moves the panel by m_Offset and moves the clip center by the opposite amount. An offset
 * of (20, 0) puts the panel 20 units right and its clip center 20 units left in panel space, so
 * the clipped area stays put.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 因为NvUIScrollView拖拽时会使得面板内的TableView一起移动,这里为了保证面板不被TableView移动到外侧
/// </summary>
public class NvUIPanelClipMover : MonoBehaviour
{
    /// <summary>
    /// 在Update阶段以此值为偏移量修改以下两个值
    ///     window.transform.localPosition = Offset;
    ///     panel.SetClippingOffset(Offset);
    /// 在Start中的某一帧自动初始化为场景中的clipRange值和localPosition值,后续Update永远以此为基准进行偏移修改
    /// </summary>
    public Vector2 m_Offset = Vector2.zero;

    /// <summary>
    /// Only x and y of the recorded clipRange are used; z and w come from the current clipRange on
    /// each Update.
    /// </summary>
    public Vector3 m_InitClipCenter = Vector4.zero;

    public Vector2 m_InitLocalPos = Vector2.zero;


    private UIPanel m_UIPanel;

    private bool m_IsInit = false;

    private void Awake()
    {
        m_UIPanel = gameObject.GetComponent<UIPanel>();
    }

    private void Start()
    {
        StartCoroutine(record());
    }

    IEnumerator record()
    {
        //等待3秒,此时可以保证场景中UI全部生成完毕,若以后改进方式此值可改为参数化
        yield return new WaitForSeconds(3);

        //初始化
        m_InitClipCenter = m_UIPanel.clipRange;
        m_InitLocalPos = m_UIPanel.transform.localPosition;
        m_IsInit = true;
    }


    void Update()
    {
        // Until the coroutine records the base values, the panel is left as it is.
        if (!m_IsInit) return;

        //直接在一个循环里修改对象坐标或是clipRange无法生成剪切效果
        m_UIPanel.transform.localPosition = m_Offset + m_InitLocalPos;

        m_UIPanel.clipRange = new Vector4(m_InitClipCenter.x - m_Offset.x, m_InitClipCenter.y - m_Offset.y, m_UIPanel.clipRange.z, m_UIPanel.clipRange.w);
    }


}
