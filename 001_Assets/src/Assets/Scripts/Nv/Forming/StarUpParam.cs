// The costs of raising a character's star (MsgCharaList.star_up_param): the gold base by rank and the factor cap.
public class StarUpParam
{
	// gold base of each rank; NvUIFormingNinjaEvolutionPage reads the field "A" + rank by reflection
	public class Cost
	{
		public int A0;
		public int A1;
		public int A2;
		public int A3;
		public int A4;
		public int A5;
		public int A6;
	}

	public Cost gold_cost;
	public int gold_factor;
}
