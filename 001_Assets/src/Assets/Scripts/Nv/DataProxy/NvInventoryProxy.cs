/*
 * Keeps the player's material, item and trap stacks in three dictionaries keyed by id. They are
 * filled from server replies and can also be changed locally. RequestOverlappableItemInventory
 * posts the inventory command. On success OnOk rebuilds all three dictionaries through
 * UpdateInventory and then notifies listeners, while OnFailed only forwards the error. The
 * AddOrUpdate methods and UpdateMetarialInventoryFromBldgContents change single stacks or the
 * material set without a request. GetItems, GetItemsCache and the Find methods read the cache,
 * choosing dictionaries by EInventoryMask bits.
 */
using UnityEngine;
using System.Collections.Generic;
using NetworkUtils;
using NvLitJson;

public class NvInventoryProxy : NvProxy
{
	/// <summary>
	/// Bit flags for GetItems and GetItemsCache, combined with bitwise OR: 3 selects materials and
	/// items, and 7 selects all three.
	/// </summary>
	public enum EInventoryMask
	{
		eIM_MaterialInventory = 0x01,
		eIM_ItemInventory = 0x02,
		eIM_TrapInventory = 0x04,
	}
	
	// overlappable items
	public class NvOverlappableItem
	{
		public int itemId;
		public int itemType;
		public string itemName;
		public string itemDesc;
		/// <summary>
		/// overlappedCount is the current stack size. maxOverlapCount comes from the server's
		/// stack_max, and nothing in this class caps overlappedCount to it.
		/// </summary>
		public int overlappedCount;
		public int maxOverlapCount;
		public int price;		// Gold
		public int mcoin;		// Mcoin
		public int reg_date;
		public string itemIcon;
		public int req_lv;
		public int if_multi;

		public NvOverlappableItem ()
		{
		}
		
		/// <summary>
		/// Copies each field one by one, so the copy can be edited without touching the cached
		/// entry; shared string references are harmless because strings are immutable.
		/// </summary>
		public NvOverlappableItem Clone ()
		{
			NvOverlappableItem ret = new NvOverlappableItem ();
			ret.itemId = itemId;
			ret.itemType = itemType;
			ret.itemName = itemName;
			ret.itemDesc = itemDesc;
			ret.overlappedCount = overlappedCount;
			ret.maxOverlapCount = maxOverlapCount;
			ret.price = price;
			ret.mcoin = mcoin;
			ret.reg_date = reg_date;
			ret.itemIcon = itemIcon;
			ret.req_lv = req_lv;
			ret.if_multi = if_multi;
			return ret;
		}
	}
	
	public class NvTrapTpl
	{
		public int trap_id;
		public string trap_name;
		public string trap_description;
		public string trap_icon;
		public bool is_default;
		
		public NvTrapTpl ()
		{
		}
	}
	
	
	
	private Dictionary<int, NvOverlappableItem> mMaterialInventory = new Dictionary<int, NvOverlappableItem>();
	private Dictionary<int, NvOverlappableItem> mItemInventory = new Dictionary<int, NvOverlappableItem>();
	private Dictionary<int, NvOverlappableItem> mTrapInventory = new Dictionary<int, NvOverlappableItem>();
	
	/// <summary>
	/// Static, so every proxy instance shares it. It stays null until an instance wakes and finds
	/// the TrapTemplate resource, and each later Awake that finds it replaces the table.
	/// </summary>
	public static Dictionary<string, NvTrapTpl> s_trap_tpl = null;		// master


	
	void Awake ()
	{
		TextAsset textAsset = Resources.Load("TXT/TrapTemplate")  as TextAsset;
		if (textAsset != null)
		s_trap_tpl = JsonMapper.ToObject<Dictionary<string, NvInventoryProxy.NvTrapTpl>>(
			textAsset.text
			);	
	}
	
	public void RequestOverlappableItemInventory ()
	{
		bool offlineMode = false;
		
		if (!offlineMode)
		{
			NvNetworkHandler.getInstance().postCommand
			(
				(uint)ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY,
				null,
				new NetworkGenericCallback(OnOk),
				new NetworkGenericErrorCallback(OnFailed),
				false
			);
		}
		else
		{
			// When offlineMode is true, a bundled JSON file is parsed and handed to OnOk as if it
			// were the server reply, so the same update and notify path runs.
			TextAsset textAsset = Resources.Load("TXT/UserData/Offline_OverlappableInventory")  as TextAsset;
			if (textAsset != null)
			{
	    		MsgUserInventory msg = JsonMapper.ToObject<MsgUserInventory>(
		    					textAsset.text
		    					);
		    	OnOk((uint)ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, msg, null);
			}
		}	
	}
	
    private void OnOk(uint msgId, object obj, object userObj)
    {
    	MsgBase msg = obj as MsgBase;
    	// Only a successful inventory reply touches the cache. Listeners are notified below even
    	// when isSuccess is false, so they must check it themselves.
    	if (msg.isSuccess)
    	{    		
    		switch ((ENetworkCmd)(int)msgId)
    		{
    		case ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
    			UpdateInventory (obj as MsgUserInventory);
    			break;
    		default:
    			break;
    		}
    	}
    	else
    	{
    	}
    	
    	NotifySuccess(msgId, obj, userObj);
    }
	
	private void OnFailed(uint msgId, string errMsg, object userObj)
	{
		NotifyFailed(msgId, errMsg, userObj);	
	}
    
	
	/// <summary>
	/// For an existing trap, only the count is overwritten and the name, price and icon are kept. A
	/// new trap is stored as a clone, so later edits to the argument do not reach the cache. Null
	/// is ignored.
	/// </summary>
	public void AddOrUpdateTrap (NvOverlappableItem trap)
	{
		if (trap == null) return;

		if (mTrapInventory.ContainsKey (trap.itemId))
		{
			NvOverlappableItem item = mTrapInventory[trap.itemId];
			item.overlappedCount = trap.overlappedCount;
		}		
		else
		{
			mTrapInventory.Add (trap.itemId, trap.Clone ());
		}
	}
	
	/// <summary>
	/// Same overwrite-or-clone rule as AddOrUpdateTrap, applied to the material dictionary.
	/// </summary>
	public void AddOrUpdateMedicine (NvOverlappableItem medicine)
	{
		if (medicine == null)
		return;
		
		if (mMaterialInventory.ContainsKey (medicine.itemId))
		{
			NvOverlappableItem item = mMaterialInventory[medicine.itemId];
			item.overlappedCount = medicine.overlappedCount;			
		}		
		else
		{
			mMaterialInventory.Add (medicine.itemId, medicine.Clone ());
		}
	}
	
	
	/// <summary>
	/// Unlike the methods above, this adds to the count: a stack of 3 given an atom with amount 2
	/// becomes 5, with no cap at stack_max. The name, description and icon arguments are used only
	/// for a new entry, while type, stack limit and prices are refreshed from the atom in both
	/// cases.
	/// </summary>
	public void AddOrUpdateOverlappedItem (MaterialAtom atom, string itemName = "", string itemDesc = "", string itemIcon = "")
	{
		NvOverlappableItem item = null;
		
		if (mMaterialInventory.ContainsKey (atom.material_id))
		{
			item = mMaterialInventory[atom.material_id];
			item.overlappedCount += atom.amount;
		}		
		else 
		{
			item = new NvOverlappableItem ();
			item.itemId = atom.material_id;
			item.itemName = itemName;
			item.itemDesc = itemDesc;
			item.itemIcon = itemIcon;
			item.overlappedCount = atom.amount;
			mMaterialInventory.Add (atom.material_id, item);
		}
		
		item.itemType = atom.material_type;
		item.maxOverlapCount = atom.stack_max;
		item.price = atom.price;
		item.mcoin = atom.mcoin;
	}
	
    /// <summary>
    /// Replaces only the material dictionary and keeps items and traps. The icon comes from the
    /// resource keyed by the id as a string and "0"; without one, itemIcon stays null.
    /// </summary>
    public void UpdateMetarialInventoryFromBldgContents(MsgConstructionContents msg)
    {
    	mMaterialInventory.Clear ();
    	
    	foreach (MaterialAtom  m in msg.mlist)
    	{
    		NvOverlappableItem item = new NvOverlappableItem ();
    		item.itemId = m.material_id;
    		item.overlappedCount = m.amount;
    		item.maxOverlapCount = m.stack_max;
    		item.itemName = msg.GetDictName (m.material_id);
    		item.itemDesc = msg.GetDictDesc (m.material_id);
    		item.itemType = m.material_type;
			item.price = m.price;
			item.mcoin = m.mcoin;
			
			CommonRes res = msg.GetCommRes ("" + m.material_id, "0");
			if (res != null)
			{
    			item.itemIcon = res.res_filename;    				
			}		

    		mMaterialInventory.Add (item.itemId, item);
    	}
    }	
    
    void UpdateInventory (MsgUserInventory msg)
    {
    	// All three dictionaries are cleared first, so a list that is null in the reply leaves
    	// that inventory empty rather than unchanged.
    	mMaterialInventory.Clear ();
    	mItemInventory.Clear ();
    	mTrapInventory.Clear ();

    	if (null != msg.mlist)
    	{
    		// update material inventory
    		foreach (MaterialAtom  m in msg.mlist)
    		{
    			NvOverlappableItem item = new NvOverlappableItem ();
    			item.itemId = m.material_id;
    			item.overlappedCount = m.amount;
    			item.maxOverlapCount = m.stack_max;
    			item.itemName = msg.GetDictName (m.material_id);
    			item.itemDesc = msg.GetDictDesc (m.material_id);
    			item.itemType = m.material_type;
				item.price = m.price;
				item.mcoin = m.mcoin;
    			
				CommonRes res = msg.GetCommRes ("" + m.material_id, "0");
				if (res != null)
				{
    				item.itemIcon = res.res_filename;    				
				}

    			// Dictionary.Add throws on a repeated id, which would stop the rebuild with later
    			// lists still empty.
    			mMaterialInventory.Add (item.itemId, item);
    		}
    	}

    	if (null != msg.ilist)
    	{
    		// update Item Inventory
    		foreach (ItemAtom  i in msg.ilist)
    		{
    			NvOverlappableItem item = new NvOverlappableItem ();
    			item.itemId = i.item_id;
    			item.itemType = i.item_type;
    			item.overlappedCount = i.amount;
    			item.maxOverlapCount = i.stack_max;
    			item.itemName = msg.GetDictName (i.item_id);
    			item.itemDesc = msg.GetDictDesc (i.item_id);
				item.price = i.price;
				item.mcoin = i.mcoin;
				item.req_lv = i.req_lv;
				item.if_multi = i.if_multi;
    			
				CommonRes res = msg.GetCommRes ("" + i.item_id, "0");
				if (res != null)
				{
    				item.itemIcon = res.res_filename;    				
				}

    			mItemInventory.Add (item.itemId, item);
    		}
    	}
    	
    	if (null != msg.tlist)
    	{
    		// update trap inventory
    		foreach (TrapAtom  i in msg.tlist)
    		{
    			// Trap entries leave itemType, req_lv and if_multi at 0; only item entries carry
    			// req_lv and if_multi.
    			NvOverlappableItem item = new NvOverlappableItem ();
    			item.itemId = i.trap_id;
    			item.overlappedCount = i.amount;
    			item.maxOverlapCount = i.stack_max;
    			item.itemName = msg.GetDictName (i.trap_id);
    			item.itemDesc = msg.GetDictDesc (i.trap_id);
				item.price = i.price;
				item.mcoin = i.mcoin;
    			
				CommonRes res = msg.GetCommRes ("" + i.trap_id, "0");
				if (res != null)
				{
    				item.itemIcon = res.res_filename;    				
				}

    			mTrapInventory.Add (item.itemId, item);
    		}
    	}
    }	

    /// <summary>
    /// Fills the list in material, item, trap order. The list is always new, but with clone false
    /// its entries are the cached objects, so changing them changes the inventory.
    /// </summary>
    public List<NvOverlappableItem> GetItems (int mask, bool clone = true)
    {
    	List<NvOverlappableItem> ret = new List<NvOverlappableItem> ();
    	
    	// Material
    	if ((mask & (int)EInventoryMask.eIM_MaterialInventory) != 0)
    	{
    		foreach (KeyValuePair<int, NvOverlappableItem> itr in mMaterialInventory)
    		{
    			if (clone)
    				ret.Add (itr.Value.Clone ());
    			else
    				ret.Add (itr.Value);
    		}
    	}
    	
    	if ((mask & (int)EInventoryMask.eIM_ItemInventory) != 0)
    	{
    		foreach (KeyValuePair<int, NvOverlappableItem> itr in mItemInventory)
    		{
    			if (clone)
    				ret.Add (itr.Value.Clone ());
    			else
    				ret.Add (itr.Value);
    		}   		
    	}
    	
    	if ((mask & (int)EInventoryMask.eIM_TrapInventory) != 0)
    	{
    		foreach (KeyValuePair<int, NvOverlappableItem> itr in mTrapInventory)
    		{
    			if (clone)
    				ret.Add (itr.Value.Clone ());
    			else
    				ret.Add (itr.Value);
    		}
    	}
    	
    	return ret;
    }
    
    /// <summary>
    /// Honours only the material and item bits and ignores the trap bit. Entries are always clones
    /// keyed by id, and an id present in both dictionaries makes Add throw.
    /// </summary>
    public Dictionary<int, NvOverlappableItem> GetItemsCache(int mask)
    {
    	Dictionary<int, NvOverlappableItem> ret = new Dictionary<int, NvOverlappableItem>();

    	if ((mask & (int)EInventoryMask.eIM_MaterialInventory) != 0)
    	{
    		foreach (KeyValuePair<int, NvOverlappableItem> itr in mMaterialInventory)
    		{
    			ret.Add(itr.Key, itr.Value.Clone());
    		}
    	}

    	if ((mask & (int)EInventoryMask.eIM_ItemInventory) != 0)
    	{
    		foreach (KeyValuePair<int, NvOverlappableItem> itr in mItemInventory)
    		{
    			ret.Add(itr.Key, itr.Value.Clone());
    		}
    	}
    	
    	return ret;
    }
    

    /// <summary>
    /// Returns the cached object itself, not a copy, or null when the id is absent; FindItem and
    /// FindTrap follow the same rule.
    /// </summary>
    public NvOverlappableItem FindMaterial (int id)
    {
    	if (mMaterialInventory.ContainsKey (id))
    		return mMaterialInventory[id];
    	
    	return null;
    }
    
    public NvOverlappableItem FindItem (int id)
    {
    	if (mItemInventory.ContainsKey (id))
    		return mItemInventory[id];
    	
    	return null;    	
    }
    
    public NvOverlappableItem FindTrap (int id)
    {
    	if (mTrapInventory.ContainsKey (id))
    		return mTrapInventory[id];
    	
    	return null;
    }
        
}
