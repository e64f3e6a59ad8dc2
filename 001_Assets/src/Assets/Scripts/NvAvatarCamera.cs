/*
 * UI element holding a source camera; its awake step only calls the base.
 */
using UnityEngine;

public class NvAvatarCamera : NvUIBase 
{	
	public Camera sourceCamera;
	private GameObject mAvatar;

	protected override void AwakeImpl()
	{	
		base.AwakeImpl();
	}
}
