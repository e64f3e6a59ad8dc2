/*
 * Shows a long list of data contexts one page at a time through a row of element views, handing
 * each view the matching context or clearing it. Subclasses supply the container and its layout
 * through InitContainer, RepositionContainer and GetContainer. Views are instantiated from
 * elementPrefab the first time a slot is refreshed, and a relayout is requested only when new
 * views were created. The refresh methods and the page-navigation methods all go through
 * RefreshListInternal, which refills the slots for currPageIndex, updates the first, prev, next
 * and last buttons, and raises PageFreshEvt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public abstract class NvUIPagerBase : MonoBehaviour
{
    public UIButton pageFirstBtn;
    public UIButton pagePrevBtn;
    public UIButton pageNextBtn;
    public UIButton pageLastBtn;

    public bool IsNeedControlBtn = true;

    public GameObject elementPrefab;
    

    // dataList
    protected List<IPageElementContext> contextList;
    // elementList
    // 如果是数据包，会实例化 pageMax 项
    protected List<IPageElement>elementList = new List<IPageElement>();

    /// <summary>
    /// Slots per page and the divisor in all page arithmetic. It must be set to a positive value,
    /// for example by PreInitList, before any paging call.
    /// </summary>
    public int pageMax = -1;
    /// <summary>
    /// Zero-based page shown. Slot i on it maps to data index currPageIndex * pageMax + i.
    /// </summary>
    protected int currPageIndex = 0;

    protected string elementTypeName;

    protected abstract void InitContainer(); 
    public abstract void RepositionContainer();
    public abstract Transform GetContainer();


    /// <summary>
    /// Raised at the end of each RefreshListInternal, after slots and buttons are updated.
    /// </summary>
    public EventHandler PageFreshEvt;


    #region 数据的列表接口

    public void PreInitList(int prePageCount)
    {
        // Instantiates one cleared view per slot up front (RefreshElement with null creates the
        // view and clears it), then lays the container out once. contextList starts empty.
        pageMax = prePageCount;
        contextList = new List<IPageElementContext>(prePageCount);
        // 提前初期化
        for (int i = 0; i < prePageCount; i++)
        {
            RefreshElement(i, null);
        }   

        RepositionContainer();
    }

    // 获取列表
    // 将Page下的元素对象返回
    public List<IPageElement> GetPageItemList()
    {
        return elementList;
    }

    public List<IPageElementContext> GetConTextList()
    {
        return contextList;   
    }

    // 刷新列表
    // 自动不同页面之间跳转
    // Script_UI_BagShop中的类没有设置为protected故不能重写此方法
    public void RefreshList(List<IPageElementContext> dataList)
    {
        // The list is kept by reference, not copied, so later changes by the caller appear on the
        // next refresh. currPageIndex is not reset, so the same page number is shown for the new
        // data.
        contextList = dataList;
        RefreshListInternal(contextList);
    }

    // 修改某项数据
    public void SetContext(int index, IPageElementContext data)
    {
        // A missing or short list is padded with nulls so any non-negative index can be written;
        // index 5 on an empty list adds six entries.
        if(contextList == null)
            contextList = new List<IPageElementContext>();

        while(index >= contextList.Count)
            contextList.Add(null);

        contextList[index] = data;

        // Only slots on the shown page are refreshed. With pageMax 10 and page 1 shown, index 13
        // updates slot 3, while index 5 gives -1 and RefreshElement ignores it.
        int inPageIndex = TotalIndex2PageIndex(index);
        RefreshElement(inPageIndex, data);
    }

    // 刷新当前页数据的内部接口
    protected void RefreshListInternal(List<IPageElementContext>dataList)
    {
        // A null list counts as empty, so every slot is cleared.
        if (dataList == null)
            dataList = new List<IPageElementContext>();

        bool repos = false;
        for (int i = 0; i < pageMax; i++)
        {
            // With pageMax 8 on page 2, slots 0 to 7 show data indexes 16 to 23. Indexes past the
            // end get null, which clears the slot.
            int elementIndex = currPageIndex * pageMax + i;

            IPageElementContext data = null;
            if (elementIndex < dataList.Count) data = dataList[elementIndex];
          
            // Any slot that instantiated a view requests a relayout, which is done once after the
            // loop.
            repos |= RefreshElement(i, data);
        }

        // 重新排列容器
        if (repos)
            RepositionContainer();


        CheckButtonEnable();

        if (PageFreshEvt != null)
            PageFreshEvt(this, new EventArgs());
    }


    // 修改指定容器元素
    // 如果容器有数据的话，就刷新一遍
    // 容器与数据一一对应了
    protected bool RefreshElement(int inPageIndex, IPageElementContext dataContext)
    {
        // Returns true only when a new view was instantiated and attached. Updating or clearing an
        // existing view returns false, and a negative slot is ignored.
        bool repos = false;
        // 容器位置是合法的
        if (inPageIndex >= 0)
        {
            // 容器非null
            if (inPageIndex < elementList.Count && elementList[inPageIndex] != null)
            {
                if(dataContext!=null)
                    elementList[inPageIndex].SetContext(dataContext);
                // 容器为null
            }
            else if (inPageIndex >= elementList.Count || elementList[inPageIndex] == null)
            {
                // Without a prefab a missing slot stays empty.
                if (elementPrefab != null)
                {
                    //生成item
                    GameObject newElement = (GameObject)Instantiate(elementPrefab);
                    // The clone's root must carry a component implementing IPageElement; otherwise
                    // the clone is destroyed and the slot stays empty.
                    IPageElement checkElement = newElement.GetComponent(typeof(IPageElement)) as IPageElement;
                    if (checkElement != null)
                    {
                        newElement.transform.parent = GetContainer();
                        newElement.transform.localPosition = Vector3.zero;
                        newElement.transform.localScale = Vector3.one;

                        while (inPageIndex >= elementList.Count) elementList.Add(null);
                        // The suffix is Count - 1 after padding. Creating slot 2 in an empty list
                        // pads it to three entries and appends 2.
                        newElement.name += (elementList.Count - 1).ToString();
                        elementList[inPageIndex] = checkElement;

                        if (dataContext != null)
                        {
                            elementList[inPageIndex].SetContext(dataContext);
                        }
                        else
                        {
                            elementList[inPageIndex].RemoveContext();
                        }
                        // true的时候 才实例化
                        repos = true;
                    }
                    else
                    {
                        Utility.DebugLogError(elementPrefab.name + " is not have IPageElement!!!");
                        Destroy(newElement);
                    }
                }
            }


            // 当前是刷新数据
            // 而不是生成item对象
            // 数据是null
            if (inPageIndex < elementList.Count && elementList[inPageIndex] != null && dataContext == null)
            {
                // Existing views that receive null are cleared here, since the first branch only
                // passes on non-null data.
                elementList[inPageIndex].RemoveContext();
            }
        }

        return repos;
    }

    // 删除了哪一项则会执行相应的展位数据的清除操作，但是图片的格子其实并没有完成数据的删除
    // 如果要完成格子的删除则需要在相应的地方调用Clear()函数了。
    protected void RemoveElement(int inPageIndex)
    {
        // Only the view is cleared; contextList is untouched, so the next page refresh shows that
        // data again.
        if(inPageIndex>=0 && inPageIndex < elementList.Count && elementList[inPageIndex]!=null)
            elementList[inPageIndex].RemoveContext();
    }
    #endregion

    #region Button Logic

    // ------------------------------------------------------------
    // 按钮的显示控制
    private void CheckButtonEnable()
    {
        // First and prev are disabled on page 0, and next and last on the last page. With a single
        // page all four are disabled, and any button left unassigned is skipped.
        if(currPageIndex == 0)
        {
            if (pageFirstBtn != null)pageFirstBtn.isEnabled = false;
            if (pagePrevBtn != null) pagePrevBtn.isEnabled = false;
        }
        else
        {
            if (pageFirstBtn != null)pageFirstBtn.isEnabled = true;
            if (pagePrevBtn != null) pagePrevBtn.isEnabled = true;
        }
        
        if(currPageIndex == GetMaxPageIndex())
        {
            if (pageNextBtn != null) pageNextBtn.isEnabled = false;
            if (pageLastBtn != null) pageLastBtn.isEnabled = false;
        }
        else
        {
            if (pageNextBtn != null) pageNextBtn.isEnabled = true;
            if (pageLastBtn != null) pageLastBtn.isEnabled = true;
        }
    }

    #endregion

    #region 数据页切换时候的增删改查接口

    /// <summary>
    /// 获取最大页面的索引
    /// </summary>
    /// <returns></returns>
    protected int GetMaxPageIndex()
    {
        if (contextList == null) return 0;

        // Integer division of the last data index. 25 items with pageMax 10 give 24/10 = 2,
        // meaning three pages. An empty list gives -1/10 = 0 in C#, so page 0 always exists.
        return Mathf.Max(0, (contextList.Count - 1) / pageMax);
    }

    /// <summary>
    /// 获得当前页面
    /// </summary>
    /// <returns></returns>
    public int GetCurrPage()
    {
        return currPageIndex;
    }

    /// <summary>
    /// 获得显示页面
    /// </summary>
    /// <returns></returns>
    public int GetShowPage()
    {
        return currPageIndex + 1;
    }

    /// <summary>
    /// 获得显示的最大页面
    /// </summary>
    /// <returns></returns>
    public int GetShowMaxPage()
    {
        return GetMaxPageIndex() + 1;
    }

    public virtual void FirstPage()
    {
        currPageIndex = 0;
        RefreshListInternal(contextList);
    }

    public virtual void PrevPage()
    {
        // The decrement writes currPageIndex before the clamp: from page 0 it becomes -1 and is
        // clamped back to 0, then the page is redrawn.
        currPageIndex = Mathf.Max(currPageIndex -= 1 , 0);
        RefreshListInternal(contextList);
    }

    public virtual void NextPage()
    {
        // Clamps at the last page, so stepping past the end simply redraws the last page.
        currPageIndex = Mathf.Min(currPageIndex+=1, GetMaxPageIndex());
        RefreshListInternal(contextList);
    }

    public virtual void LastPage()
    {
        currPageIndex = GetMaxPageIndex();
        RefreshListInternal(contextList);
    }

    public virtual int GetIndexByElement(IPageElement element)
    {
        // Compares by reference against the slot views, so the result is a slot index, not a data
        // index.
        return elementList.FindIndex(delegate(IPageElement x)
        {
            return element == x;
        });
    }

    public virtual int GetIndexByContent(IPageElementContext context)
    {
        if (contextList != null)
        {
            // Compares by reference and returns the first data index holding this object, or -1.
            return contextList.FindIndex(delegate(IPageElementContext x)
            {
                return context == x;
            });
        }

        return -1;
    }

    public virtual int GetPage(int totalIndex)
    {
        // Truncating division: with pageMax 10, index 25 is on page 2.
        return totalIndex / pageMax;
    }

    // 全局编号 -> 当前页编号
    public virtual int TotalIndex2PageIndex(int totalIndex)
    {
        // With pageMax 10, index 25 maps to slot 5 only while page 2 is shown; otherwise the
        // result is -1.
        if (GetPage(totalIndex) == currPageIndex)
            return totalIndex % pageMax;
        else
            return -1;
    }

    // 当前页编号 -> 全局编号
    public virtual int PageIndexToTotalIndex(int pageIndex)
    {
        // No range check: slot 3 on page 2 with pageMax 10 gives 23 even if contextList is
        // shorter.
        return currPageIndex * pageMax + pageIndex;
    }

    /// <summary>
    /// 通过GameObject->IPageElement->返回当前页索引
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public virtual int GetInPageIndexByElement(IPageElement element)
    {
        int index = GetIndexByElement(element);
        if (index != -1 && index < pageMax)
        {
            return index;
        }
        else
        {
            return -1;
        }
    }

    public virtual int GetInPageIndexByContent(IPageElementContext context)
    {
        int index = GetIndexByContent(context);
        // Only data on the current page yields a slot. With pageMax 10 on page 1, data index 14
        // gives 4 and index 4 gives -1.
        if (index != -1 && index >= currPageIndex * pageMax && index < (currPageIndex + 1) * pageMax)
        {
            return index % pageMax;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// 外部传入索引
    /// 在元素列表中查找元素
    /// </summary>
    /// <param name="totalIndex"></param>
    /// <returns></returns>
    public virtual IPageElement FindElement(int totalIndex)
    {
        // The value is a slot index, and -1 when the data index lies on another page, which makes
        // this return null.
        int page = TotalIndex2PageIndex(totalIndex);
        if (elementList != null && page >= 0 && page < elementList.Count)
        {
            return elementList[page];
        }

        return null;
    }

    /// <summary>
    /// 外部传入索引
    /// 在上下文列表中查找元素
    /// </summary>
    /// <param name="totalIndex"></param>
    /// <returns></returns>
    public virtual IPageElementContext FindeElementContext(int totalIndex)
    {
        // Reads the full data list regardless of which page is shown.
        if (contextList != null && totalIndex >= 0 && totalIndex < contextList.Count)
        {
            return contextList[totalIndex];
        }
        return null;
    }

    public virtual void Clear(bool bDestroyObj = true)
    {
        List<IPageElement> items = GetPageItemList();

        foreach (IPageElement item in items)
        {
            // Views that are Components have their GameObjects destroyed when bDestroyObj is set;
            // otherwise views are only cleared.
            if (bDestroyObj && item is Component)
            {
                GameObject.Destroy((item as Component).gameObject);
            }
            else
            {
                if(item!=null)
                    item.RemoveContext();
            }
        }

        // With the slot list emptied, the next refresh instantiates new views from the prefab.
        if (items != null)
            items.Clear();

        // contextList may be the caller's own list from RefreshList, so this empties that list
        // too.
        List<IPageElementContext> tmp = GetConTextList();
        if (tmp != null)
            tmp.Clear();
    }

    #endregion

}
//end class
