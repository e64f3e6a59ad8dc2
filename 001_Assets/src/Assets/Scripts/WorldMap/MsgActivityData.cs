using System.Collections.Generic;

// One event of MsgActivityList: its times, state and kind, the player's score and position in it,
// the top ten, and the bonus of each score step (score -> bonus id).
public class MsgActivityData
{
	public int event_id;
	public int status;
	public int type;
	public int flag;
	public int start_at;
	public int end_at;
	public int notice_start_at;
	public int notice_end_at;
	public string pic_url;
	public string req_version;
	public int material;
	public int score;
	public int position;
	public int relate_dungeon_id;
	/// <summary>
	/// The keys are scores as strings, read with Convert.ToInt32. The values are bonus ids looked
	/// up in the reply's dict.
	/// </summary>
	public Dictionary<string, int> step_reward;
	public List<MsgActivityRankItem> top10 = new List<MsgActivityRankItem>();
}
