/*
 * Holds the data for a series of collections and the gift tied to it, plus a per-collection count
 * that remembers its previous value and sets a flag whenever the count grows.
 */
using System.Collections.Generic;

public class CollectionSeries
{
    /// <summary>
    /// Starts empty and is filled from outside; the int key is whatever the caller chooses.
    /// </summary>
    public Dictionary<int, Collection>  m_Collections = new Dictionary<int,Collection>();
    
    public string   m_IconName; 
    public string   m_GiftIconName = string.Empty; 
    public string   m_SeriesName;    
    public string   m_SeriesDesc;
    public int      m_SeriesId;
    public string   m_GiftName;
    public string   m_GiftDesc;
    public int      m_GiftId;
    public MsgSeriesReward m_GiftRaw;
}

public class Collection
{
    public string   m_IconName;
    public string   m_CollectionName;
    public string   m_CollectionDesc;
    public int      m_TrapAmount;
    public int      m_CollectionId;
    public int      m_MaxAmount;

    private int     m_Amount;
    private int     m_PrevAmount;

    public bool     isRobbed = false;

    public int Amount
    {
        get { return m_Amount; }
        // Assigning the same value does nothing, so PrevAmount keeps the value from before the
        // last real change. For example, going from 3 to 5 sets PrevAmount to 3 and isRobbed to
        // true. Going from 5 to 2 sets PrevAmount to 5 and leaves isRobbed as it was, since this
        // setter never clears the flag.
        set 
        {         
            if (m_Amount != value)
            {
                if (m_Amount < value) isRobbed = true;

                m_PrevAmount = m_Amount;
                m_Amount = value;
            }
        }
    }

    public int PrevAmount
    {
        get { return m_PrevAmount; }
        set { m_PrevAmount = value; }
    }
}
