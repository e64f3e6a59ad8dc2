// The player's holding of a collection (MsgCollectionList.series_player_data): amount and traps set on it.
public class SeriesInfo
{
	/// <summary>
	/// Pieces held now; stays within SeriesData.stack_max of this collection.
	/// </summary>
	public int amount;
	public int trap_num;
}
