// The bone an effect is attached to (EfxDesc.m_AttachType): the body's root, its centre (spine), its head (neck)
// or its feet, the attach points of the appearance table (AttachType).
public enum eEfxAtachType
{
	EfxForceAttachRoot = (int)AttachType.Root,
	EfxForceAttachNeck = (int)AttachType.Head,
	EfxForceAttachCenter = (int)AttachType.Waist,
	EfxForceAttachFoot = (int)AttachType.Base,
}
