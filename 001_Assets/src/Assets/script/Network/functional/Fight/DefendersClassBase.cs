// A fighter an action reaches, with how it was hit (result: "hit", "critical", "dodge" …).
public class DefendersClassBase : ActionActorBase
{
	public string result;
}
