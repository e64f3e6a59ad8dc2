/// <summary>
/// Keeps its data in public fields and has no methods, so any code holding an instance reads and
/// changes the fields directly; every field starts as an empty collection or array, not null.
/// </summary>
public class NvCharaListDataCache
{
    public System.Collections.Generic.List
        <NvPlayerData.NvCharaAttrData> mCharaList
        = new System.Collections.Generic.List
        <NvPlayerData.NvCharaAttrData>();
    public System.Collections.Generic.Dictionary
        <string, DictItem> mCharaDict
        = new System.Collections.Generic.Dictionary
        <string, DictItem>();
    /// <summary>
    /// Two-level lookup: the outer string key selects an inner dictionary that maps its own string
    /// keys to CommonRes values.
    /// </summary>
    public System.Collections.Generic.Dictionary
        <string, System.Collections.Generic.Dictionary
        <string, CommonRes>> mCharaRes
        = new System.Collections.Generic.Dictionary
        <string, System.Collections.Generic.Dictionary
        <string, CommonRes>>();
    /// <summary>
    /// Fixed at 60 slots, each null until assigned; an index outside 0 to 59 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public NvPlayerData.NvEquipAttrData[]
        mEquipInBag = new NvPlayerData.NvEquipAttrData[60];
    public  NvPlayerData.NvCraftAttrData[]
        mCraftInBag = new NvPlayerData.NvCraftAttrData[60];
    /// <summary>
    /// Reading an absent key through the indexer throws KeyNotFoundException, so TryGetValue suits
    /// keys that may be missing.
    /// </summary>
    public System.Collections.Generic.Dictionary
        <string, int> mEquipCollection = new System.Collections.Generic.Dictionary
        <string, int>();
    public System.Collections.Generic.Dictionary
        <string, int> mCraftCollection = new System.Collections.Generic.Dictionary
        <string, int>();
}
