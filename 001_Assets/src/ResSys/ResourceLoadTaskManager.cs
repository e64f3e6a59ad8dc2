/*
 * Collects resource requests into named tasks, loads them through a listener object, and calls
 * back once every requested resource has either loaded or failed. A caller gets a task from
 * createResourceLoadTask, which reuses an idle pooled task when there is one. The caller adds name
 * and type pairs with addResource, then hands the task to startResourceLoadTask, which refuses
 * duplicate names and copies the request names into the pending list. Each frame Update drives
 * every running task's state machine: Start issues the loads through the owner, ResourceLoading
 * polls the owner's handles and sorts each name into the loaded or failed list, and Done fires the
 * callback. Tasks that finish or are terminated go back to the idle pool for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

// 资源加载任务管理器
// 1. 任务中继相关资源的装载完毕之前，任何资源请求都将会等待任务的结束。
// 2. 不处理循环等待情况
/// <summary>
/// 把各个资源集合到一个集合当中进行加载 加载完以后回调委托里的函数
/// </summary>
public class ResourceLoadTaskManager : MonoBehaviour
{
    /// <summary>
    /// Invoked at most once per run, in the Done state, with the task's callerParam as its only
    /// argument.
    /// </summary>
    public delegate void taskCallback(object obj);
    /// <summary>
    /// Called during polling for each pending resource whose handle reports failure, with that
    /// resource's name.
    /// </summary>
    public delegate void ResourceFailedToLoadCallback(string resName);

    //外部可以通过taskCallback委托得到资源加载的进度
    public class ResourceLoadTask
    {
        /// <summary>
        /// One queued request. addResource collapses repeats of the same name and type, but the
        /// same name with a different type gets its own entry.
        /// </summary>
        protected class ResourceRequestContext
        {
            public string resourceName;
            public ResourceManager.EResourceType resourceType;
        }

        /// <summary>
        /// State only moves forward, one step per advanceState call: Start issues the loads,
        /// ResourceLoading polls them, and Done fires the callback and ends the run.
        /// </summary>
        public enum EState
        {
            eState_Start = 0,
            eState_ResourceLoading,
            eState_Done,
        }

        public string taskName;

        /// <summary>
        /// Completion callback. reset clears it, so a reused pooled task does not keep the previous
        /// run's callback.
        /// </summary>
        public ResourceLoadTaskManager.taskCallback caller;
        //把这个任务这个结构的引用传了出去 这样资源加载都管理这个结构体那么这个结构体释放了 资源加载才是从外界可见的～方便控制
        public object callerParam;

        public ResourceLoadTaskManager.ResourceFailedToLoadCallback failedToLoadCaller;

        /// <summary>
        /// Supplies loadResource and GetResHandle. If this is null when update runs, the task stops
        /// without calling back and is reported as finished.
        /// </summary>
        public NvResourceListener owner;

        //外部可以通过trackedTask read access任何内部的变量，也可以设置这些变量，用tracker可以避免 play blocker的尴尬
        public class Tracker
        {
            /// <summary>
            /// Never reassigned after construction, so isValid is false only for a tracker built
            /// with a null task. In that case every accessor falls back to an empty, zero, false or
            /// null value.
            /// </summary>
            private ResourceLoadTask trackedTask;

            public Tracker(ResourceLoadTask task)
            {
                trackedTask = task;
            }

            public bool isValid
            {
                get { return trackedTask != null; }
            }

            public string taskName
            {
                get { return isValid ? trackedTask.taskName : string.Empty; }
            }

            public float loadingPercent
            {
                get { return isValid ? trackedTask.loadingPercent : 0.0f; }
            }

            public float timeElapsedAfterStarted
            {
                get { return isValid ? trackedTask.timeElapsedAfterStarted : 0.0f; }
            }

            public bool isDone
            {
                get { return isValid ? trackedTask.taskIsDone : false; }
            }

            public string[] ResourcesBeLoaded
            {
                get { return isValid ? trackedTask.ResourcesBeLoaded : null; }
            }

            public string[] ResourcesNotBeLoaded
            {
                get { return isValid ? trackedTask.ResourcesNotBeLoaded : null; }
            }

            public string[] ResourcesFailedToBeLoaded
            {
                get { return isValid ? trackedTask.ResourcesFailedToBeLoaded : null; }
            }
        }

        /// <summary>
        /// loadingProgress grows by 1/count for each resource that resolves. With 4 requests, each
        /// loaded or failed one adds 0.25, so the percent reaches about 100 once all four are
        /// resolved.
        /// </summary>
        public float loadingPercent
        {
            get
            {
                return loadingProgress * 100.0f;
            }
        }

        /// <summary>
        /// List.ToArray returns a fresh copy, so callers can't change the task's lists through
        /// these arrays.
        /// </summary>
        public string[] ResourcesBeLoaded
        {
            get
            {
                return internalResourcesBeLoaded.ToArray();
            }
        }

        public string[] ResourcesNotBeLoaded
        {
            get
            {
                return internalResourcesNotBeLoaded.ToArray();
            }
        }

        public string[] ResourcesFailedToBeLoaded
        {
            get
            {
                return internalResourcesFailedToBeLoaded.ToArray();
            }
        }

        /// <summary>
        /// Sum of Time.deltaTime over the frames spent in ResourceLoading; frames in Start and Done
        /// are not counted.
        /// </summary>
        public float timeElapsedAfterStarted
        {
            get
            {
                return timeAccl;
            }
        }

        public bool isStarted
        {
            get
            {
                return started;
            }
        }

        public ResourceLoadTask.EState taskState
        {
            get
            {
                return state;
            }
        }

        public bool taskIsDone
        {
            get
            {
                return state == EState.eState_Done;
            }
        }

        // 不接受外部的推动，状态逐步推进直到eState_Done
        public void advanceState()
        {
            // Clamps at Done, so extra calls leave a finished task finished.
            if (state < EState.eState_Done)
            {
                state = state + 1;
            }
        }

        public void start()
        {
            // Has effect only while not started. It zeroes progress and timer, rewinds to Start
            // and seeds the pending list from the request queue, so resources must be added before
            // startResourceLoadTask calls this.
            if (started == false)
            {
                loadingProgress = 0.0f;
                loadingProgressStep = 0.0f;
                timeAccl = 0.0f;
                started = true;
                state = EState.eState_Start;
                foreach (ResourceLoadTask.ResourceRequestContext resCtx in m_requestQueue)
                {
                    internalResourcesNotBeLoaded.Add(resCtx.resourceName);
                }
            }
        }

        public void terminate()
        {
            // Only clears the flag, so later update calls return false and do nothing; the lists,
            // progress and state are left as they were.
            started = false;
        }

        public void reset()
        {
            // Called by createResourceLoadTask when a pooled task is reused. It drops callbacks,
            // requests and result lists, but leaves taskName, state, timer and owner untouched.
            caller = null;
            callerParam = null;
            failedToLoadCaller = null;
            m_requestQueue.Clear();
            internalResourcesBeLoaded.Clear();
            internalResourcesNotBeLoaded.Clear();
            internalResourcesFailedToBeLoaded.Clear();
        }

        public void addResource(string resName, ResourceManager.EResourceType resType)
        {
            // Requests added after start are ignored. Adding ("a", T) twice leaves a single queue
            // entry.
            if (!started) // 不接受eState_ResourceLoading之后加入的资源
            {
                ResourceLoadTask.ResourceRequestContext resCtx =
                m_requestQueue.Find(delegate (ResourceLoadTask.ResourceRequestContext ctx) {
                    return (ctx.resourceName == resName && ctx.resourceType == resType);
                });
                if (resCtx == null)
                {
                    resCtx = new ResourceLoadTask.ResourceRequestContext();
                    resCtx.resourceName = resName;
                    resCtx.resourceType = resType;
                    m_requestQueue.Add(resCtx);
                }
            }
        }

        public bool update()
        {
            // Runs at most one state step per call. It returns true on the frame the task ends
            // (owner gone, or Done reached), which tells the manager's Update to pool the task. A
            // task that is not started returns false.
            if (started)
            {
                /// 资源引用类生命周期结束的时候，可以不做进一步处理了
                if(owner == null)
                {
                    started = false;
                    return true;
                }

                if (state == EState.eState_Start)
                {
                    // With an empty queue no loads are issued and loadingProgressStep stays 0.
                    // Polling then finds nothing pending on the next frame and moves to Done, and
                    // the callback fires on the frame after that.
                    if (m_requestQueue.Count > 0)
                    {
                        //根据资源的数量得到相应的进度
                        loadingProgressStep = 1.0f / m_requestQueue.Count;


                        //把需要加载的资源加入到待加载队列中
                        for (int i = 0; i < m_requestQueue.Count; i++)
                        { 
                            /// 加载到Resource manager中
                            owner.loadResource(m_requestQueue[i].resourceType, m_requestQueue[i].resourceName);
                        }
                    }
                    // Polling starts on the next frame, not on the frame that issued the loads.
                    advanceState();
                }
                else if (state == EState.eState_ResourceLoading)
                {
                    /// 当状态为资源加载的分支的时候，轮询判断是否加载完毕了
                    bool isTaskDone = true;
                    // Resolved names are gathered first and moved after the loop, because removing
                    // them from internalResourcesNotBeLoaded while indexing it would skip entries.
                    List<string> resToMove = new List<string>();
                    List<string> failedResToRemove = new List<string>();
                    if (internalResourcesNotBeLoaded.Count > 0)
                    {
                        for (int i = 0; i < internalResourcesNotBeLoaded.Count; i++)
                        {
                            //通过资源管理器的容器通过待加载的资源名称可以得到资源对象
                            ResourceHandle resHandle = owner.GetResHandle(internalResourcesNotBeLoaded[i]);
                            // A null handle, or a handle with no object that still reports
                            // success, counts as still loading and is checked again next frame.
                            if (resHandle != null)
                            {
                                if (resHandle.resourceObj != null)
                                {
                                    loadingProgress += loadingProgressStep;
                                    resToMove.Add(internalResourcesNotBeLoaded[i]);
                                }
                                else if (!resHandle.success)
                                {
                                    loadingProgress += loadingProgressStep;
                                    failedResToRemove.Add(internalResourcesNotBeLoaded[i]);
                                    Utility.DebugLogWarning("ResourceLoadTask (" + taskName + ") : Failed to load [" + internalResourcesNotBeLoaded[i] + "]");

                                    if (failedToLoadCaller != null)
                                    {
                                        failedToLoadCaller(internalResourcesNotBeLoaded[i]);
                                    }
                                }
                            }
                        }

                        foreach (string resName in resToMove)
                        {
                            internalResourcesBeLoaded.Add(resName);
                            internalResourcesNotBeLoaded.Remove(resName);
                        }
                        foreach (string resName in failedResToRemove)
                        {
                            internalResourcesFailedToBeLoaded.Add(resName);
                            internalResourcesNotBeLoaded.Remove(resName);
                        }
                        resToMove.Clear();
                        failedResToRemove.Clear();

                        // Done is reached only on a frame where no pending name remains.
                        if (internalResourcesNotBeLoaded.Count > 0)
                        {
                            isTaskDone = false;
                        }
                    }

                    // Time accrues once per polling frame, including the frame on which the last
                    // resource resolves.
                    timeAccl += Time.deltaTime;
                    if (isTaskDone)
                    {
                        advanceState();
                    }
                }
                else if (state == EState.eState_Done)
                {
                    // The callback fires on the frame after the last resource resolves, because
                    // the switch to Done happens at the end of the polling frame.
                    if (caller != null)//回调委托里面的函数 执行
                    {
                        caller(callerParam);
                    }

                    started = false;
                    return true;
                }

            }

            return false;
        }

        //只有任务在加载的时候才能加载
        protected bool started;

        // 百分比
        protected float loadingProgress;
        protected float loadingProgressStep;

        // 计时
        protected bool internalTimeout;
        protected float timeAccl;

        // 以string形式存储相关资源的名称
        protected List<ResourceLoadTask.ResourceRequestContext> m_requestQueue = new List<ResourceLoadTask.ResourceRequestContext>();
        /// <summary>
        /// Once a pending name resolves, it moves from internalResourcesNotBeLoaded into either the
        /// loaded list or the failed list.
        /// </summary>
        protected List<string> internalResourcesBeLoaded = new List<string>();
        protected List<string> internalResourcesNotBeLoaded = new List<string>();
        protected List<string> internalResourcesFailedToBeLoaded = new List<string>();

        // 外部tracker句柄
        protected ResourceLoadTask.Tracker tracker;
        //内部记录状态
        protected ResourceLoadTask.EState state;

        /// <summary>
        /// 得到追踪器 这个类就是相当于自己 只是把自己包装了一下 为了外界的访问的安全性
        /// 使得自己任务内部的状态不可以进行改变定义的方法是通过taskstate = xxx
        /// </summary>
        public ResourceLoadTask.Tracker getTracker()
        {
            // Created lazily and cached, so repeated calls return the same tracker.
            if (tracker == null)
            {
                tracker = new ResourceLoadTask.Tracker (this);
            }

            return tracker;
        }
    }

    public ResourceLoadTaskManager.ResourceLoadTask createResourceLoadTask(NvResourceListener listener)
    {
        // Takes the oldest idle task and resets it, or else creates a new one. The manager does
        // not track the task until startResourceLoadTask accepts it.
        ResourceLoadTaskManager.ResourceLoadTask task = null;

        if (m_idleTaskPool.Count > 0)
        {
            task = m_idleTaskPool[0];
            m_idleTaskPool.RemoveAt(0);
            task.owner = listener;
            task.reset();
            return task;
        }

        task = new ResourceLoadTaskManager.ResourceLoadTask();
        task.owner = listener;

        return task;
    }

    /// <summary>
    /// Holds tasks that finished, were terminated, or were turned away by startResourceLoadTask,
    /// ready to be handed out again.
    /// </summary>
    protected List<ResourceLoadTaskManager.ResourceLoadTask> m_idleTaskPool = new List<ResourceLoadTaskManager.ResourceLoadTask>();

    /// <summary>
    /// Running tasks, polled in list order by Update.
    /// </summary>
    protected List<ResourceLoadTaskManager.ResourceLoadTask> m_taskList = new List<ResourceLoadTaskManager.ResourceLoadTask>();

    //任务参数都在task里面 
    public bool startResourceLoadTask(string taskName, ResourceLoadTaskManager.ResourceLoadTask task)
    {
        
        // An empty name or a null task returns false without pooling anything. The name is
        // assigned before the lookup, so the lookup matches either another running task with that
        // name or this very task if it is already running.
        if (taskName != string.Empty && task != null)
        {
            task.taskName = taskName;
            ResourceLoadTaskManager.ResourceLoadTask _task = m_taskList.Find(delegate (ResourceLoadTaskManager.ResourceLoadTask _tsk)
            {
                return ((_tsk.taskName == taskName) || (task == _tsk));
            });
            // A task is started only when neither its name nor the task itself is already running
            // and it has an owner.
            if (_task == null && task.owner != null)
            {

                m_taskList.Add(task);
                task.start();
                return true;
            }

            // A rejected task that is not the running instance goes to the idle pool, where
            // createResourceLoadTask may hand it out again.
            if (!m_taskList.Contains(task))
            {
                m_idleTaskPool.Add(task);
            }
        }

        return false;
    }

    public bool terminateResourceLoadTask(string taskName)
    {
        // Stops the first running task with this name without firing its callback and pools it.
        // Returns false if no running task matches.
        if (taskName != string.Empty)
        {
            ResourceLoadTaskManager.ResourceLoadTask task = m_taskList.Find(delegate (ResourceLoadTaskManager.ResourceLoadTask tsk)
            {
                return (tsk.taskName == taskName);
            });
            if (task != null)
            {
                task.terminate();
                m_taskList.Remove(task);
                m_idleTaskPool.Add(task);
                return true;
            }
        }

        return false;
    }

    void Update()
    {
        // Finished tasks are removed after the loop, because removing from m_taskList while
        // enumerating it with foreach would throw.
        List<ResourceLoadTaskManager.ResourceLoadTask> finishList = new List<ResourceLoadTaskManager.ResourceLoadTask>();
        //完成的任务会在update里面返回true 并加入finishList
        foreach (ResourceLoadTask task in m_taskList)
        {
            if (task.update())
            {
                finishList.Add(task);
            }
        }
        //每个任务被加载完毕的时候 从任务列表移除 放回空闲任务池
        foreach (ResourceLoadTask task in finishList)
        {
            m_taskList.Remove(task);
            m_idleTaskPool.Add(task);
        }
    }
}
