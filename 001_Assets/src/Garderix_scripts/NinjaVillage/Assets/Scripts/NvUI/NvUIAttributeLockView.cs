/*
 * Lets the player pick which of five attributes to lock before a retrain, keeps the picks in an
 * ordered list and shows how much medicine that costs. Checkbox clicks go through
 * OnAttrLockChecked, which updates the list, sets a pending flag and refreshes the cost.
 * lazyUpdateImpl later reads that flag to enable or disable the still-unchecked boxes once the
 * pick limit is reached or left. setVisible(true) rebuilds the checkbox states from the list, and
 * Confirm tells the retrain view to apply the locks, hides the panel and raises eventOnClose.
 * SetResult and Clear reset the list from outside, and Result, ResultIndex and CalculateResult
 * turn it into a string or an index array.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvUIAttributeLockView : NvUIBase
{

    public NvUILabel m_Msg;
    public NvUILabel m_Medicine;
    public NvUIButton m_Confirm;
    /// <summary>
    /// Index i of this array stands for the EAttr value i; OnAttrLockChecked and setVisible rely on
    /// that order.
    /// </summary>
    public NvUICheckbox[] m_AttrLock = new NvUICheckbox[5];
    public NvUIRetrainAttributeView m_RetrainAttributeView;
    /// <summary>
    /// Once this many attributes are picked, the unchecked boxes are disabled so no more can be
    /// chosen.
    /// </summary>
    public int m_LimitChkCount = 3;

    enum EAttr
    {
        str,
        wiz,
        def,
        res,
        dex,
    }

    public event System.EventHandler eventOnClose;

    /// <summary>
    /// Picked attributes in the order they were checked; that order carries into Result and
    /// ResultIndex.
    /// </summary>
    private List<EAttr> m_Result = new List<EAttr>();

    private NvInventoryProxy m_InventoryProxy;
    private NvLocalizationManager m_LocalizationMgr;
    /// <summary>
    /// Pending work for lazyUpdateImpl: 1 re-enables unchecked boxes, 2 disables them, 0 means
    /// nothing to do.
    /// </summary>
    private int m_switch = 0;
    private string medicineText;

    /// <summary>
    /// Joins the picked attribute names with a "0" between them, e.g. [wiz, dex] gives "wiz0dex";
    /// an empty list gives an empty string.
    /// </summary>
    public string Result
    {
        get
        {
            string res = string.Empty;
            for (int i = 0; i < m_Result.Count; i++)
            {
                if (i == 0)
                {
                    res += m_Result[i].ToString();
                }
                else
                {
                    res += "0" + m_Result[i].ToString();
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing is picked, so callers must check for
    /// null.
    /// </summary>
    public int[] ResultIndex
    {
        get
        {
            if (m_Result.Count > 0)
            {
                int[] res = new int[m_Result.Count];
                int i = 0;
                foreach (var one in m_Result)
                {
                    res[i++] = (int)one;
                }
                return res;
            }
            return null;
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();

        m_LocalizationMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

        foreach (var attr in m_AttrLock)
        {
            attr.eventOnClick += OnAttrLockChecked;
        }
        
        m_Confirm.eventOnClick += (sender, context) =>
        {
            m_RetrainAttributeView.ApplyLockStatus();
            this.setVisible(false);
            if (eventOnClose != null)
            {
                eventOnClose(this, System.EventArgs.Empty);
            }
        };

        m_InventoryProxy = NvPlayerManager.getInstance().CurrentPlayer.GetProxy(2) as NvInventoryProxy;
        medicineText = m_LocalizationMgr.GetValue("RETRAIN_Medicine_With_Comma");
        Utility.DebugLog(" &&&&&&    medicineText 1");
    }

    void Start()
    {
        m_Msg.text = m_LocalizationMgr.GetValue("RETRAIN_Attribute_Lock_Msg");
    }


    /// <summary>
    /// Replaces the picks with the given indices after Clear has unchecked and re-enabled every
    /// box; the boxes are not ticked again until setVisible(true). A null array leaves no picks.
    /// </summary>
    public void SetResult(int[] result)
    {
        Clear();

        if (result != null)
        {
            foreach (var index in result)
            {
                m_Result.Add((EAttr)index);
            }
        }
    }

    /// <summary>
    /// The flag goes back to 0 after one pass, so each enable or disable change runs once. Checked
    /// boxes are never touched, so a picked attribute can always be unticked.
    /// </summary>
    protected override void lazyUpdateImpl()
    {
        if (m_switch == 1)
        {
            foreach (var attr in m_AttrLock)
            {
                if (attr.state == NvUICheckbox.EChkboxState.eChkboxState_Unchecked)
                {
                    attr.setEnable(true);
                }
            }
            m_switch = 0;
        }
        else if (m_switch == 2)
        {
            foreach (var attr in m_AttrLock)
            {
                if (attr.state == NvUICheckbox.EChkboxState.eChkboxState_Unchecked)
                {
                    attr.setEnable(false);
                }
            }
            m_switch = 0;
        }
    }

    protected void OnAttrLockChecked(System.Object sender, System.Object context)
    {
        NvUICheckbox checkBox = sender as NvUICheckbox;

        EAttr attr = EAttr.str;
        bool bFind = false;
        // Finds which of the five boxes was clicked; its index is the attribute. A sender that is
        // not one of them changes nothing.
        for (int i = 0; i < 5; i++)
        {
            if (checkBox == m_AttrLock[i])
            {
                attr = (EAttr)i;
                bFind = true;
                break;
            }
        }

        if (bFind)
        {
            if (m_AttrLock[(int)attr].state == NvUICheckbox.EChkboxState.eChkboxState_Checked)
            {
                m_Result.Add(attr);
                // Reaching the limit, e.g. the third pick with a limit of 3, schedules the
                // unchecked boxes to be disabled.
                if (m_Result.Count >= m_LimitChkCount)
                {
                    m_switch = 2;
                }
            }
            else
            {
                m_Result.Remove(attr);
                if (m_Result.Count < m_LimitChkCount)
                {
                    m_switch = 1;
                }
            }

            UpdateMedicineCount();
        }
    }

    /// <summary>
    /// Returns true for widgets that have their own NvUIBase, after handing visibility to them;
    /// other transforms get their collider and active state set directly.
    /// </summary>
    protected bool setVisibleCallback(Transform tr, System.Object args)
    {
        bool _visible = (bool)args;

        NvUIBase nvElement = tr.GetComponent<NvUIBase>();

        if (nvElement != null)
        {
            nvElement.setVisible(_visible);

            return true;
        }
        else
        {
            if (tr.collider != null)
            {
                tr.collider.enabled = _visible;
            }

            tr.gameObject.active = _visible;

            return false;
        }
    }

    private void UpdateMedicineCount()
    {
        NvInventoryProxy.NvOverlappableItem item = m_InventoryProxy.FindMaterial(200302);
        int needCount = 0;
        var res = ResultIndex;
        if (res != null)
        {
            // Cost grows with each extra lock as 1 + 2 + ... + n, so 1 lock needs 1, 2 need 3 and
            // 3 need 6.
            for (int i = 1; i <= res.Length; i++)
            {
                needCount += i;
            }
        }
        if (item != null)
        {
			int count = item.overlappedCount;
            // When stock is short, the needed count is wrapped in a different color tag than the
            // stock count.
            if (needCount > count)
            {
                m_Medicine.text = medicineText + "[ff0000]" + needCount + "[000000]/" + count;
            }
            else
            {
                m_Medicine.text = medicineText + "[000000]" + needCount + "/" + count;
            }
        }
        else
        {
            // No such item in the inventory counts as a stock of 0.
            if (needCount > 0)
            {
                m_Medicine.text = medicineText + "[ff0000]" + needCount + "[000000]/0";
            }
            else
            {
                m_Medicine.text = medicineText + "[000000]" + needCount + "[000000]/0";
            }
        }
    }

    public override void setVisible(bool flag)
    {
        base.setVisible(flag);

        Utility.enumWidgets(transform, setVisibleCallback, flag);

        if (flag)
        {
            UpdateMedicineCount();

            // Ticks exactly the boxes whose attribute is in the list, then sets the flag so
            // lazyUpdateImpl enables or disables the rest to match the limit.
            for (int i = 0; i < m_AttrLock.Length; i++)
            {
                if (m_Result.Contains((EAttr)i))
                {
                    m_AttrLock[i].setChecked(true);
                }
                else
                {
                    m_AttrLock[i].setChecked(false);
                }
            }

            if (m_Result.Count >= m_LimitChkCount)
            {
                m_switch = 2;
            }
            else
            {
                m_switch = 1;
            }
        }
    }

    /// <summary>
    /// Empties the picks and returns every box to unchecked and enabled.
    /// </summary>
    public void Clear()
    {
        m_Result.Clear();
        foreach (var attr in m_AttrLock)
        {
            attr.setEnable(true);
            attr.setChecked(false);
        }
    }

    /// <summary>
    /// Static form of Result for an index array supplied from elsewhere, e.g. {0, 4} gives
    /// "str0dex"; null gives an empty string.
    /// </summary>
    public static string CalculateResult(int[] result)
    {
        if (result != null)
        {
            string res = string.Empty;
            for (int i = 0; i < result.Length; i++)
            {
                if (i == 0)
                {
                    res = ((EAttr)result[i]).ToString();
                }
                else
                {
                    res += "0" + ((EAttr)result[i]).ToString();
                }
            }
            return res;
        }
        return string.Empty;
    }
}
