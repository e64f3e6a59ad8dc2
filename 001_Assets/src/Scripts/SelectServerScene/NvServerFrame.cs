/*
 * Shows one server entry for the title scene and handles its selection. SetData must run before
 * Display or a click, since both read the cloned data, localization manager and owner that it
 * stores. A click on an open server while the owner is in E_SELECTING writes the selection to the
 * player manager, the static selected data and PlayerPrefs, and moves the owner to E_SELECTED.
 */
using UnityEngine;

public class NvServerFrame : MonoBehaviour
{
	public UILabel m_ServerName;
	public UILabel m_ServerStatus;
	public UISlicedSprite m_ImgBase;
	private NvLocalizationManager mgr;
	private WorldServerStatus data;
	private NvTitleSceneUIView owner;
	private Color GrayColor = new Color(( 127f / 255f ), ( 127f / 255f ), ( 127 / 255f ), 1.0f);
	private Color EmptyColor= new Color((255f / 255f), (255f / 255f), (255 / 255f), 1.0f);
	
	public void SetData( WorldServerStatus _data, NvLocalizationManager _mgr, NvTitleSceneUIView _owner = null )
	{
		data = _data.Clone();
		mgr = _mgr;
		owner = _owner;
	}
	
	public void SaveServerName()
	{
		PlayerPrefs.SetString("NV_SERVER_NAME", data.name );
		//检查TempID值，如果存在了，则进行替换
		if(NvTitleSceneUIView.m_TempLoginWorldID[0] == -1)
		{
			NvTitleSceneUIView.m_TempLoginWorldID[0] = data.id;
		}
		else if( NvTitleSceneUIView.m_TempLoginWorldID[0] != -1 && 
				 NvTitleSceneUIView.m_TempLoginWorldID[0] != data.id )
		{
			NvTitleSceneUIView.m_TempLoginWorldID[1] = NvTitleSceneUIView.m_TempLoginWorldID[0];
			NvTitleSceneUIView.m_TempLoginWorldID[0] = data.id;
		}
	}
	
	// 更新
	public void Display()
	{
		m_ServerName.text = data.name;
		// Status values outside the listed cases leave the previous text in place.
		switch ( data.status  )
		{
		case (int)WorldServerStatus.EServerStatus.E_STATUS_NONE:
			m_ServerStatus.text = string.Empty;
			break;
			
		case (int)WorldServerStatus.EServerStatus.E_STATUS_NEW:
			m_ServerStatus.text = mgr.GetValue("ServerStatusNew");
			break;
			
		case (int)WorldServerStatus.EServerStatus.E_STATUS_RECOMMEND:
			m_ServerStatus.text = mgr.GetValue("ServerStatusRecommend");
			break;
			
		case (int)WorldServerStatus.EServerStatus.E_STATUS_NORMAL:
			m_ServerStatus.text = mgr.GetValue("ServerStatusNormal");
			break;	
			
		case (int)WorldServerStatus.EServerStatus.E_STATUS_MAINTAIN:
			m_ServerStatus.text = mgr.GetValue("ServerStatusMaintain");
			break;
			
		case (int)WorldServerStatus.EServerStatus.E_STATUS_CROWD:
			m_ServerStatus.text = mgr.GetValue("ServerStatusCrowd");
			break;
		}
		
		// E_FLAG_NEW servers keep whatever color the sprite already has.
		if( data.open_flag == (int)WorldServerStatus.EFlag.E_FLAG_NO )
		{
			m_ImgBase.color = GrayColor;
		}
		else if( data.open_flag != (int)WorldServerStatus.EFlag.E_FLAG_NEW )
		{
			m_ImgBase.color = EmptyColor;
		}
	}
	
	private void OnServerSelectedClicked()
	{
		if( owner == null )
		{
			return;
		}
		//维护中
		if( data.open_flag == (int)WorldServerStatus.EFlag.E_FLAG_NO )
		{
			return;
		}
		if( owner.m_WorldStatus == NvTitleSceneUIView.E_WORLD_LIST_STATUS.E_SELECTING )
		{
			NvPlayerManager.getInstance().current_world_id = data.id.ToString();
			NvTitleSceneUIView.m_SelectedWorldData = data.Clone();
			owner.m_WorldStatus = NvTitleSceneUIView.E_WORLD_LIST_STATUS.E_SELECTED;
			PlayerPrefs.SetString( "NV_SERVER_NAME", data.name );
		}
	}

}
