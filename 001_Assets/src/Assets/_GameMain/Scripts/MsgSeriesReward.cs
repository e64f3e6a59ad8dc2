// Reply of taking a completed series' reward (getCompReward).
public class MsgSeriesReward : MsgBase
{
	public RewardBase reward;
}
