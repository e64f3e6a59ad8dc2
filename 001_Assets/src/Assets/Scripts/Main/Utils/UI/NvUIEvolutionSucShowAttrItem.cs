/*
 * Fills one attribute row of an evolution result with a name, the old value and the new value, and
 * can replay the object's default animation from its start; GetAnimLength returns that clip's
 * length.
 */
using UnityEngine;

public class EvolutionSucShowAttrItem : MonoBehaviour
{
    public UILabel m_AttrName;
    public UILabel m_LastNum;
    public UILabel m_CurNum;
    private string m_FontColor	=	NvGlobalFunc.TextColorBlack;
    private string m_ValueColor = "[0a5024]";

    /// <summary>
    /// Activates the row first, and stops any running animation, so with isplayanim false the row
    /// is shown without it.
    /// </summary>
    public void Apply(int lastnum, int curnum, string name, bool isplayanim)
    {
        SetVisable(true);
        
        m_AttrName.text = m_FontColor + name;
        m_LastNum.text	=	m_FontColor+lastnum.ToString();
        m_CurNum.text = m_ValueColor + curnum.ToString();

        // The implicit bool check skips the stop when no Animation component is attached.
        if (animation)
        {
            animation.Stop();
          
        }
        if(isplayanim)
        {
            PlayAnim();
        }
        
    }

    private void PlayAnim()
    {
        // Rewinding to time zero makes each call replay from the start.
        animation[animation.clip.name].time	= 0.0f;
        animation.Play();
    }

    public float GetAnimLength()
    {
      return animation[animation.clip.name].length;
    }

    public void SetVisable(bool isvis)
    {
        this.gameObject.SetActive(isvis);
    }
}
