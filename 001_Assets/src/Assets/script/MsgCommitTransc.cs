// Reply of closing a coin purchase (commitTransaction); IxdalorBalance reads no more than MsgBase.
public class MsgCommitTransc : MsgBase
{
}
