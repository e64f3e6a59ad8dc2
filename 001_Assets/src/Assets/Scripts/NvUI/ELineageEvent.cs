// Indexes of the user object NvFormingProxy.RequestEvolution sends with the star-up request: [0] the ninja,
// [1] the one used up, [2] the ninja after it (filled from the reply), [3] a copy of the ninja before it.
public enum ELineageEvent
{
	Event_ToChar = 2,
	Event_FromChar = 3,
}
