/*
 * Builds and recycles the cells of an NGUI scroll list so that only the cells near the clip window
 * exist, not one object per data entry. CreateItems preloads the prefab's atlases; RealCreateInit
 * then measures one prefab instance, derives the grid size and scroll range, and creates the first
 * screenful of cells. Scroll-bar changes go through OnScrollBar, SetProgress and
 * SetProgressRealValue, which move the content and clip and then call SetShowByDataIndex. Drags
 * only update the stored progress and the bar. Live cells sit in m_AllItemDict keyed by data
 * index; removed cells are parked deactivated in a pool that CreateOne reuses, and new cells wait
 * in m_WaitForSetPosItems until SetAllWaitToSetPos places them, which Update runs each frame after
 * every cell's UpdateForCheck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
///   通过遍历 ，建立所有格子，满足当前窗口需求即可。
/// </summary>
public class NvUIListClipCreateHelper : NvTimerListener
{
    
    public UnityEngine.Transform trFrom = null;//拖拽窗口开始位置
    public UnityEngine.Transform trGridFrom = null;//格子开始位置

    public GameObject m_Grid;
    public BoxCollider m_Collider;

    public UIScrollBar m_UIScrollBar = null;
    public NvUIListCreaterItem m_CreateItem = null;

    public int[] m_MaxUINum = new int[2];//最大格子线
    /// <summary>
    /// Both arrays hold distances in panel local units, with index 0 for x and 1 for y.
    /// m_CurProgress is how far the content has scrolled from trFrom. m_MaxProgress is the content
    /// size minus the clip size, never below zero, as set by GetMaxProgress.
    /// </summary>
    public float[] m_CurProgress = new float[2];//当前百分比
    public float[] m_MaxProgress = new float[2];//极限百分比

    /// <summary>
    ///  count In, all to compare.
    /// </summary>
    /// 

    public SortedList<int, NvGridUpdateActive> m_AllItemDict = new SortedList<int, NvGridUpdateActive>();

    /// <summary>
    /// Sets the collider's enabled flag to islock, writing only when it differs, and does nothing
    /// without a collider. RealCreateInit calls Lock(false) once the cells exist.
    /// </summary>
    public void Lock(bool islock)
    {
        if(m_Collider != null){
            if(m_Collider.enabled != islock){
                m_Collider.enabled = islock;
            }
        }
    }

    /// <summary>
    /// m_AllItemDict is a SortedList keyed by data index, so it enumerates in ascending key order.
    /// Every key passes the test against int.MinValue, so the loop ends holding the last entry, the
    /// one with the highest data index. Returns null when no cells exist.
    /// </summary>
    public NvGridUpdateActive GetMaxActive()
    {
        int max = int.MinValue;
        NvGridUpdateActive ret = null;
        foreach (KeyValuePair<int, NvGridUpdateActive> pair in m_AllItemDict)
        {
            if (pair.Key >= max)
            {
                ret = pair.Value;
            }
        }
        return ret;
    }
    /// <summary>
    /// The first entry has the smallest key, and since keys are unique no later key is less than or
    /// equal to it. The result is therefore the cell with the lowest data index, or null when the
    /// list is empty.
    /// </summary>
    public NvGridUpdateActive GetMinActive()
    {
        int max = int.MaxValue;
        NvGridUpdateActive ret = null;
        foreach (KeyValuePair<int, NvGridUpdateActive> pair in m_AllItemDict)
        {
            if (pair.Key <= max)
            {
                max = pair.Key;
                ret = pair.Value;
            }
        }
        return ret;
    }

    /// <summary>
    /// Bounds of one prefab instance, with the x and y extents multiplied by the screen ratio. One
    /// grid cell spans extents * 2 plus m_CreateItem.m_Padding on each axis, and all position and
    /// count math here uses that cell size.
    /// </summary>
    public Bounds m_Bound;

    ///<summary>
    ///创建格子
    ///</summary>
    /// 
    public void CreateItems(NvUIListCreaterItem _item)
    {
        // True when a previous descriptor used the same prefab. In that case the old cells are
        // parked for reuse instead of destroyed, and the measuring object is kept (see
        // ClearAllItem and SetFullBound).
        bool isneedgc = m_CreateItem != null && m_CreateItem.prefab == _item.prefab;
        m_CreateItem = _item;

        NvAtlasRecorder tNvRecord = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
        AtlasHoldTable tHoldTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
        string[] tAtlas = tNvRecord.GetUINeedAtlas(m_CreateItem.prefab.name);
        // Cell creation waits for this callback, so nothing is built until the atlases listed by
        // the atlas recorder for this prefab have been preloaded. CreateInit then does nothing
        // when mdata is null.
        tHoldTable.PreLoadAtlasTex(tAtlas,
                () =>
                {
                    CreateInit(isneedgc);
                }
                );
    }

    /// <summary>
    ///  重设所有位置 
    /// </summary>
    public void ResetAllItem()
    {
        // Order: the panel and grid go back to their start points, cells are ranked by data index,
        // then every live cell is placed at its grid position and the bar is refreshed.
        ResetUIPanelPos();
        ResetAllUIIndex();

        foreach (KeyValuePair<int, NvGridUpdateActive> pair in m_AllItemDict)
        {
            SetActivePos(pair.Value);
        }
        UpdateScrollBar();
    }
    public void AddFirst()
    {
    }
    public void AddEnd()
    {
    }
    public void Insert(int index)
    {
    }

    public void ResetUIPanelPos()
    {
        // Returns the panel object to trFrom and the grid to trGridFrom; the clip center is left
        // unchanged here.
        m_Panel.gameObject.transform.position = trFrom.position;
        m_Grid.gameObject.transform.position = trGridFrom.position;
    }

   
    /// <summary>
    /// 设置当前值,newprogress 是 0 ～ 1 的一个百分比百分比
    /// </summary>
    public void SetProgress(float newprogress, bool isupdatescroll = true)
    {
        // Converts a 0..1 fraction into a distance along the axis the draggable panel scrolls.
        // With m_MaxProgress[1] = 700 and newprogress 0.5 on a vertical list, the real value is
        // 350.
        float realprogress = newprogress * (GetIsHorizontalBar() ? m_MaxProgress[0] : m_MaxProgress[1]);
        SetProgressRealValue(realprogress, isupdatescroll);
    }
    /// <summary>
    /// 设置当前值,newprogress 必须是真实的值
    /// </summary>
    private void SetProgressRealValue(float newprogress, bool isupdatescroll)
    {
        // Holds the column (index 0) and row (index 1) of the first visible cell.
        int[] nowpos = new int[2];
        if (GetIsHorizontalBar())
        {
            // Clamped to 0..m_MaxProgress[0]. The object moves left by the progress while
            // SetClipPos moves the clip center right by the same amount, so the clip window stays
            // fixed on screen while the content scrolls under it.
            float myprogress = Mathf.Max(Mathf.Min(m_MaxProgress[0], newprogress), 0);
            m_CurProgress[0] = myprogress;
            Vector3 localpos = this.gameObject.transform.localPosition;
            localpos.x = -m_CurProgress[0] + this.gameObject.transform.parent.InverseTransformPoint(trFrom.position).x;
            this.gameObject.transform.localPosition = localpos;
            SetClipPos(m_CurProgress);

            // Turns a distance into a cell coordinate. With extents.x 50 and padding 10 the cell
            // is 110 wide: progress 300 gives (300 - 50) / 110 = 2.27, cast to 2. Progress 0 gives
            // -0.45, which the int cast truncates to 0.
            nowpos[0] = (int)((m_CurProgress[0] - m_Bound.extents.x) / (m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x));
            nowpos[1] = (int)((m_CurProgress[1] - m_Bound.extents.y) / (m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y));
            // The horizontal layout is row-major with m_MaxUINum[0] columns, so row 1, column 2
            // with 4 columns is data index 6.
            int mindataindex = nowpos[1] * m_MaxUINum[0] + nowpos[0];
            int tempidx = mindataindex;
            // Used as a set: the key and the value are the same data index.
            Dictionary<int, int> mNeedToShow = new Dictionary<int, int>();
            int[] tPanelItemNums = GetMaxShowInClip();
            // Walks the rows and columns that fit in the clip (from GetMaxShowInClip), starting at
            // the first visible cell. Each row starts m_MaxUINum[0] indices after the previous
            // one.
            for (int jdx = 0; jdx < tPanelItemNums[1]; jdx++)
            {
                tempidx = mindataindex + jdx * m_MaxUINum[0];

                for (int idx = 0; idx < tPanelItemNums[0]; idx++)
                {
                    // Once an index passes the data end, continue also skips the increment, so the
                    // rest of that row is skipped. Later rows start beyond the end and are skipped
                    // entirely.
                    if (m_CreateItem.mdata.Length <= tempidx)
                    {
                        continue;
                    }
                    mNeedToShow[tempidx] = tempidx;

                    ++tempidx;
                }
            }
            SetShowByDataIndex(mNeedToShow);
        }
        else
        {
            // Mirrors the horizontal branch: the object moves up by the progress (local y grows)
            // and SetClipPos moves the clip center down by the same amount.
            float myprogress = Mathf.Max(Mathf.Min(m_MaxProgress[1], newprogress), 0);
            m_CurProgress[1] = myprogress;
            Vector3 localpos = this.gameObject.transform.localPosition;
            localpos.y = m_CurProgress[1] + this.gameObject.transform.parent.InverseTransformPoint(trFrom.position).y;
            this.gameObject.transform.localPosition = localpos;
            SetClipPos(m_CurProgress);

            nowpos[0] = (int)((m_CurProgress[0] - m_Bound.extents.x) / (m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x));
            nowpos[1] = (int)((m_CurProgress[1] - m_Bound.extents.y) / (m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y));
            // The vertical layout is column-major with m_MaxUINum[1] rows per column, so column 1,
            // row 2 with 5 rows is data index 7. Indices past the data end are added here
            // unchecked; CreateOne returns null for them.
            int mindataindex = nowpos[0] * m_MaxUINum[1] + nowpos[1];
            int tempidx = mindataindex;
            Dictionary<int, int> mNeedToShow = new Dictionary<int, int>();
            int[] tPanelItemNums = GetMaxShowInClip();
            
            // Outer loop over the visible columns, inner loop over the visible rows.
            for (int jdx = 0; jdx < tPanelItemNums[0]; jdx++)
            {
                tempidx = mindataindex + jdx * m_MaxUINum[1];

                for (int idx = 0; idx < tPanelItemNums[1]; idx++)
                {
                    mNeedToShow[tempidx] = tempidx;
                    tempidx++;
                }
            }
            SetShowByDataIndex(mNeedToShow);
        }
        // update the scroll
        if (isupdatescroll)
        {
            // Skipped when the call came from the scroll bar itself, so the bar is not written
            // back during its own change event.
            UpdateScrollBar();
        }
    }

    /// <summary>
    /// Without isneedtogc, every live and pooled cell and the measuring object are destroyed and
    /// all collections emptied. With it, live cells are deactivated, renamed and moved into the
    /// pool under their old data index for CreateOne to reuse, while the pool and m_FirstObj are
    /// kept. Either way the content returns to trFrom and the clip center to zero.
    /// </summary>
    public void ClearAllItem(bool isneedtogc = false)
    {
        if (!isneedtogc)
        {
            foreach (NvGridUpdateActive item in m_AllItemDict.Values)
            {
                if (item != null)
                {
                    GameObject.Destroy(item.gameObject);
                }
            }

            foreach (NvGridUpdateActive item in m_WaitForDeletItems.Values)
            {
                if (item != null)
                {
                    GameObject.Destroy(item.gameObject);
                }
            }

            m_AllItemDict.Clear();
            m_WaitForDeletItems.Clear();
            m_WaitForSetPosItems.Clear();
            if (m_FirstObj != null)
            {
                GameObject.Destroy(m_FirstObj);
                m_FirstObj = null;
            }
        }
        else
        {
            foreach (NvGridUpdateActive item in m_AllItemDict.Values)
            {
                if (item != null)
                {
                    m_WaitForDeletItems[item.m_DataIndex] = item;
                    item.gameObject.name = "ForGC_"+item.m_DataIndex.ToString();
                    item.gameObject.SetActive(false);
                }
            }
            m_AllItemDict.Clear();
            m_WaitForSetPosItems.Clear();
        }

        this.gameObject.transform.position = trFrom.position;
        // Only the clip center is reset; z and w (width and height) keep the values InitClipArea
        // scaled.
        m_Panel.clipRange = new Vector4(0, 0, m_Panel.clipRange.z, m_Panel.clipRange.w);

    }

    /// <summary>
    /// Pairs a cell on the edge with a new cell and a position code from the 3x3 layout below;
    /// m_PosType starts at -1.
    /// </summary>
    public class WaitForAddItem
    {
        // 1 2 3
        // 4 0 5
        // 6 7 8
        public NvGridUpdateActive m_edgeItem;
        public NvGridUpdateActive m_NewItem;
        public int m_PosType = -1;
        public WaitForAddItem(NvGridUpdateActive edge, NvGridUpdateActive newone, int postype)
        {
            m_edgeItem = edge;
            m_NewItem = newone;
            m_PosType = postype;
        }
    }
    #region NeedCreate
    /// <summary>
    /// Acts only on an active cell. It creates every neighbour whose index is non-negative and not
    /// yet live. CreateOne may return null (index out of range or entry rejected by
    /// m_IsCanInstance). Created cells are not placed here but queued for SetAllWaitToSetPos.
    /// </summary>
    public void NeedToCreateNewItem(NvGridUpdateActive item)
    {
        if (item.gameObject.activeSelf)
        {
            Dictionary<int, int> mNeedToShow = new Dictionary<int, int>();
            //1 2 3
            //4 0 5
            //6 7 8
            foreach (KeyValuePair<int, int> pair in item.m_Neighbours)
            {
                if (pair.Value >= 0 && !m_AllItemDict.ContainsKey(pair.Value))
                {
                    NvGridUpdateActive active = CreateOne(pair.Value);
                    if (active != null)
                    {
                        m_WaitForSetPosItems[pair.Value] = active;
                    }
                }
            }
        }
    }

    #endregion

    #region DeletGrid
    /// <summary>
    /// A cell that is still waiting to be positioned, or that is missing from m_AllItemDict, makes
    /// the method log an error, call DebugBreak and return with nothing changed. Otherwise the cell
    /// leaves m_AllItemDict and is either parked (deactivated and renamed) in the pool, or
    /// destroyed.
    /// </summary>
    public void NeedToDeletItem(NvGridUpdateActive item)
    {

        if (m_WaitForSetPosItems.ContainsKey(item.m_DataIndex))
        {
            Utility.DebugLogError("!!!! you need check it NeedToDeletItem m_WaitForSetPosItems.ContainsKey m_DataIndex: " + item.m_DataIndex);
            Utility.DebugBreak();
            return;
        }
        if (!m_AllItemDict.ContainsKey(item.m_DataIndex))
        {
            PrintAllDict();
            Utility.DebugLogError("!!!! you need check it !m_AllItemDict.ContainsKey NeedToDeletItem m_DataIndex: " + item.m_DataIndex + "  name: " + NvGlobalFunc.GetAllName(this.gameObject));
            Utility.DebugBreak();
            return;
        }
        m_AllItemDict.Remove(item.m_DataIndex);
        // Pool cap: with m_MaxGCItem 5 and five cells already parked, a sixth removed cell is
        // destroyed. Parked cells are keyed by the data index they last showed.
        if (m_WaitForDeletItems.Count < m_CreateItem.m_MaxGCItem)
        {
            m_WaitForDeletItems[item.m_DataIndex] = item;
            item.gameObject.name = "ForGC_" + item.m_DataIndex.ToString();
            item.gameObject.SetActive(false);
        }
        else
        {
            GameObject.Destroy(item.gameObject);
        }
    }
    #endregion

    #region AllActicePos
    /// <summary>
    /// Places a cell by its data index only; its m_Index plays no part.
    /// </summary>
    public void SetActivePos(NvGridUpdateActive active)
    {
        active.transform.localPosition = GetActivePos(active.m_DataIndex);
    }

    /// <summary>
    /// Maps a data index to the local center of its cell, with the origin at the grid's top-left, x
    /// growing right and y growing down (negative). In horizontal mode x is the row and y the
    /// column (index / m_MaxLine and index % m_MaxLine). Vertical mode swaps them, so cells fill
    /// columns downward. m_MaxLine 0 gives a single row (horizontal) or a single column (vertical).
    /// </summary>
    public Vector3 GetActivePos(int m_dataindex)
    {
        Vector3 ret = Vector3.zero;
        int x = 0;
        int y = 0;
        // 0 1 2
        // 3 4 5
        // 6 7 8
        if (m_CreateItem.direction == ArrangeDirection.horizontal)
        {
            if (m_CreateItem.m_MaxLine > 0)
            {
                x = m_dataindex / m_CreateItem.m_MaxLine;
                y = m_dataindex % m_CreateItem.m_MaxLine;
            }
            else
            {
                x = 0;
                y = m_dataindex;
            }
        }
        else
        {
            if (m_CreateItem.m_MaxLine > 0)
            {
                x = m_dataindex % m_CreateItem.m_MaxLine;
                y = m_dataindex / m_CreateItem.m_MaxLine;
            }
            else
            {
                x = m_dataindex;
                y = 0;
            }
        }

        // Example, horizontal, m_MaxLine 3, extents 50 x 40, padding 10: index 7 is row 2, column
        // 1. So x = 50 + 1 * 110 = 160 and y = -40 - 2 * 90 = -220.
        ret.x = m_Bound.extents.x + y * (m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x);
        ret.y = -m_Bound.extents.y - x * (m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y);
        return ret;
    }
    #endregion


    /// <summary>
    /// Runs from the timer callback set in Awake. Moves the content and grid to their start points
    /// and hooks the draggable panel's move event. It then scales the clip width and height by the
    /// screen ratio and centers the clip at zero. Each call multiplies the current clip size again.
    /// </summary>
    public void InitClipArea()
    {
        if (trFrom != null)
        {
            this.transform.position = trFrom.position;
        }

        if (trFrom != null)
        {
            m_Grid.transform.position = trGridFrom.position;
        }
        SetMoveCallBack();
        UIPanel tPanel = m_Panel;
        Vector4 clipRange = tPanel.clipRange;
        clipRange.z = clipRange.z * Utility.GetScreenRatio().x;
        clipRange.w = clipRange.w * Utility.GetScreenRatio().y;
        clipRange.x = 0;
        clipRange.y = 0;
        tPanel.clipRange = clipRange;
    }
    /// <summary>
    /// clipRange holds the center (x, y) and size (z, w) in panel space. This corner is the center
    /// minus half the width and plus half the height, converted to world space through
    /// m_CreateItem.m_UIPanel rather than this object's panel.
    /// </summary>
    public Vector3 GetClipLeftTopWorldPos()
    {
        Vector4 clip = m_CreateItem.m_UIPanel.clipRange;
        Vector3 vec3 = m_CreateItem.m_UIPanel.transform.TransformPoint(new Vector3(clip.x - clip.z / 2, clip.y + clip.w / 2, 0f));
        return vec3;
    }

    /// <summary>
    /// The opposite corner: the center plus half the width and minus half the height, converted the
    /// same way.
    /// </summary>
    public Vector3 GetClipRightBottonWorldPos()
    {
        Vector4 clip = m_CreateItem.m_UIPanel.clipRange;
        Vector3 vec3 = m_CreateItem.m_UIPanel.transform.TransformPoint(new Vector3(clip.x + clip.z / 2, clip.y - clip.w / 2, 0f));
        return vec3;
    }

    private UIPanel m_realPanel;
    /// <summary>
    /// Lazily fetches and caches the UIPanel on this object; the setter replaces the cached one.
    /// </summary>
    private UIPanel m_Panel
    {
        get
        {
            if (m_realPanel == null)
            {
                m_realPanel = gameObject.GetComponent<UIPanel>();
            }
            return m_realPanel;
        }
        set
        {
            m_realPanel = value;
        }
    }
    /// <summary>
    /// The instance measured for m_Bound, which RealCreateInit then reuses as the cell for data
    /// index 0.
    /// </summary>
    private GameObject m_FirstObj;
    /// <summary>
    /// Update calls SetProgress when these two differ and then makes them equal.
    /// </summary>
    private float m_LastProgress = 0;
    private float m_NewProgress = 0;
    /// <summary>
    /// The first list holds cells created but not yet placed, keyed by data index. The second is
    /// the pool of deactivated cells, keyed by the data index they last showed.
    /// </summary>
    private SortedList<int, NvGridUpdateActive> m_WaitForSetPosItems = new SortedList<int, NvGridUpdateActive>();
    private SortedList<int, NvGridUpdateActive> m_WaitForDeletItems = new SortedList<int, NvGridUpdateActive>();


    private int[] m_MaxShow = new int[2];//最大显示见m_MaxUINum的说明
    private int m_CurSelectIndex = -1;
    NvTimerController m_TimerCtr = null;
    /// <summary>
    /// Counts the calls of the timer check lambda set up in Awake.
    /// </summary>
    private int m_BeginTick = 0;
    void Awake()
    {
        m_TimerCtr = Singlton.getInstance("NvTimerController") as NvTimerController;
        // Registers this listener with a callback that runs InitClipArea and a check that
        // increments m_BeginTick and returns true once it exceeds 2, that is from its third call
        // on.
        m_TimerCtr.SetTimer(this,
            (object a) =>
            {
                InitClipArea();
            }, 
            null, 
            (object arg) =>
            {
                m_BeginTick++;
                if (m_BeginTick > 2)
                {
                    return true;
                }
                return false;
            }, m_BeginTick);

        // The bar starts hidden; UpdateScrollBar shows it once cells exist. Its onChange event
        // drives SetProgress through OnScrollBar.
        if (m_UIScrollBar != null)
        {
            m_UIScrollBar.gameObject.SetActive(false);
            m_UIScrollBar.onChange += OnScrollBar;
        }
    }

    // Use this for initialization
    void Start()
    {
        
    }

    /// <summary>
    /// refresh the UI
    /// </summary>
    /// 
    void Update()
    {
        // Applies a pending progress value once per change.
        if (m_LastProgress != m_NewProgress)
        {
            m_LastProgress = m_NewProgress;
            SetProgress(m_NewProgress);
        }
        // Cells run UpdateForCheck from a copy of the live list, so entries added to or removed
        // from m_AllItemDict during those calls do not break the enumeration. Queued cells are
        // then positioned in the same frame.
        List<NvGridUpdateActive> tRecord = new List<NvGridUpdateActive>();
        PrintAllDict();
        foreach (NvGridUpdateActive one in m_AllItemDict.Values)
        {
            tRecord.Add(one);
        }
        foreach (NvGridUpdateActive one in tRecord)
        {
            one.UpdateForCheck();
        }
        SetAllWaitToSetPos();
    }


    private void CreateInit(bool isneedgc)
    {
        if (m_CreateItem.mdata != null)
        {
            RealCreateInit(isneedgc);
        }
    }
    private void PrintAllDict()
    {
    }

    /// <summary>
    /// Places each queued cell, renumbers m_Index for all live cells by ascending data index, then
    /// empties the queue. Does nothing when the queue is empty.
    /// </summary>
    private void SetAllWaitToSetPos()
    {
        if (m_WaitForSetPosItems.Count > 0)
        {
            foreach (KeyValuePair<int, NvGridUpdateActive> pair in m_WaitForSetPosItems)
            {
                SetActivePos(pair.Value);
            }
            ResetAllUIIndex();
            m_WaitForSetPosItems.Clear();
        }
    }

    /// <summary>
    /// Counts the cells that fit between the two clip check points, rounding up so a partly visible
    /// cell counts: a 400 wide area with 110 wide cells gives ceil(3.64) = 4 columns. Rows are
    /// forced to 1 when m_MaxLine is 0. The result becomes m_MaxShow, which caps how many cells
    /// RealCreateInit creates.
    /// </summary>
    private int[] GetMaxShow(GameObject objgetbound)
    {
        Vector2[] checkPoints = NvGlobalFunc.GetClipCheckPoint(m_CreateItem.m_UIPanel, m_CreateItem.m_CheckPointOffset);
        Vector2 clipSize = new Vector2(Mathf.Abs(checkPoints[0].x - checkPoints[1].x), Mathf.Abs(checkPoints[0].y - checkPoints[1].y));
        Vector2 gridSize = new Vector2(m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x, m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y);
        int[] ret = new int[2];
        ret[0] = (int)Mathf.Ceil(clipSize.x / gridSize.x);
        if (m_CreateItem.m_MaxLine == 0)
        {
            ret[1] = 1;
        }
        else
        {
            ret[1] = (int)Mathf.Ceil(clipSize.y / gridSize.y);
        }
        return ret;
    }

    /// <summary>
    /// Subscribes OnMove to the UIDraggablePanel position event when that component is present.
    /// </summary>
    private void SetMoveCallBack()
    {
        UIDraggablePanel tPanel = this.gameObject.GetComponent<UIDraggablePanel>();
        if (tPanel != null)
        {
            tPanel.m_EvtOnChangePanelPos += OnMove;
        }
    }
    private void OnMove(Vector3 move)
    {
        UpdateProgressValue(move);
    }

    /// <summary>
    /// 分了2种方法得到位置， 得到方式0,更新一个范围内的东西,得到方式1，底框的大小在初始化时已经决定了， 因此不需要更新
    /// </summary>
    private void UpdateProgressValue(Vector3 move)
    {
        // Reads the scroll distance and refreshes the bar; it creates and removes no cells. Near
        // an end (within 1% of 0 or of the maximum), with the move heading further toward that
        // end, the value snaps to exactly 0 or to the maximum. Otherwise both axes take the
        // absolute distance of the content's local position from trFrom in parent space. Only the
        // first matching case applies.
        if (m_CurProgress[0] / m_MaxProgress[0] <= 0.01f && move.x > 0f)
        {
            m_CurProgress[0] = 0;
        }
        else if (m_CurProgress[0] / m_MaxProgress[0] >= 0.99f && move.x < 0f)
        { 
            m_CurProgress[0] = m_MaxProgress[0]; 
        }
        else if (m_CurProgress[1] / m_MaxProgress[1] <= 0.01f && move.y < 0f)
        {
            m_CurProgress[1] = 0;
        }
        else if (m_CurProgress[1] / m_MaxProgress[1] >= 0.99f && move.y > 0f)
        {
            m_CurProgress[1] = m_MaxProgress[1];
        }
        else
        {
            m_CurProgress[0] = Mathf.Abs(this.gameObject.transform.localPosition.x - this.gameObject.transform.parent.InverseTransformPoint(trFrom.position).x);
            m_CurProgress[1] = Mathf.Abs(this.gameObject.transform.localPosition.y - this.gameObject.transform.parent.InverseTransformPoint(trFrom.position).y);
        }
        Debug.Log("---->>>>>move: " + move + "  m_CurProgress[0]: " + m_CurProgress[0] + "  m_CurProgress[1]: " + m_CurProgress[1]);
        // Passing true writes the bar through scrollValueWithOutOnChange, so a drag does not
        // trigger OnScrollBar and SetProgress.
        UpdateScrollBar(true);
    }

    /// <summary>
    /// Clip x follows the x progress and clip y is the negated y progress. This mirrors how
    /// SetProgressRealValue moves the content, so the visible window stays in place.
    /// </summary>
    private void SetClipPos(float[] offset)
    {
        Vector4 tclip = m_Panel.clipRange;
        tclip.x = offset[0];
        tclip.y = -offset[1];
        m_Panel.clipRange = tclip;
    }
    /// <summary>
    /// Cells that fit in the clip on each axis, plus one for a cell cut at the edge; padding is not
    /// included. With clip width 400 and extents.x 50: 400 / 100 = 4, plus 1 gives 5. A single-line
    /// list (m_MaxLine 0) gets 1 row when horizontal or 1 column when vertical.
    /// </summary>
    public int[] GetMaxShowInClip()
    {
        UIPanel tPanel = m_Panel;
        int[] ret = new int[2];
        ret[0] = (int)(tPanel.clipRange.z / (m_Bound.extents.x * 2)) + 1;
        ret[1] = (int)(tPanel.clipRange.w / (m_Bound.extents.y * 2)) + 1;
        if (m_CreateItem.direction == ArrangeDirection.horizontal && m_CreateItem.m_MaxLine == 0)
        {
            ret[1] = 1;
        }
        if (m_CreateItem.direction == ArrangeDirection.vertical && m_CreateItem.m_MaxLine == 0)
        {
            ret[0] = 1;
        }

        return ret;
    }
    /// <summary>
    /// Rebuilds the visible set in two phases. First, a live cell outside the clip on the scroll
    /// axis is removed unless a cell inside the clip lists it as a neighbour, or one of its own
    /// neighbours is a needed index; these cells stay as a margin. Then each needed index is
    /// created if missing, and all new cells are placed. Deleting first fills the pool, so
    /// CreateOne can reuse those objects.
    /// </summary>
    public void SetShowByDataIndex(Dictionary<int, int> mNeedToShow)
    {
        #region deleteOut
        //先把剔除的东西放在一起
        Dictionary<int, NvGridUpdateActive> clipArea = new Dictionary<int, NvGridUpdateActive>();
        Dictionary<int, NvGridUpdateActive> outArea = new Dictionary<int, NvGridUpdateActive>();

        foreach (NvGridUpdateActive pair in m_AllItemDict.Values)
        {
            if (IsInMyClipArea(pair))
            {
                clipArea[pair.m_DataIndex] = pair;
            }
            else
            {
                outArea[pair.m_DataIndex] = pair;
            }
        }
        // A value of 1 means the out-of-clip cell is kept.
        int checkIsNeed = 0;
        foreach (NvGridUpdateActive pair in outArea.Values)
        {
            //保证预留格子不删除
            checkIsNeed = 0;
            foreach (NvGridUpdateActive pair2 in clipArea.Values)
            {
                if (IsNeb(pair2, pair))
                {
                    checkIsNeed = 1;
                    break;
                }
            }
            foreach (int pair2 in mNeedToShow.Values)
            {
                if (IsNeb(pair, pair2))
                {
                    checkIsNeed = 1;
                    break;
                }
            }

            if (checkIsNeed > 0)
            {
                continue;
            }
            NeedToDeletItem(pair);
        }
        #endregion

        {
            //再创建需要的东西
            foreach (int pair2 in mNeedToShow.Values)
            {
                // CreateOne returns null for indices that are already live, past the data end, or
                // rejected by m_IsCanInstance, so only missing cells are queued.
                NvGridUpdateActive one = CreateOne(pair2);
                if (one != null)
                {
                    m_WaitForSetPosItems[one.m_DataIndex] = one;
                }
            }
            SetAllWaitToSetPos();
        }

    }

    /// <summary>
    /// Checks only the scroll axis: m_CurType[0] in horizontal mode and m_CurType[1] in vertical
    /// mode. A cell marked MaxOutOfClipArea or MinOutOfClipArea on that axis is outside; anything
    /// else counts as inside.
    /// </summary>
    private bool IsInMyClipArea(NvGridUpdateActive active)
    {
        // 0 1 2
        // 3 4 5
        // 6 7 8
        if(m_CreateItem.direction == ArrangeDirection.horizontal)
        {
            if (active.m_CurType[0] == NvGridUpdateActive.GridItemType.MaxOutOfClipArea || active.m_CurType[0] == NvGridUpdateActive.GridItemType.MinOutOfClipArea)
            {
                return false;
            }
        }
        else
        {
            if (active.m_CurType[1] == NvGridUpdateActive.GridItemType.MaxOutOfClipArea || active.m_CurType[1] == NvGridUpdateActive.GridItemType.MinOutOfClipArea)
            {
                return false;
            }
        }
        
        return true;
    }
    /// <summary>
    /// True when neb's data index is one of myactive's neighbour indices. The test is one-way,
    /// reading only myactive's list.
    /// </summary>
    private bool IsNeb(NvGridUpdateActive myactive, NvGridUpdateActive neb)
    {
        //1 2 3
        //4 0 5
        //6 7 8
        foreach (int value in myactive.m_Neighbours.Values)
        {
            if (neb.m_DataIndex == value)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The same test against a bare data index.
    /// </summary>
    private bool IsNeb(NvGridUpdateActive myactive, int checkindex)
    {
        //1 2 3
        //4 0 5
        //6 7 8
        foreach (int value in myactive.m_Neighbours.Values)
        {
            if (checkindex == value)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    ///  when init , the first will be set . this fun,s help to calculate the first bound.
    /// </summary>
    /// 
    private void SetFullBound()
    {
        // Creates the measuring object only if it is missing, then activates it and every child,
        // inactive ones included. This lets the widget bounds cover the whole prefab even after
        // the object was deactivated in the pool. Extents are scaled by the screen ratio, as in
        // RealCreateInit.
        if (m_FirstObj == null)
        {
            m_FirstObj = Utility.Instantiate(m_CreateItem.prefab) as GameObject;
        }
        m_FirstObj.SetActive(true);
        Transform[] tr = m_FirstObj.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in tr)
        {
            t.gameObject.SetActive(true);
        }

        m_Bound = NGUIMath.CalculateRelativeWidgetBounds(m_FirstObj.transform);
        Vector3 tvRatio = Utility.GetScreenRatio();
        m_Bound.extents = new Vector3(tvRatio.x * m_Bound.extents.x, tvRatio.y * m_Bound.extents.y, m_Bound.extents.z);
    }

    private void RealCreateInit(bool isneedgc)
    {
        // Clears or pools the old cells and measures m_Bound, then resets the panel position and
        // clip center and stops any spring motion. Visible counts, grid dimensions and scroll
        // limits follow in that order, each using m_Bound and the reset clip. Finally it creates
        // the first cells, places them, disables the collider and fires m_OnCreateInitOk.
        ClearAllItem(isneedgc);

        //  no data no need to create.
        if (m_CreateItem.mdata.Length <= 0)
        {
            // Empty data: the cells are already cleared, the bar is made transparent, and nothing
            // else is set up.
            if (m_UIScrollBar != null)
            {
                m_UIScrollBar.alpha = 0;
            }
            return;
        }
        if (m_UIScrollBar != null)
        {
            m_UIScrollBar.alpha = 1;
        }
        if (!isneedgc)
        {
            m_FirstObj = Utility.Instantiate(m_CreateItem.prefab) as GameObject;
            m_Bound = NGUIMath.CalculateRelativeWidgetBounds(m_FirstObj.transform);
            Vector3 tvRatio = Utility.GetScreenRatio();
            m_Bound.extents = new Vector3(tvRatio.x * m_Bound.extents.x, tvRatio.y * m_Bound.extents.y, m_Bound.extents.z);
        }
        else
        {
            SetFullBound();
        }

        m_Panel.transform.position = trFrom.position;
        m_Panel.clipRange = new Vector4(0, 0, m_Panel.clipRange.z, m_Panel.clipRange.w);
        // Destroys any SpringPanel on the panel, so an unfinished spring move cannot pull the
        // content away from the reset position.
        StopAnim();
        m_MaxShow = GetMaxShow(m_FirstObj);
        m_MaxUINum = GetMaxShowUINum();
        m_CurProgress[0] = 0;
        m_CurProgress[1] = 0;
        m_MaxProgress = GetMaxProgress();


        // Example: 30 entries and m_MaxShow 4 x 3 create 12 cells (indices 0..11); with 5 entries
        // only 5 are made. Further cells appear through SetShowByDataIndex and
        // NeedToCreateNewItem.
        int mincount = Mathf.Min(m_CreateItem.mdata.Length, m_MaxShow[0] * m_MaxShow[1]);
        for (int i = 0; i < m_CreateItem.mdata.Length; i++)
        {
            if (i < mincount)
            {
                if (i == 0)
                {
                    if (this.gameObject.transform.parent.name != "GameObject")
                    {
                        Debug.LogError("==>>this isfuse");
                    }
                    // Index 0 takes m_FirstObj, the measured instance, instead of a pooled or new
                    // object.
                    CreateOne(i, m_FirstObj);
                }
                else
                {
                    CreateOne(i);
                }
            }
        }
        ResetAllItem();

        Lock(false);
        if (m_CreateItem.m_OnCreateInitOk != null)
        {
            m_CreateItem.m_OnCreateInitOk();
        }
    }

    private void StopAnim()
    {
        SpringPanel tSp = m_Panel.GetComponent<SpringPanel>();
        GameObject.Destroy(tSp);
    }

    /// <summary>
    /// Grid size in cells, index 0 for columns and index 1 for rows. Horizontal with m_MaxLine 4
    /// and 10 entries: columns = min(10, 4) = 4, rows = 10 / 4 + 1 = 3; with 8 entries the + 1
    /// still gives 3. Vertical swaps the roles. m_MaxLine 0 puts all entries in one row or one
    /// column.
    /// </summary>
    private int[] GetMaxShowUINum()
    {
        int[] ret = new int[2];
        if (m_CreateItem.direction == ArrangeDirection.horizontal)
        {
            if (m_CreateItem.m_MaxLine > 0)
            {
                ret[0] = Mathf.Min(m_CreateItem.mdata.Length, m_CreateItem.m_MaxLine);
                ret[1] = (m_CreateItem.mdata.Length / ret[0]) + 1;
            }
            else
            {
                ret[0] = m_CreateItem.mdata.Length;
                ret[1] = 1;
            }
        }
        else
        {
            if (m_CreateItem.m_MaxLine > 0)
            {
                ret[1] = Mathf.Min(m_CreateItem.mdata.Length, m_CreateItem.m_MaxLine);
                ret[0] = (m_CreateItem.mdata.Length / ret[1]) + 1;
            }
            else
            {
                ret[1] = m_CreateItem.mdata.Length;
                ret[0] = 1;
            }
        }
        return ret;
    }

    /// <summary>
    /// Picks the scroll axis from UIDraggablePanel.scale: horizontal when scale.x is positive,
    /// otherwise vertical.
    /// </summary>
    private bool GetIsHorizontalBar()
    {
        UIDraggablePanel tpanel = this.gameObject.GetComponent<UIDraggablePanel>();
        if (tpanel.scale.x > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The scroll limit per axis is the total content size minus the clip size, floored at 0.
    /// Horizontal, m_MaxLine 0, 10 entries, 110 wide cells, clip width 400: 10 * 110 - 400 = 700,
    /// and y is 0. A list smaller than the clip gets 0, so SetProgress cannot move it.
    /// </summary>
    private float[] GetMaxProgress()
    {
        int tempum = m_CreateItem.mdata.Length;
        UIPanel tpanel = m_Panel;
        float[] ret = new float[2];
        if (m_CreateItem.direction == ArrangeDirection.horizontal)
        {
            if (m_CreateItem.m_MaxLine > 0)
            {
                ret[0] = Mathf.Min(tempum, m_CreateItem.m_MaxLine) * (m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x) - (tpanel.clipRange.z);
                ret[1] = Mathf.Max(0,((tempum / m_CreateItem.m_MaxLine) + 1) * (m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y) - (tpanel.clipRange.w));
            }
            else
            {
                ret[0] = tempum* (m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x) - (tpanel.clipRange.z);
                ret[1] = 0;
            }
        }
        else
        {

            if (m_CreateItem.m_MaxLine > 0)
            {
                ret[1] = Mathf.Min(tempum, m_CreateItem.m_MaxLine) *  (m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y) - (tpanel.clipRange.w);
                ret[0] = ((tempum / m_CreateItem.m_MaxLine) + 1) * (m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x) - (tpanel.clipRange.z);
            }
            else
            {
                ret[1] = tempum * (m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y) - (tpanel.clipRange.w);
                ret[0] = 0;
            }
        }
        ret[0] = Mathf.Max(0, ret[0]);
        ret[1] = Mathf.Max(0, ret[1]);

        return ret;
    }

    /// <summary>
    /// Returns null when the index is already live, past the data end, or rejected by
    /// m_IsCanInstance. Otherwise the object comes from obj when given, else from the pool, else
    /// from a new prefab instance. m_ProcessInstance fills it with the data entry and index, and
    /// missing NvGridUpdateActive and UIDragPanelContents components are added so drags on it move
    /// the panel. The cell is registered through AddAllItem but not positioned.
    /// </summary>
    private NvGridUpdateActive CreateOne(int indexdata, GameObject obj = null)
    {
        if(m_AllItemDict.ContainsKey(indexdata))
        {
            return null;
        }

        if(m_CreateItem.mdata.Length <= indexdata)
        {
            return null;
        }
        if (m_CreateItem.m_IsCanInstance != null && !m_CreateItem.m_IsCanInstance(m_CreateItem.mdata[indexdata]))
        {
            return null;
        }
        GameObject newgo = null;
        if (obj != null)
        {
            newgo = obj;
        }
        else
        {
            if (m_WaitForDeletItems.Count > 0)
            {
                NvGridUpdateActive deletItem = null;
                // SortedList enumerates in ascending order, so the first value is the pooled cell
                // with the lowest old data index.
                foreach (NvGridUpdateActive pair in m_WaitForDeletItems.Values)
                {
                    newgo = pair.gameObject;
                    deletItem = pair;
                    break;
                }
                m_WaitForDeletItems.Remove(deletItem.m_DataIndex);
                newgo.SetActive(true);
            }
            else
            {
                string tempall = string.Empty;
                foreach (int tempv in m_AllItemDict.Keys)
                {
                    tempall +=  tempv + " ";
                }
                newgo = Utility.Instantiate(m_CreateItem.prefab) as GameObject; 
            }
        }
        m_CreateItem.m_ProcessInstance(newgo, new object[] { m_CreateItem.mdata[indexdata], indexdata });
        string myname = this.gameObject.name;
        NvGridUpdateActive tempActive = newgo.GetComponent<NvGridUpdateActive>();
        if (tempActive == null)
        {
            tempActive = newgo.AddComponent<NvGridUpdateActive>();
        }
        tempActive.gameObject.name = m_CreateItem.prefab.name + "_" + indexdata.ToString();
        tempActive.SetInit(this, m_CreateItem.m_UIPanel,m_CreateItem.m_CheckPointOffset);
        tempActive.SetCheck(true);
        tempActive.m_Bound = m_Bound;

        UIDragPanelContents tempContent = newgo.GetComponentInChildren<UIDragPanelContents>();
        if (tempContent == null)
        {
            newgo.AddComponent<UIDragPanelContents>();
        }

        // At this point m_DataIndex still holds the cell's previous index, since AddAllItem sets
        // the new one, so any pool entry under that index is dropped.
        if (m_WaitForDeletItems.ContainsKey(tempActive.m_DataIndex))
        {
            m_WaitForDeletItems.Remove(tempActive.m_DataIndex);
        }
        AddAllItem(indexdata, tempActive);

        return tempActive;
    }

    /// <summary>
    /// Fills m_Neighbours slots 0-3 and 5-8 of a 3x3 block around the cell; slot 4 is not set, and
    /// -1 means no neighbour. Horizontal example, m_MaxLine 4, 10 entries, index 5: row 1, column
    /// 1, xmax 2. That gives 0, 1, 2 above, 4 and 6 beside, and 8, 9, 10 below. Indices past the
    /// data end, such as 10, stay in the list; CreateOne rejects them.
    /// </summary>
    private void SetNeighbs(NvGridUpdateActive active)
    {
        if (m_CreateItem.m_MaxLine > 0)
        {
            int x = 0;
            int y = 0;
            // 1 2 3
            // 4 0 5
            // 6 7 8
            if (m_CreateItem.direction == ArrangeDirection.horizontal)
            {
                x = active.m_DataIndex / m_CreateItem.m_MaxLine;
                y = active.m_DataIndex % m_CreateItem.m_MaxLine;
                // 0 1 2
                // 3 4 5
                // 6 7 8
                int xmax = m_CreateItem.mdata.Length / m_CreateItem.m_MaxLine;
                active.m_Neighbours[0] = x > 0 && y > 0 ? (x - 1) * m_CreateItem.m_MaxLine + (y - 1) : -1;
                active.m_Neighbours[1] = x > 0 ? (x - 1) * m_CreateItem.m_MaxLine + (y) : -1;
                active.m_Neighbours[2] = x > 0 && y < m_CreateItem.m_MaxLine - 1 ? (x - 1) * m_CreateItem.m_MaxLine + (y + 1) : -1;

                active.m_Neighbours[3] = y > 0 ? (x - 0) * m_CreateItem.m_MaxLine + (y - 1) : -1;
                active.m_Neighbours[5] = y < m_CreateItem.m_MaxLine - 1 ? (x - 0) * m_CreateItem.m_MaxLine + (y + 1) : -1;

                active.m_Neighbours[6] = x < xmax && y > 0 ? (x + 1) * m_CreateItem.m_MaxLine + (y - 1) : -1;
                active.m_Neighbours[7] = x < xmax ? (x + 1) * m_CreateItem.m_MaxLine + (y) : -1;
                active.m_Neighbours[8] = x < xmax && y < m_CreateItem.m_MaxLine - 1 ? (x + 1) * m_CreateItem.m_MaxLine + (y + 1) : -1;
            }
            else
            {
                // In vertical mode index % m_MaxLine is the row (x) and index / m_MaxLine the
                // column (y), as in GetActivePos. The slot formulas follow this transposed layout,
                // with ymax = entries / m_MaxLine.
                y = active.m_DataIndex / m_CreateItem.m_MaxLine;
                x = active.m_DataIndex % m_CreateItem.m_MaxLine;
                // 0 1 2
                // 3 4 5
                // 6 7 8
                int ymax = m_CreateItem.mdata.Length / m_CreateItem.m_MaxLine;
                active.m_Neighbours[0] = x > 0 && y > 0 ? (y - 1) * m_CreateItem.m_MaxLine + (x - 1) : -1;
                active.m_Neighbours[1] = x > 0 ? (y - 0) * m_CreateItem.m_MaxLine + (x - 1) : -1;
                active.m_Neighbours[2] = x > 0 && y < ymax - 1 ? (y + 1) * m_CreateItem.m_MaxLine + (x - 1) : -1;

                active.m_Neighbours[3] = y > 0 ? (y - 1) * m_CreateItem.m_MaxLine + (x) : -1;
                active.m_Neighbours[5] = y < ymax ? (y + 1) * m_CreateItem.m_MaxLine + (x) : -1;
                if(active.gameObject.name == "__18")
                {
                    Debug.Log("===>>>>active.m_Neighbours[5]: " + active.m_Neighbours[5]);
                }

                active.m_Neighbours[6] = x < m_CreateItem.m_MaxLine - 1 && y > 0 ? (y - 1) * m_CreateItem.m_MaxLine + (x + 1) : -1;
                active.m_Neighbours[7] = x < m_CreateItem.m_MaxLine - 1 ? (y + 0) * m_CreateItem.m_MaxLine + (x + 1) : -1;
                active.m_Neighbours[8] = x < m_CreateItem.m_MaxLine - 1 && y < ymax - 1 ? (y + 1) * m_CreateItem.m_MaxLine + (x + 1) : -1;
            }
        }
        else
        {
            // Single line: only the previous and next data indices are neighbours, in slots 3 and
            // 5 for a row or slots 1 and 7 for a column. Index 0 gets -1 as its previous one.
            if (m_CreateItem.direction == ArrangeDirection.horizontal)
            {
                active.m_Neighbours[0] = -1;
                active.m_Neighbours[1] = -1;
                active.m_Neighbours[2] = -1;

                active.m_Neighbours[3] = active.m_DataIndex - 1;
                active.m_Neighbours[5] = active.m_DataIndex == m_CreateItem.m_MaxLine - 1 ? -1 : active.m_DataIndex + 1;

                active.m_Neighbours[6] = -1;
                active.m_Neighbours[7] = -1;
                active.m_Neighbours[8] = -1;
            }
            else
            {
                active.m_Neighbours[0] = -1;
                active.m_Neighbours[1] = active.m_DataIndex - 1;
                active.m_Neighbours[2] = -1;
                active.m_Neighbours[3] = -1;
                active.m_Neighbours[5] = -1;
                active.m_Neighbours[6] = -1;
                active.m_Neighbours[7] = active.m_DataIndex == m_CreateItem.m_MaxLine - 1 ? -1 : active.m_DataIndex + 1;
                active.m_Neighbours[8] = -1;
            }
        }

    }
    /// <summary>
    /// SetDataIndex must run first because SetNeighbs computes from active.m_DataIndex.
    /// </summary>
    private void AddAllItem(int dataindex, NvGridUpdateActive active)
    {
        active.SetDataIndex(dataindex);
        m_AllItemDict[dataindex] = active;
        SetNeighbs(active);
    }
    private void ResetAllUIIndex()
    {
        // m_Index becomes each cell's rank among the live cells in data-index order: live indices
        // 4, 5 and 9 get 0, 1 and 2.
        int index = 0;
        foreach (KeyValuePair<int, NvGridUpdateActive> pair in m_AllItemDict)
        {
            pair.Value.m_Index = index;
            index++;
        }
    }

    private void UpdateScrollBar(bool isnotcallback = false)
    {
        // Shows the bar when cells exist and hides it otherwise. Its value is current over maximum
        // progress, or 0 when the maximum is 0. Its size is the clip size over the full content
        // size, floored at 0.1: clip 400, cell 110 and 10 columns give 400 / 1100 = 0.36. With
        // isnotcallback the value is written through scrollValueWithOutOnChange, so OnScrollBar
        // does not fire.
        if (m_UIScrollBar == null)
        {
            return;
        }
        if (m_AllItemDict.Count > 0)
        {
            if (m_UIScrollBar.gameObject.activeSelf == false)
            {
                m_UIScrollBar.gameObject.SetActive(true);
            }
            if (GetIsHorizontalBar())
            {
                //0~1
                float total = m_MaxProgress[0] > 0 ? m_CurProgress[0] / m_MaxProgress[0] : 0;
                float showRatioTotal = (m_MaxUINum[0] == 0 ? 0 : m_Panel.clipRange.z / ((m_Bound.extents.x * 2 + m_CreateItem.m_Padding.x) * m_MaxUINum[0]));
                m_UIScrollBar.barSize = showRatioTotal < 0.1f ? 0.1f : showRatioTotal;
                if (!isnotcallback)
                {
                    m_UIScrollBar.scrollValue = total;
                }
                else
                {
                    m_UIScrollBar.scrollValueWithOutOnChange = total;
                }
                // Horizontal only: when the whole content fits (a ratio of 1 or more), the bar is
                // made transparent.
                if (showRatioTotal >= 1)
                {
                    m_UIScrollBar.alpha = 0;
                }
                else
                {
                    m_UIScrollBar.alpha = 1;
                }
            }
            else
            {
                float total = m_MaxProgress[1] > 0 ? m_CurProgress[1] / m_MaxProgress[1] : 0;
                float showRatioTotal = (m_MaxUINum[1] == 0 ? 0 : m_Panel.clipRange.w / ((m_Bound.extents.y * 2 + m_CreateItem.m_Padding.y) * m_MaxUINum[1]));
                m_UIScrollBar.barSize = showRatioTotal < 0.1f ? 0.1f : showRatioTotal;
                if (!isnotcallback)
                {
                    m_UIScrollBar.scrollValue = total;
                }
                else
                {
                    Debug.Log("===>>>>>sum: " + total + "  m_CurProgress[1]: " + m_CurProgress[1] + "  m_MaxProgress[1]: " + m_MaxProgress[1]);
                    m_UIScrollBar.scrollValueWithOutOnChange = total;
                }
            }
        }
        else
        {
            if (m_UIScrollBar.gameObject.activeSelf == true)
            {
                m_UIScrollBar.gameObject.SetActive(false);

            }
        }

    }
    private void OnScrollBar(UIScrollBar sb)
    {
        // The bar value (0..1) goes to SetProgress with isupdatescroll false. That moves the
        // content and rebuilds the visible cells without writing the bar back.
        float p = sb.scrollValue;
        SetProgress(p, false);

        Debug.Log("==>>OnScrollBar " + p);
    }
}
