// Master data of a collection of a series (MsgCollectionList.series_master): how many can be held.
public class SeriesData
{
	/// <summary>
	/// Upper bound for SeriesInfo.amount of the same collection.
	/// </summary>
	public int stack_max;
}
