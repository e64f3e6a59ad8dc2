/*
 * Adapts an NGUI UITable to NvUIPagerBase: the table's transform is the container, and
 * repositioning flags the table to re-lay out its children.
 */
using UnityEngine;

[RequireComponent(typeof(UITable))]
public class NvUITablePager : NvUIPagerBase
{
    public UITable table;


    

    void Awake()
    {
        InitContainer();
    }


    // 在节点生产和属性赋值工作完毕后，调用
    public static NvUITablePager GetPager(UITable table)
    {
        if (table == null) return null;

        // Reuses a pager already on the table, adding one only when none is present.
        NvUITablePager pager = table.GetComponent<NvUITablePager>();
        if (pager == null)
        {
            pager = table.gameObject.AddComponent<NvUITablePager>();
        }

        return pager;
    }

    protected override void InitContainer()
    {
        // An assigned table wins; otherwise one on this object is found or added.
        if (table == null)
        {
            table = GetComponent<UITable>();
            if (table == null)
            {
                table = gameObject.AddComponent<UITable>();
            }
        }
    }

    public override Transform GetContainer()
    {
        return table.transform;
    }

    public override void RepositionContainer()
    {
        table.repositionNow = true;
    }
}
