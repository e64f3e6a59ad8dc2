// The friend who comes to help a side in battle, as the help banner shows it (NvHelpAttack.GetHelpItem): the side
// (ScenariogSideType: Left ours, Right theirs), the friend's name and head icon.
public class NvHelpAttackItem
{
	public int m_Side;
	public string m_Name;
	public string m_HeadIcon;

	public NvHelpAttackItem(int side, string name, string headicon)
	{
		m_Side = side;
		m_Name = name ?? string.Empty;
		m_HeadIcon = headicon ?? string.Empty;
	}
}
