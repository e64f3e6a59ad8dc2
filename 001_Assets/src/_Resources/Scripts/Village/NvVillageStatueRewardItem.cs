/*
 * Shows one statue reward as an icon, a name and an amount; the statue dialog fills it with
 * SetRewardItemValue and shows or hides it with SetDisplay.
 */
using UnityEngine;



public class NvVillageStatueRewardItem : MonoBehaviour
{
    public UISprite m_Icon;
    public UILabel m_NameLab;
    public UILabel m_Num;

    private StatueRewardInfo m_Info;
    private bool m_Enable;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Toggles only the three child widgets; the item's own GameObject stays active.
    /// </summary>
    public void SetDisplay(bool bDisp)
    {
        m_Icon.gameObject.SetActive(bDisp);
        m_NameLab.gameObject.SetActive(bDisp);
        m_Num.gameObject.SetActive(bDisp);
    }
    public void SetRewardItemValue(StatueRewardInfo info)
    {
        m_Info = info;
        m_Icon.spriteName = m_Info.icon_name;
        m_NameLab.text = m_Info.reward_name;
        // A negative amount leaves the count blank, while 5 shows "+5".
        if (m_Info.reward_num >= 0)
        {
            m_Num.text = "+" + m_Info.reward_num.ToString();
        }
        else
        {
            m_Num.text = string.Empty;
        }
    }
}
