/*
 * Plain data pair of an id and a level.
 */
using UnityEngine;

public class TipsData
{
    public int mId;
    public int mLevel = 0;

    public TipsData(int id,int level)
    {
        mId = id;
        mLevel = level;
    }


}
