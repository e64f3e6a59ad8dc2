/*
 * Shows one row of guild build data (id, nickname, contribution) in three labels, filled by
 * SetInfo and blanked by Clear.
 */
using UnityEngine;

public class NvUnionBuildItem : MonoBehaviour {
	
	public UILabel	mID;
	public UILabel	mName;
	public UILabel 	mContribute;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Clear()
	{
		mID.text = string.Empty;
		mName.text = string.Empty;
        mContribute.text = string.Empty;
    }
	
	private UnionBuildItemInfo mInfo = new UnionBuildItemInfo();
	
	public void SetInfo(UnionBuildItemInfo info)
	{
		// An info with an id of zero or below is ignored, so the labels and the stored info keep
		// their previous values.
		if(info.id <= 0) return;
	
		mInfo = info;
		
		mID.text = mInfo.id.ToString();
		mName.text = mInfo.nick;
        mContribute.text = mInfo.contribute.ToString();
    }
}
