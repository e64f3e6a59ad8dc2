// The result of a battle of a treasure hunt history (BattleHistoryRecord.result); 0: the battle was lost.
public enum BATTLE_RESULT
{
	E_WIN = 1,
}
