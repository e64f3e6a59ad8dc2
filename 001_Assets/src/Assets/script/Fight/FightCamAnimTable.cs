/*
 * Inspector holder for a camera start and end Transform and both teams' position Transforms; OnGUI
 * draws a SAVE button at (100, 70).
 */
using System.Collections.Generic;
using UnityEngine;


public class FightCamAnimTable : MonoBehaviour
{
	public Transform m_CameraStart;

	public Transform m_CameraEnd;

	public List<Transform> m_MyTeamPos = new List<Transform>();

	public List<Transform> m_OtherTeamPos = new List<Transform>();

	private void Awake()
	{
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(100f, 70f, 150f, 50f), "SAVE"))
		{
		}
	}

	private void SavePos()
	{
	}
}
