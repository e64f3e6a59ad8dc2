using UnityEngine;

// A progress bar: the foreground is scaled along x to Value / MaxValue of its full width, and the value label
// shows valueText when one is set, else "value/max". m_value and m_maxValue may be set directly: the bar
// follows them on its next update.
public class NvUIProgressBar : NvUIBase
{
	public Transform m_Foreground;
	public UILabel m_ValueLabel;
	public float m_maxValue = 100f;
	public float m_value = 0f;

	private string m_ValueText = string.Empty;
	private float m_FullWidth = -1f;
	private float m_DrawnValue = float.NaN;
	private float m_DrawnMax = float.NaN;

	public int MaxValue
	{
		get { return (int)m_maxValue; }
		set
		{
			m_maxValue = value;
			Refresh();
		}
	}

	public float Value
	{
		get { return m_value; }
		set
		{
			m_value = value;
			Refresh();
		}
	}

	// Text shown on the bar instead of the numbers; empty shows "value/max" again.
	public string valueText
	{
		get { return m_ValueText; }
		set
		{
			m_ValueText = value ?? string.Empty;
			Refresh();
		}
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		MeasureFullWidth();
		Refresh();
	}

	void MeasureFullWidth()
	{
		if (m_FullWidth < 0f && m_Foreground != null)
		{
			m_FullWidth = m_Foreground.localScale.x;
		}
	}

	void Refresh()
	{
		MeasureFullWidth();
		m_DrawnValue = m_value;
		m_DrawnMax = m_maxValue;

		float ratio = m_maxValue > 0f ? Mathf.Clamp01(m_value / m_maxValue) : 0f;
		if (m_Foreground != null)
		{
			Vector3 scale = m_Foreground.localScale;
			scale.x = m_FullWidth * ratio;
			m_Foreground.localScale = scale;
		}
		if (m_ValueLabel != null)
		{
			m_ValueLabel.text = string.IsNullOrEmpty(m_ValueText)
				? Mathf.FloorToInt(m_value) + "/" + Mathf.FloorToInt(m_maxValue)
				: m_ValueText;
		}
	}

	protected override void lazyUpdateImpl()
	{
		base.lazyUpdateImpl();
		if (m_DrawnValue != m_value || m_DrawnMax != m_maxValue)
		{
			Refresh();
		}
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
		{
			w.enabled = flag;
		}
	}
}
