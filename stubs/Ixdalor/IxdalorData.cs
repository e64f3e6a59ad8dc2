// Stand-in for the Ixdalor platform SDK (a Mobage-like sign-in/billing/social SDK; a stand-in, the service is not
// rebuilt): its data classes. Public fields, as the game fills them and as NvLitJson/LitJson read and write them.

public class IxdalorError
{
	public int code;
	public string description;
}

public class IxdalorItemData
{
	public string id;
	public int price;
	public string name;
	public string description;
	public string imageUrl;
}

public class IxdalorBillingItem
{
	public int quantity;
	public IxdalorItemData item;
}

public class IxdalorTransaction
{
	public string id;
}

// A text-data entry (IxdalorJPTextdata).
public class IxdalorText
{
	public string id;
	public string data;
}

// A user of the nearby-users search (IxdalorCNLBS).
public class IxdalorCNLBSUser
{
	public string id;
	public string nickname;
	public int age;
}

// Paging options of the nearby-users search.
public class IxdalorOption
{
}

// Paging of a search result.
public class IxdalorResult
{
	int m_Start;
	int m_Count;
	int m_Total;

	public void setStart(int start) { m_Start = start; }
	public void setCount(int count) { m_Count = count; }
	public void setTotal(int total) { m_Total = total; }
}

public class IxdalorLeaderboardResponse
{
}

public class IxdalorLeaderboardTopScore
{
}

public class IxdalorRemoteNotificationPayload
{
}

public class IxdalorRemoteNotificationResponse
{
}

// Game-server error codes (MsgError.err.code) named by the SDK. The values are not in the first commit: 720004 is
// the tree's MSG_ERR_CODE.E_ERR_CANT_HARVEST_NOW; 720005 is a guess.
public enum IxdalorStatusCode : uint
{
	BUILDING_COOL_DOWN_NOT_FINISHED = 720004,
	BUILDING_NOT_BUILD_OR_RESOURCE_DEFICIENT = 720005
}
