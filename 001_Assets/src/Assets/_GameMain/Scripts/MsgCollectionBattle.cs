using System.Collections.Generic;

// Reply of a treasure hunt battle (collectionBattle, revengeBattle): the battle's round script (its result, "w" won,
// and what it gave), the collection as the player now holds it, the trap the battle set off and each series' reward id.
public class MsgCollectionBattle : MsgPKRound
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

	public CollectionData collection;
	public TrapData trap;
	public Dictionary<string, int> series_reward;
}
