/*
 * A serializable group of three labels for an item's name, its description, and its mItemRegLevel
 * value.
 */
using System;
using UnityEngine;

[Serializable]
public class NvItemDisplayGroup
{
    public NvUILabel mItemName;
    public NvUILabel mItemDesc;
    public NvUILabel mItemRegLevel;
}
