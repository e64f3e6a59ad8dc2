// What a fighter does in its turn when it is not a skill of its queue: it keeps its seat (NVST_Guard, the
// action id of such an action), so its queued skill counts as not used.
public enum NvSeatType
{
	NVST_Guard = 0,
}
