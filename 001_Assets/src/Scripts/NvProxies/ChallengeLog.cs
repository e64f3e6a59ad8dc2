// One challenge of the arena log: who, the rank it moved to and the outcome ("w" won, "l" lost).
public class ChallengeLog
{
	public string status;
	public string nickname;
	public int chara_rank;
	public int rank;
}
