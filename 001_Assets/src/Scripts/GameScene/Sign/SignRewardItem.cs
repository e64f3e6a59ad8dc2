/*
 * Fills one sign-in reward slot with an icon, name and count from a SignRewardInfo, and can show
 * or hide those three widgets together.
 */
using UnityEngine;

public class SignRewardItem : MonoBehaviour 
{
    //奖励物品小图标
    public UISprite m_Icon;
    //奖励物品名称
    public UILabel m_NameLab;
    //奖励物品数量
    public UILabel m_Num;

    private SignRewardInfo m_Info;
    private bool m_Enable;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    //设置奖励是否显示
    public void SetDisplay(bool bDisp)
    {
        m_Icon.gameObject.SetActive(bDisp);
        m_NameLab.gameObject.SetActive(bDisp);
        m_Num.gameObject.SetActive(bDisp);
    }
    //设置当前奖励物品数据
    public void SetRewardItemValue(SignRewardInfo info)
    {
        m_Info = info;
        m_Icon.spriteName   = m_Info.icon_name;
        m_NameLab.text      = m_Info.reward_name;
        // A count of zero or more shows with a plus sign, so 3 gives +3, and the name label
        // narrows to 132 to leave room. A negative count hides the number and widens the name to
        // 220.
        if (m_Info.reward_num >= 0)
        {
            m_Num.text              = "+" + m_Info.reward_num.ToString();
            m_NameLab.lineWidth     = 132;
        }
        else
        {
            m_Num.text              = string.Empty;
            m_NameLab.lineWidth     = 220;
        }
    }
}
