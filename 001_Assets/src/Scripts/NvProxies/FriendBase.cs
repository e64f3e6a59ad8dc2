// Another player as the friend, search and arena replies give him; portraitName is filled in by the client
// from the reply's resource table.
public class FriendBase
{
	public int player_id;
	public string nickname;
	public int chara_id;
	public string portraitName;
	public int lv;
	public int school;
	public int gender;
	public int rank;
	public int chara_rank;
	public int rank_up_rank;
	public int battle_step;
}
