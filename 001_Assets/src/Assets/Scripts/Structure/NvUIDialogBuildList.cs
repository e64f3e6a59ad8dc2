using UnityEngine;

// The dialog of "Scene_BuildingList" (a building picked on an empty site of the village): it opens by itself in
// its scene, starts its page (NvBuildinglistTabPage, which waits while the open effect plays before it lists the
// buildings) and closes when a building was ordered or the player leaves (OnDlgClose); once closed, the page lets
// its listeners go and the scene's objects (m_SceneRoot) are removed.
public class NvUIDialogBuildList : NvUIDialogBase
{
	public NvBuildinglistTabPage m_TabPage;
	// the root of the dialog's scene, removed when the dialog has closed
	public GameObject m_SceneRoot;

	// true while the dialog's open or close effect plays
	public bool IsPlayingAnim()
	{
		EState state = GetState();
		return state == EState.E_STATE_OPENING || state == EState.E_STATE_CLOSING;
	}

	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		base.OnDlgBeginEffect(effect);
		if (effect == EDialogEffect.eDE_OpenEffect && m_TabPage != null)
		{
			m_TabPage.Apply();
		}
	}

	// closes the dialog (the page's order done, or the close button)
	public new void OnDlgClose()
	{
		if (!isOpened)
		{
			return;
		}
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
		closeDialog();
	}

	protected override void OnDlgEndEffect(EDialogEffect effect)
	{
		base.OnDlgEndEffect(effect);
		if (effect == EDialogEffect.eDE_CloseEffect)
		{
			if (m_TabPage != null)
			{
				m_TabPage.OnDlgClose();
			}
			Unlock();
			Destroy(m_SceneRoot != null ? m_SceneRoot : gameObject);
		}
	}
}
