// The ways into a raid boss battle: the battle type sent with the request (bossBattle "type"): a normal battle or a
// strengthened one (more PVP energy, more damage).
public class NvRaidEntry
{
	public enum BattleType
	{
		PVP_NORMAL = 0,
		PVP_STRENGTH = 1,
	}
}
