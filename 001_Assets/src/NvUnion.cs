/*
 * Drives the guild screen by loading its scene on demand, finding the six dialog components in it,
 * and routing opening, switching and closing between them. Open checks the player's level and sets
 * a state that Update advances each frame. WillLoad requests the scene, the load callback caches
 * the dialogs and cameras and moves to WillOpen, and Opening waits for a dialog to report open
 * before reaching Idle. Most public calls act only in Idle, so they do nothing while loading or
 * opening. It also opens the rival-detail and chat views, toggling its own camera around them, and
 * formats member inactivity text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NvUnion : MonoBehaviour
{
	public delegate void OnCloseDele();
	/// <summary>
	/// Raised by Close from Idle and then cleared, so subscribers must register again for each
	/// opening.
	/// </summary>
	public event OnCloseDele m_EvtOnCloseUnion;
	
	/// <summary>
	/// Loading has no case in Update; only the scene-load callback moves it on to WillOpen.
	/// </summary>
	public enum UnionState
	{
		Null,
		WillLoad,
		Loading,
		WillOpen,
		Opening,
		Idle,
	}
	
	public enum UnionDlg
	{
		NULL,
		MAIN,
		LIST,
		BUILD,
		MANAGE,
	}
	
	public enum UnionConfirmDlg
	{
		NULL,
		MAIN1,
		MAIN2,
		MAIN3,
		LIST,
		MANAGE,
	}
		
	private NvUnionListDlg		mUnionListDlg;
	private NvUnionCreateDlg	mUnionCreateDlg;
	private NvUnionMainDlg		mUnionMainDlg;
	private NvUnionConfirmDlg	mUnionConfirmDlg;
	private NvUnionBuildDlg		mUnionBuildDlg;
	private NvUnionManageDlg	mUnionManageDlg;
	public	Animation			mUnionListAnim;
	private Camera				mCamera;
	private UICamera		 	mUIcamera;
	private UnionState			mState;
	private NvPlayer			mPlayer;
	private	NvLocalizationManager mLocalMgr;
	
	void Start()
	{

	}

	void Update()
	{
		switch( mState )
		{
		case UnionState.Null:
			break;
		// Dialogs still cached from an earlier opening that was closed without destroying skip the
		// scene load.
		case UnionState.WillLoad:
			if( mUnionListDlg == null ) 
			{
				( Singlton.getInstance( "SceneManager" ) as SceneManager ).AddScene( "Scene_Union", 
					new SceneLoadItem.delegateCallBack( OnUnionSceneLoaded ), 
					true );
				// If the loaded scene lacks any of the six dialogs, the callback never sets
				// WillOpen and the state stays here.
				mState = UnionState.Loading;
			}
			else mState = UnionState.WillOpen;
			break;
		case UnionState.WillOpen:
		    if( mUnionListDlg != null )
			{
				// A player with no guild id above 0, or no cached player, sees the guild list;
				// otherwise their own guild's main dialog opens.
				if( mPlayer == null || mPlayer.guild_id <= 0 ) mUnionListDlg.Open();
				else mUnionMainDlg.Open( mPlayer.guild_id );
				mState = UnionState.Opening;
			}
			else mState = UnionState.WillLoad;
			break;
		case UnionState.Opening:
		    // Only these four dialogs finish opening; the create and confirm dialogs are not
		    // checked.
		    if( mUnionListDlg.isOpened() || 
				mUnionMainDlg.isOpened() ||
		   		mUnionBuildDlg.isOpened() ||
		   		mUnionManageDlg.isOpened() ) mState = UnionState.Idle;
			break;
		default:
			break;
		}
	}
	
	public void Open()
	{
		// Cleared first so a rejected open leaves nothing pending for Update.
		mState = UnionState.Null;
		NvPlayer player = NvPlayerManager.getInstance ().CurrentPlayer;
		// Below level 11 a message box is shown and the state stays Null, so nothing loads.
		if( player.level < 11 )
		{
			NvLocalizationManager localizationMgr = (Singlton.getInstance( "NvLocalizationManager" ) as NvLocalizationManager );
			string msg = localizationMgr.GetValue( "GuildOpenLevelNotArrive" );
			NvCommonUIManager commonUIManager	= ( Singlton.getInstance( "NvCommonUIManager" ) as NvCommonUIManager );
			commonUIManager.showMessageBox(  msg, 
						                   string.Empty, 
						                   NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
						                   null, 
						                   true, 
						                   true );
		}
		else
		{
			mState = UnionState.WillOpen;
			// Hidden here; Close with try_to_destroy shows it again.
			Utility.SetMenuBarVisible( false );
		}
	}
	
	public void Close( bool try_to_destroy )
	{
		// Calls made while loading or opening are ignored.
		if( mState == UnionState.Idle )
		{
			mState = UnionState.Null;
			if( m_EvtOnCloseUnion != null ) 
			{
				m_EvtOnCloseUnion();
				// Cleared after invoking so handlers run once per opening.
				m_EvtOnCloseUnion = null;
			}
			
			if( try_to_destroy )
			{
				( Singlton.getInstance( "NvSoundController" ) as NvSoundController ).PlaySe( "se_quit", false );
				// Destroying the root of the main dialog removes the whole loaded hierarchy.
				// Nulling the fields makes the next Open reload the scene through WillLoad.
				// Without try_to_destroy the dialogs stay cached, and the next Open reuses them.
				Destroy( mUnionMainDlg.gameObject.transform.root.gameObject );
				mUnionListDlg	= null;
				mUnionMainDlg	= null;
				mUnionCreateDlg	= null;
				mUnionConfirmDlg= null;
				mUnionBuildDlg	= null;
				mUnionManageDlg	= null;
				Utility.SetMenuBarVisible( true );
				NvGlobalFunc.SetLockLitTime();
			}
		}
	}
	
	public void OpenCreate()
	{
		if( mState == UnionState.Idle )
		{
			mUnionCreateDlg.Open();
		}
	}
	
	public void OpenConfirm( UnionConfirmDlg type, int id, object data )
	{
		if( mState == UnionState.Idle )
		{
			mUnionConfirmDlg.Open( type, id, data );
		}
	}

	public bool isCreateClosed()
	{
		return mUnionCreateDlg.isClosed();
	}

	public bool isConfirmClosed()
	{
		return mUnionConfirmDlg.isClosed();
	}

	public void CloseConfirm()
	{
		if( mState == UnionState.Idle )
			mUnionConfirmDlg.Close();
	}

	public void CloseImmed()
	{
		if( mState == UnionState.Idle )
		{
			// References are kept, so a later Open reuses these dialogs without reloading.
			mState = UnionState.Null;
			mUnionListDlg.CloseImmed();
			mUnionCreateDlg.CloseImmed();
			mUnionMainDlg.CloseImmed();
			mUnionConfirmDlg.CloseImmed();
			mUnionBuildDlg.CloseImmed();
			mUnionManageDlg.CloseImmed();
		}
	}

	public void SwitchDlg( UnionDlg dlg, int guild_id = 0, bool forced = false )
	{
		// forced allows switching outside Idle. All six dialogs close first so only the target is
		// shown, and a guild_id of 0 or less means the player's own guild.
		if( mState == UnionState.Idle || forced )
		{
			mUnionMainDlg.CloseImmed();
			mUnionListDlg.CloseImmed();
			mUnionCreateDlg.CloseImmed();
			mUnionConfirmDlg.CloseImmed();
			mUnionBuildDlg.CloseImmed();
			mUnionManageDlg.CloseImmed();
			// Each handled case returns the state to Opening so Update reaches Idle once the
			// target opens; NULL leaves every dialog closed and the state unchanged.
			switch( dlg )
			{
			case UnionDlg.MAIN:
				if( guild_id <= 0 ) mUnionMainDlg.Open( mPlayer.guild_id );
				else mUnionMainDlg.Open( guild_id );
				mState = UnionState.Opening;
				break;
			case UnionDlg.LIST:
				mUnionListDlg.Open();
				mState = UnionState.Opening;
				break;
			case UnionDlg.BUILD:
				if( guild_id <= 0 ) mUnionBuildDlg.Open( mPlayer.guild_id );
				else mUnionBuildDlg.Open( guild_id );
				mState = UnionState.Opening;
				break;
			case UnionDlg.MANAGE:
				if( guild_id <= 0 ) mUnionManageDlg.Open( mPlayer.guild_id );
				else mUnionManageDlg.Open( guild_id );
				mState = UnionState.Opening;
				break;
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// With ctrlObj the whole camera object is toggled and the method returns, leaving UICamera
	/// alone. Otherwise the Camera and UICamera components are toggled, so SetCameraEnable(false)
	/// disables both while their object stays active. If no Camera was found, UICamera is toggled
	/// in either mode.
	/// </summary>
	public void SetCameraEnable( bool flag, bool ctrlObj = false )
	{
		if( mCamera != null ) 
		{
			if( ctrlObj )
			{
				mCamera.gameObject.SetActive( flag );
				return;
			}
			mCamera.enabled = flag;
		}
		if( mUIcamera != null ) mUIcamera.enabled = flag;
	}

	/// <summary>
	/// Reads 0 before the scene load caches a player, and the setter does nothing then.
	/// </summary>
	public int PlayerGuildID
	{
		get
		{
			if( mPlayer != null ) return mPlayer.guild_id;
			else return 0;
		}
		set
		{
			if( mPlayer != null )
				mPlayer.guild_id = value;
		}
	}

	public int PlayerID
	{
		get
		{
			if( mPlayer != null ) return mPlayer.playerId;
			else return 0;
		}
	}

	public int PlayerLevel
	{
		get
		{
			if( mPlayer != null ) return mPlayer.level;
			else return 0;
		}
	}

	/// <summary>
	/// Both rival views read the same minimal record through static fields, with level set to 0,
	/// before the rival scene loads.
	/// </summary>
	public void OpenCharaDetail( int member_id, string nickname )
	{
		SceneManager sceneMgr = Singlton.getInstance( "SceneManager" ) as SceneManager;
		BattleHistoryRecord info = new BattleHistoryRecord();
		info.player_id	= member_id;
		info.nickname	= nickname;
		info.lv = 0;
		NvRivalSceneView.mRival		= info;
		NvRivalScenePetView.mRival	= info;
		sceneMgr.AddScene( "Scene_Rival", new SceneLoadItem.delegateCallBack( OnRivalSceneLoaded ), true );
	}

	public void OpenChat()
	{
		// The camera object is hidden while chat shows; HandleChatOnDlgEnd reactivates it when
		// chat closes.
		SetCameraEnable( false, true );
		( Singlton.getInstance( "ChatSystem" ) as ChatSystem ).Open( ChatSystem.CHATTYPE.TYPE_Union, 0 );
		( Singlton.getInstance( "ChatSystem" ) as ChatSystem ).CloseCallBack( new ChatSystem.delegateClose( HandleChatOnDlgEnd ) );
	}
	
	private void OnUnionSceneLoaded( string sceneName )
	{
		// Only the guild scene's load is handled here.
		if( sceneName == "Scene_Union" )
		{
			( Singlton.getInstance( "NvCommonUIManager" ) as NvCommonUIManager ).EnableBaffle( true );
			mPlayer			= NvPlayerManager.getInstance().CurrentPlayer;
			mLocalMgr		= ( Singlton.getInstance( "NvLocalizationManager" ) as NvLocalizationManager );
			mUnionListDlg	= FindObjectOfType( typeof( NvUnionListDlg ) ) as NvUnionListDlg;
			mUnionCreateDlg	= FindObjectOfType( typeof( NvUnionCreateDlg ) ) as NvUnionCreateDlg;
			mUnionMainDlg	= FindObjectOfType( typeof( NvUnionMainDlg ) ) as NvUnionMainDlg;
			mUnionConfirmDlg= FindObjectOfType( typeof( NvUnionConfirmDlg ) ) as NvUnionConfirmDlg;
			mUnionBuildDlg	= FindObjectOfType( typeof( NvUnionBuildDlg ) ) as NvUnionBuildDlg;
			mUnionManageDlg	= FindObjectOfType( typeof( NvUnionManageDlg ) ) as NvUnionManageDlg;
			// All six must be found before cameras are cached and opening proceeds.
			if( mUnionListDlg != null &&
				mUnionCreateDlg != null &&
				mUnionMainDlg != null &&
				mUnionConfirmDlg != null &&
				mUnionBuildDlg != null &&
				mUnionManageDlg != null )
			{
				// Both cameras sit on the list dialog's parent object and start disabled.
				mCamera		= mUnionListDlg.transform.parent.gameObject.GetComponent<Camera>();
				mUIcamera	= mUnionListDlg.transform.parent.gameObject.GetComponent<UICamera>();
				SetCameraEnable( false );
				mState	= UnionState.WillOpen;
				// Wires the confirm dialog's buttons to actions on the list, main and manage
				// dialogs, so a confirmation acts on the dialog that asked for it.
				mUnionConfirmDlg.SetEventHandlerLIST(
					new NvUnionConfirmDlg.OnClickEventHandler1( mUnionListDlg.ViewUnion ),
					new NvUnionConfirmDlg.OnClickEventHandler1( mUnionListDlg.ApplyJoinUnion )
				);
				mUnionConfirmDlg.SetEventHandlerMAIN(
					new NvUnionConfirmDlg.OnClickEventHandler2( mUnionMainDlg.AssignMember ),
					new NvUnionConfirmDlg.OnClickEventHandler1( mUnionMainDlg.KickMember )
				);
				mUnionConfirmDlg.SetEventHandlerMANAGE(
					new NvUnionConfirmDlg.OnClickEventHandler1( mUnionManageDlg.AgreeMember ),
					new NvUnionConfirmDlg.OnClickEventHandler1( mUnionManageDlg.RejectMember ) 
				);
			}
		}
	}

	private void HandleRivaleventOnDlgEnd()
	{
		SetCameraEnable( true, true );
	}
	
	private void HandleChatOnDlgEnd()
	{
		SetCameraEnable( true, true );
	}

	private void OnRivalSceneLoaded( string name )
	{
		StartCoroutine( WaitToAddEvtEnd() );
	}
	
	/// <summary>
	/// Polls once per frame until the rival dialog exists, reports initialized and finishes its
	/// animation, then hides the guild camera and listens for the dialog's end.
	/// </summary>
	IEnumerator WaitToAddEvtEnd()
	{
		while( FindObjectOfType( typeof(NvRivalSceneDialog) ) == null )
		{
			yield return 1;
		}
		
		NvRivalSceneDialog rivaldlg = FindObjectOfType( typeof(NvRivalSceneDialog) ) as NvRivalSceneDialog;
		while( !rivaldlg.IsInit() )
		{
			yield return 1;
		}

		while( rivaldlg.m_IsPlayAnim )
		{
			yield return 1;
		}
		
		SetCameraEnable( false, true );
		// Removing before adding keeps a single subscription even if this coroutine runs more than
		// once.
		rivaldlg.eventOnDlgEnd -= HandleRivaleventOnDlgEnd;
		rivaldlg.eventOnDlgEnd += HandleRivaleventOnDlgEnd;
	}

	public string tool_get_active( int current_time, int last_active_time )
	{
		// A zero timestamp, or a current time earlier than the last active time, logs an error and
		// falls back to the first activity text.
		if( current_time == 0 || last_active_time == 0 || current_time < last_active_time )
		{
			Utility.DebugLogError( "NvUnion get active ERROR!!!" );
			return mLocalMgr.GetValue( Utility.GetGuildMemberActiveKey( 1 ) );
		}

		DateTime cur = Utility.ConvertFromUnixTimestamp( current_time );
		DateTime last= Utility.ConvertFromUnixTimestamp( last_active_time );
		TimeSpan span= cur - last;
		string	 ret = string.Empty;
		// Days counts whole days. Up to 1 day gives the first text with no number, and 2 to 30
		// days inserts the day count, for example 17.
		if( span.Days <= 1 )
		{
			return mLocalMgr.GetValue( Utility.GetGuildMemberActiveKey( 1 ) );
		}
		else if( span.Days <= 30 )
		{
			ret = mLocalMgr.GetValue( Utility.GetGuildMemberActiveKey( 2 ) );
			return ret.Replace( "XXX", span.Days.ToString() );
		}
		else if( span.Days <= 365 )
		{
			ret = mLocalMgr.GetValue( Utility.GetGuildMemberActiveKey( 3 ) );
			// Months are 30 days, so 45 days gives 1.
			int month = span.Days / 30;
			// From 360 to 365 days the division gives 12, clamped to 11 so a full year is never
			// shown as months.
			if( month >= 12 ) month = 11;
			return ret.Replace( "XXX", month.ToString() );
		}
		else
		{
			ret = mLocalMgr.GetValue( Utility.GetGuildMemberActiveKey( 4 ) );
			// Years are 365 days, so 800 days gives 2.
			int year = span.Days / 365;
			return ret.Replace( "XXX", year.ToString() );
		}
	}
}
