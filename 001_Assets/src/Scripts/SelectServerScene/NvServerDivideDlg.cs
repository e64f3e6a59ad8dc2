/*
 * Runs the server list dialog as a per-frame state machine. Open arms it, then Update loads the
 * frame prefabs and posts a world-list request while the dialog is locked. The request callbacks
 * either build the server group frames or start closing. Entries are split into a recommended
 * server, up to two recently used servers read from PlayerPrefs, and the rest, which are sorted
 * and laid out two per frame in m_ServerGrid. Closing from the close button, a selection or a
 * request error plays the out animation, notifies NvServerDivideDlgListener and then destroys the
 * whole root object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvServerDivideDlg : MonoBehaviour
{
	/// <summary>
	/// Dialog lifecycle states, advanced by at most one step per Update; E_NONE means closed and
	/// E_IDOL means shown and waiting for a button.
	/// </summary>
	enum E_PRO
	{
		E_NONE,
		E_READY,
		E_NETTING,
		E_REQUESTED,
		E_OPENING,
		E_OPENED,
		E_CLOSING,
		E_CLOSED,
		E_OVER,	
		E_IDOL,
		
		_NUM,
	}
	#region 编辑器成员
	
	public string		m_AniIn			= string.Empty;
	public string		m_AniOut		= string.Empty;

	public Animation 		m_UIAni;
	public BoxCollider		mBlock;
	
	/// <summary>
	/// Prefab fields left empty are loaded from the matching URL field by InitFramePerfab before
	/// the request is sent.
	/// </summary>
	public GameObject		m_LatestLoginFramePerfab;
	public GameObject		m_RecommendFramePerfab;
	public GameObject		m_NormalFramePerfab;
	public UITable			m_ServerGrid;
	
	public string			m_LatestLoginFramePerfabURL = string.Empty;
	public string			m_RecommendFramePerfabURL   = string.Empty;
	public string			m_NormalFramePerfabURL      = string.Empty;
	
	#endregion
	
	
	#region 变量
	
	//接收ServerDivideDlg场景加载事件
	private NvServerDivideDlgListener	m_ServerDivideDlgListener;
	
	//最近2次登录服务器数据
	private WorldServerStatus m_LatestLoginWorldData_1;
	/// <summary>
	/// Both recent-login slots start with a PlayerPrefs id or a default id, and OnGetWorldOk
	/// replaces a slot with full server data when a listed world matches it.
	/// </summary>
	private WorldServerStatus m_LatestLoginWorldData_2;
	
	//推荐服务器数据
	private WorldServerStatus m_RecommendWorldData;
	//推荐服务器的图片网址URL
	private string m_RecommendImgURL = string.Empty;
	
	//对话框状态
	private E_PRO				m_Pro			= E_PRO.E_NONE;
	
	#endregion
	
	
	#region 系统函数
	
	//是否打开
	public bool IsOpened
	{
		// Every state except E_NONE counts as open, including the closing states, so the listener
		// does not call Open again while the dialog is closing.
		get { return m_Pro != E_PRO.E_NONE; }
	}
	
	//打开设置好条件的对话框
	public void Open()
	{
		// Only arms the state machine; loading and the request happen on the next Update. The
		// listener is fetched here because E_OVER and TryToDestroy both call it.
		m_Pro = E_PRO.E_READY;
	
		m_ServerDivideDlgListener = Singlton.getInstance("NvServerDivideDlgListener")
									as NvServerDivideDlgListener;
	}
	
	//对话框树枝部分加锁
	void Lock( bool flag )
	{
		// Without a block collider the method returns before reaching the loading indicator or the
		// baffle, so neither of them is shown or hidden.
		if (mBlock == null)
			return;
		
		mBlock.gameObject.SetActive( flag );
		//加载菊花图
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
		//加载遮挡
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
	}
	
	
	//设置锚点对话框缩放状态
	bool EnableAnchors( Transform tr, System.Object args )
	{
		// Used as an enumWidgets callback; args must be a boxed bool, and this callback returns
		// false in every case.
		UIAnchor anchor = tr.GetComponent<UIAnchor>();
		
		if ( anchor != null )
		{
			anchor.enabled = (bool)args;
		}
		
		return false;
	}
	
	//设置对话框部分显示状态
	bool setVisibleCallback( Transform tr, System.Object args )
	{
		// args must be a boxed bool or the cast throws. Widgets with NvUIBase handle visibility
		// themselves and return true; other transforms get their collider and active state set
		// directly and return false.
		bool visible = (bool)args;
		
		NvUIBase _uib = tr.GetComponent<NvUIBase>();
		if ( _uib != null )
		{
			_uib.setVisible(visible);
			return true;
		}
		if (tr.collider != null)
		{
			tr.collider.enabled = visible;
		}
		tr.gameObject.SetActive(visible);
		return false;
	}
	#endregion
	
#region 主要流程
	/// <summary>
	/// E_NETTING waits for a request callback to move on, E_IDOL waits for OnClose or
	/// OnSelectServer, and E_OPENING and E_CLOSING stay put while m_UIAni is null.
	/// </summary>
	void Update()
	{
		switch( m_Pro )
		{
			// Prefabs must be loaded before InternalInit, because the request callback
			// instantiates them.
			case E_PRO.E_READY:
				InitFramePerfab();
				InternalInit();
				m_Pro = E_PRO.E_NETTING;
				break;
				
			case E_PRO.E_NETTING:
				break;
				
			case E_PRO.E_REQUESTED:
				m_Pro = E_PRO.E_OPENING;
				break;
				
			// Anchors under the animation root are disabled before the in animation plays, and the
			// lock taken for the request is released here.
			case E_PRO.E_OPENING:
				if( m_UIAni != null )
				{
					m_UIAni.gameObject.SetActive( true );
					Lock(false);
					Utility.enumWidgets( m_UIAni.transform, this.EnableAnchors, false );
					m_UIAni.Play( m_AniIn );
					m_Pro = E_PRO.E_OPENED;
				}
				break;
				
			// Moves to idle only once the in animation has finished playing.
			case E_PRO.E_OPENED:
				if( !m_UIAni.IsPlaying( m_AniIn ) )
				{
					m_Pro = E_PRO.E_IDOL;
				}
				break;
				
			case E_PRO.E_CLOSING:
				if( m_UIAni != null )
				{
					Utility.enumWidgets( m_UIAni.transform, this.EnableAnchors, false );
					m_UIAni.Play( m_AniOut );
					m_Pro = E_PRO.E_CLOSED;
				}
				break;
				
			case E_PRO.E_CLOSED:
				if( !m_UIAni.IsPlaying( m_AniOut ) )
				{
					m_Pro = E_PRO.E_OVER;
				}
				break;
				
			// The listener is notified before TryToDestroy, which then also clears the listener's
			// reference to this dialog.
			case E_PRO.E_OVER:
				m_UIAni.gameObject.SetActive( false );
				m_ServerDivideDlgListener.OnCallServerDivideDlgClose();
				m_Pro = E_PRO.E_NONE;
				TryToDestroy();
				break;
		}
	}
	
	#endregion
	
	#region 按钮事件
	
	//关闭对话框
	void OnClose()
	{
		( Singlton.getInstance("NvSoundController") as NvSoundController ).
				PlaySe("se_click", false );
		
		//清空已加载的UI
		ClearFrames();
		
		//恢复由于网络请求而加的父树枝锁
		Lock(false);
		
		// Frames are cleared and the lock released first, so the out animation runs over an empty
		// grid with the block collider and baffle turned off.
		m_Pro = E_PRO.E_CLOSING;
	}
	
	//清空已加载的UI
	void ClearFrames()
	{
		//消除一级锚点
		Utility.enumWidgets( m_ServerGrid.transform, this.setVisibleCallback, true );
		//消除cell及服务器框框
		NvServerGroupBase[] group = FindObjectsOfType(typeof(NvServerGroupBase))	as NvServerGroupBase[];
		// FindObjectsOfType returns every active NvServerGroupBase in the scene, not only those
		// under m_ServerGrid, and each one is destroyed.
		if(group.Length > 0)
		{
			for(int i = 0; i < group.Length; i++)
			{
				Destroy(group[i].gameObject);
			}
		}
	}

	//释放对话框
	void TryToDestroy()
	{
		m_ServerDivideDlgListener.OnCloseDlg();
		// Destroys the topmost object of this hierarchy, taking every object under that root with
		// it.
		Destroy( gameObject.transform.root.gameObject );
		
		//执行垃圾回收
		NvGlobalFunc.TryToGC();
	}
	#endregion
	
	#region 网络发送请求数据
	//加载预制件
	private void InitFramePerfab()
	{
		// Each prefab is loaded only when its inspector field is empty, so an assigned prefab
		// takes precedence over its URL.
		if( m_LatestLoginFramePerfab == null )
		{
			m_LatestLoginFramePerfab = NvGlobalFunc.ResourceLoad( m_LatestLoginFramePerfabURL ) as GameObject;
		}
		if( m_RecommendFramePerfab == null )
		{
			m_RecommendFramePerfab = NvGlobalFunc.ResourceLoad( m_RecommendFramePerfabURL ) as GameObject;
		}
		if( m_NormalFramePerfab == null )
		{
			m_NormalFramePerfab = NvGlobalFunc.ResourceLoad( m_NormalFramePerfabURL ) as GameObject;
		}
	}
	private void InternalInit()
	{
		// The reply arrives through OnGetWorldOk or OnGetWorldError; until one of them runs the
		// dialog stays locked in E_NETTING.
		NvNetworkHandler.getInstance().postCommandSafe(
			11004u,
			null,
			new NetworkUtils.NetworkGenericCallback( OnGetWorldOk ),
			new NetworkUtils.NetworkGenericErrorCallback( OnGetWorldError ),
			false );
		
		//开启父树枝锁
		Lock(true);
	}
		
	private void OnGetWorldOk( uint msgId, System.Object obj, System.Object userObj )
	{
		Utility.DebugLog("=====> OnGetWorldOk");
		// The reply is cast to MsgWorldList without a check. If isSuccess is false no frames are
		// built, but the dialog still moves to E_REQUESTED and opens with an empty grid.
		MsgWorldList msg = ( MsgWorldList )obj;
		
		if ( msg.isSuccess )
		{
			bool _FirstLogin = false;
			
			// The static recent-login cache is reset to -1 and then refilled from PlayerPrefs
			// below.
			NvTitleSceneUIView.m_TempLoginWorldID[0] = -1;
			NvTitleSceneUIView.m_TempLoginWorldID[1] = -1;
			//最近登录服务器
			m_LatestLoginWorldData_1 = new WorldServerStatus();
			m_LatestLoginWorldData_1.id = 1;
			m_LatestLoginWorldData_2 = new WorldServerStatus();
			m_LatestLoginWorldData_2.id = -1;
			//推荐服务器数据
			m_RecommendWorldData = new WorldServerStatus();
			m_RecommendWorldData.id = -1;
			
			// A stored id of 0, or no stored key at all, means first login: the recent-login frame
			// is not built and the recent-login branches in the loop below are skipped.
			if(PlayerPrefs.HasKey("NV_PLAYER_WORLD_ID_1"))
			{
				m_LatestLoginWorldData_1.id = PlayerPrefs.GetInt("NV_PLAYER_WORLD_ID_1");
				//缓存最近登录的服务器ID
				NvTitleSceneUIView.m_TempLoginWorldID[0] = m_LatestLoginWorldData_1.id;
				if(m_LatestLoginWorldData_1.id == 0)
				{
					_FirstLogin = true;
				}
				else
				{
					_FirstLogin = false;
				}
			}
			else
			{
				//如果不存在如下的key值，则可认定为第一次登录，则不显示最近登录服务器
				_FirstLogin = true;
			}
			
			if(PlayerPrefs.HasKey("NV_PLAYER_WORLD_ID_2"))
			{
				m_LatestLoginWorldData_2.id = PlayerPrefs.GetInt("NV_PLAYER_WORLD_ID_2");
				//缓存最近登录的服务器ID
				NvTitleSceneUIView.m_TempLoginWorldID[1] = m_LatestLoginWorldData_2.id;
			}
			
			int _FrameCount = 0;
			List<WorldServerStatus> temp = new List<WorldServerStatus>();
			// Entries with display_weight 999 become the recommended server, the last such entry
			// winning, and may also fill a recent-login slot. Other entries matching a recent id
			// fill that slot, and everything else except E_FLAG_NEW servers goes into temp. Keys
			// are parsed as ints, so a non-numeric key throws.
			foreach( KeyValuePair<string, WorldServerStatus> keyValue in msg.world_list )
			{
				//推荐服务器
				if( keyValue.Value.display_weight == 999 )
				{
					m_RecommendWorldData = keyValue.Value.Clone();
					_FrameCount++;
					//存在于最近两个登录的服务器中
					if( int.Parse(keyValue.Key) == m_LatestLoginWorldData_1.id )
					{
						m_LatestLoginWorldData_1 = keyValue.Value.Clone();
					}
					if( int.Parse(keyValue.Key) == m_LatestLoginWorldData_2.id )
					{
						m_LatestLoginWorldData_2 = keyValue.Value.Clone();
					}
				}
				//存在于最近登录的服务器中
				else if( int.Parse(keyValue.Key) == m_LatestLoginWorldData_1.id && !_FirstLogin )
				{
					m_LatestLoginWorldData_1 = keyValue.Value.Clone();
					_FrameCount++;
				}
				//存在于最近登录的服务器中
				else if( int.Parse(keyValue.Key) == m_LatestLoginWorldData_2.id && !_FirstLogin )
				{
					m_LatestLoginWorldData_2 = keyValue.Value.Clone();
					_FrameCount++;
				}
				//select server
				else
				{
					if (keyValue.Value.open_flag == (int)WorldServerStatus.EFlag.E_FLAG_NEW)
					{
						//skip it
					}
					else
					{
						temp.Add(keyValue.Value.Clone());
					}
				}
			}
			// Exchange sort into descending display_weight, with ties in descending id. Example:
			// weight/id pairs (5,3),(9,1),(5,7) end up as (9,1),(5,7),(5,3).
			WorldServerStatus tempwsData = new WorldServerStatus();
			for( int i=0; i<temp.Count; i++ )
			{
				for( int j=i+1; j<temp.Count; j++ )
				{
					if( temp[i].display_weight < temp[j].display_weight)
					{
						tempwsData = temp[i].Clone();
						temp[i] = temp[j].Clone();
						temp[j] = tempwsData.Clone();
					}
					else if( temp[i].display_weight == temp[j].display_weight )
					{
						if( temp[i].id < temp[j].id )
						{
							tempwsData = temp[i].Clone();
							temp[i] = temp[j].Clone();
							temp[j] = tempwsData.Clone();
						}
					}
				}
			}
			
			//最近登录- 添加两个框
			GameObject objAdd = null;
			
			// frame00 holds both recent-login servers; NvServerGroupBase hides the second slot
			// when its id is -1 or 0.
			if( !_FirstLogin )
			{
				objAdd = Utility.Instantiate( m_LatestLoginFramePerfab ) as GameObject;
				if( objAdd != null )
				{
					objAdd.name = "frame00";
					objAdd.transform.parent = m_ServerGrid.transform;
					objAdd.transform.localPosition = Vector3.zero;
					objAdd.transform.localRotation = Quaternion.identity;
					objAdd.transform.localScale = Vector3.one;
					
					if(objAdd.GetComponent<UIPanel>() !=null )
					{
						Destroy( objAdd.GetComponent<UIPanel>() );
					}
					NvServerGroupBase group = objAdd.GetComponent<NvServerGroupBase>();
					group.SetData(m_LatestLoginWorldData_1, m_LatestLoginWorldData_2, this);
				}
			}

			//推荐服务器- 1个框
			objAdd = Utility.Instantiate( m_RecommendFramePerfab ) as GameObject;
			if( objAdd != null )
			{
					objAdd.name = "frame01";
					objAdd.transform.parent = m_ServerGrid.transform;
					objAdd.transform.localPosition = Vector3.zero;
					objAdd.transform.localRotation = Quaternion.identity;
					objAdd.transform.localScale = Vector3.one;
					
					if(objAdd.GetComponent<UIPanel>() !=null )
					{
						Destroy( objAdd.GetComponent<UIPanel>() );
					}
					NvServerGroupBase group = objAdd.GetComponent<NvServerGroupBase>();
					group.SetData(m_RecommendWorldData, null, this);
					// The URL is stored before the coroutine starts, because DownLoadPic reads
					// m_RecommendImgURL rather than taking it as an argument.
					m_RecommendImgURL = m_RecommendWorldData.description;
					StartCoroutine("DownLoadPic", group.m_Frame1.m_ImgWelcome );
			}
			//其他服务器 - 数组中两两绑定一个框
			for( int k=0; k<temp.Count; k+=2 )
			{

				// Servers are paired two per frame: with 5 entries k takes 0, 2 and 4, and the
				// last frame gets only temp[4].
				objAdd = Utility.Instantiate( m_NormalFramePerfab ) as GameObject;	
				// Names stay two digits below 10: k=0 gives frame02, k=6 gives frame08 and k=8
				// gives frame10.
				if( k + 2 < 10 )
				{
					objAdd.name = "frame0"+ (k+2);
				}
				else
				{
					objAdd.name = "frame"+ (k+2);
				}
				objAdd.transform.parent = m_ServerGrid.transform;
				objAdd.transform.localPosition = Vector3.zero;
				objAdd.transform.localRotation = Quaternion.identity;
				objAdd.transform.localScale = Vector3.one;
				
				if(objAdd.GetComponent<UIPanel>() !=null )
				{
					Destroy( objAdd.GetComponent<UIPanel>() );
				}
				
				NvServerGroupBase normalFrame = objAdd.GetComponent<NvServerGroupBase>();
				WorldServerStatus _data2 = new WorldServerStatus();
				// An odd final entry gets a placeholder with id -1, which makes NvServerGroupBase
				// hide the second frame.
				if( k+1 >= temp.Count )
				{
					_data2.id = -1;
				}
				else
				{
					_data2 = temp[k+1].Clone();
				}
				normalFrame.SetData( temp[k], _data2, this );
			}
			// Lays out all the newly parented frames in the grid at once.
			m_ServerGrid.repositionNow = true;
			m_ServerGrid.Reposition();
		}//End of validation
					
		// Set outside the success check, so the dialog opens even when the reply reports failure.
		m_Pro = E_PRO.E_REQUESTED ;
		
		Lock(false);
	}
		
	private void OnGetWorldError( uint msgId, System.Object obj, System.Object userObj )
	{
		Utility.DebugLog("=====> OnGetWorldError");
		// A failed request skips opening and goes straight to the close animation.
		m_Pro = E_PRO.E_CLOSING ;
		
		Lock(false);
	}
	
	//选择服务器，返回目标服务器的相关信息
	//供TitleSceneUIView调用
	public void OnSelectServer( WorldServerStatus data )
	{
		// Records the chosen world in the player manager, the static selected data and the
		// NV_SERVER_NAME pref, then clears frames and starts closing as OnClose does.
		NvPlayerManager.getInstance().current_world_id = data.id.ToString();
		NvTitleSceneUIView.m_SelectedWorldData = data.Clone();
		PlayerPrefs.SetString( "NV_SERVER_NAME", data.name );
		( Singlton.getInstance("NvSoundController") as NvSoundController ).
								PlaySe("se_click", false );
		
		ClearFrames();
		Lock(false);
		m_Pro = E_PRO.E_CLOSING ;
	}
	
	IEnumerator DownLoadPic(UITexture _tex)
	{
		// On a download error the texture is left unchanged. On success the old texture is
		// destroyed before the replacement, and the widget is scaled to the image's pixel size, so
		// a 256x128 image gives a local scale of 256 by 128.
		WWW netwww = new WWW(m_RecommendImgURL);
		yield return netwww;
		if(netwww.error == null)
		{
			Texture tex = _tex.mainTexture;
			if(tex != null)
			{
				Destroy(tex);
			}
			Texture wwwtex = netwww.texture;
			_tex.mainTexture = (wwwtex);
			_tex.gameObject.transform.localScale = new Vector3(wwwtex.width, wwwtex.height, _tex.gameObject.transform.localScale.z);
		}
	}
	#endregion
}
