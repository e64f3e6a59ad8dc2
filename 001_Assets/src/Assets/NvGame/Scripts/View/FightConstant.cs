// Battle constants: the team ids NvFightController.GetTeam answers (1 our side, 2 the other side).
public static class FightConstant
{
	public const int TEAM_ONE = 1;
	public const int TEAM_TWO = 2;
}
