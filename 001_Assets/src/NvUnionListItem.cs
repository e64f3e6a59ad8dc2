/*
 * Holds one union's summary fields and shows them as a row of UI labels. An owner calls
 * SetEventHandler, then SetInfo to fill the row and SetMode to pick which button shows. A click
 * plays a click sound, then passes either the stored union id or the row itself to the owner's
 * handler.
 */
using UnityEngine;

public class UnionItemInfo
{
	public int id = -1;
	public string name = string.Empty;
	public int level = 0;
	public int wealth = 0;
	public int wealth_max = 0;
	public int num = 0;
	public int max = 0;
	public string father_name = string.Empty;
	public int father_id = -1;

	public UnionItemInfo()
	{
		// The chained assignment sets both ids to -1, so a fresh record fails the positive-id
		// check in SetInfo.
		id = father_id = -1;
		name = string.Empty;
		level = wealth = wealth_max = 0;
		father_name = string.Empty;
	}
	
	public void Clear()
	{
		id = father_id = -1;
		name = string.Empty;
		level = wealth = wealth_max = 0;
		father_name = string.Empty;
	}
};

public class NvUnionListItem : MonoBehaviour {
	public UISprite mApplied;
	public UILabel mName;
	public UILabel mLevel;
	public UILabel mWealth;
	public UILabel mNum;
	public UILabel mFather;
	public UILabel mFatherID;
	public UIButton mView;
	public UIButton mOperator;
	
	/// <summary>
	/// Starts as an empty record, so GetInfoID returns -1 until SetInfo accepts a union.
	/// </summary>
	UnionItemInfo mInfo = new UnionItemInfo();

	public delegate void OnClickEventHandler1(int id);
	public delegate void OnClickEventHandler2(NvUnionListItem item);
	public event OnClickEventHandler1 m_ClickViewEventHanlder;
	public event OnClickEventHandler2 m_ClickOperEventHanlder;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Clear()
	{
		mApplied.enabled = false;
		mName.text = string.Empty;
		mLevel.text = string.Empty;
		mWealth.text = string.Empty;
		mNum.text = string.Empty;
		mFather.text = string.Empty;
		mFatherID.text = string.Empty;
		
		// Disables only the button components, and the button objects stay active or inactive as
		// SetMode left them.
		mView.enabled = false;
		mOperator.enabled = false;
	}

	public int GetInfoID()
	{
		return mInfo.id;
	}

	/// <summary>
	/// Assignment replaces any handlers attached before instead of adding to them, and passing null
	/// leaves that click playing only the sound.
	/// </summary>
	public void SetEventHandler(OnClickEventHandler1 handler1, OnClickEventHandler2 handler2)
	{
		m_ClickViewEventHanlder = handler1;
		m_ClickOperEventHanlder = handler2;
	}

	public void SetInfo(UnionItemInfo info, bool bDispApplied)
	{
		// An id of zero or below leaves the labels, the applied marker and the stored info
		// unchanged.
		if(info.id <=0 )	return;

		// Keeps the caller's object by reference, so later edits to it reach GetInfoID and the
		// click callbacks but not the labels until SetInfo runs again.
		mInfo = info;
		mApplied.enabled = bDispApplied;
			
		mName.text = mInfo.name;
		mLevel.text = info.level.ToString();
		mWealth.text = info.wealth.ToString();
		// Shows count over capacity, so num 12 and max 30 give "12/30".
		mNum.text = info.num.ToString() + "/" + info.max.ToString();
		mFather.text = info.father_name;
		mFatherID.text = info.father_id.ToString();
	}

	public void SetApplied(bool bDispApplied)
	{
		mApplied.enabled = bDispApplied;
	}

	/// <summary>
	/// Exactly one button is active: true shows the view button and false shows the operate button.
	/// </summary>
	public void SetMode(bool bView)
	{
		if(bView){
			mView.gameObject.SetActive(true);
			mOperator.gameObject.SetActive(false);
		}else{
			mView.gameObject.SetActive(false);
			mOperator.gameObject.SetActive(true);
		}
	}

	void OnView()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		
		if(m_ClickViewEventHanlder != null) {
			m_ClickViewEventHanlder(mInfo.id);
		}
	}
	
	void OnOperator()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		
		if(m_ClickOperEventHanlder != null) {
			// Passes the row itself so the handler can call SetApplied or GetInfoID on it.
			m_ClickOperEventHanlder(this);
		}
	}
}
