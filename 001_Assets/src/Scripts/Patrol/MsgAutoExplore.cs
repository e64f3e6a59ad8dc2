// Reply of the patrol (autoExplore): the rounds done, what they gave and the player's state after them.
public class MsgAutoExplore : MsgBase
{
	/// <summary>
	/// Rounds done; fewer than requested makes PatrolController play a suspended patrol.
	/// </summary>
	public int round;
	public RewardBase reward;
	public UserBaseData owner;
}
