using UnityEngine;

// A dialog that is one page of a tabbed screen (treasure list, daily challenge, arena ranking, money tree). Its close
// button (OnCloseClicked) closes it. When the page goes away while it is open (its screen is unloaded) it closes
// on the way: OnDlgClose runs with DialogDie set, so the page leaves alone what is being destroyed with it, then
// OnDlgDestroy.
public class NvUIDialogTabPage : NvUIDialogBase
{
	private bool m_DialogDie = false;

	// true while the page is being destroyed
	protected bool DialogDie
	{
		get { return m_DialogDie; }
	}

	protected virtual void OnCloseClicked()
	{
		closeDialog();
	}

	// the page is being destroyed (after OnDlgClose when it was open)
	protected virtual void OnDlgDestroy()
	{
	}

	protected override void OnDestroy()
	{
		m_DialogDie = true;
		if (!isClosed)
		{
			OnDlgClose();
		}
		OnDlgDestroy();
		base.OnDestroy();
	}
}
