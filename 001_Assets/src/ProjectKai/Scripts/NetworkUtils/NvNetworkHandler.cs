/*
 * Sends registered server commands through pooled NvNetworkMsgRoutine components. registerCommand
 * maps command ids to NetworkCommand entries. postCommand looks the id up, takes an idle routine
 * or adds a new component, and fills in its url, callbacks, argument and flags. It then starts the
 * routine with postMessage and adds it to the working pool. Each Update returns finished routines
 * to the idle pool and calls TimeOutStop on those running past 30. Callers go through getInstance,
 * which runs the one-time initialize and creates the GameObject that holds the routines.
 */
using UnityEngine;
using System.Collections.Generic;





public class NvNetworkHandler : MonoBehaviour
{
	/// <summary>
	/// New routine components are attached here. getInstance recreates the object when it is null,
	/// and it is kept across scene loads.
	/// </summary>
	public GameObject			RoutinePool;
	
    #region singleton

    private static NvNetworkHandler s_instance = null;

    /// <summary>
    /// The first call fetches the instance via Singlton and runs initialize. Every call re-checks
    /// RoutinePool, so a destroyed pool object is replaced before use.
    /// </summary>
    public static NvNetworkHandler getInstance()
    {
        if (NvNetworkHandler.s_instance == null)
        {
            NvNetworkHandler.s_instance = Singlton.getInstance("NvNetworkHandler") as NvNetworkHandler;
            NvNetworkHandler.s_instance.initialize();
        }
		
		if (NvNetworkHandler.s_instance.RoutinePool == null)
		{
			NvNetworkHandler.s_instance.RoutinePool = new GameObject("Network Message Routine Pool");
			DontDestroyOnLoad(NvNetworkHandler.s_instance.RoutinePool);
		}

        return NvNetworkHandler.s_instance;
    }

    #endregion

    #region operation

    /// <summary>
    /// Counts routines posted but not yet collected by Update as done, including timed-out ones
    /// still waiting for isDone.
    /// </summary>
    public int WorkingRoutineCount
    {
        get
        {
            return m_workingPool.Count;
        }
    }

	/// <summary>
	/// An unregistered id does nothing at all, and neither callback runs. Compression comes from
	/// the registered command, not the caller.
	/// </summary>
	public void postCommand(uint id, NetworkUtils.NetworkArgument arg, NetworkUtils.NetworkGenericCallback cb, NetworkUtils.NetworkGenericErrorCallback cbErr, bool suppressSystemError = false)
	{
		Utility.DebugLogWarning("==>> postCommand: ");

        if (m_urlRoutineTable.ContainsKey(id))
        {
            NetworkUtils.NetworkCommand cmd = m_urlRoutineTable[id] as NetworkUtils.NetworkCommand;

            this.postCommandInternal(cmd, arg, cb, cbErr, suppressSystemError, cmd.m_compress);
        }
	}

    private void postCommandInternal(NetworkUtils.NetworkCommand cmd, NetworkUtils.NetworkArgument arg, NetworkUtils.NetworkGenericCallback cb, NetworkUtils.NetworkGenericErrorCallback cbErr, bool suppressSystemError = false, bool compress = false)
    {
        if (cmd != null)
        {
            NvNetworkMsgRoutine router = this.fetchIdleRoutine();

            if (router != null)
            {
                router.m_url = cmd.m_url;
                router.m_runtimeClass = cmd.m_runtimeClass;
                router.m_cb = cb;
                router.m_cbErr = cbErr;
				// On platforms other than Android and iPhone, player_id and world_id are appended,
				// and the caller's own argument object receives them; null gets a new argument. On
				// those two platforms arg is forwarded unchanged and may be null.
				if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
				{
					if(arg != null)
	                {
	                    arg.addField("player_id", NvPlayerManager.getInstance().current_player_id);
	                    arg.addField("world_id", NvPlayerManager.getInstance().current_world_id);
	                    router.m_arg = arg;
	                }
					else
					{
						arg = new NetworkUtils.NetworkArgument();
	                    arg.addField("player_id", NvPlayerManager.getInstance().current_player_id);
	                    arg.addField("world_id", NvPlayerManager.getInstance().current_world_id);
	                    router.m_arg = arg;
					}
				}	
				else
				{
					router.m_arg = arg;
				}
					
                router.m_isCompressed = compress;
                router.m_msgId = cmd.m_id;
                // m_userObj is only assigned when an argument exists.
                if (arg != null)
                {
                    router.m_userObj = arg.userObj;
                }
                router.m_suppressSystemError = suppressSystemError;
                // The routine is started before joining the working pool; Update checks it from
                // the next frame on.
                router.postMessage();

                this.m_workingPool.Add(router);
            }
        }
    }
	
    public void postCommand(uint id, NetworkUtils.NetworkGenericCallback cb, NetworkUtils.NetworkGenericErrorCallback cbErr)
    {
        this.postCommand(id, null, cb, cbErr);
    }

    /// <summary>
    /// Unlike postCommand, this adds no player_id or world_id fields and does not assign m_userObj.
    /// It uses the caller's id as the message id.
    /// </summary>
    public void postCommandSafe(uint id, NetworkUtils.NetworkArgument arg, NetworkUtils.NetworkGenericCallback cb, NetworkUtils.NetworkGenericErrorCallback cbErr, bool suppressSystemError = false)
    {
        if (this.m_urlRoutineTable.ContainsKey(id))
        {
            NetworkUtils.NetworkCommand cmd = this.m_urlRoutineTable[id] as NetworkUtils.NetworkCommand;
            NvNetworkMsgRoutine router = this.fetchIdleRoutine();

            if (router != null)
            {
                router.m_url = cmd.m_url;
                router.m_runtimeClass = cmd.m_runtimeClass;
                router.m_cb = cb;
                router.m_cbErr = cbErr;
                router.m_arg = arg;
                router.m_isCompressed = cmd.m_compress;
                router.m_msgId = id;
                router.m_suppressSystemError = suppressSystemError;
                router.postMessage();

                this.m_workingPool.Add(router);
            }
        }
    }

    /// <summary>
    /// The first registration wins. A duplicate id or a null cmd returns false and leaves the table
    /// unchanged.
    /// </summary>
    public bool registerCommand(uint id, NetworkUtils.NetworkCommand cmd)
    {
        if (!this.m_urlRoutineTable.ContainsKey(id) && cmd != null)
        {
            this.m_urlRoutineTable[id] = cmd;

            return true;
        }

        return false;
    }

    public bool unregisterCommand(uint id)
    {
        if (this.m_urlRoutineTable.ContainsKey(id))
        {
            this.m_urlRoutineTable.Remove(id);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the result of clone() on the registered template rather than the template itself.
    /// Returns null when the id is unknown or the command has no template.
    /// </summary>
    public NetworkUtils.NetworkArgument queryNetworkArgument(uint id)
    {
        if (this.m_urlRoutineTable.ContainsKey(id))
        {
            NetworkUtils.NetworkCommand cmd = this.m_urlRoutineTable[id] as NetworkUtils.NetworkCommand;

            if (cmd.m_arg != null)
            {
                return cmd.m_arg.clone();
            }
        }

        return null;
    }

    /// <summary>
    /// Returns an empty string for an unknown id.
    /// </summary>
    public string queryRuntimeClass(uint id)
    {
        if (this.m_urlRoutineTable.ContainsKey(id))
        {
            NetworkUtils.NetworkCommand cmd = this.m_urlRoutineTable[id] as NetworkUtils.NetworkCommand;

            return cmd.m_runtimeClass;
        }

        return string.Empty;
    }

    #endregion


    /// <summary>
    /// Runs once, guarded by m_initFlag. It looks up NetworkUtils.NvNetworkUtilsInitializer by name
    /// and invokes its static parameterless initialize when both exist. The flag is set even when
    /// they are not found, so the lookup is never retried.
    /// </summary>
    private void initialize()
    {
        if (this.m_initFlag == false)
        {
            System.Type initComponent = System.Type.GetType("NetworkUtils.NvNetworkUtilsInitializer");
            if (initComponent != null)
            {
                System.Reflection.MethodInfo initMethod = initComponent.GetMethod("initialize");
                if (initMethod != null)
                {
                    initMethod.Invoke(null, null);
                }
            }

            this.m_initFlag = true;
        }
    }

    private void Update()
    {
        // Finished routines are disabled and queued in m_tmpList. Removing them from m_workingPool
        // inside this foreach would throw InvalidOperationException.
        foreach (NvNetworkMsgRoutine router in this.m_workingPool)
        {
            if (router.isDone == true)
            {
                router.enabled = false;

                this.m_idlePool.Add(router);
                this.m_tmpList.Add(router);
            }
            else if (router.ProcessingTime > 30f)
            {
                // A timed-out routine stays in the working pool until it reports isDone on a later
                // frame.
                router.TimeOutStop();
            }
        }

        if (this.m_tmpList.Count > 0)
        {
            foreach (NvNetworkMsgRoutine router in this.m_tmpList)
            {
                this.m_workingPool.Remove(router);
            }

            this.m_tmpList.Clear();
        }
    }

    /// <summary>
    /// Takes the most recently idled routine from the end of the list, which makes removal cheap.
    /// Otherwise it adds a new component to RoutinePool, or to this GameObject when RoutinePool is
    /// null.
    /// </summary>
    private NvNetworkMsgRoutine fetchIdleRoutine()
    {
        if (this.m_idlePool.Count > 0)
        {
            NvNetworkMsgRoutine router = this.m_idlePool[this.m_idlePool.Count - 1];
            this.m_idlePool.RemoveAt(this.m_idlePool.Count - 1);
            router.enabled = true;

            return router;
        }
		
		if (this.RoutinePool != null)
		{
			return this.RoutinePool.AddComponent<NvNetworkMsgRoutine>();
		}

        return this.gameObject.AddComponent<NvNetworkMsgRoutine>();
    }

    /// <summary>
    /// Keyed by command id, filled by registerCommand.
    /// </summary>
    Dictionary<uint, NetworkUtils.NetworkCommand> m_urlRoutineTable = new Dictionary<uint, NetworkUtils.NetworkCommand>();

    private bool m_initFlag = false;

    // 'm_idlePool' is a stack of idle '<NvNetworkMsgRoutine>'
    private List<NvNetworkMsgRoutine> m_idlePool = new List<NvNetworkMsgRoutine>();

    // 'm_workingPool' is a list of '<NvNetworkMsgRoutine>' was lauched.
    private List<NvNetworkMsgRoutine> m_workingPool = new List<NvNetworkMsgRoutine>();

    /// <summary>
    /// Scratch list for deferred removal in Update; it is emptied after each use.
    /// </summary>
    private List<NvNetworkMsgRoutine> m_tmpList = new List<NvNetworkMsgRoutine>();
}
