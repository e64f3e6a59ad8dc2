/*
 * Shows a number on a UILabel and, when it changes, flashes the label before showing the new
 * value. SetNum or AddNum store the value and start the flash, and Update then toggles between the
 * flash colour and the label's own colour every m_ColorChgTime seconds until m_FlashingTime runs
 * out, then restores the colour and writes the new number. While it flashes, the label still shows
 * the old number. The Value property and SetNum with NoBlink write the text at once with no flash.
 */
using UnityEngine;

/* ==================================================================
 * This class is objective of controlling advancing number for player
 * information like gold ruby stones stamina etc. 
 * ==================================================================
 */
public class NvAdvanceNumber : MonoBehaviour
{
    public enum E_AN_STATUS
    {
        STAT_START,
        STAT_UPDATING,
        STAT_FIN,
        STAT_IDEL
    }
	
    public UILabel m_NumLab;
    public float m_FlashingTime = 1.0f;
    public float m_ColorChgTime = 0.1f;
    public Color m_FlashingColorAdd = Color.green;
    public Color m_FlashingColorSub = Color.red;

    E_AN_STATUS m_Status = E_AN_STATUS.STAT_IDEL;
    /// <summary>
    /// -1 until a value is set or read from the label in Start.
    /// </summary>
    int m_NumValue = -1;
    float m_StartTime = 0f;
    float m_StartChgColorTime = 0f;

    Color m_OriginalColor;
    Color m_FlashingColor;

    /// <summary>
    /// Set by SetNum, so Start does not overwrite an earlier SetNum with the label's text.
    /// </summary>
    bool m_ValueSet;

    public int Value
    {
        get{return m_NumValue;}
        set
        {
            if (m_NumValue != value)
            {
                m_NumValue = value;
                m_NumLab.text = value.ToString();
            }
        }
    }

    // Use this for initialization
    void Start ()
    {
        if (m_NumLab == null)
        {
            m_NumLab = gameObject.GetComponent<UILabel>();
        }

        if (m_NumLab == null)
        {
            Utility.DebugLogError("Pls assign UILabel!!", null);
        }

        // Only when no value was set before Start is the label's text parsed; if parsing fails,
        // TryParse leaves 0.
        if (!m_ValueSet && !string.IsNullOrEmpty(m_NumLab.text))
        {
            if (!int.TryParse(m_NumLab.text, out m_NumValue))
            {
                Utility.DebugLog("Label's text not a valid number!!!!!!!! " + m_NumLab.text, null);
            }
        }
    }
	
    // Update is called once per frame
    void Update ()
    {
        switch (m_Status)
        {
            case E_AN_STATUS.STAT_IDEL:
                break;

            // The first frame only counts time; colour changes start in STAT_UPDATING.
            case E_AN_STATUS.STAT_START:
                m_StartTime += UnityEngine.Time.deltaTime;
                m_StartChgColorTime += UnityEngine.Time.deltaTime;
                m_Status = E_AN_STATUS.STAT_UPDATING;
                break;

            case E_AN_STATUS.STAT_UPDATING:
                m_StartTime += UnityEngine.Time.deltaTime;
                m_StartChgColorTime += UnityEngine.Time.deltaTime;
                
                if (m_StartTime > m_FlashingTime)
                {
                    m_Status = E_AN_STATUS.STAT_FIN;
                }
                else if (m_StartChgColorTime > m_ColorChgTime)
                {
                    m_StartChgColorTime = 0;
                    // Toggles colour, so with the defaults (1 s, 0.1 s) the label swaps about ten
                    // times.
                    if (!m_NumLab.color.Equals(m_FlashingColor))
                    {
                        m_NumLab.color = m_FlashingColor;
                    }
                    else
                    {
                        m_NumLab.color = m_OriginalColor;
                    }   
                }
                break;

            case E_AN_STATUS.STAT_FIN:
                // Restores the label's own colour and only now shows the new number.
                m_NumLab.color = m_OriginalColor;
                m_NumLab.text = m_NumValue.ToString();
                m_Status = E_AN_STATUS.STAT_IDEL;
                break;
            default:
                break;
        }
    }

    //+--------------------------------
    //+ The api of the class
    //+--------------------------------

    public void SetNum(int i, bool NoBlink = false)
    {
        m_ValueSet = true;
        if (i == m_NumValue)
        {
            return;
        }

        if (NoBlink)
        {
            m_NumValue = i;
            m_NumLab.text = i.ToString();
        }
        else
        {
            // The colour is taken only when idle, so a SetNum during a flash does not save the
            // flash colour as the label's own colour.
            if (m_Status == E_AN_STATUS.STAT_IDEL)
            {
                m_OriginalColor = m_NumLab.color;
            }

            // Green when the number rises, red when it falls, e.g. 100 to 120 flashes green and
            // then shows 120.
            if (i > m_NumValue)
            {
                m_FlashingColor = m_FlashingColorAdd;
            }
            else if (i < m_NumValue)
            {
                m_FlashingColor = m_FlashingColorSub;
            }

            // Both timers restart, so a new value mid-flash gets a full flash.
            m_StartTime = 0;
            m_StartChgColorTime = 0;
            m_NumValue = i;
            m_Status = E_AN_STATUS.STAT_START;
        }
    }

    public void AddNum(int i)
    {
        if (i == 0)
        {
            return;
        }
		
        if (i > 0)
        {
            m_FlashingColor = m_FlashingColorAdd;
        }
        else if (i < 0)
        {
            m_FlashingColor = m_FlashingColorSub;
        }

        if (m_NumLab == null)
        {
            Utility.DebugLogError("Label is null", null);
            return;
        }

        // Adds to the stored value, not to the label text, and flashes through SetNum.
        SetNum(m_NumValue + i);
    }

    public void setVisible(bool flag)
    {
        if (m_NumLab != null)
        {
            m_NumLab.enabled = flag;
        }
    }
}
