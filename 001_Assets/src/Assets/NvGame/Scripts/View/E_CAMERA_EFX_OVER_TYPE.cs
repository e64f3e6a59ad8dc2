// When a camera effect ends (NvCameraEfx.m_CameraEfxOverType), the values of CameraEfxOverType: when the skill hits,
// after its time (m_Passtime), when the skill's animation is over, or when the code that set it resets it.
public enum E_CAMERA_EFX_OVER_TYPE
{
	Hit = (int)CameraEfxOverType.SkillHit,
	PassTime = (int)CameraEfxOverType.TimeOver,
	AnimationPlayEnd = (int)CameraEfxOverType.SkillOver,
	ExternalControl = (int)CameraEfxOverType.None,
}
