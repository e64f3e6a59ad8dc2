using System.Collections.Generic;

// One action of a round: its type ("attack", "craft" a skill, "buff" a buff taking effect), the skill or buff id,
// the fighter who acts and the fighters it reaches (others, null for a buff).
public class ActionClassBase
{
	public string action_type;
	public int action_id;
	public ActionActorBase actor;
	public List<DefendersClassBase> others;
}
