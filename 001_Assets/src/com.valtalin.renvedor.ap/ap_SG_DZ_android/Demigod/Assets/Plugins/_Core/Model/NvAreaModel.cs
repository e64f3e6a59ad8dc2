/*
 * Holds the area screen's state: the selected icon, icons keyed by dungeon id string, and region
 * entries sorted by position; AddModel throws on a repeated id.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvAreaModel : ModelBase
{
    public IconModel mCurrentIconModel;

    public Dictionary<string, IconModel> mIconModelMap = new Dictionary<string, IconModel>();
    public SortedDictionary<int, RegionMapBase> mSortedModelMap = new SortedDictionary<int, RegionMapBase>();
         
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void AddModel(string id, IconModel iconModel)
    {
        mIconModelMap.Add(id, iconModel);
    }
}
