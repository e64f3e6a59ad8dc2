using UnityEngine;
using NetworkUtils;
using System.Collections.Generic;

/// <summary>
/// Nv network schedular. Main task is to handle event callback
/// </summary>
public class NvNetworkSchedular : MonoBehaviour
{
    /// <summary>
    /// The instance.
    /// </summary>
    private static NvNetworkSchedular s_instance = null;
	
	/// <summary>
	/// The _listerner table. If user ever register with event id, all event will be transfer through this table
	/// </summary>
	private Dictionary<uint, List<INetworkListener> > m_listenerTable = 
			new Dictionary<uint, List<INetworkListener> >();
			
	/// <summary>
	/// The _task table. Connect callback with task
	/// </summary>
	private Dictionary<string, NetworkTask> m_taskTable = 
			new Dictionary<string, NetworkTask>();
	
	/// <summary>
	/// The start.
	/// </summary>
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// The update.
	/// </summary>
	// Update is called once per frame
    void Update () {
		float deltaTime = Time.deltaTime;
		foreach( KeyValuePair<string , NetworkTask> pair in m_taskTable ) {
			NetworkTask task = pair.Value;
			if( task.tick( deltaTime ) ) {
				task.arg.userObj = task;
				NvNetworkHandler.getInstance().postCommand( 
						task.id , 
						task.arg , 
						OnMessageOk , 
						OnMessageError 
						, false);
			}
		}
		
	}
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>
	/// The instance.
	/// </returns>
	public static NvNetworkSchedular getInstance(){
		if( null == s_instance ) {
			s_instance = Singlton.getInstance("NvNetworkSchedular") as NvNetworkSchedular;
		}
		return s_instance;
	}
	
	/// <summary>
	/// Registers the listener.
	/// </summary>
	/// <returns>
	/// The listener.
	/// </returns>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='listener'>
	/// Listener.
	/// </param>
	public bool registerListener( uint id , INetworkListener listener ) {
		if(null != listener) {
			if( m_listenerTable.ContainsKey( id ) ) {
				List<INetworkListener> list = m_listenerTable[ id ];
				INetworkListener findListner = list.Find( (INetworkListener _listener)=>{
					// find listener excetly the same
					return _listener == listener;	
				});
				if( null == findListner ) {
					list.Add( listener );
					return true;
				}
			} else {
				List<INetworkListener> list = new List<INetworkListener>();
				list.Add( listener );
				m_listenerTable[ id ] = list;
				return true;
			}
		}
		return false;
	}
	
    /// <summary>
    /// Unregisters the listener.
    /// </summary>
    /// <returns>
    /// The listener.
    /// </returns>
    /// <param name='id'>
    /// Identifier.
    /// </param>
    /// <param name='listener'>
    /// Listener.
    /// </param>
    public bool unregisterListener( uint id , INetworkListener listener) {
        if (null != listener && m_listenerTable.ContainsKey(id))
        {
            List<INetworkListener> list = m_listenerTable[id];
            return list.Remove(listener);
        }
        return false;
    }
		
	/// <summary>
	/// Appends the task.
	/// </summary>
	/// <returns>
	/// The task.
	/// </returns>
	/// <param name='taskName'>
	/// Task name.
	/// </param>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public NetworkTask appendTask( string taskName , uint id ) {
		if(taskName.Length > 0 && !m_taskTable.ContainsKey( taskName ) ) {
			NetworkTask task = new NetworkTask();
			task.arg = new NetworkArgument();
			task.arg.userObj = task;
			task.id = id;
			m_taskTable[ taskName ] = task;
			return task;
		}
		return null;
	}
	
	/// <summary>
	/// Removes the task.
	/// </summary>
	/// <returns>
	/// The task.
	/// </returns>
	/// <param name='taskName'>
	/// Task name.
	/// </param>
	public bool removeTask( string taskName ) {
		if( m_taskTable.ContainsKey( taskName ) ) {
			m_taskTable.Remove( taskName );
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Finds the task.
	/// </summary>
	/// <returns>
	/// The task.
	/// </returns>
	/// <param name='taskName'>
	/// Task name.
	/// </param>
	public NetworkTask findTask( string taskName ) {
		if( m_taskTable.ContainsKey( taskName ) ) {
			return m_taskTable[ taskName ];
		}
		return null;
	}
	
    /// <summary>
    /// Posts the command direct.
    /// </summary>
    /// <param name='id'>
    /// Identifier.
    /// </param>
	/// <param name='arg'>
	/// Argument.
	/// </param>
	public void postCommandDirect( uint id , NetworkArgument arg )
	{
		NvNetworkHandler.getInstance ().postCommand (
				id,
				arg ,
				OnMessageOk,
				OnMessageError,
			false
			);
	}
	
	/// <summary>
	/// Posts the command direct.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void postCommandDirect( uint id )  {
		NvNetworkHandler.getInstance().postCommand( id , 
				OnMessageOk , 
				OnMessageError );
	}
	
	/// <summary>
	/// Raises the message ok event.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='runtimeObj'>
	/// Runtime object.
	/// </param>
	/// <param name='userObj'>
	/// User object.
	/// </param>
	void OnMessageOk(uint id , object runtimeObj , object userObj)
	{
		NetworkTask task = userObj as NetworkTask;
		INetworkListener listener = null;
		if(null != task) {
			bool dataChanged = false;
			if( !runtimeObj.Equals(task.dataObj)) {
				task.dataObj = runtimeObj;
				dataChanged = true;
			}
			if(null != task.recevier) {
			    if( !task.processOnlyOnDataChanged ) {
			        task.recevier.OnOk( runtimeObj );		
			    } else if( dataChanged ){
			        task.recevier.OnOk( runtimeObj );
			    }
				listener = task.recevier;
			}
			else {
				Utility.DebugLogWarning("======> no receiver for data processing for task (" + task.id + ")", null, false);
			}
		}
		if( m_listenerTable.ContainsKey( id ) ) {
			List<INetworkListener> list = m_listenerTable[ id ];
			foreach( INetworkListener _listener in list ) {
				if(_listener != listener) {
					_listener.OnOk( runtimeObj );
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the message error event.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	void OnMessageError( uint id , string errMessage , object userObj)
	{
		NetworkTask task = userObj as NetworkTask;
		INetworkListener listener = null;
		if( null != task ) { 
			if( null != task.recevier) {
				listener = task.recevier;
				task.recevier.OnError( errMessage );
			} else {
				Utility.DebugLogWarning("======> no receiver for error processing for task (" + task.id + ")", null, false);
			}
		}
		if( m_listenerTable.ContainsKey( id ) ) {
			List<INetworkListener> list = m_listenerTable[ id ];
			foreach( INetworkListener _listener in list ) {
				if(_listener != listener) {
					_listener.OnError( errMessage );
				}
			}
		}
	}
}
