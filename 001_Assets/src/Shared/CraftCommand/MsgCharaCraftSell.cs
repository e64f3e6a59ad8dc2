// Reply of selling a craft (craftSell); NvCharaCraftSellProxy reads only the common reply parts.
public class MsgCharaCraftSell : MsgBase
{
}
