using System.Collections.Generic;

// What the village shop shows, taken from MsgVillageShopMainData: the shop level, the player's contribution and
// wealth, the seconds to the next refresh, how many may still be bought, and the goods.
public class VillageShopMainData
{
	public int village_shop_lv;
	public int player_contribution;
	public int player_wealth;
	public int refresh_time;
	public int buy_limit;
	public int current_buy;
	public List<VillageShopItemData> item_list = new List<VillageShopItemData>();
}
