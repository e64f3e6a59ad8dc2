// The two slots of the ninja evolution (star-up) page: the ninja that rises (Lineage_Rank) and the one used up
// for it (Sublimated_Rank), as indexes of NvUIFormingNinjaEvolutionPage.mLineageCharas.
public enum ELineageChrType
{
	Lineage_Rank = 0,
	Sublimated_Rank = 1,
}
