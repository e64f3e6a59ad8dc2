// A story line as NvScenarioController shows it, made from the line of the server's reply.
public class NvScenariogItem
{
	public ScenariogSideType m_SideType = ScenariogSideType.Left;
	public ScenarioBackgroudType m_BackgroudType = ScenarioBackgroudType.talktype;
	public string m_Name = string.Empty;
	public string m_HeadIcon = string.Empty;
	public string m_Content = string.Empty;

	public NvScenariogItem(MsgScenarioDlg dlg)
	{
		// A null line keeps the defaults: a speaker's line on the left with empty texts.
		if (dlg == null)
		{
			return;
		}
		// Any side other than Right, unknown values included, shows on the left.
		m_SideType = (dlg.side == (int)ScenariogSideType.Right) ? ScenariogSideType.Right : ScenariogSideType.Left;
		m_BackgroudType = (dlg.type == (int)ScenarioBackgroudType.asidetype) ? ScenarioBackgroudType.asidetype : ScenarioBackgroudType.talktype;
		// Null texts become empty, so NvScenarioController can time a line by m_Content.Length.
		m_Name = dlg.name ?? string.Empty;
		m_HeadIcon = dlg.portrait ?? string.Empty;
		m_Content = dlg.content ?? string.Empty;
	}
}
