/*
 * Serializable camera effect settings: pass time, move distance and speed, colour, effect type,
 * player visibility type, and end type (default 2). CopyTo reads from its argument into this
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class NvCameraEfx
{
	public int m_CameraEfxOverType = 2;

	public int m_Passtime;

	public NvJsonVector3 m_MoveDistance;

	public NvJsonVector3 m_MoveSpeed;

	public NvJsonColor m_Color = NvJsonColor.black();

	public int m_CamerEfxType;

	public int m_PlayerVisableType;

	public void CopyTo(NvCameraEfx efx)
	{
		this.m_Passtime = efx.m_Passtime;
		this.m_Color.CopyTo(efx.m_Color);
		this.m_MoveDistance = efx.m_MoveDistance;
		this.m_MoveSpeed = efx.m_MoveSpeed;
		this.m_CamerEfxType = efx.m_CamerEfxType;
		this.m_PlayerVisableType = efx.m_PlayerVisableType;
		this.m_CameraEfxOverType = efx.m_CameraEfxOverType;
	}
}
