/*
 * Shows a star rating as a row of star images, plus an optional experience label and caption.
 * Awake hides every star and both labels and caches the localization manager. SetStar stores the
 * rating and experience, lights up to three stars and fills the labels. SetVisable either hides
 * everything, or reactivates the labels and reapplies the stored values through SetStar.
 */
using UnityEngine;

//星级组控件，绑定在需要显示星级的地方，如卡包中
//根据传进来的数据，自动刷新星级状态和经验条

public class NvCharaStarGroup : MonoBehaviour
{
    public NvUIImage[] starlist;            //可用显示的星级数组
    public int m_StarNum = 0;                  //星级数
    public int m_StarCur = 0;               //当前经验
    public int m_StarMax = 0;               //升级到下一级所需经验(0为满级)
    public UILabel m_StarValue;             //用于显示 当前经验/所需经验 
    public UILabel m_StarText;              //用于显示 "星级强化" 字样
    /// <summary>
    /// When true, stars beyond the rating stay visible with the unchecked sprite instead of being
    /// hidden.
    /// </summary>
    public bool m_IsShowStarFull;

    NvLocalizationManager m_LocalMgr = null;
    

	void Awake()
    {
        for (int i = 0; i < starlist.Length; i++)
        {
            if (starlist[i] != null)
            {
                starlist[i].setVisible(false);
            }
        }
        if (m_StarValue != null)
        {
            m_StarValue.gameObject.SetActive(false);
        }
        if (m_StarText != null)
        {
            m_StarText.gameObject.SetActive(false);
        }

        // SetStar reads this cached manager for the caption, so Awake must run before SetStar
        // whenever m_StarText is set.
        m_LocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
	}

    //设置星级数
    public void SetStar(int starnum, int curstar, int maxstar)
    {
        m_StarNum = starnum;
        m_StarCur = curstar;
        m_StarMax = maxstar;

        // At most three stars are lit; e.g. starnum 5 with four images lights indexes 0 to 2 and
        // treats index 3 as unearned, while a starnum of 0 or less lights none.
        int num = Mathf.Min(starnum, 3);

        for (int i = 0; i < starlist.Length; i++)
        {
            if (i > num - 1)
            {
                if (m_IsShowStarFull)
                {
                    starlist[i].setVisible(true);
                    NvGlobalFunc.SetCheckSprite(starlist[i], false);
                }
                else
                {
                    starlist[i].setVisible(false);
                }
            }
            else
            {
                starlist[i].setVisible(true);
                NvGlobalFunc.SetCheckSprite(starlist[i], true);
            }
        }

        //只有卡牌右边才有经验条
        if (m_StarValue != null)
        {
           // Prints the raw values, e.g. curstar 30 and maxstar 100 give "(30/100)"; a maxstar of
           // 0 still prints "/0".
           m_StarValue.text = "(" + curstar + "/" + maxstar + ")";
        }
        if (m_StarText != null)
        {
            m_StarText.text = m_LocalMgr.GetValue("StarSlot") ;
        }
    }

    public void SetVisable(bool isvis)
    {
        if (!isvis)
        {
            for (int i = 0; i < starlist.Length; i++)
            {
                starlist[i].setVisible(false);
            }
            if (m_StarValue != null)
            {
                m_StarValue.gameObject.SetActive(false);
            }
            if (m_StarText != null)
            {
                m_StarText.gameObject.SetActive(false);
            }
        }
        else
        {
            if (m_StarValue != null)
            {
                m_StarValue.gameObject.SetActive(true);
            }
            if (m_StarText != null)
            {
                m_StarText.gameObject.SetActive(true);
            }

            // Re-running SetStar restores the stars from the stored values, since hiding turned
            // every star off.
            SetStar(m_StarNum, m_StarCur, m_StarMax);
        }
    }
}
