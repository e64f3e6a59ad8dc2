// How an effect is placed (EfxDesc.m_EfxType), as NvParticleListener names the kinds of the effect table
// (EfxType; NvEfxController calls them eEfxShotType): on its owner, flying to the one it hits, or moving over a
// list of points (around one box, over boxes, or from the middle of the field).
public enum NvEfxType
{
	EFX_SELF = (int)EfxType.Attach,
	EFX_HURT = (int)EfxType.Hunt,
	EFX_TARTARGET = (int)EfxType.OneBoxPosMoveList,
	EFX_GRID = (int)EfxType.BoxMoveList,
	EFX_SCRTARGET = (int)EfxType.WorldPosList,
}
