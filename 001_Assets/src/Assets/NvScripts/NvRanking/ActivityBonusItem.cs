/*
 * A ranking reward entry that shows a score threshold and a name, and accepts clicks only once the
 * player's score reaches that threshold. SetBonusItemValue stores the info, picks the enabled or
 * disabled state, fills the labels and registers a click handler. OnItemClick then either passes
 * the stored info to that handler or plays a refusal sound.
 */
using UnityEngine;

public class ActivityBonusItem : MonoBehaviour
{
    //底层图片
    public UISprite m_Base;
    //积分文本
    public UILabel m_Scrore;
    //名字文本
    public UILabel m_NvName;
    //状态
    private ACTIVITY_BONUS_ITEM_STATE m_State;
    //信息
    private ActivityBonusInfo m_Info;

    /// <summary>
    /// True only after the E_ENABLE state is set; every other handled state clears it, and no other
    /// code here changes it.
    /// </summary>
    private bool m_Enable;

    public delegate void OnClickEventHandler(ActivityBonusInfo info);

    public event OnClickEventHandler m_ClickEventHanlder;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary> 道具按下 </summary>
    public void OnItemClick()
    {
        if (m_Enable)
        {
            Utility.DebugLog("OnBonusItemClick", null, false);
            //播放点击音效
            NvSoundController soundCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;
            soundCtrl.PlaySe("se_click", false);
            if (m_ClickEventHanlder != null)
            {
                m_ClickEventHanlder(m_Info);
            }
        }
        else
        {
            NvSoundController soundCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;
            soundCtrl.PlaySe("se_unable", false);
        }
    }

    /// <summary> 设置道具状态 </summary>
    public void SetBonusItemState(ACTIVITY_BONUS_ITEM_STATE state)
    {
        m_State = state;
        // A state value outside these three is still stored in m_State, but visibility, sprite and
        // m_Enable keep their previous values.
        if (m_State == ACTIVITY_BONUS_ITEM_STATE.E_HIDE)
        {
            gameObject.SetActiveRecursively(false);
            m_Enable = false;
        }
        else if (m_State == ACTIVITY_BONUS_ITEM_STATE.E_ENABLE)
		{
            gameObject.SetActiveRecursively(true);
            m_Base.spriteName = "ranking_on";
            m_Enable = true;
        }
        else if (m_State == ACTIVITY_BONUS_ITEM_STATE.E_DISABLE)
        {
            gameObject.SetActiveRecursively(true);
            m_Base.spriteName = "ranking_off";
            m_Enable = false;
        }

    }

    /// <summary> 设置道具值 </summary>
    public void SetBonusItemValue(int my_score ,ActivityBonusInfo info, OnClickEventHandler clickEvent)
    {
        m_Info = info;
        // The threshold counts as reached when equal. For example, an info score of 500 with
        // my_score 500 or 600 enables the entry, while my_score 499 disables it.
        SetBonusItemState((m_Info.score <= my_score)?ACTIVITY_BONUS_ITEM_STATE.E_ENABLE:ACTIVITY_BONUS_ITEM_STATE.E_DISABLE);
        m_Scrore.text = m_Info.score.ToString() + (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Score");
        m_NvName.text = m_Info.name;
        // The handler is added only while none is registered, so a later call with a different
        // clickEvent keeps the first handler.
        if (null == m_ClickEventHanlder)
        {
            m_ClickEventHanlder += clickEvent;
        }
    }

}
