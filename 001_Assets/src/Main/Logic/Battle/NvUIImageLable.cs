using System.Collections.Generic;
using UnityEngine;

// A billboard label made of slots (its text widgets) over images: m_SlotAlpha is the colour of the slots
// (set with the billboard's colour and applied on the next update); PlayBBAnimation plays its animation from
// the start. Without slots set in the inspector, its slots are the labels below it.
public class NvUIImageLable : NvUIBase
{
	public Color m_SlotAlpha = Color.white;
	public List<UIWidget> m_Slots = new List<UIWidget>();

	private Color m_AppliedAlpha;
	private bool m_Applied = false;

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		if (m_Slots == null)
		{
			m_Slots = new List<UIWidget>();
		}
		if (m_Slots.Count == 0)
		{
			foreach (UILabel label in GetComponentsInChildren<UILabel>(true))
			{
				m_Slots.Add(label);
			}
		}
		ApplySlotAlpha();
	}

	protected void ApplySlotAlpha()
	{
		foreach (UIWidget slot in m_Slots)
		{
			if (slot != null)
			{
				slot.color = m_SlotAlpha;
			}
		}
		m_AppliedAlpha = m_SlotAlpha;
		m_Applied = true;
	}

	protected override void lazyUpdateImpl()
	{
		base.lazyUpdateImpl();
		if (!m_Applied || m_AppliedAlpha != m_SlotAlpha)
		{
			ApplySlotAlpha();
		}
	}

	public void PlayBBAnimation()
	{
		ApplySlotAlpha();
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim.clip != null)
		{
			anim.Stop();
			anim.Play();
		}
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		foreach (UIWidget slot in m_Slots)
		{
			if (slot != null)
			{
				slot.enabled = flag;
			}
		}
	}
}
