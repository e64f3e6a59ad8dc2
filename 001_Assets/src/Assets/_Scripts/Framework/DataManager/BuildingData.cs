// A building of the player's village as the building replies give it, with the player's state after the request.
public class BuildingData
{
	public int bldg_id;
	public int location;
	public int bldg_lv;
	public int reward_id;
	public int is_removable;
	public int last_harvest;
	public int harvest_cd;
	public int max_num;
	public string description;
	public UserBaseData owner;
}
