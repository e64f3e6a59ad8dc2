using UnityEngine;

// A check box: a tap (NGUI's OnClick) toggles it when it is enabled and raises eventOnClick with its new state
// as context; setChecked changes it without an event. It starts unchecked; the check mark image shows the state.
public class NvUICheckbox : NvUIBase
{
	public enum EChkboxState
	{
		eChkboxState_Unchecked,
		eChkboxState_Checked,
	}

	public NvUIImage m_CheckMark;

	private EChkboxState m_State = EChkboxState.eChkboxState_Unchecked;

	public event OnElementTriggered eventOnClick;

	public EChkboxState state
	{
		get { return m_State; }
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		setChecked(m_State == EChkboxState.eChkboxState_Checked);
	}

	public void setChecked(bool flag)
	{
		m_State = flag ? EChkboxState.eChkboxState_Checked : EChkboxState.eChkboxState_Unchecked;
		if (m_CheckMark != null)
		{
			m_CheckMark.setVisible(flag && m_visible);
		}
	}

	void OnClick()
	{
		if (!m_visible || !m_enabled)
		{
			return;
		}
		setChecked(m_State != EChkboxState.eChkboxState_Checked);
		if (eventOnClick != null)
		{
			eventOnClick(this, m_State);
		}
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		foreach (UIWidget w in GetComponents<UIWidget>())
		{
			w.enabled = flag;
		}
		if (m_CheckMark != null)
		{
			m_CheckMark.setVisible(flag && m_State == EChkboxState.eChkboxState_Checked);
		}
	}
}
