/*
 * Plays a quest-finished banner: Play activates the root, shows questName and runs the animation,
 * then after WaitSecsBeforeFinish seconds raises eventOnFinished and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System;

public class QuestFinishEffect : MonoBehaviour
{
    public event EventHandler eventOnFinished;

    /// 整个root的父节点 此节点将用于交互检测
    public GameObject root;
    public Transform questRootTr;

    public float rootOffset = 0.0f;

    /// 目标名字文字
    public UILabel lblQuestName;
    /// 文字特效
    public Animation m_Ani;

    /// 特效播放中增加时间消息
    public float WaitSecsBeforeFinish = 1.0f;

    [HideInInspector]
    /// 目标名称
    public string questName = string.Empty;

    int failedCounter = 0;
    float ticks = 0.0f;

    void Awake()
    {
        // Shifts the quest root vertically by rootOffset once, when the component wakes.
        Vector3 pos = questRootTr.localPosition;
        pos.y += rootOffset;
        questRootTr.localPosition = pos;
    }


    void Start()
    {
    }

    // 公开用的方法
    public void Play()
    {
        Apply();
    }

    // ---------------------
    // 内部实现
    private void Apply()
    {
        // Without a root, nothing shows and eventOnFinished is never raised.
        if (root != null) root.SetActiveRecursively(true);
        else return;

        // The [000000] prefix is an NGUI color tag that renders the name in black.
        lblQuestName.text = "[000000]" + questName;
        m_Ani.Play();

        StartCoroutine(WaitToOver());
    }

    IEnumerator WaitToOver()
    {
        yield return new WaitForSeconds(WaitSecsBeforeFinish);

        if (eventOnFinished != null) eventOnFinished(this, EventArgs.Empty);
        Destroy(gameObject);
    }
}
