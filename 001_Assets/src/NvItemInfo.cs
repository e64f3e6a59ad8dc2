/*
 * Plain item data that NvItemSellDlg.Play reads. itemId defaults to -1 until it is assigned.
 */
using UnityEngine;

public class NvItemInfo
{
    public int itemId = -1;
    public string itemName;
    public string iconName;
    public Vector3 iconScale;
    public int itemMaxNum;
    public int itemPrice;
    public string coinName;
}
