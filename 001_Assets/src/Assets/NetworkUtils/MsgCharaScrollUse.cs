// Reply of the old scroll use command (useScroll, eNC_MSG_CHARA_SCROLL_USE "Old&Remove"); no caller reads more
// than MsgBase.
public class MsgCharaScrollUse : MsgBase
{
}
