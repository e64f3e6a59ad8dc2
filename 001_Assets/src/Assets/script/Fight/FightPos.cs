/*
 * Tags a scene object with an index and a position kind for export.
 */
using UnityEngine;


public class FightPos : MonoBehaviour
{
	public enum PosType
	{
		AnimPos,
		CameraPos_Start,
		CameraPos_Front,
		CameraPos_End
	}

	public int m_Index;

	public FightPos.PosType m_PosType;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
