/*
 * Holds one battle character's forming data, current HP and MP, buffs in a list and a string-keyed
 * map, and slot index.
 */
using UnityEngine;
using System.Collections.Generic;
//using NvGame.Event;

public class BattleCharaDesc
{
    public NvFormingProxy.FormingCharacter mFormData;
    public int mHP;
    public int mMP;
    public List<BuffQueueItem> mBuff = new List<BuffQueueItem>();
    public Dictionary<string, BuffQueueItem> mDictBuff = new Dictionary<string, BuffQueueItem>();
    /// <summary>
    /// Starts at -1 until a slot index is assigned.
    /// </summary>
    public int mIndexSlot = -1;
}
