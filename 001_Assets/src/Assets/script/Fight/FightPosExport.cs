/*
 * On Start, gathers every FightPos under this object, converts each world position and Euler
 * rotation to integers scaled by 1000, and stores them keyed by the index as a string. The SAVE
 * button writes that table as JSON to a resource text file.
 */
using System.Collections.Generic;
using UnityEngine;


public class FightPosExport : MonoBehaviour
{
	public Dictionary<string, Postion> m_allPos = new Dictionary<string, Postion>();

	private void Start()
	{
		FightPos[] componentsInChildren = base.gameObject.GetComponentsInChildren<FightPos>();
		FightPos[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			FightPos fightPos = array[i];
			Postion postion = new Postion();
			// The int cast truncates toward zero, keeping three decimals: x = 1.23456 becomes
			// 1234, and -0.0005 becomes 0.
			postion.pos_x = (int)(fightPos.gameObject.transform.position.x * 1000f);
			postion.pos_y = (int)(fightPos.gameObject.transform.position.y * 1000f);
			postion.pos_z = (int)(fightPos.gameObject.transform.position.z * 1000f);
			postion.rot_x = (int)(fightPos.gameObject.transform.eulerAngles.x * 1000f);
			postion.rot_y = (int)(fightPos.gameObject.transform.eulerAngles.y * 1000f);
			postion.rot_z = (int)(fightPos.gameObject.transform.eulerAngles.z * 1000f);
			// The first FightPos with a given index wins; later duplicates are only logged.
			if (!this.m_allPos.ContainsKey(fightPos.m_Index.ToString()))
			{
				this.m_allPos.Add(fightPos.m_Index.ToString(), postion);
			}
			else
			{
				Utility.DebugLog("check it!!! ", null, false);
			}
		}
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(100f, 70f, 150f, 50f), "SAVE"))
		{
			this.SavePos();
		}
	}

	private void SavePos()
	{
		NvGlobalFunc.SaveJson(this.m_allPos, "Assets/Resources/Combat Prefabs/FightPos.txt");
	}
}
