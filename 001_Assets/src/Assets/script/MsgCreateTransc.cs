// Reply of opening a coin purchase (createTransaction): the transaction id the platform continues.
public class MsgCreateTransc : MsgBase
{
	public string transactionId;
}
