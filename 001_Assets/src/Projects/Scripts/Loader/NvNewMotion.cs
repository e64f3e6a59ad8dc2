/*
 * Holds per-character motion tables in a ScriptableObject and converts implicitly both ways to a
 * plain Dictionary of CharMotionTable, casting each entry between NewCharMotionTable and
 * CharMotionTable; a null source converts to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


#region save in memory

public class NvNewMotion : ScriptableObject
{
    /// <summary>
    /// root of motion, keyed by char id; every char has its motion data
    /// </summary>
    [Serializable]
    public class RootMotionTable : ScriptableDictionary<string, NewCharMotionTable>
    {
    }
    public RootMotionTable m_MotionTable = new RootMotionTable();


    /// <summary>
    /// Builds a fresh dictionary on each conversion, so adding or removing keys in the result
    /// leaves the asset's table unchanged.
    /// </summary>
    public static implicit operator Dictionary<string, CharMotionTable>(NvNewMotion newTable)
    {
        if (newTable == null)
            return null;

        Dictionary<string, CharMotionTable> retTable = new Dictionary<string, CharMotionTable>();
        foreach (var kv in newTable.m_MotionTable.ToDictionary())
        {
            retTable.Add(kv.Key, (CharMotionTable)kv.Value);
        }
        return retTable;
    }
    public static implicit operator NvNewMotion(Dictionary<string, CharMotionTable> oldTable)
    {
        if (oldTable == null)
            return null;

        // A new in-memory instance is created on every conversion; nothing here saves it as an
        // asset.
        NvNewMotion newTable = ScriptableObject.CreateInstance<NvNewMotion>();

        Dictionary<string, NewCharMotionTable> rootDic = new Dictionary<string, NewCharMotionTable>();
        foreach (var kv in oldTable)
        {
            rootDic.Add(kv.Key , (NewCharMotionTable)kv.Value);
        }

        // Packs the plain dictionary into the serializable RootMotionTable form that the asset
        // stores.
        newTable.m_MotionTable = ScriptableDictionary<string, NewCharMotionTable>.ToScriptDic<RootMotionTable>(rootDic);
        return newTable;
    }
}
#endregion
