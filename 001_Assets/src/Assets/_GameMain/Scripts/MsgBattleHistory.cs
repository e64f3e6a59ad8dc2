using System.Collections.Generic;

// Reply of the treasure hunt's battle history (getBattleHistory).
public class MsgBattleHistory : MsgBase
{
	public List<BattleHistoryRecord> battle_history = new List<BattleHistoryRecord>();
}
