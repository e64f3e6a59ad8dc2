/*
 * Holds one NvCharacterView.AvatarResetOver callback together with the issingle flag passed to the
 * constructor.
 */
using UnityEngine;

public class NvAvatarCreatedEventItem {
	public NvCharacterView.AvatarResetOver m_EventAvatarCreatedHandle;
	public bool m_IsSingleEventHandle = true;

	public NvAvatarCreatedEventItem(NvCharacterView.AvatarResetOver evt,bool issingle)
	{
		m_EventAvatarCreatedHandle = evt;
		m_IsSingleEventHandle = issingle;
	}
}
