using System.Collections.Generic;

// Reply of the treasure hunt collections (getCollectionList): the series revealed to the player, the
// collections of the series asked for (collection id -> master data) and the player's amounts of them, each
// series' reward id, and the battles the player lost collections in.
public class MsgCollectionList : MsgBase
{
	public Dictionary<string, SeriesBaseData> reveal_series;
	/// <summary>
	/// These two start as empty dictionaries. The other three have no initializer and are null
	/// until the reply sets them.
	/// </summary>
	public Dictionary<string, SeriesData> series_master = new Dictionary<string, SeriesData>();
	public Dictionary<string, SeriesInfo> series_player_data = new Dictionary<string, SeriesInfo>();
	public Dictionary<string, int> series_reward;
	public List<BattleHistoryRecord> defeated_log;
}
