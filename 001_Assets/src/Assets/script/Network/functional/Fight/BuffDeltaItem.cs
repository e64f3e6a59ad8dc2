// A change of one buff of a fighter in an action: the buff, its instance on the fighter and what happened to it
// (status "add", "action" it took effect, "remove").
public class BuffDeltaItem
{
	public int buff_id;
	public int buff_ins;
	public string status;
}
