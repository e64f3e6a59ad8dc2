// Reply of buying traps (buyTrap): the trap as the player now holds it, and the player's state after it.
public class MsgBuyTrap : MsgBase
{
	public class PurchaseTrap : TrapAtom
	{
		public UserBaseData owner;
	}

	public PurchaseTrap trap;
}
