/*
 * Inventory reply. MsgUserInventory carries separate lists of materials, items and traps. Each
 * element inherits the shared amount, price, player id, status and timestamp fields from
 * ItemCommonData and adds its own id and type fields. Traps also add attack and defence values.
 */
using System.Collections.Generic;

public class ItemCommonData
{
    public int amount;
    public int mod_date;
    public int mcoin;
    public int status;
    public int reg_date;
    public int player_id;
    public int price;
    public int stack_max;
}

public class MaterialAtom :  ItemCommonData
{
    public int material_type;
    public int material_id;
}

public class ItemAtom : ItemCommonData
{
    public int item_id;
    public int item_type;
    public int req_lv;
    public int if_multi;
}

public class TrapAtom : ItemCommonData
{
    /// <summary>
    /// Attack and defence come in pairs per element, such as fire_atk with fire_def, declared in no
    /// fixed order.
    /// </summary>
    public int mattack;
    public int earth_def;
    public int defence;
    public int earth_atk;
    public int water_def;
    public int trap_id;
    public int air_atk;
    public int alpha;
    public int fire_def;
    public int water_atk;
    public int fire_atk;
    public int beta;
    public int gamma;
    public int thunder_atk;
    public int air_def;
    public int thunder_def;
    public int mdefence;
    public int attack;
}

public class MsgUserInventory : MsgBase
{
    public List<MaterialAtom> mlist;
    public List<ItemAtom> ilist;
    public List<TrapAtom> tlist;
}
