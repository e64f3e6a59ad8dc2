// One ranker of an event's top ten (MsgActivityData.top10).
public class MsgActivityRankItem
{
	/// <summary>
	/// Copied in order into ActivityInfo.m_rankList as RankInfo name and score.
	/// </summary>
	public string nickname;
	public int score;
}
