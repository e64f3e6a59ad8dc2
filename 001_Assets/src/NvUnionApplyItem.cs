/*
 * One list row of union join applications: SetInfo shows a member's data and enables the operator
 * button, Clear blanks the row and disables it, and OnOperator plays a click sound and hands the
 * stored id and nick to the handler.
 */
using UnityEngine;

public class UnionApplyMemeberInfo
{
	public int			id;
	public int			school;
	public string		nick;
	public int			level;
	public string		active;
	/// <summary>
	/// An id of -1 marks an empty record. SetInfo ignores any record whose id is zero or below.
	/// </summary>
	public UnionApplyMemeberInfo()
	{
		id = -1;
		school = -1;
		nick = string.Empty;
		level = 0;
		active = string.Empty;
	}
	public void Clear()
	{
		id = -1;
		school = -1;
		nick = string.Empty;
		level = 0;
		active = string.Empty;
	}
}

/// <summary>
/// 联盟申请列表项数据结构
/// </summary>
public class NvUnionApplyItem : MonoBehaviour
{
	public delegate void OnClickEventHandler( int id, object data );
	public event OnClickEventHandler m_ClickOperEventHanlder;
	public UISprite					mIcon;
	public UILabel					mID;
	public UILabel					mNick;
	public UILabel					mLevel;
	public UILabel					mActive;
	public UIButton					mOperator;
	private UnionApplyMemeberInfo	mInfo = new UnionApplyMemeberInfo();
	
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Clear()
	{
		mIcon.spriteName = "bear";
		mID.text = string.Empty;
		mNick.text = string.Empty;
		mLevel.text = string.Empty;
		mActive.text = string.Empty;
		mOperator.enabled = false;
	}
	
	public void SetEventHandler( OnClickEventHandler handler1 )
	{
		// Plain assignment replaces any earlier handler instead of adding to it.
		m_ClickOperEventHanlder = handler1;
	}

	public void SetInfo( UnionApplyMemeberInfo info )
	{
		// A non-positive id leaves the labels, the button and the stored info unchanged.
		if( info.id <= 0 ) return;
		mInfo = info;
		mIcon.spriteName = Utility.School2IconSpriteName( mInfo.school );
		mID.text = mInfo.id.ToString();
		mNick.text = mInfo.nick;
		mLevel.text = mInfo.level.ToString();
		// The active label is cleared even when info.active holds text.
		mActive.text = string.Empty;
		mOperator.enabled = true;
	}
	
	private void OnOperator()
	{
		( Singlton.getInstance( "NvSoundController" ) as NvSoundController ).PlaySe( "se_click", false );
		if( m_ClickOperEventHanlder != null )
		{
			// The nick is what reaches the handler as its data object.
			m_ClickOperEventHanlder( mInfo.id, mInfo.nick );
		}
	}
}
