using System.Collections.Generic;

// Reply of the players who hold a collection (getCollectionHolders), one page of them.
public class MsgCollectionHolders : MsgBase
{
	public List<UserBaseData> collection_holders = new List<UserBaseData>();
}
