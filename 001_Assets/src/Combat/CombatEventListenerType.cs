// Who listens to a motion's key-frame event (MotionEvent.m_EvtListernerType) when the motion table does not say:
// the common listener, the effect player (MotionEvtListernerType.Common).
public enum CombatEventListenerType
{
	CREVENT_EFXLISTENER = (int)MotionEvtListernerType.Common,
}
