/*
 * Keeps named data slots on a Unity component, fills them from network commands or loaded
 * resources, and passes the results to registered listeners. requestData returns whatever is
 * cached and, when it must fetch, marks the name pending in m_dataUpdateMap and starts the
 * internalDataRequest coroutine. That coroutine sends the command or loads the resource, then
 * polls until OnNetworkMessageOk, OnNetworkMessageFail or OnResourceLoaded clears the pending
 * flag. It then hands the slot's object to every listener. Network slots are keyed "Data_" +
 * runtime class + "_" + command name, and the request side and the callbacks must build that key
 * the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A model is a collection of data DataStore access API.
/// This class is the base class of a model. It provides the basic functionality/framework of a model.
/// Sub class can simply derive and override few functions to add additional/dedicated functionality
/// </summary>
public class ModelBase : MonoBehaviour, ResourceListener
{

	/// <summary>
	/// Selects the branch internalDataRequest takes to fetch the data.
	/// </summary>
	public enum ERequestOption {
		eRO_NetworkMessage, 	/* request a network message */
		eRO_Resources, 			/* request a resource */
		eRO_UserRequest			/* user data request */
	}
	
	/// <summary>
	/// Built once per fetch and given to listeners through DataContext.m_requestContext, so a
	/// listener can tell which request produced the data.
	/// </summary>
	public class DataRequestContext {
		public uint 					msgId;
		public string 					dataName;
		public object 					arg;
		public ERequestOption 			opt;
		public ResourceManager.EResourceType 		resType = ResourceManager.EResourceType.eRT_Misc;
		/// <summary>
		/// When non-empty, a loaded resource is stored and polled under this key instead of its
		/// path.
		/// </summary>
		public string 					resourceHashKey = string.Empty;
		public userRequest 				userRT = null;
		public bool						suppressErrorMsg = false;
		
	}
	
	public delegate void userRequest	(DataRequestContext ctx);
	public delegate void dataListenerCallback	(DataContext ctx);
	
	public class DataContext
	{
		public object m_obj;
		public DataRequestContext m_requestContext;
	}

    //+---------------------------------------------
    //+ controller 
    //+---------------------------------------------	
	
	public ControllerBase Controller;
	
    //+---------------------------------------------
    //+ type definition
    //+---------------------------------------------	
    protected DataRequestContext m_currentRequest = null;
    /// <summary>
    /// Written only by OnNetworkMessageFail, so it keeps the last network failure text until the
    /// next one.
    /// </summary>
    protected string m_lastErr = null;

    //+---------------------------------------------
    //+ models dataStore
    //+---------------------------------------------	
	
    protected Dictionary<string, object> m_dataSlots = new  Dictionary<string, object>();
    /// <summary>
    /// True while a fetch for that name is pending and false once it has settled; a name that was
    /// never requested has no entry.
    /// </summary>
    protected Dictionary<string, bool> m_dataUpdateMap = new Dictionary<string, bool>();
    protected List<dataListenerCallback> m_dataListeners = new List<dataListenerCallback>();
    /// <summary>
    /// Drained by Update, which starts one request at a time and waits for m_currentRequest to
    /// return to null before starting the next.
    /// </summary>
    protected List<DataRequestContext> m_requestQueue = new List<DataRequestContext>();
    

    //+---------------------------------------------
    //+ visitor 
    //+---------------------------------------------

    protected virtual void OnMessageErrorImpl(uint msgId, object errMsg, object userObj)
    {
    }

    protected virtual void OnMessageNetErrorImpl(uint msgId, object userObj)
    {
    }
    
    /// <summary>
    /// Gets the last error.
    /// </summary>
    /// <value>The last error string</value>
	public string lastError
	{
		get { return m_lastErr; }
	}

	public virtual void OnUpdate() {
	}
	
	/// <summary>
	/// Request some data.
	/// </summary>
	/// <returns>The requested data if avaliable, null otherwise.</returns>
	/// <param name="dataName">The name of the data. Like: Data_cardInfo, Data_playerInfo etc, depends on specific model.</param>
	/// <param name="requestOpt">Request opt. network message or resource</param>
	/// <param name="msgId">Message identifier, only avaliable when requesting network messages</param>
	/// <param name="resType">Resource type, only avaliable when requesting resource</param>
	/// <param name="requestRT"> user request </param>
	/// <param name="arg"> pass a parameter for the request.(added for ObjPicker and playerInfo usage)</param>
	/// <param name="forceUpdate">If set to <c>true</c> force update.</param>
	public object requestData(string dataName, ERequestOption requestOpt, uint msgId, 
	                          string 					customResourceHashKey = "", 
						      ResourceManager.EResourceType	resType = ResourceManager.EResourceType.eRT_Misc,
						      userRequest				requestRT = null,
							  object					arg = null,
							  bool						forceUpdate = true,
    						  bool 						suppressErrorMsg = false)
    {
        object data = null;
        // A slot counts as cached only when it exists and no fetch for it is pending.
        if (m_dataSlots.ContainsKey(dataName) && m_dataUpdateMap[dataName] == false)
        {
            data = m_dataSlots[dataName];
        }
        // Because forceUpdate defaults to true, a fetch starts even on a cache hit, and the caller
        // gets the older value now and the new one later through the listeners.
        if (data == null || forceUpdate)
        {
            DataRequestContext context = new DataRequestContext();
            context.dataName = dataName;
			context.arg = arg;
            context.opt = requestOpt;
            context.userRT = requestRT;
            context.msgId = msgId;
			context.resType = resType;
			context.resourceHashKey = customResourceHashKey;
			context.suppressErrorMsg = suppressErrorMsg;
			
            // Set before the coroutine starts so its polling loop sees the name as pending.
            m_dataUpdateMap[dataName] = true;
			
            // The coroutine is found by its method name string, so renaming internalDataRequest
            // stops requests from starting without any compile error.
            StartCoroutine("internalDataRequest", context);
        }

        return data;
    }

	public object requestNetworkMessage(uint id, NetworkUtils.NetworkArgument arg = null,
	                                    userRequest requestRT = null,
	                                    bool forceUpdate = true , bool suppressErrorMsg = false
	                                    )
	{
		// An empty class name means the id has no registered runtime class, and the method returns
		// null without sending anything.
		string cls = NvNetworkHandler.getInstance().queryRuntimeClass(id);
		if(cls != string.Empty){
			 NetworkUtils.ENetworkCmd cmdId = (NetworkUtils.ENetworkCmd)id;
			// For example, class "Foo" and a command whose enum name is "Bar" give the slot key
			// "Data_Foo_Bar".
			return requestData("Data_" + cls + "_" + cmdId.ToString(), 
			             ERequestOption.eRO_NetworkMessage,
                         id,
						 string.Empty ,
						 ResourceManager.EResourceType.eRT_Misc,
			             requestRT,
			             arg,
			             forceUpdate, suppressErrorMsg);
		}
		
		return null;
	}
	
	public object requestResource(string resourcePath,
	                              string customResourceHashKey,
						      ResourceManager.EResourceType	resType = ResourceManager.EResourceType.eRT_Misc,
    	                          object	arg = null,
	                              userRequest requestRT = null,
	                              bool forceUpdate = false
	                              )
	{
		if(resourcePath != string.Empty){
			// Resources use msgId 0, and forceUpdate defaults to false here, so a loaded resource
			// is returned from the slot without being reloaded.
			return requestData(resourcePath, ERequestOption.eRO_Resources, 0, 
				customResourceHashKey, resType,
				requestRT, arg, forceUpdate, false);
		}
		
		return null;
	}

    // data listener registration, listeners are called when requested data arrives
    public void registerDataListener(dataListenerCallback cb)
    {
        if (cb != null)
        {
            // Delegate == compares target and method, so registering the same handler twice adds
            // it only once.
            dataListenerCallback target = m_dataListeners.Find(__cb => __cb == cb);
            if (target == null)
            {
                m_dataListeners.Add(cb);
            }
        }
    }
	
	protected virtual void OnDestroyImpl(){
		
		// Unregistering removes items from m_dataListeners, so the loop runs over a copy to avoid
		// changing the list it enumerates.
		List<dataListenerCallback> listeners = new List<dataListenerCallback>();
		listeners.AddRange(m_dataListeners);
		foreach(dataListenerCallback cb in listeners){
			Debug.Log("Destroy " + cb);
			unregisterDataListener(cb);
		}
		listeners.Clear();
	}
	
	void OnDestroy(){
		OnDestroyImpl();
	}
	
	public void unregisterDataListener(dataListenerCallback cb)
    {
        if (cb != null)
        {
            dataListenerCallback target = m_dataListeners.Find(__cb => __cb == cb);
            if (target != null)
            {
                m_dataListeners.Remove(cb);
            }
        }
    }

    /// <summary>
    /// Coroutines that are already running are not stopped; they keep polling until a callback
    /// clears the flag or their time limit is reached.
    /// </summary>
    public virtual void reset()
    {
        m_dataSlots.Clear();
        m_dataUpdateMap.Clear();
        m_requestQueue.Clear();
        m_currentRequest = null;
    }
   
    IEnumerator internalDataRequest(object arg)
    {
        DataRequestContext ctx = arg as DataRequestContext;
        string dataName = ctx.dataName;
        float time = 0;

        if (ctx.opt == ERequestOption.eRO_NetworkMessage)
        {
			NvNetworkHandler.getInstance().postCommand(ctx.msgId, ctx.arg as NetworkUtils.NetworkArgument, OnNetworkMessageOk, OnNetworkMessageFail, ctx.suppressErrorMsg);
        } 
		else if (ctx.opt == ERequestOption.eRO_Resources)
		{			
			ResourceHandle handle = ResourceManager.getInstance().loadResource(ctx.resType, ctx.dataName, this, null, false);
			// The polling key becomes the custom hash key when one is given, which matches where
			// OnResourceLoaded will store the object.
			dataName = ctx.resourceHashKey != string.Empty ? ctx.resourceHashKey : ctx.dataName;
			
			// userObj carries the storage key to OnResourceLoaded.
			handle.userObj = dataName;			
		}

        bool done = false;
        do
        {
			Utility.DebugLog("1 " + m_dataSlots.ContainsKey(dataName) + "2 " + m_dataUpdateMap.ContainsKey(dataName) + "3" + (m_dataUpdateMap.ContainsKey(dataName) && !m_dataUpdateMap[dataName]), null);
            // The request is done once the flag exists and is false. Each fetch callback, and the
            // timeout branch below, sets it to false.
            done = m_dataUpdateMap.ContainsKey(dataName) && m_dataUpdateMap[dataName] == false;
            // Time.deltaTime is only the last frame's duration, not the 0.1 s wait. At 60 fps each
            // poll adds about 0.017, so the 30 limit takes far more than 30 seconds of real time.
            time = time + Time.deltaTime;
            Utility.DebugLog(">>>>>>>>> reqing for " + dataName + " time " + time, null);
            yield return new WaitForSeconds(0.1f);

        } while (done == false && time < 30f);

        
        if (done)
        {
			// A failed network reply clears the flag without writing the slot, so the slot may be
			// missing (logged) or still hold an earlier value.
			if(m_dataSlots.ContainsKey(dataName)){
				object dataObj = m_dataSlots[dataName];
				if (dataObj != null)
				{
					DataContext dataCtx = new DataContext();
					// ToArray lets a listener unregister itself during the callback. The single
					// DataContext is reused, so its fields are reset before each call.
					foreach (dataListenerCallback cb in m_dataListeners.ToArray())
					{
						dataCtx.m_obj = dataObj;
						dataCtx.m_requestContext = ctx;
						Utility.DebugLog(">>>>>cb for " + dataCtx.m_requestContext.dataName, null);
						cb(dataCtx);
					}
				}
			}else{
				Utility.DebugLog(" Mode request " + dataName + "Success =  0", null);
			}
        }
        else
        {
            Utility.DebugLog(">>>>>>Set update map " + dataName + " = " + (m_dataUpdateMap.ContainsKey(dataName) && m_dataUpdateMap[dataName]), null);
            // On timeout the flag is cleared so the name no longer counts as pending, and a later
            // requestData can use the slot or fetch again.
            m_dataUpdateMap[dataName] = false;
        }
        // Clearing this lets Update start the next queued request.
        m_currentRequest = null;
    }
	
	void OnNetworkMessageOk(uint msgId, object obj, object userObj){
		

		MsgBase msg = obj as MsgBase;
		NetworkUtils.ENetworkCmd cmdId = (NetworkUtils.ENetworkCmd)msgId;
		string cls = NvNetworkHandler.getInstance().queryRuntimeClass(msgId);

		// Cleared before the success check so the waiting coroutine finishes on error replies as
		// well.
		m_dataUpdateMap["Data_" + cls + "_" + cmdId.ToString()] = false;

		Utility.DebugLog(">>>>  on msg ok for " + msgId, null);
		if (!msg.isSuccess)
		{
            Utility.DebugLog(">>>>  on msg ok for Error" + msgId, null);
			OnMessageErrorImpl(msgId, obj, userObj);
		}
		else
		{
            Utility.DebugLog(">>>>  on msg ok for OK " + msgId, null);
			if(cls != string.Empty)
			{
				// Only successful replies with a known class overwrite the slot.
				m_dataSlots["Data_" + cls + "_" + cmdId.ToString()] = obj;
			}
		}
	}
	
	void OnNetworkMessageFail(uint msgId, string errMsg, object userObj){
		m_lastErr = errMsg;
			
		NetworkUtils.ENetworkCmd cmdId = (NetworkUtils.ENetworkCmd)msgId;
		string cls = NvNetworkHandler.getInstance().queryRuntimeClass(msgId);
		// Clearing the flag ends the coroutine's wait; no slot is written, so listeners receive
		// only what the slot already held.
		m_dataUpdateMap["Data_" + cls + "_" + cmdId.ToString()] = false;

		OnMessageNetErrorImpl(msgId, userObj);
	}
	
	public void OnResourceLoaded(ResourceHandle handle, UnityEngine.Object obj)
	{
		Utility.DebugLog("ModelBase : resource (" + handle.resourceName + ") is loaded!", null);
				
		string hashKey = handle.userObj as string;
		// A non-empty userObj string is the key set by internalDataRequest; otherwise the resource
		// name is the key.
		if(hashKey != null && hashKey != string.Empty){
			m_dataSlots[hashKey] = obj;			
			m_dataUpdateMap[hashKey] = false;
		}else{
			m_dataSlots[handle.resourceName] = obj;
			m_dataUpdateMap[handle.resourceName] = false;
		}
	}

    void Update()
    {
        // Takes the oldest queued request first, removing it before starting so it cannot start
        // twice.
        if (m_currentRequest == null && m_requestQueue.Count > 0)
        {
            m_currentRequest = m_requestQueue[0];
            m_requestQueue.RemoveAt(0);

            StartCoroutine("internalDataRequest", m_currentRequest);
        }

        OnUpdate();
    }
}
