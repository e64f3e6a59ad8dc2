// A daily challenge bonus: the wins it needs and the maturity it gives.
public class ChallengeBonusInfo
{
	public int win_num;
	public int maturity_min;
}
