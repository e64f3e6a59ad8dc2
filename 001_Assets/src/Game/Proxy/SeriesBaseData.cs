// A collection series revealed to the player (MsgCollectionList.reveal_series).
public class SeriesBaseData
{
	/// <summary>
	/// The id of the revealed series, as the server sends it.
	/// </summary>
	public int series_id;
}
