/*
 * Holds the character appearance table, keyed by character id as a decimal string, where each
 * group maps appearance ids (also strings) to Appearance objects. Awake fills the table from a
 * JSON config asset and then sets the init flag. The newer "NewAppearance" layout is converted
 * through NewAppearanceDate, and the older "Appearance" dictionary is the fallback. SetAppearance,
 * GetAppearance and DeletAppearance then edit that one shared in-memory table, while
 * GetAppearanceNeedRes and PrintAppearance only read a given Appearance.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvAppearanceController : MonoBehaviour, IConfigStore
{

    public bool IsInit()
    {
        return m_IsInit;
    }

    /// <summary>
    /// Every method builds keys with ToString() on the int ids, so character 42 is always looked up
    /// as "42".
    /// </summary>
    public Dictionary<string, AppearanceGroup> m_AppearanceTable = new Dictionary<string, AppearanceGroup>();

    /// <summary>
    /// Reloading later does not reset this flag; it stays true once Awake has finished.
    /// </summary>
    private bool m_IsInit = false;
    private NewAppearanceDate NewData { get; set; }

    void Awake()
    {
        ReloadConfigData();
        // Set after loading so that a true IsInit means the table has already been filled.
        m_IsInit = true;
    }

    public void ReloadConfigData()
    {
        TextAsset jsonText = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "Combat Prefabs/NewAppearance");
        if (jsonText != null)
        {
            NewData = NvLitJson.JsonMapper.ToObject<NewAppearanceDate>(jsonText.text);
            // Replaces the whole table, so entries added by SetAppearance before a reload are
            // dropped.
            m_AppearanceTable = NewData.OldAppearanceTable();
        }
        else
        {
            jsonText = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "Combat Prefabs/Appearance");
            m_AppearanceTable = NvLitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, AppearanceGroup>>(jsonText.text);
        }
    }


    void Update()
    {

    }

    /// <summary>
    /// Adds or updates one entry. An existing group has its id and move speed overwritten. An
    /// existing appearance is updated in place through Copy, so references already handed out by
    /// GetAppearance see the new values. A missing group or appearance is created as a new
    /// Appearance filled by Copy.
    /// </summary>
    public void SetAppearance(int charid, int movespeed, int appid, Appearance app)
    {
        if (m_AppearanceTable.ContainsKey(charid.ToString()))
        {
            m_AppearanceTable[charid.ToString()].m_CharId = charid;
            m_AppearanceTable[charid.ToString()].m_MoveSpeed = movespeed;
            if (m_AppearanceTable[charid.ToString()].m_allAppearanceForChar.ContainsKey(appid.ToString()))
            {
                Appearance existing = m_AppearanceTable[charid.ToString()].m_allAppearanceForChar[appid.ToString()];
                // Skips the copy when the caller passes back the very object stored here, such as
                // one obtained from GetAppearance.
                if (!object.ReferenceEquals(existing, app))
                {
                    existing.Copy(app);
                }
            }
            else
            {
                Appearance newApp = new Appearance();
                newApp.Copy(app);
                m_AppearanceTable[charid.ToString()].m_allAppearanceForChar.Add(appid.ToString(), newApp);
            }
        }
        else
        {
            AppearanceGroup group = new AppearanceGroup();
            group.m_CharId = charid;
            group.m_MoveSpeed = movespeed;
            Appearance newApp = new Appearance();
            newApp.Copy(app);

            group.m_allAppearanceForChar.Add(appid.ToString(), newApp);
            m_AppearanceTable.Add(charid.ToString(), group);
        }
    }

    /// <summary>
    /// Returns the stored instance itself, not a copy, so edits to it change the table; returns
    /// null if either id is missing.
    /// </summary>
    public Appearance GetAppearance(int charid, int appid)
    {
        if (m_AppearanceTable.ContainsKey(charid.ToString()))
        {
            Dictionary<string, Appearance> temp = m_AppearanceTable[charid.ToString()].m_allAppearanceForChar;
            if (temp.ContainsKey(appid.ToString()))
            {
                return temp[appid.ToString()];
            }
        }
        return null;
    }

    public void DeletAppearance(int charid, int appid)
    {
        if (m_AppearanceTable.ContainsKey(charid.ToString()))
        {
            Dictionary<string, Appearance> temp = m_AppearanceTable[charid.ToString()].m_allAppearanceForChar;
            if (temp.ContainsKey(appid.ToString()))
            {
                // Deleting a character's last appearance removes the whole group, so no empty
                // groups are kept. For example, if group "42" holds only "1", then
                // DeletAppearance(42, 1) removes "42". Unknown ids do nothing.
                if (temp.Count == 1)
                {
                    m_AppearanceTable.Remove(charid.ToString());
                }
                else
                {
                    temp.Remove(appid.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Collects model, texture and UV-swap texture names in item order, skipping empty strings and
    /// null UV entries; duplicates across items are kept.
    /// </summary>
    public List<string> GetAppearanceNeedRes(Appearance avatarapp)
    {
        List<string> resList = new List<string>();
        foreach (KeyValuePair<string, AppearanceItem> item in avatarapp.m_allItems)
        {
            AppearanceItem it = item.Value;
            if (it.m_ResName != string.Empty)
            {
                resList.Add(it.m_ResName);
            }
            if (it.m_TextureName != string.Empty)
            {
                resList.Add(it.m_TextureName);
            }

            foreach(ChangeTexUVItem li in it.m_TexUVChange)
            {
                if (li != null )
                {
                    if(li.m_NewTex != string.Empty)
                    {
                        resList.Add(li.m_NewTex);

                }
            }
        }
        }

        return resList;
    }

	public void PrintAppearance(Appearance avatarapp)
	{
		Utility.DebugLog("----------------------------  Begin   --------------------------");
        foreach (KeyValuePair<string, AppearanceItem> item in avatarapp.m_allItems)
        {
            AppearanceItem it = item.Value;
            // Casting to EquipPos makes the log show the enum name for a defined slot value, or
            // the plain number otherwise.
            Utility.DebugLog("------   item.equippos:           " + ((EquipPos)it.equippos) + "          ------ ");
            Utility.DebugLog("------   item.m_ResName:      " + it.m_ResName + "           ------ ");
            Utility.DebugLog("------   item.m_ResObjName:           " + it.m_ResObjName + "          ------ ");
            Utility.DebugLog("------   item.m_TextureName:           " + it.m_TextureName + "          ------ ");
            Utility.DebugLog("------   item.m_MainColor:          " + it.m_MainColor + "          ------ ");

            foreach(ChangeTexUVItem li in it.m_TexUVChange)
            {
                Utility.DebugLog("------   ChangeTexUVItem  m_CurTexU:   " + li.m_CurTexU + "     ------ ");
                Utility.DebugLog("------   ChangeTexUVItem  m_CurTexV:   " + li.m_CurTexV + "     ------ ");

                Utility.DebugLog("------   ChangeTexUVItem  m_Height:   " + li.m_Height + "     ------ ");
                Utility.DebugLog("------   ChangeTexUVItem  m_Width:   " + li.m_Width + "     ------ ");
                Utility.DebugLog("------   ChangeTexUVItem  m_NewTex:   " + li.m_NewTex + "     ------ ");

                Utility.DebugLog("------   ChangeTexUVItem:   " + li.m_NewTexU + "     ------ ");
                Utility.DebugLog("------   ChangeTexUVItem:   " + li.m_NewTexV + "     ------ ");
            }

        }

		Utility.DebugLog("----------------------------  end   --------------------------");
	}

}
