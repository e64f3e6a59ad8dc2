// How an effect is placed (EfxDesc.m_EfxType), as NvEfxController names the kinds of the effect table (EfxType;
// NvParticleListener calls them NvEfxType): on a fighter, from a fighter to the one it hits, at points around one
// box, over a list of boxes, or at points from the middle of the two teams.
public enum eEfxShotType
{
	EfxTargetPeople = (int)EfxType.Attach,
	EfxPeopleToPeople = (int)EfxType.Hunt,
	EfxOnePoint = (int)EfxType.OneBoxPosMoveList,
	EfxTargetArea = (int)EfxType.BoxMoveList,
	EfxChangeArea = (int)EfxType.WorldPosList,
}
