// An entry of a reply's "event_diff": how much the request raised the score of an event.
public class EventScore
{
	public int diff_score;
}
