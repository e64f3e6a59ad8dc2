/*
 * One entry button in the activity dialog's list. The owning dialog sets its title and status. The
 * status picks which of four badge sprites is visible, and SetBtn switches the background sprite
 * and label colour between the selected and unselected look. When clicked, the button shows itself
 * as selected and then reports itself to its owner.
 */
using UnityEngine;

public class NvActivityBtn : MonoBehaviour
{
    public ActivityDlg owner = null;

    public int m_Index = -1;
    public UILabel m_LabelName = null;

    public UISprite m_ImgSignNew = null;
    public UISprite m_ImgSignReward = null;
    public UISprite m_ImgSignAva = null;
    public UISprite m_ImgSignLimited = null;
    public UISprite m_ImgBG = null;

    private Color BlackColor = new Color(0f, 0f, 0f, 1f);
    private Color WhiteColor = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Selected uses the di21_on background with white text; unselected uses di21_off with black
    /// text.
    /// </summary>
    public void SetBtn(bool isSelected)
    {
        if (isSelected)
        {
            m_ImgBG.spriteName = "di21_on";
            m_LabelName.color = WhiteColor;
        }
        else
        {
            m_ImgBG.spriteName = "di21_off";
            m_LabelName.color = BlackColor;
        }
    }

    public void SetTitle(string str)
    {
        m_LabelName.text = str;
    }

    /// <summary>
    /// At most one badge is shown: 1 limited, 2 new, 3 reward, 4 the m_ImgSignAva badge, 0 none.
    /// Any other value leaves the badges as they were.
    /// </summary>
    public void SetStatus(int _status)
    {
        TweenScale tween = new TweenScale();
        switch (_status)
        {
            case 0:
                m_ImgSignAva.gameObject.SetActive(false);
                m_ImgSignLimited.gameObject.SetActive(false);
                m_ImgSignNew.gameObject.SetActive(false);
                m_ImgSignReward.gameObject.SetActive(false);
                break;
            case 4:
                m_ImgSignAva.gameObject.SetActive(true);
                m_ImgSignLimited.gameObject.SetActive(false);
                m_ImgSignNew.gameObject.SetActive(false);
                m_ImgSignReward.gameObject.SetActive(false);
                break;
            case 1:
                m_ImgSignAva.gameObject.SetActive(false);
                m_ImgSignLimited.gameObject.SetActive(true);
                m_ImgSignNew.gameObject.SetActive(false);
                m_ImgSignReward.gameObject.SetActive(false);
                break;
            case 2:
                m_ImgSignAva.gameObject.SetActive(false);
                m_ImgSignLimited.gameObject.SetActive(false);
                m_ImgSignNew.gameObject.SetActive(true);
                m_ImgSignReward.gameObject.SetActive(false);
                break;
            case 3:
                m_ImgSignAva.gameObject.SetActive(false);
                m_ImgSignLimited.gameObject.SetActive(false);
                m_ImgSignNew.gameObject.SetActive(false);
                m_ImgSignReward.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Only this button is switched to selected here. The owner receives it through
    /// OnActivityBtnSelected, and nothing is reported when owner is unset.
    /// </summary>
    private void OnSelectClicked()
    {
        SetBtn(true);
        if (owner != null)
        {
            owner.OnActivityBtnSelected(this);
        }
    }
}
