/*
 * Pages through a list of notices in a popup and runs its open and close animations from Update
 * through a small integer state. Open(notices) copies the array, shows the first entry and asks
 * for the opening. Close and the close button ask for the closing. A state of 1 or 2 starts
 * "common_in" or "common_out" and turns negative while it plays. When opening ends the state rests
 * at 0; when closing ends, the panel is hidden, mRoot is destroyed on the next frame and mOnClose
 * fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoticeDlg : MonoBehaviour
{
    public List<NvMailBox.Notice> mNotices = new List<NvMailBox.Notice>();
    public UILabel mTitle;
    public UILabel mMsg;
    public UILabel mPage;
    public GameObject mRoot;
    public UIDraggablePanel mDraggablePanel;
    public Animation mAnim;

    public EventHandler mOnClose;

	/// <summary>
	/// Starts at 4, the closed value, so IsOpened stays false until Open is called.
	/// </summary>
	private int m_state = 4;
	private int m_index;

	public bool IsOpened { get {return m_state != 4 && m_state >= 0;}}

	public void Open(NvMailBox.Notice[] notices)
	{
		mNotices.Clear();
		if (notices != null)
		{
			foreach(var n in notices)
			{
				mNotices.Add(n);
			}
		}

		m_index = 0;
        // The page text counts from one, so index 0 of 3 notices shows "1/3". With no notices it
        // reads "1/0", and ShowMessage leaves the labels unchanged.
        mPage.text = (m_index +1).ToString() + "/" + mNotices.Count.ToString();
		ShowMessage();
		Open();
	}

	public void ShowMessage()
	{
		if (m_index >= 0 && m_index < mNotices.Count )
		{
			mMsg.text = mNotices[m_index].message;
			mTitle.text = mNotices[m_index].title;

		    StartCoroutine("UpdateCol"); //执行协程
		}
	}

    System.Collections.IEnumerator UpdateCol()
    {
        // Waiting for the end of the frame lets the label take its new text before the collider is
        // added and the panel is reset.
        yield return new WaitForEndOfFrame ();

        NGUITools.AddWidgetCollider(mMsg.gameObject);

        if ( mDraggablePanel.gameObject.active && mDraggablePanel.transform.childCount > 0)
        {       
            mDraggablePanel.ResetPosition();
        }
    }

	public void Open()
	{
		m_state = 1;
	}

	public void Close()
	{
		m_state = 2;
	}

	private void OnClose()
	{
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		Close();
	}

    private void OnPrevPage()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        if (m_index > 0)
        {
            m_index--;
            mPage.text = (m_index + 1).ToString() + "/" + mNotices.Count.ToString();
            ShowMessage();
        }
    }

    private void OnNextPage()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        if (m_index < mNotices.Count - 1)
        {
            m_index++;
            mPage.text = (m_index + 1).ToString() + "/" + mNotices.Count.ToString();
            ShowMessage();
        }
    }

	private void Update()
	{
	    switch(m_state)
		{
			case 0:
				break;
			case 1:
			case 2:
				string anim = (m_state==1) ? "common_in" : "common_out";
				// Without an Animation, a request goes straight to state 0 and skips the animated
				// phases.
				if (mAnim != null)
				{
				    if (m_state == 1)
				        mAnim.gameObject.SetActiveRecursively(true);

                    // UIAnchor components are switched off while the animation plays and switched
                    // back on once it stops.
                    Utility.enumWidgets(mAnim.transform, new Utility.widgetCallback(EnableAnchors), false);
                    

					mAnim.Play(anim);
					m_state = -m_state;
				}
				else
					m_state = 0;

				break;
			case -1:
			case -2:
                anim = (m_state == -1) ? "common_in" : "common_out";
			    if (!mAnim.IsPlaying(anim))
			    {
					m_state = (m_state == -2) ? 4 : 0;

                    Utility.enumWidgets(mAnim.transform, new Utility.widgetCallback(EnableAnchors), true);

			        if (m_state == 4)
			        {
                        mAnim.gameObject.SetActiveRecursively(false);
			            // Moving to 5 in the same frame means the destroy and the mOnClose call
			            // run on the next Update.
			            m_state = 5;
			        }
			    }
				break;

			case 5:
				Destroy(mRoot);
				if (mOnClose != null)
				{
					mOnClose(this, EventArgs.Empty);
				}
				m_state = 0;
				break;
		}
	}

	private bool EnableAnchors(Transform tr, object args)
	{
		UIAnchor anchor = tr.GetComponent<UIAnchor>();
		if (anchor!=null)
		{
			anchor.enabled = (bool)args;
		}
		return false;
	}
}
