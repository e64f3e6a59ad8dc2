// An entry of MsgGetBldgList.dialog; the client reads none of its parts.
public class MsgItem
{
}
