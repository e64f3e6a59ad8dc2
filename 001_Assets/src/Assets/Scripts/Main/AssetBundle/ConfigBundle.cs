/*
 * Defines a ScriptableObject holding the config text assets and preloaded objects, plus a
 * serializable pair of key and value lists that converts to and from a Dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class ConfigBundle : ScriptableObject
{
    public List<TextAsset> configList;
    public List<ScriptableObject> preLoadList;
}

[Serializable]
public class ScriptableDictionary<K, V>
{
    public List<K> keys;
    public List<V> values;

    public Dictionary<K, V> ToDictionary()
    {
        Dictionary<K, V> outDic = new Dictionary<K, V>();
        if (keys == null || values == null)
        {
            return outDic;
        }
        // Pairs keys and values by index up to the shorter list, so 3 keys and 2 values give 2
        // entries; a repeated key makes Add throw.
        int minLen = Mathf.Min(keys.Count, values.Count);
        for (int i = 0; i < minLen; i++)
        {
            outDic.Add(keys[i], values[i]);
        }
        return outDic;
    }

    public static T ToScriptDic<T>(Dictionary<K, V> dic) where T : ScriptableDictionary<K, V>, new()
    {
        T outObj = new T() { keys = new List<K>(), values = new List<V>() };
        if (dic == null)
        {
            return outObj;
        }
        // Keys and values are appended in the dictionary's enumeration order, which keeps them
        // aligned by index.
        foreach (var kv in dic)
        {
            outObj.keys.Add(kv.Key);
            outObj.values.Add(kv.Value);
        }
        return outObj;
    }
}
