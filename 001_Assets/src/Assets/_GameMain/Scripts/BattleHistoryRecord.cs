// One battle of a treasure hunt history: the opponent (UserBaseData), the collection fought over and the result.
public class BattleHistoryRecord : UserBaseData
{
	public int collection_id;
	public int result;
}
