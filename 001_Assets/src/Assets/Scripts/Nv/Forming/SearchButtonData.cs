// A recruit button as the replies give it (MsgCharaList.hire_params, MsgGetRandomList.next_chara_hire_param);
// desc_id names its description and background image in the reply's dict and resource.
public class SearchButtonData
{
	public int event_id;
	public int step;
	public int location;
	public int gacha_type;
	public int consec_num;
	public int new_gacha_flag;
	public int price;
	public int base_price;
	public double discount_rate;
	public int desc_id;
}
