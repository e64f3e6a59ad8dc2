/*
 * Keeps a static registry of slot widgets that each show one collection series, so selecting one
 * slot hides the selection bar on every other slot and raises an activation event. Slots register
 * when awakened and unregister when destroyed. Static helpers select a slot by index, refresh a
 * matching series or return the selected one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TreasureSet : NvUIBase {

	#region event
	public event System.EventHandler eventOnActive;
	#endregion // event

	#region member
	public CollectionSeries m_Series;
	
	public NvUIImage m_ImgIcon;
	public NvUIImage m_ImgSelectedBar;
	public NvUILabel m_LblSeriesName;

	#endregion // member

	#region property
	public bool isActive{
		get{
			return m_ImgSelectedBar.visible ;
		}
	}
	#endregion // property

	#region member function

	/// <summary>
	/// Shared by all instances in registration order, so the index used by Active(int,bool) follows
	/// the order slots were awakened.
	/// </summary>
	static List<TreasureSet> m_Slots = new List<TreasureSet>();
	public static void Clear()
	{
		foreach(var set in m_Slots){
			GameObject.Destroy(set.gameObject);
		}
		m_Slots.Clear();
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		m_Slots.Add(this);
		m_ImgSelectedBar.setVisible(false);
	}

	protected override void OnDestroy()
	{
		m_Slots.Remove(this);
	}

	public void Active(bool flag)
	{
		m_ImgSelectedBar.setVisible(flag);
	}
	/// <summary>
	/// Selects the slot at index as a click would, minus the sound; indexes outside 0..Count-1 do
	/// nothing.
	/// </summary>
	public static void Active(int index,bool flag)
	{
		if(index < 0 || index >= m_Slots.Count)
			return;

		m_Slots[index].OnSlotClickWithoutSE();
	}
	public static void UpdateSeries(CollectionSeries series)
	{
		foreach(var i in m_Slots){
			// Reference comparison: only the same instance matches, and only the first matching
			// slot is refreshed.
			if((object)i.m_Series == (object)series)
			{
				i.Set(series);
				break;
			}
		}
	}

	/// <summary>
	/// Returns the first slot whose selection bar is visible, or null when none is.
	/// </summary>
	public static CollectionSeries GetActiveSeries()
	{
		foreach(var i in m_Slots){
			if(i.isActive)
				return i.m_Series;
		}
		return null;
	}
	#endregion // member function

	#region event func
	void OnSlotClick()
	{
		foreach(var i in m_Slots){
			if(i != this)
				i.Active(false);
			else
			{
				i.Active(true);

				// Only the selected slot's own subscribers are notified.
				if(eventOnActive != null)
					eventOnActive(this, EventArgs.Empty);

			}
		}
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_choose",false);
	}
	void OnSlotClickWithoutSE()
	{
		foreach(var i in m_Slots){
			if(i != this)
				i.Active(false);
			else
			{
				i.Active(true);
				
				if(eventOnActive != null)
					eventOnActive(this, EventArgs.Empty);
				
			}
		}
	}
	#endregion // event func

	public void Set(CollectionSeries series)
	{

		// A null series leaves the previous series and display unchanged.
		if(series != null)
		{
			m_Series = series;
			
			m_ImgIcon.spriteName = series.m_IconName;
			m_LblSeriesName.text = series.m_SeriesName;
		}
	}

	/// <summary>
	/// Recursively callback setVisible to all children NvUIBase gameobjects.
	/// </summary>
	/// <returns><c>true</c>, if visible callback was set, <c>false</c> otherwise.</returns>
	/// <param name="tr">Tr.</param>
	/// <param name="args">Arguments.</param>
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase type = tr.GetComponent<NvUIBase>();
		// Colliders follow visibility, so hidden children stop receiving clicks.
		if(tr.collider != null)
			tr.collider.enabled = flag;
		if(type!=null)
		{
			type.setVisible(flag);
			return true;
		}else{
			// non NvUIBase object
			tr.gameObject.active = flag;
		}
		return false;
	}

	/// <summary>
	/// Set current UIBase transform visibility.
	/// </summary>
	/// <param name="flag">Flag.</param>
	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		// Set all
		Utility.enumWidgets(this.transform,new Utility.widgetCallback(setVisibleCallback),flag);
	}
}
