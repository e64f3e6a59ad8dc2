// How many effects an effect event adds (NvEfxEvent.AddEfx.m_AddEfxSizeType), as NvParticleListener names the
// values of NvEfxEvent.AddEfxSizeType: one, two, three, or one for each fighter the owner hits.
public enum AddEfxSizeType
{
	EDEFAULT = (int)NvEfxEvent.AddEfxSizeType.One,
	EDOUBLE = (int)NvEfxEvent.AddEfxSizeType.Two,
	ETIRPLE = (int)NvEfxEvent.AddEfxSizeType.Three,
	ETARGET = (int)NvEfxEvent.AddEfxSizeType.HurtersNum,
}
