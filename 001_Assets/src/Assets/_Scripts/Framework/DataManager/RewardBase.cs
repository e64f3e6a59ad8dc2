using System.Collections.Generic;

// What a request gave the player (a reply's "reward"): amounts of gold, coins, experience, maturity and energy,
// the drop it came from, the player's state after it (owner), and the items by kind (id -> RewardItemBase).
public class RewardBase
{
	public int gold;
	public int mcoin;
	public int exp;
	public int maturity;
	public int energy_pve;
	public int energy_pvp;
	public int drop_id;
	public UserBaseData owner;
	public Dictionary<string, RewardItemBase> material_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> equip_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> craft_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> scroll_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> item_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> trap_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> collection_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> chara_list = new Dictionary<string, RewardItemBase>();
	public Dictionary<string, RewardItemBase> pet_list = new Dictionary<string, RewardItemBase>();
}
