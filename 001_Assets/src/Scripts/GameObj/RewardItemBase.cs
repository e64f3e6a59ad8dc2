// One rewarded item of a RewardBase list: its id and how many.
public class RewardItemBase
{
	/// <summary>
	/// Id of the item; amount is how many of it the reward gives.
	/// </summary>
	public int item_id;
	public int amount;
}
