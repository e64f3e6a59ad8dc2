// Another player as the friend, search and arena replies give him; portraitName is filled in by the client
// from the reply's resource table. Two entries of the same player are equal (a searched player is found in the
// friends lists of another reply).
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

	public override bool Equals(object obj)
	{
		FriendBase other = obj as FriendBase;
		return other != null && other.player_id == player_id;
	}

	public override int GetHashCode()
	{
		return player_id;
	}
}
