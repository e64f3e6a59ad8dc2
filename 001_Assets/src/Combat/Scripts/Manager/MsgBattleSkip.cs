// Reply of skipping a battle (skipBattle, posted by NvFightModel.requestSkip); no caller reads more than MsgBase.
public class MsgBattleSkip : MsgBase
{
}
