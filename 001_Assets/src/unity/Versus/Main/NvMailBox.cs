/*
 * Keeps notices from the server in two first-in-first-out queues, one for system notices and one
 * for user notices, and also files each notice in a dictionary grouped by its notice_type.
 * RequestFetchNotice posts a network command, and its successful reply reaches OnOk, which passes
 * it to the private ProcessIncomingNotice. The public overload accepts NoticeData arrays directly.
 * Callers then drain the queues with FetchNotice or FetchAllNotices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxdalorIF;

public class NvMailBox : MonoBehaviour
{
	public class Notice
	{
		public string title;
		public string message;
		public int srcPlayerId;
		public bool ingoreForNewUser;
	};
	
	public enum ENoticeStatus
	{
		eNT_None,
		eNT_Gotten,
	};
	
	public enum ENoticeType
	{
		eNT_SystemNotice,		// sent from system
		eNT_UserNotice,			// sent from user
	};
	
	public bool IsFirstLogin;
	/// <summary>
	/// Set to eNT_Gotten when a system-notice list is processed, even an empty one. Nothing here
	/// sets it back to eNT_None.
	/// </summary>
	ENoticeStatus mStatus;

	/// <summary>
	/// Notices are added here but not removed when the queues are drained.
	/// </summary>
	Dictionary<int, List<Notice>> mMailBox = new Dictionary<int, List<Notice>>();
	List<Notice> mIncomingSystemNotice = new List<Notice>();
	List<Notice> mIncomingUserNotice = new List<Notice>();
	
	public NvMailBox.ENoticeStatus NoticeStatus { get { return mStatus; } }
	public int SystemNoticeCount{ get{ return mIncomingSystemNotice.Count; } }
	public int UserNoticeCount{ get{ return mIncomingUserNotice.Count; } }
	
	/// <summary>
	/// Pops the oldest queued notice of the given ENoticeType, passed as an int. Returns null when
	/// that queue is empty or the int matches neither type.
	/// </summary>
	public Notice FetchNotice(int type){
		if( type == (int)ENoticeType.eNT_SystemNotice )
		{
			if( mIncomingSystemNotice.Count > 0 )
			{
				Notice notice = mIncomingSystemNotice[0];
				mIncomingSystemNotice.RemoveAt(0);
				return notice;
			}
		}
		else if( type == (int)ENoticeType.eNT_UserNotice )
		{
			if( mIncomingUserNotice.Count > 0 )
			{
				Notice notice = mIncomingUserNotice[0];
				mIncomingUserNotice.RemoveAt(0);
				return notice;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns null rather than an empty array when the queue is empty or the type is unknown.
	/// </summary>
	public Notice[] FetchAllNotices(int type){
		Notice[] result = null;
		if( type == (int)ENoticeType.eNT_SystemNotice )
		{
			if( mIncomingSystemNotice.Count > 0 )
			{
				result = mIncomingSystemNotice.ToArray();
				mIncomingSystemNotice.Clear();
			}
		}
		else if( type == (int)ENoticeType.eNT_UserNotice )
		{
			if( mIncomingUserNotice.Count > 0 )
			{
				result = mIncomingUserNotice.ToArray();
				mIncomingUserNotice.Clear();
			}
		}
		return result;
	}

	public void RequestFetchNotice(){
        NvNetworkHandler.getInstance().postCommand( 80000u,
						       (NetworkUtils.NetworkGenericCallback)OnOk,
						       (NetworkUtils.NetworkGenericErrorCallback)OnFailed );
	}
	
	void OnOk( uint msgId, System.Object obj, System.Object userObj )
	{
		MsgBase msg = obj as MsgBase;
		if( msg != null && msg.isSuccess )
		{
			// Only the notice-fetch command is handled. Replies that are null, not a MsgBase or
			// not successful change nothing.
			switch( (NetworkUtils.ENetworkCmd)msgId )
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_GET_NOTICE:
				ProcessIncomingNotice(obj as MsgNoticeFetch);
				break;
			}
		}
		else{
			//must not happen
		}
	}
	
	/// <summary>
	/// Player notices are queued before system notices here. The status changes only when
	/// systemNotice is not null, and a null array is skipped.
	/// </summary>
	public void ProcessIncomingNotice( NoticeData[] playerNotice, NoticeData[] systemNotice )
	{
		//player
		if( playerNotice != null )
		foreach( NoticeData noticeResponse in playerNotice )
		{
			Notice notice = new Notice();
			notice.title = noticeResponse.title;
			notice.message = noticeResponse.message;
			notice.srcPlayerId = noticeResponse.player_id;
			notice.ingoreForNewUser = (0 == noticeResponse.ignore_newuser);
			
			InsertNotice(noticeResponse.notice_type, notice);
			mIncomingUserNotice.Add(notice);
		}
		
		// system
		if( systemNotice != null )
		{
			mStatus = ENoticeStatus.eNT_Gotten;
			foreach( NoticeData noticeResponse in systemNotice )
			{
				Notice notice = new Notice();
				notice.title = noticeResponse.title;
				notice.message = noticeResponse.message;
				notice.srcPlayerId = noticeResponse.player_id;
				notice.ingoreForNewUser = (0 == noticeResponse.ignore_newuser);
				
				InsertNotice(noticeResponse.notice_type, notice);
				mIncomingSystemNotice.Add(notice);
			}
		}
	}
	
	void ProcessIncomingNotice(MsgNoticeFetch msg)
	{
		// Unlike the public overload, this one marks the status first and queues system notices
		// before player notices.
		mStatus = ENoticeStatus.eNT_Gotten;
		foreach( NoticeData noticeResponse in msg.system_notice )
		{
			Notice notice = new Notice();
			notice.title = noticeResponse.title;
			notice.message = noticeResponse.message;
			notice.srcPlayerId = noticeResponse.player_id;
			notice.ingoreForNewUser = (0 == noticeResponse.ignore_newuser);
			
			InsertNotice(noticeResponse.notice_type, notice);
			mIncomingSystemNotice.Add(notice);
		}
		
		foreach( NoticeData noticeResponse in msg.player_notice )
		{
			Notice notice = new Notice();
			notice.title = noticeResponse.title;
			notice.message = noticeResponse.message;
			notice.srcPlayerId = noticeResponse.player_id;
			notice.ingoreForNewUser = (0 == noticeResponse.ignore_newuser);
			
			InsertNotice(noticeResponse.notice_type, notice);
			mIncomingUserNotice.Add(notice);
		}
	}
	
	/// <summary>
	/// Creates a type's list with its first notice.
	/// </summary>
	void InsertNotice( int type, Notice notice ){
		if( mMailBox.ContainsKey(type) )
		{
			List<Notice> list = mMailBox[type];
			list.Add(notice);
		}
		else
		{
			List<Notice> list = new List<Notice>();
			list.Add(notice);
			mMailBox.Add(type, list);
		}
	}
	
	void OnFailed( uint msgId, string errMessage, System.Object userObj )
	{
	}
}
