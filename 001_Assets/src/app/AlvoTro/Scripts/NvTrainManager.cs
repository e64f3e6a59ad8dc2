using UnityEngine;

// The training (rank-up) state kept across the training scene's visits: the rank whose seals the player looks at
// (CurRankType; RankType.MAX: none chosen, the server answers the player's current one), the highest rank he may
// fight (MyRealRankType, raised as the server's answers unlock ranks), and the rank-up region of each rank.
public class NvTrainManager : MonoBehaviour
{
	// the seals (battles) of one rank; the friends list shows a player's progress out of them
	public const int MAX_TRAIN_NUM = 5;

	// the rank-up regions: 619000 (initDungeonRankup's own default) for the first rank, then one hundred a rank;
	// the callers read a region's rank back as (region / 100) % 10
	private const int TRAIN_REGION_BASE = 619000;
	private const int TRAIN_REGION_STEP = 100;

	public RankType CurRankType = RankType.MAX;

	public RankType MyRealRankType = RankType.LOW;

	public int GetRegionIdByRankType(int rankType)
	{
		if (rankType < (int)RankType.LOW)
		{
			rankType = (int)RankType.LOW;
		}
		else if (rankType >= (int)RankType.MAX)
		{
			rankType = (int)RankType.MAX - 1;
		}
		return TRAIN_REGION_BASE + rankType * TRAIN_REGION_STEP;
	}
}
