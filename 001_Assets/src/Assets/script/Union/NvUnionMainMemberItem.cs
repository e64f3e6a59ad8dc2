/*
 * Holds one guild member's record and shows it as a row with an icon sprite, five labels and two
 * buttons. SetInfo copies the record's fields into the widgets and keeps the record, so the click
 * handlers can pass its id, position and nick to the callbacks given to SetEventHandler. SetMode
 * chooses whether the view button or the operator button is visible.
 */
using UnityEngine;
using Ixdalor;

public class UnionMemberInfo
{
	public int id;
	public int school;
	public string nick;
	public int position;
	public int level;
	public int contribute;
	public string active;
	public UnionMemberInfo()
	{
		// An id of -1 marks an empty record, and SetInfo rejects any id of zero or below.
		id = -1;
		nick = string.Empty;
		position = level = contribute = 0;
		active = string.Empty;
	}
	public void Clear()
	{
		id = -1;
		nick = string.Empty;
		position = level = contribute = 0;
		active = string.Empty;
	}
}

public class NvUnionMainMemberItem : MonoBehaviour {
	public UISprite	mIcon;
	public UILabel	mNick;
	public UILabel	mPosition;
	public UILabel	mLevel;
	public UILabel	mContribute;
	public UILabel	mActive;
	public UIButton mView;
	public UIButton mOperator;

	private UnionMemberInfo mInfo = new UnionMemberInfo();

	public delegate void OnClickEventHandler1(int id, object data);
	public delegate void OnClickEventHandler2(int id, int position, object data);
	public event OnClickEventHandler1 m_ClickViewEventHanlder = null;
	public event OnClickEventHandler2 m_ClickOperEventHanlder = null;

	void Start () {
		
	}
	
	void Update () {
		
	}
	public void Clear()
	{
		mIcon.spriteName = "bear";
		mNick.text = string.Empty;
		mPosition.text = string.Empty;
		mLevel.text = string.Empty;
		mContribute.text = string.Empty;
		mActive.text = string.Empty;
		// Clear leaves mInfo untouched, so GetInfoID still returns the last member shown.
		mView.enabled = false;
	}
	/// <summary>
	/// Assignment replaces any earlier subscribers rather than adding to them, and passing null
	/// removes a callback.
	/// </summary>
	public void SetEventHandler(OnClickEventHandler1 handler1, OnClickEventHandler2 handler2)
	{
		m_ClickViewEventHanlder = handler1;
		m_ClickOperEventHanlder = handler2;
	}
	public void SetInfo(UnionMemberInfo info)
	{
		// A rejected record leaves the widgets and the stored record as they were. For example, an
		// id of 0 keeps whatever the row showed before.
		if ( info.id <= 0 )
			return ;

		NvLocalizationManager msg = Singlton.getInstance(typeof(NvLocalizationManager).Name) as NvLocalizationManager;

		// Keeps a reference to the caller's object, so later changes to it reach the click
		// handlers.
		mInfo = info;

		mIcon.spriteName = Utility.School2IconSpriteName(mInfo.school);
		mNick.text = mInfo.nick;
		mPosition.text = msg.GetValue(Utility.GetGuildMemberLevelKey(mInfo.position));
		mLevel.text = mInfo.level.ToString();
		mContribute.text = mInfo.contribute.ToString();
		mActive.text = string.Empty;
		mView.enabled = true;
	}
	public int GetInfoID()
	{
		return mInfo.id;
	}
	public int GetInfoPosition()
	{
		return mInfo.position;
	}
	public void SetMode(bool bView)
	{
		if ( bView )
		{
			mView.gameObject.SetActive(true);
			mOperator.gameObject.SetActive(false);
		}
		else
		{
			mView.gameObject.SetActive(false);
			mOperator.gameObject.SetActive(true);
		}
	}

	void OnView()
	{
		(Singlton.getInstance(typeof(NvSoundController).Name) as NvSoundController).PlaySe("se_click", false);  
		if ( m_ClickViewEventHanlder != null )
			m_ClickViewEventHanlder(mInfo.id, mInfo.nick);
	}
	void OnOperator()
	{
		(Singlton.getInstance(typeof(NvSoundController).Name) as NvSoundController).PlaySe("se_click", false); 
		if ( m_ClickOperEventHanlder != null )
			m_ClickOperEventHanlder(mInfo.id, mInfo.position, mInfo.nick);
	}
}
