/*
 * Holds a queue of shout texts, each repeated ShowCount times before the next is taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvShoutBoxText
{
    public string Text;
    public int ShowCount = 1;

    public NvShoutBoxText(string text, int count)
    {
        Text = text;
        ShowCount = count;
    }
}

public class NvShoutBoxModel : MonoBehaviour
{
    private List<NvShoutBoxText> mShoutBoxTextList = new List<NvShoutBoxText>();

    public void AddShoutBoxText(string text, int count)
    {
        mShoutBoxTextList.Add(new NvShoutBoxText(text, count));
    }

    public void ClearShoutBoxTextList()
    {
        mShoutBoxTextList.Clear();
    }

    public bool HadShoutBoxText()
    {
        return (mShoutBoxTextList.Count > 0);
    }

    public int GetShoutBoxTextNum()
    {
        return mShoutBoxTextList.Count;
    }

    /// <summary>
    /// Example with A×2, B×0, C×1: calls return A, then A, then drop A and B and return C, then
    /// drop C and return false. An entry is removed only on the call after its last showing, and
    /// negative counts are skipped like zero.
    /// </summary>
    public bool GetShoutBoxTextStr(out string str)
    {
        str = string.Empty;
        if (mShoutBoxTextList.Count <= 0)
        {
            return false;
        }

        //以防有设置错误的广播，使得提示广播次数为0的情况下，需满足可以继续读取下一条广播。
        while (mShoutBoxTextList[0].ShowCount <= 0)
        {
            mShoutBoxTextList.RemoveAt(0);
            if (mShoutBoxTextList.Count <= 0)
            {
                return false;
            }
        }

        mShoutBoxTextList[0].ShowCount--;
        str = mShoutBoxTextList[0].Text;
        return true;
    }
}

/// <summary>
/// Serializable so Unity can show and edit SimulateDataList entries in the inspector; loop_num
/// becomes the show count.
/// </summary>
[System.Serializable]
public class ShoutBoxSimulateData
{
    public string message;
    public int loop_num;
}
