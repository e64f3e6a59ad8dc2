/*
 * Shows one sign-in bonus entry. SetBonusItemValue stores the bonus info, compares the player's
 * accumulated count with the count the bonus requires to pick the enabled or disabled look, and
 * fills the labels and stamp sprite. It also registers a click handler. OnItemClick then plays a
 * click sound and passes the stored info to that handler when enabled, or plays an unable sound
 * otherwise.
 */
using UnityEngine;

public class SignBonusItem : MonoBehaviour
{
    //背景图片
    public UISprite m_Base;
    //礼物小图片
    public UISprite m_Gift;
    //已领取图章
    public UISprite m_Get;
    //累计次数
    public UILabel m_Accu;
    //礼物名称
    public UILabel m_NvName;

    public delegate void OnClickEventHandler(SignBonusInfo info);
    /// <summary>
    /// Set only through SetBonusItemValue, which keeps the first non-null handler it receives.
    /// </summary>
    public event OnClickEventHandler m_ClickEventHanlder;

    private SIGN_BONUS_ITEM_STATE m_State;
    private SignBonusInfo m_Info;
    private bool m_Enable;

	// Use this for initialization
	void Start () 
    {
	    	
	}
	
	// Update is called once per frame
	void Update () 
    {
	    	
	}

    public void OnItemClick()
    {
        if (m_Enable)
        {
            NvSoundController s = Singlton.getInstance("NvSoundController") as NvSoundController;
            s.PlaySe("se_click");
            if (m_ClickEventHanlder != null)
            {
                m_ClickEventHanlder(m_Info);
            }
        }
        else
        {
            NvSoundController s = Singlton.getInstance("NvSoundController") as NvSoundController;
            s.PlaySe("se_unable");
        }
    }

    //设置当前红包的颜色样式
    public void SetBonusItemState(SIGN_BONUS_ITEM_STATE state)
    {
        m_State = state;
        if (m_State == SIGN_BONUS_ITEM_STATE.E_HIDE)
        {
            // Hiding also clears m_Enable, so OnItemClick would only play the unable sound.
            gameObject.SetActiveRecursively(false);
            m_Enable = false;
            m_Get.enabled = false;
        }
        else if (m_State == SIGN_BONUS_ITEM_STATE.E_ENABLE)
        {
            gameObject.SetActiveRecursively(true);
            m_Base.spriteName = "ranking_on";
            m_Enable = true;
            m_Get.enabled = true;
        }
        else if (m_State == SIGN_BONUS_ITEM_STATE.E_DISABLE)
        {
            gameObject.SetActiveRecursively(true);
            m_Base.spriteName = "ranking_off";
            m_Enable = false;
            m_Get.enabled = false;
        }
    }

    //设置红包数据
    public void SetBonusItemValue(int my_accumulate, SignBonusInfo info, OnClickEventHandler clickEvent)
    {
        m_Info = info;
        // m_Info must be set before this line because the comparison reads accumulate_count. For
        // example, 5 accumulated against a required 5 gives E_ENABLE, and 4 gives E_DISABLE.
        SetBonusItemState(my_accumulate >= m_Info.accumulate_count ? SIGN_BONUS_ITEM_STATE.E_ENABLE : SIGN_BONUS_ITEM_STATE.E_DISABLE);
        NvLocalizationManager l = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        string accu = l.GetValue("SignAccu");
        // The localized text's "XXX" placeholder becomes the required count, so a count of 7 shows
        // as 7.
        m_Accu.text = accu.Replace("XXX", m_Info.accumulate_count.ToString());
        // is_get only picks the stamp sprite, while the state set above decides whether the stamp
        // is shown.
        m_Get.spriteName = m_Info.is_get ? "draw_off" : "draw_on";
        m_NvName.text = m_Info.gift_name;
        if (clickEvent == null)
        { 
        }
        else
        {
            // A later handler is ignored once one is stored, and a null argument leaves the stored
            // one in place.
            if (m_ClickEventHanlder == null)
            {
                m_ClickEventHanlder = clickEvent;
            }
        }
    }
}
