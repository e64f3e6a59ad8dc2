using System.Collections.Generic;

// Reply of a treasure hunt battle (collectionBattle, revengeBattle): the result ("w" won), the collection as
// the player now holds it, the trap the battle set off, what it gave and each series' reward id.
public class MsgCollectionBattle : MsgBase
{
	public class CollectionData : ItemCommonData
	{
		public int collection_id;
		public int series_id;
		public UserBaseData owner;
	}

	// the opponent's trap the battle set off (collection_id 0: none)
	public class TrapData
	{
		public int collection_id;
	}

	public string result;
	public CollectionData collection;
	public TrapData trap;
	public RewardBase reward;
	public Dictionary<string, int> series_reward;
}
