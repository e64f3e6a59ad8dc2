// Reply of buying more slots (extendSlot): the coins left and the player's state after it.
public class MsgExtendSlot : MsgBase
{
	public int mcoin;
	public UserBaseData owner;
}
