/*
 * Runs a message-passing hub for a model/view setup: subclasses add models and views under string
 * names, then drive them by name through Unity SendMessage, either directly or via Request
 * objects. Requests are dispatched at once, or queued and drained one per queue each frame in
 * Update. Models report data back through OnDataCallback, which routes it by message id to
 * observers registered with registerDataObserver. Data with no observer falls through to
 * OnDataRetrieve and then to the subclass hook OnCustomDataCallback. Request queues exist only
 * after Awake, so queued requests must not be sent before then.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerBase : MonoBehaviour {
    
    /// <summary>
    /// Signature of per-id observers; they receive the payload object ctx.m_obj, and only when that
    /// payload reports success.
    /// </summary>
    public delegate void dataObserver(object obj);

    protected GameObject m_viewNode = null;
    protected GameObject m_modelNode = null;

    /// <summary>
    /// Keyed by the name passed to addModel, or by the model's full type name when none is given.
    /// </summary>
    protected Dictionary<string, ModelBase> 
        Models = new Dictionary<string, ModelBase>();
    protected Dictionary<string, ViewBase>
        Views = new Dictionary<string, ViewBase>();

    /// <summary>
    /// When true, data with no observer for its id reaches only OnCustomDataCallback; when false,
    /// it is also broadcast to every view as "OnDataCallback".
    /// </summary>
    public bool m_suppressDataSendIfNoObserver = true;

    /// <summary>
    /// One list per request channel; a queued Request's m_rc, cast to int, picks the slot, so with
    /// length 1 only channel 0 is accepted.
    /// </summary>
    protected List<Request>[] m_requestQueue = new List<Request>[1];
    
    /// <summary>
    /// Observer lists keyed by message id, matched against ctx.m_requestContext.msgId when a model
    /// reports data.
    /// </summary>
    protected Dictionary<uint, List<dataObserver>>
        m_listeners = new Dictionary<uint, List<dataObserver>>();

    //-------------------------------
    // Monobehaviour stuff
    // -------------------
    private void Awake()
    {
        // Frees unused assets and forces a collection before the subclass builds its models and
        // views.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        for (int i = 0; i < m_requestQueue.Length; ++i) {
            m_requestQueue[i] = new List<Request>();
        }

        // The queues already exist here, so subclasses may queue requests from OnAwake.
        OnAwake();
    }

    // Use this for initialization
    void Start()
    {
        OnStart();
    }

    // Update is called once per frame
    private void Update()
    {

        // While Escape is held, the frame is skipped entirely: no queued request is processed and
        // OnUpdate is not called.
        if (Input.GetKey(KeyCode.Escape))
        {
            return;
        }

        // Each queue gives up at most one request per frame, from its head; three requests queued
        // on channel 0 take three frames.
        foreach (List<Request> q in m_requestQueue) {
            // handle all requests in queue
            if (q != null && q.Count > 0) {
                // get the very first request to proccess, and then remove it!
                Request rt = q[0];
                q.Remove(rt);

                // do process request
                processRequest(rt);
            }
        }

        // custome update
        OnUpdate();
    }
    //===============================
    // virtual callback from children
    //-------------------------------
    protected virtual void OnDataRetrieveFailed(ModelBase.DataContext ctx) {
        // Called when observers exist for the id but the payload's isSuccess is false; in that
        // case the observers are not called.
        Utility.DebugLog("ControllerBase: data retrieve failed ( id = " + ctx.m_requestContext.msgId + " )");
    }
    /// <summary>
    /// Reached when no observer list exists for the id, or when the list was emptied by
    /// unregistering.
    /// </summary>
    private void OnDataRetrieve(ModelBase.DataContext ctx) {
        // check the suppress option
        if( !m_suppressDataSendIfNoObserver ){
            // fail-safe: send data to all-views if there is no registered observers
            requestAllViews("OnDataCallback", ctx);
        }

        // call extended class for handle callback
        OnCustomDataCallback(ctx);
    }
    protected virtual void OnCustomDataCallback(ModelBase.DataContext ctx) {
    }

    /// <summary>
    /// Creates the "View" and "Model" child objects; an override that skips the base call leaves
    /// m_viewNode and m_modelNode null.
    /// </summary>
    protected virtual void OnAwake() {
        m_viewNode = new GameObject("View");
        m_viewNode.transform.localPosition = Vector3.zero;
        m_viewNode.transform.localRotation = Quaternion.identity;
        m_viewNode.transform.localScale = Vector3.one;
        m_viewNode.transform.parent = transform;

        m_modelNode = new GameObject("Model");
        m_modelNode.transform.localPosition = Vector3.zero;
        m_modelNode.transform.localRotation = Quaternion.identity;
        m_modelNode.transform.localScale = Vector3.one;
        m_modelNode.transform.parent = transform;
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    // clean up all managed data
    public virtual void reset() {
        // Only forwards reset to each model and view; registrations, observers and queued requests
        // are kept.
        foreach (KeyValuePair<string, ModelBase> o in Models) {
            o.Value.reset();
        }
        foreach (KeyValuePair<string, ViewBase> o in Views) {
            o.Value.reset();
        }
    }
    //---------------------------------------
    // member functions, fundamental interface
    //---------------------------------------
    public ModelBase findModel(string modelName)
    {
        // An empty name returns null; the name must not be null, since Length is read directly.
        if (modelName.Length > 0)
        {
            if (Models.ContainsKey(modelName))
            {
                return Models[modelName];
            }
        }
        return null;
    }

    public ViewBase findView(string viewName)
    {
        if (viewName.Length > 0)
        {
            if (Views.ContainsKey(viewName))
            {
                return Views[viewName];
            }
        }
        return null;
    }

    public bool addView(ViewBase view)
    {
        if (view != null)
        {
            // The key defaults to the type's full name, so a second view of the same type is
            // rejected unless added with an explicit name.
            string viewName = view.GetType().ToString();
            return addView(viewName, view);
        }
        Utility.DebugLogWarning("ControllerBase: Can't add a view that is null reference!");
        return false;
    }
    public bool addView(string viewName, ViewBase view)
    {
        if (view == null)
        {
            Utility.DebugLogWarning("ControllerBase: Can't add a view that is null reference!");
            return false;
        }
        if (viewName.Length <= 0)
        {
            Utility.DebugLogWarning("ControllerBase: Can't add a view without a proper name!");
            return false;
        }
        if (Views.ContainsKey(viewName))
        {
            Utility.DebugLogWarning("ControllerBase: Can't add a view repeatly!");
            return false;
        }
        // Controller is assigned only after all checks pass, so a rejected view keeps its previous
        // controller.
        view.Controller = this;
        Views.Add(viewName, view);
        return true;
    }

    public bool addModel(ModelBase model)
    {
        if (model != null)
        {
            string modelName = model.GetType().ToString();
            return addModel(modelName, model);
        }
        Utility.DebugLogWarning("ControllerBase: Can't add a model that is null reference!");
        return false;
    }
    public bool addModel(string modelName, ModelBase model)
    {
        if (model == null)
        {
            Utility.DebugLogWarning("ControllerBase: Can't add a model that is null reference!");
            return false;
        }
        if (modelName.Length <= 0)
        {
            Utility.DebugLogWarning("ControllerBase: Can't add a model without a proper name!");
            return false;
        }
        if (Models.ContainsKey(modelName))
        {
            Utility.DebugLogWarning("ControllerBase: Can't add a model repeatly!");
            return false;
        }
        model.Controller = this;
        // Routes every data report from this model through OnDataCallback, which dispatches by
        // message id.
        model.registerDataListener(OnDataCallback);
        Models.Add(modelName, model);
        return true;
    }

    //----------------------------------
    // request interface, message passingj
    //----------------------------------
    public void requestModel(string modelName, string commandName, object arg = null)
    {
        if (commandName.Length > 0)
        {
            ModelBase model = findModel(modelName);
            if (model != null)
            {
                // With DontRequireReceiver, an unknown model name or a missing method is silently
                // ignored.
                model.SendMessage(commandName, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void requestAllModels(string commandName, object arg = null)
    {
        if (commandName.Length > 0)
        {
            foreach (KeyValuePair<string, ModelBase> m in Models)
            {
                m.Value.SendMessage(commandName, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void requestView(string viewName, string commandName, object arg = null)
    {
        if (commandName.Length > 0)
        {
            ViewBase view = findView(viewName);
            if (view != null)
            {
                view.SendMessage(commandName, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void requestAllViews(string commandName, object arg = null)
    {
        if (commandName.Length > 0)
        {
            foreach (KeyValuePair<string, ViewBase> v in Views)
            {
                v.Value.SendMessage(commandName, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // generic access interface
    public void request(Request rt) {
        // Invalid requests are dropped; queued ones wait for Update, and all others are dispatched
        // synchronously within this call.
        if (rt.isValid) {
            if (rt.m_rt == Request.ERequestType.eRT_Queued) {
                // A channel index outside the queue array drops the request without any warning.
                if ((int)rt.m_rc >= 0 && (int)rt.m_rc < m_requestQueue.Length)
                    m_requestQueue[(int)rt.m_rc].Add(rt);
            } else {
                processRequest(rt);
            }
        }
    }

    // you should register obs which receives the data that you made requested
    public void registerDataObserver(uint id, dataObserver obs) {
        if (obs == null) {
            Utility.DebugLogWarning("ControllerBase: data observer can't be empty!");
            return;
        }

        List<dataObserver> list;
        if (m_listeners.ContainsKey(id)) {
            // check exist
            list = m_listeners[id];
            // The same delegate is added only once per id, though it may be registered under
            // several ids.
            if (!list.Contains(obs)) {
                list.Add(obs);
            } else {
                Utility.DebugLogWarning("ControllerBase: data observer is already existed!");
            }
        } else {
            // insert
            list = new List<dataObserver>();
            m_listeners[id] = list;
            list.Add(obs);
        }
    }

    // NOTE: you must balance invoke the registerDataObserver
    public void unregisterDataObserver(uint id, dataObserver obs) {
        if (obs == null) {
            Utility.DebugLogWarning("ControllerBase: data observer can't be empty!");
            return;
        }

        if (m_listeners.ContainsKey(id)) {
            List<dataObserver> list = m_listeners[id];
            if (list.Contains(obs)) {
                // An emptied list stays in the dictionary; OnDataCallback then treats the id as
                // having no observers and calls OnDataRetrieve.
                list.Remove(obs);
            } else {
                Utility.DebugLog("ControllerBase: can't find specified observer to unregister!");
            }
        }
    }

    //------------------------
    // private function, internal impl
    //--------------------------------------------
    private void processRequest(Request rt) {
        // A flag matching none of these branches does nothing.
        if (rt.m_rf == Request.ERequestFlag.eRF_Controller) {
            // Controller-targeted commands reach every component on this GameObject that has a
            // method with that name.
            gameObject.SendMessage(rt.m_commandName, rt.m_arg, SendMessageOptions.DontRequireReceiver);
        } else if (rt.m_rf == Request.ERequestFlag.eRF_View) {
            this.requestView(rt.m_receiverName, rt.m_commandName, rt.m_arg);
        } else if (rt.m_rf == Request.ERequestFlag.eRF_Model) {
            this.requestModel(rt.m_receiverName, rt.m_commandName, rt.m_arg);
        } else if (rt.m_rf == Request.ERequestFlag.eRF_AllViews) {
            this.requestAllViews(rt.m_commandName, rt.m_arg);
        } else if (rt.m_rf == Request.ERequestFlag.eRF_AllModels) {
            this.requestAllModels(rt.m_commandName, rt.m_arg);
        }
    }

    private void OnDataCallback(ModelBase.DataContext ctx) {
        if (m_listeners.ContainsKey(ctx.m_requestContext.msgId)) {
            // there might be some listeners observed for this call back
            List<dataObserver> list = m_listeners[ctx.m_requestContext.msgId];
            if (list.Count <= 0) {
                OnDataRetrieve(ctx); 
            } else {
                // The payload is read as MsgBase only to check isSuccess; observers still get the
                // raw m_obj.
                MsgBase data_msg = ctx.m_obj as MsgBase;
                if (data_msg.isSuccess) {
                    // Iterates over a copy, so an observer may unregister itself or register
                    // others during the callback without breaking the loop.
                    foreach (dataObserver obs in list.ToArray()) {
                        obs(ctx.m_obj);
                    }
                } else {
                    OnDataRetrieveFailed(ctx);
                }
            }
        } else {
            OnDataRetrieve(ctx);
        }
    }
}
