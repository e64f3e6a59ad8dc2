/*
 * Holds serializable character appearance data: an Appearance maps string keys to AppearanceItem
 * entries, and each item may carry a list of ChangeTexUVItem texture edits. Copy and Equals both
 * work down these three levels, with Appearance.Copy rebuilding every item through
 * AppearanceItem.Copy, which in turn copies each UV edit. AddAppearance and RemoveAppearance apply
 * their change to a copied Appearance, check the result with CheckAppearanceIsRight, and copy it
 * back only if the check passes, so a rejected change leaves the target as it was.
 * NewAppearanceDate stores appearances once by id and rebuilds per-character groups from those id
 * references.
 */
using UnityEngine;
using System.Collections.Generic;

public enum AppearanceItemType
{
	appitem_Body = 1,
	appitem_Weapon1 = 2,
	appitem_Weapon2 = 3,
	
	/// <summary>
	/// Takes the value 4 implicitly from the 3 before it; after the explicit 5, Hair, Wing and Tail
	/// become 6, 7 and 8.
	/// </summary>
	appitem_Skin ,
	appitem_Head = 5,
	appitem_Hair ,
	appitem_Wing ,
	appitem_Tail ,
};

[System.Serializable]
public class ChangeTexUVItem
{
    public int m_CurTexU = -1;
    public int m_CurTexV = -1;
    public int m_NewTexU = -1;
    public int m_NewTexV = -1;

    public int m_Width = 0;
    public int m_Height = 0;

    public string m_NewTex = string.Empty;

    public ChangeTexUVItem()
    {
        m_CurTexU = -1;
        m_CurTexV = -1;
        m_NewTexU = -1;
        m_NewTexV = -1;
        m_Width = 0;
        m_Height = 0;
        m_NewTex = string.Empty;
    }


    public void Copy(ChangeTexUVItem item)
    {
        m_CurTexU = item.m_CurTexU;
        m_CurTexV = item.m_CurTexV;

        m_NewTexU = item.m_NewTexU;
        m_NewTexV = item.m_NewTexV;

        m_Width = item.m_Width;
        m_Height = item.m_Height;

        m_NewTex = item.m_NewTex;
    }

    public override bool Equals(object obj)
    {
        ChangeTexUVItem other = obj as ChangeTexUVItem;
        if (other == null)
        {
            return false;
        }

        // Calls m_NewTex.Equals on this side, so m_NewTex must not be null here; the initializer
        // and the constructor both set it to an empty string.
        if ((m_CurTexU.Equals(other.m_CurTexU)) &&
            (m_CurTexV.Equals(other.m_CurTexV)) &&
            (m_NewTexU.Equals(other.m_NewTexU)) &&
            (m_NewTexV.Equals(other.m_NewTexV)) &&
            (m_Width.Equals(other.m_Width)) &&
            (m_Height.Equals(other.m_Height)) &&
            (m_NewTex.Equals(other.m_NewTex)))
        {
            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Adds the integer fields to the texture name's hash, so any two items that Equals accepts
        // hash alike. Different items can still collide, for example CurTexU=1, CurTexV=2 against
        // CurTexU=2, CurTexV=1.
        return m_CurTexU +
            m_CurTexV +
            m_NewTexU +
            m_NewTexV +
            m_Width +
            m_Height +
            m_NewTex.GetHashCode();
    }
}

[System.Serializable]
public class AppearanceItem
{
    public int equippos = -1;
	public string m_ResName = string.Empty;
	public string m_ResObjName = string.Empty;
    public string m_TextureName = string.Empty;
    public string m_MainColor = "(255;255;255;255)";

    public AppearanceItem()
	{

	}

    public void Copy(AppearanceItem item)
    {
        equippos = item.equippos;
        m_ResName = item.m_ResName;
        m_ResObjName = item.m_ResObjName;
        m_TextureName = item.m_TextureName;
        m_MainColor = item.m_MainColor;
        // Entries are appended, and index i reads back the entry just added. This needs the target
        // list to start empty, as it does on a newly constructed item such as the ones
        // Appearance.Copy creates.
        if (item.m_TexUVChange.Count > 0)
        {
            for (int i = 0; i < item.m_TexUVChange.Count; ++i)
            {
                m_TexUVChange.Add(new ChangeTexUVItem());
                m_TexUVChange[i].Copy(item.m_TexUVChange[i]);
            }
        }
    }

    public override bool Equals(object obj)
    {
        AppearanceItem other = obj as AppearanceItem;
        if (other == null)
        {
            return false;
        }
        // Scalar fields are compared first, then the UV lists element by element in order, so the
        // same edits in a different order count as unequal.
        if (equippos.Equals(other.equippos) &&
            m_ResName.Equals(other.m_ResName) &&
            m_ResObjName.Equals(other.m_ResObjName)
            && m_TextureName.Equals(other.m_TextureName) &&
            m_MainColor.Equals(other.m_MainColor))
        {
            if (m_TexUVChange == null || other.m_TexUVChange == null)
            {
                return false;
            }
            else
            {
                if (m_TexUVChange.Count != other.m_TexUVChange.Count)
                {
                    return false;
                }
                for (int i = 0; i < m_TexUVChange.Count; ++i)
                {
                    if (!m_TexUVChange[i].Equals(other.m_TexUVChange[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    public override int GetHashCode()
    {
        return equippos +
            m_ResName.GetHashCode() +
            m_ResObjName.GetHashCode() +
            m_TextureName.GetHashCode() +
            m_MainColor.GetHashCode();
    }
    
    public List<ChangeTexUVItem> m_TexUVChange = new List<ChangeTexUVItem>();

};

[System.Serializable]
public class Appearance
{
    public static Vector3 ATTACH_BASE_SIZE()
    {
        return new Vector3(5, 8, 5);
    }


    public int m_WeaponType = 0;
	public int m_CharaType = 24;
    public int m_Size = 1000;
    public NvJsonVector3 mBoundingBoxSize = new NvJsonVector3(Vector3.one);
    public NvJsonVector3 mAttachScaleSzie = new NvJsonVector3(Vector3.one);
    
    public Dictionary<string, AppearanceItem> m_allItems = new Dictionary<string, AppearanceItem>();
	
	public Appearance()
	{
	}

    public void Copy(Appearance newapp)
    {
        if (newapp == null)
        {
            Utility.DebugLogWarning(">>>>>>>>>>>>>>>> newpp is empty!");
            return;
        }

        m_Size = newapp.m_Size;
        mBoundingBoxSize = newapp.mBoundingBoxSize;
        mAttachScaleSzie = newapp.mAttachScaleSzie;
        m_CharaType = newapp.m_CharaType;
        m_WeaponType = newapp.m_WeaponType;

        // Clearing first makes this a replacement rather than a merge: keys missing from newapp
        // disappear, and every item is rebuilt on a fresh AppearanceItem.
        m_allItems.Clear();

        foreach (KeyValuePair<string, AppearanceItem> item in newapp.m_allItems)
        {
            AppearanceItem newItem = new AppearanceItem();
            newItem.Copy(item.Value);
            m_allItems.Add(item.Key, newItem);
        }
    }

    public override bool Equals(object obj)
    {
        Appearance other = obj as Appearance;
        if (other == null)
        {
            return false;
        }
        if (m_CharaType.Equals(other.m_CharaType) &&
            m_WeaponType.Equals(other.m_WeaponType) &&
            m_Size.Equals(other.m_Size) &&
            mBoundingBoxSize.Equals(other.mBoundingBoxSize) &&
            mAttachScaleSzie.Equals(other.mAttachScaleSzie))
        {
            if (m_allItems == null && other.m_allItems == null)
            {
                return false;
            }
            else
            {
                // With equal counts, requiring every key of this dictionary to exist in the other
                // with an item that Equals accepts also means both hold the same key set.
                if (m_allItems.Count != other.m_allItems.Count)
                {
                    return false;
                }
                foreach (KeyValuePair<string, AppearanceItem> item in m_allItems)
                {
                    AppearanceItem otheritem = null;
                    if (!other.m_allItems.TryGetValue(item.Key, out otheritem) || !item.Value.Equals(otheritem))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Uses the item count rather than the item contents, so appearances that differ only in
        // their items can share a hash; Equals requires equal counts, so equal appearances still
        // hash alike.
        return m_CharaType +
            m_WeaponType +
            m_Size +
            mBoundingBoxSize.GetHashCode() +
            ((m_allItems == null) ? 0 : m_allItems.Count);
    }

	/// <summary>
	/// Requires the Weapon1, Weapon2 and Body items, where present and in that order, to agree on
	/// m_ResName with the last name seen, using the keys "2", "3" and "1". Traces: Weapon1 "A",
	/// Weapon2 "A", Body "B" fails at Body; Weapon1 "A" with Weapon2 "" fails; Weapon1 "" with
	/// Weapon2 "A" passes, because an empty earlier name is skipped. Returns true when none of the
	/// three keys exist.
	/// </summary>
	public static bool CheckAppearanceIsRight(Appearance app,ref string resname)
	{
        string tempres = string.Empty;
        if (app == null || app.m_allItems == null)
        {
            Utility.DebugLogError("Check it!! CheckAppearanceIsRight app == null || app.m_allItems==null");
        }

        if (app.m_allItems.ContainsKey(((int)AppearanceItemType.appitem_Weapon1).ToString()))
        {
            tempres = app.m_allItems[((int)AppearanceItemType.appitem_Weapon1).ToString()].m_ResName;
        }

        if (app.m_allItems.ContainsKey(((int)AppearanceItemType.appitem_Weapon2).ToString()))
        {
            string tempres2 = app.m_allItems[((int)AppearanceItemType.appitem_Weapon2).ToString()].m_ResName;
            if (tempres != "" && tempres != tempres2)
            {
                Utility.DebugLog("Check It!!");
                return false;
            }
            tempres = tempres2;
        }

        if (app.m_allItems.ContainsKey(((int)AppearanceItemType.appitem_Body).ToString()))
        {
            string tempres3 = app.m_allItems[((int)AppearanceItemType.appitem_Body).ToString()].m_ResName;
            if (tempres != "" && tempres != tempres3)
            {
                Utility.DebugLog("Check It!!");
                return false;
            }
            tempres = tempres3;
        }

	    return true;
	}

	/// <summary>
	/// The merge is built in temp so the check runs on the finished state; this object changes only
	/// through the final Copy, after both checks pass.
	/// </summary>
	public void AddAppearance(Appearance appnew)
	{
		string resname = string.Empty;
		if(CheckAppearanceIsRight(appnew,ref resname) == false)
		{
			return ;
		}

        Appearance temp = new Appearance();
        temp.Copy(this);
		// With no items yet, appnew is taken whole, including its size, bounds and type fields.
		// Otherwise only its items are merged, each replacing or adding by key, and all other
		// fields keep their current values.
		if(temp.m_allItems.Count == 0)
		{
			temp.Copy(appnew);
		}
		else
		{
            foreach (KeyValuePair<string, AppearanceItem> item in appnew.m_allItems)
            {
                AppearanceItem newItem = new AppearanceItem();
                newItem.Copy(item.Value);
                temp.m_allItems[item.Key] = newItem;
            }
		}

		if(CheckAppearanceIsRight(temp,ref resname) == false)
		{
			return ;
		}

        Copy(temp);
	}

	public void RemoveAppearance(Appearance appnew)
	{
        string resname = string.Empty;
		if(CheckAppearanceIsRight(appnew,ref resname) == false)
		{
			return ;
		}

        Appearance temp = new Appearance();
        temp.Copy(this);

		if(temp.m_allItems.Count > 0)
		{
            // Keys are never deleted. Each key named in appnew gets a blank copy that keeps only
            // equippos, and keys not present yet are added blank, so the item count never drops.
            foreach (KeyValuePair<string, AppearanceItem> item in appnew.m_allItems)
            {
                AppearanceItem newItem = new AppearanceItem();
                newItem.Copy(item.Value);
                newItem.m_ResName = string.Empty;
                newItem.m_ResObjName = string.Empty;
                newItem.m_MainColor = "(255,255,255,255)";
                newItem.m_TextureName = string.Empty;
                newItem.m_TexUVChange.Clear();
                temp.m_allItems[item.Key] = newItem;
            }
		}

		// Example: blanking Body while Weapon1 and Weapon2 still name "A" fails here, because
		// Body's empty name differs from the non-empty name checked before it.
		if(CheckAppearanceIsRight(temp,ref resname) == false)
		{
			return ;
		}

        Copy(temp);
	}

};

[System.Serializable]
public class AppearanceGroup
{
	public int m_CharId = 0;
    public int m_MoveSpeed = 1500;
    public Dictionary<string, Appearance> m_allAppearanceForChar = new Dictionary<string, Appearance>();
}

[System.Serializable]
public class NewAppearanceGroup
{
    public int m_CharId = 0;
    public int m_MoveSpeed = 1500;
    public Dictionary<string, string> m_AppearanceIDs = new Dictionary<string,string>();
}

[System.Serializable]
public class NewAppearanceDate
{
    public Dictionary<string, NewAppearanceGroup> appGroups = new Dictionary<string, NewAppearanceGroup>();
    public Dictionary<string, Appearance> appList = new Dictionary<string, Appearance>();

    /// <summary>
    /// Resolves each id through GetAppearance. The resulting groups hold the same Appearance
    /// instances as appList, not copies, and an unknown id is logged and stored as null.
    /// </summary>
    public Dictionary<string, AppearanceGroup> OldAppearanceTable()
    {
        Dictionary<string, AppearanceGroup> oldApp = new Dictionary<string, AppearanceGroup>();
        foreach (var app in appGroups)
        {
            var newGroup = new AppearanceGroup() { m_CharId = app.Value.m_CharId, m_MoveSpeed = app.Value.m_MoveSpeed };
            foreach (var appgroup in app.Value.m_AppearanceIDs)
            {
                newGroup.m_allAppearanceForChar.Add(appgroup.Key.ToString(), GetAppearance(appgroup.Value));

            }
            oldApp.Add(app.Key, newGroup);
        }
        return oldApp;

    }

    public Appearance GetAppearance(string id)
    {
        Appearance app = null;
        if (appList.TryGetValue(id, out app))
        {
            return app;
        }
        else
        {
            Utility.DebugLogError("app id :" + id + " is not find");
            return null;
        }
    }
}
