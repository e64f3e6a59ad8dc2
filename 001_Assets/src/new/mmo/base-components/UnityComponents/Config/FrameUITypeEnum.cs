/// <summary>
/// A side choice in which Left is 0 and Right is 1.
/// </summary>
public enum HelpSideType
{
	Left,
	Right
}
