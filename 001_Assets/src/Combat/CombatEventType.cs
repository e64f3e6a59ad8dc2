// The event a motion's key frame raises (MotionEvent.m_MotionEvtType) when the motion table does not say: an
// effect resource (m_ResId) played on the fighter (MotionEvtType.motionefx).
public enum CombatEventType
{
	REVENT_RESEFX = (int)MotionEvtType.Efx,
}
