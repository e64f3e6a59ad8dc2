/// <summary>
/// Plain data record of ten public integer fields with no methods or validation; each field starts
/// at zero until set.
/// </summary>
public class DailyActivity
{
	public int mod_date;
	public int challenge;
	public int player_id;
	public int buy_energy_pvp;
	public int buy_energy_pve;
	public int user_id;
	public int farm_harvest;
	public int quest_num;
	public int spring_harvest;
	public int mine_harvest;
}
