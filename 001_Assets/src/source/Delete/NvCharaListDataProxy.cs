/*
 * Fetches one player's character list from the server and caches it as lists, lookup tables,
 * fixed-size bag arrays and item counts for other code to read. RequestCharaListdata posts the
 * request, and the network handler answers through OnOk or OnFailed. On a successful reply OnOk
 * rebuilds each cache from that one message and then notifies listeners. Each collection is
 * cleared before it is refilled, so the cache reflects only the latest successful reply. The
 * properties return the live collections, so a caller who changes them changes the cached state
 * until the next refresh.
 */
using UnityEngine;
using NetworkUtils;
using System.Collections.Generic;
using Ixdalor = Ixdalor.ServiceLibraries.ObjectStore;
using Ixdalor.ServiceLibraries.ObjectStore.Messages;
using Ixdalor.ServiceLibraries.ObjectStore.Messages.Responses;
using Ixdalor.ServiceLibraries.Notification.Messages;
using Ixdalor.ServiceLibraries.Notification.Messages.Responses;
using Ixdalor.ServiceLibraries.Avatar.Messages.Responses;
using Ixdalor.ServiceLibraries.Avatar.Messages;

public class NvCharaListDataProxy : NvProxy
{
    /// <summary>
    /// Guild info from the last successful reply; null until one arrives.
    /// </summary>
    protected CharaGuildInfo            mGuildInfo;

    /// <summary>
    /// Cloned character entries with name, portrait and item icon names filled in, reordered by
    /// RangeCharaList after each refresh.
    /// </summary>
    protected List<NvPlayerData.NvCharaAttrData>            mCharaList      = new List<NvPlayerData.NvCharaAttrData>();
    protected List<NvPlayerData.NvPetAttrData>              mPetList        = new List<NvPlayerData.NvPetAttrData>();

    /// <summary>
    /// Shallow copies of the message's name table and resource table; the inner resource
    /// dictionaries are the same objects the message holds.
    /// </summary>
    protected Dictionary<string, DictItem>                  mCharaDict      = new Dictionary<string, DictItem>();
    protected Dictionary<string, Dictionary<string, CommonRes>> mCharaRes   = new Dictionary<string, Dictionary<string, CommonRes>>();

    /// <summary>
    /// Fixed 60 slots each; slots past the reply's item count stay null, and items beyond 60 are
    /// dropped with a warning.
    /// </summary>
    protected NvPlayerData.NvEquipAttrData[]                mEquipInBag     = new NvPlayerData.NvEquipAttrData[60];
    protected NvPlayerData.NvCraftAttrData[]                mCraftInBag     = new NvPlayerData.NvCraftAttrData[60];

    /// <summary>
    /// Item id as a string mapped to how many the player owns, counting items in the bag and items
    /// worn by characters.
    /// </summary>
    protected Dictionary<string, int>                       mEquipCollection = new Dictionary<string, int>();
    protected Dictionary<string, int>                       mCraftCollection = new Dictionary<string, int>();
    public NvCharaListDataProxy() {
    }


    public List<NvPlayerData.NvCharaAttrData> CharaList{ get{ return mCharaList; } }
    public List<NvPlayerData.NvPetAttrData> PetList{ get{ return mPetList; } }

    public CharaGuildInfo GuildInfo{ get{ return mGuildInfo; } }

    public Dictionary<string, DictItem> CharaDict { get { return mCharaDict; } }
    public Dictionary<string, Dictionary<string, CommonRes>> CharaRes { get { return mCharaRes; } }

    public NvPlayerData.NvEquipAttrData[] EquipInBag { get { return mEquipInBag; } }
    public NvPlayerData.NvCraftAttrData[] CraftInBag { get { return mCraftInBag; } }

    public Dictionary<string, int> EquipCollection { get { return mEquipCollection; } }
    public Dictionary<string, int> CraftCollection { get { return mCraftCollection; } }

    /// <summary>
    /// Only sends the request; no cache changes until the reply reaches OnOk or OnFailed.
    /// </summary>
    public void RequestCharaListdata(string player_id)
    {
        NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST );
        arg.addOrSetField("tgt_player_id", player_id);

        NvNetworkHandler.getInstance().postCommand( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, arg, OnOk, OnFailed );
    }

    /// <summary>
    /// Listeners are notified after the caches are rebuilt, so they can read the new data.
    /// NotifySuccess also runs when isSuccess is false, and in that case the caches keep their
    /// previous contents.
    /// </summary>
    private void OnOk(uint msgId, object obj, object userObj) {
        MsgBase msgBase = obj as MsgBase;
        MsgCharaList msg = obj as MsgCharaList;
        if (msgBase.isSuccess) {
            switch(msgId) {
            case (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
                UpdateCharaList(obj as MsgCharaList);
                UpdatePetList(obj as MsgCharaList);
                UpdateDict_Res(obj as MsgCharaList);
                UpdateEquip_CraftList(obj as MsgCharaList);
                UpdateGuild(obj as MsgCharaList);
                break;
            default:
                break;
            }
        } else {
            //error
        }

        NotifySuccess(msgId, obj, userObj);
    }

    /// <summary>
    /// Passes the error straight to listeners and leaves every cache untouched.
    /// </summary>
    private void OnFailed(uint msgId, string errMessage, object userObj) {
        NotifyFailed(msgId, errMessage, userObj);
    }

    void UpdateGuild(MsgCharaList msg) {
        mGuildInfo = msg.guild_info;
    }

    /// <summary>
    /// Each pet is cloned, then given its display name from the message's name table and a portrait
    /// from the resource entry keyed by its pet_id string and "0". If no resource is found, the
    /// clone keeps the portrait it already had.
    /// </summary>
    void UpdatePetList(MsgCharaList msg)
    {
        Utility.DebugLog("====> UpdatePetList");
        mPetList.Clear();

        foreach (NvPlayerData.NvPetAttrData petData in msg.pet_list)
        {
            NvPlayerData.NvPetAttrData pet = new NvPlayerData.NvPetAttrData();

            pet = petData.Clone();
            string name = msg.GetDictName(pet.pet_id);
            pet.charaName = name;
            CommonRes res = msg.GetCommRes(pet.pet_id.ToString(), "0");
            if (res != null)
            {
                pet.charaPortrait = res.res_filename;
            }

            mPetList.Add(pet);
        }

    }

    /// <summary>
    /// Builds clones of each character with name and portrait resolved the same way as pets. The
    /// equip and craft dictionaries are replaced with new dictionaries whose items carry icon
    /// names. The list is sorted only after every character has been added.
    /// </summary>
    void UpdateCharaList(MsgCharaList msg) {
        mCharaList.Clear();

        foreach (NvPlayerData.NvCharaAttrData charaData in msg.chara_list) {
            NvPlayerData.NvCharaAttrData chara = new NvPlayerData.NvCharaAttrData();

            chara = charaData.Clone();
            string name = msg.GetDictName(chara.chara_id); 
            chara.charaName = name;
            CommonRes res = msg.GetCommRes(chara.chara_id.ToString(), "0");
            if (res != null) {
                chara.charaPortrait = res.res_filename;
            }

            // After these checks isNaked is false when either equip or craft is present, and true
            // only when both are null.
            if (charaData.equip != null || charaData.craft != null) {
                chara.isNaked = false;
            } else {
                chara.isNaked = true;
            }

            if (charaData.equip == null && charaData.craft == null) {
                chara.isNaked = true;
                chara.equip = null;
                chara.craft = null;
            }
            
            if (charaData.equip != null) {
                chara.isNaked = false;
                chara.equip = EquipClone(msg, charaData);
            }
            
            if (charaData.craft != null) {
                chara.isNaked = false;
                chara.craft = CraftClone(msg, charaData);
            }

            mCharaList.Add(chara);
        }

        RangeCharaList();
    }

    /// <summary>
    /// Pairwise swap sort. Characters with a nonzero position go before those with position 0, and
    /// each group is ordered by ascending chara_id, not by position value. Example with (position,
    /// id) entries (0,5),(2,9),(1,3): the first pass ends with (1,3),(0,5),(2,9), and the second
    /// pass yields (1,3),(2,9),(0,5).
    /// </summary>
    void RangeCharaList() {
        for (int i = 0; i < mCharaList.Count; i++) {
            
            for (int j = i + 1; j < mCharaList.Count; j++) {

                NvPlayerData.NvCharaAttrData tmp = null;
                
                // A placed entry at i with an unplaced one at j is never swapped, which keeps
                // placed entries ahead of unplaced ones.
                if (mCharaList[i].position == 0 && mCharaList[j].position != 0) {
                    // Every swap stores fresh clones, so after sorting the list holds different
                    // objects than the ones UpdateCharaList added.
                    tmp = mCharaList[i].Clone();
                    mCharaList[i] = mCharaList[j].Clone();
                    mCharaList[j] = tmp.Clone();
                    tmp = null;  
                } else if (mCharaList[i].position == 0 && mCharaList[j].position == 0) {
                    if (mCharaList[i].chara_id > mCharaList[j].chara_id) {
                        tmp = mCharaList[i].Clone();
                        mCharaList[i] = mCharaList[j].Clone();
                        mCharaList[j] = tmp.Clone();
                        tmp = null;
                    }
                } else if (mCharaList[i].position != 0 && mCharaList[j].position != 0) {
                    if (mCharaList[i].chara_id > mCharaList[j].chara_id) {
                        tmp = mCharaList[i].Clone();
                        mCharaList[i] = mCharaList[j].Clone();
                        mCharaList[j] = tmp.Clone();
                        tmp = null;  
                    }
                }
            }
        }
    }

    /// <summary>
    /// The new dictionary has the same keys and the same item objects as the character's equip.
    /// Setting iconName therefore also changes the message's own entries, and the reassignment on
    /// the last step writes back the same object.
    /// </summary>
    Dictionary<string, NvPlayerData.NvEquipAttrData> EquipClone(MsgCharaList msg, NvPlayerData.NvCharaAttrData chara) {
        Dictionary<string, NvPlayerData.NvEquipAttrData> equip = new Dictionary<string, NvPlayerData.NvEquipAttrData>();
        foreach (KeyValuePair<string, NvPlayerData.NvEquipAttrData> pair in chara.equip) {
            equip.Add(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, NvPlayerData.NvEquipAttrData> pair in chara.equip) {
            CommonRes res = msg.GetCommRes(pair.Value.equip_id.ToString(), "0");
            
            if (res != null) {
                pair.Value.iconName = res.res_filename;
            }
            
            equip[pair.Key] = pair.Value;
        }

        return equip;
    }

    /// <summary>
    /// Works the same way as EquipClone, for craft items keyed by craft_id.
    /// </summary>
    Dictionary<string, NvPlayerData.NvCraftAttrData> CraftClone(MsgCharaList msg, NvPlayerData.NvCharaAttrData chara) {
        Dictionary<string, NvPlayerData.NvCraftAttrData> craft = new Dictionary<string, NvPlayerData.NvCraftAttrData>();
        foreach (KeyValuePair<string, NvPlayerData.NvCraftAttrData> pair in chara.craft) {
            craft.Add(pair.Key, pair.Value);
        }
        
        foreach (KeyValuePair<string, NvPlayerData.NvCraftAttrData> pair in chara.craft) {
            CommonRes res = msg.GetCommRes(pair.Value.craft_id.ToString(), "0");
            
            if (res != null) {
                pair.Value.iconName = res.res_filename;
            }
            
            craft[pair.Key] = pair.Value;
        }

        return craft;
    }

    /// <summary>
    /// The source entries come from dictionaries, so Add cannot meet a duplicate key after Clear.
    /// </summary>
    void UpdateDict_Res(MsgCharaList msg) {
        mCharaDict.Clear();

        foreach (KeyValuePair<string, DictItem> kvp in msg.dict) {
            mCharaDict.Add(kvp.Key, kvp.Value);
        }

        mCharaRes.Clear();
        foreach (KeyValuePair<string, Dictionary<string, CommonRes>> kvp in msg.resource) {
            mCharaRes.Add(kvp.Key, kvp.Value);
        }
    }

    /// <summary>
    /// Bag slots are filled in the enumeration order of the message's dictionaries, and each slot
    /// holds a clone. Icon names are set on the clone only.
    /// </summary>
    void UpdateEquip_CraftList(MsgCharaList msg) {
        //Equip in User Bag.
        for (int i = 0; i < mEquipInBag.Length; i++) {
            mEquipInBag[i] = null;
        }
        int index = 0;
        foreach (KeyValuePair<string, NvPlayerData.NvEquipAttrData> kvp in msg.equip_list) {
            // Example: 65 bag items fill slots 0 to 59, the loop stops when index reaches 60, and
            // the warning reports 65 against 60.
            if (index >= mEquipInBag.Length) {
                Utility.DebugLogWarning("======>    WARNING: player equip in bag(" + msg.equip_list.Count + ") more than the max number(" + mEquipInBag.Length + ")");
                break;
            }
            mEquipInBag[index] = kvp.Value.Clone();

            CommonRes res = msg.GetCommRes(kvp.Value.equip_id.ToString(), "0");
            
            if (res != null) {
                mEquipInBag[index].iconName = res.res_filename;
            }

            index++;
        }

        //Craft in User Bag.
        for (int i = 0; i < mCraftInBag.Length; i++) {
            mCraftInBag[i] = null;
        }
        index = 0;
        foreach (KeyValuePair<string, NvPlayerData.NvCraftAttrData> kvp in msg.craft_list) {
            if (index >= mCraftInBag.Length) {
                Utility.DebugLogWarning("======>    WARNING: player craft in bag(" + msg.craft_list.Count + ") more than the max number(" + mCraftInBag.Length + ")");
                break;
            }
            mCraftInBag[index] = kvp.Value.Clone();

            CommonRes res = msg.GetCommRes(kvp.Value.craft_id.ToString(), "0");
            
            if (res != null) {
                mCraftInBag[index].iconName = res.res_filename;
            }

            index++;
        }        
        
        //Equip Collection.
        mEquipCollection.Clear();
        mCraftCollection.Clear();

        // All items in the bag are counted, including any beyond the 60 array slots. Example: id
        // 1001 twice in the bag gives "1001": 2.
        foreach (KeyValuePair<string, NvPlayerData.NvEquipAttrData> kvp in msg.equip_list) {
            if (!mEquipCollection.ContainsKey(kvp.Value.equip_id.ToString())) {
                mEquipCollection.Add(kvp.Value.equip_id.ToString(), 1);
            } else {
                mEquipCollection[kvp.Value.equip_id.ToString()]++;
            }
        }

        foreach (KeyValuePair<string, NvPlayerData.NvCraftAttrData> kvp in msg.craft_list) {
            if (!mCraftCollection.ContainsKey(kvp.Value.craft_id.ToString())) {
                mCraftCollection.Add(kvp.Value.craft_id.ToString(), 1);
            } else {
                mCraftCollection[kvp.Value.craft_id.ToString()]++;
            }
        }

        // Worn items are read from the message's chara_list, not from mCharaList, and are added to
        // the same counts. Example: if one character also wears id 1001, the count becomes 3.
        foreach (NvPlayerData.NvCharaAttrData chara in msg.chara_list) {
            if (chara.equip != null) {
                foreach (KeyValuePair<string, NvPlayerData.NvEquipAttrData> kvp in chara.equip) {
                    if (!mEquipCollection.ContainsKey(kvp.Value.equip_id.ToString())) {
                        mEquipCollection.Add(kvp.Value.equip_id.ToString(), 1);
                    } else {
                        mEquipCollection[kvp.Value.equip_id.ToString()]++;
                    }
                }
            }

            if (chara.craft != null) {
                foreach (KeyValuePair<string, NvPlayerData.NvCraftAttrData> kvp in chara.craft) {
                    if (!mCraftCollection.ContainsKey(kvp.Value.craft_id.ToString())) {
                        mCraftCollection.Add(kvp.Value.craft_id.ToString(), 1);
                    } else {
                        mCraftCollection[kvp.Value.craft_id.ToString()]++;
                    }
                }
            }
        }
    }
}
