/*
 * Builds and keeps up to date a character model under a parent GameObject, following an Appearance
 * description. ResetAvatar instantiates the body prefab named by the item keyed "2", or creates an
 * empty "ResObject" placeholder, then runs ResetPart for every appearance item. Each part either
 * picks mesh children already inside the body or instantiates its own prefab on a bone, and
 * SetPartRender then sets its shader, texture, pixel patches and color. Every part is tracked in
 * m_PartObjs by equip position, and ClearAvatar destroys them together with the body. Prefabs and
 * textures come from m_CharacterView.GetResAlreadyLoaded, and a null there makes the reset report
 * failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NvAvatar
{
    /// <summary>
    /// Supplies loaded resources through GetResAlreadyLoaded and the m_Chargid value read in
    /// SetPartRender.
    /// </summary>
    public NvCharacterView m_CharacterView;

    public int m_CharaId;
    public int m_AppearanceId;
    /// <summary>
    /// Root instance of the body. Parts found inside the body store this same object as their
    /// m_EntityResObj, which is why ClearAvatar skips those entries before destroying it.
    /// </summary>
    public GameObject m_ResObj;
    public GameObject m_ParentObj;
    /// <summary>
    /// Base scale that SetScale multiplies; ResetAvatar leaves it as the prefab's scale times
    /// m_Size/1000.
    /// </summary>
    public Vector3 m_InitScale = Vector3.one;
    private Appearance m_Appearance;

    public bool m_IsMirrorBody = false;

    /// <summary>
    /// Keyed by equippos, so each slot holds at most one entry; Dictionary.Add throws on a repeated
    /// key.
    /// </summary>
    public Dictionary<int, NvEntity> m_PartObjs = new Dictionary<int, NvEntity>();

    /// <summary>
    /// Set by CombineBody and nulled by ClearAvatar.
    /// </summary>
    public SkinnedMeshCombinertest combine;

    public NvAvatar(Appearance app, GameObject parent, NvCharacterView mCharacterView)
    {
        m_Appearance = app;
        m_ResObj = null;
        m_ParentObj = parent;

        m_CharacterView = mCharacterView;
    }

    /// <summary>
    /// Keeps the last '/' segment and drops everything from "(Clone)" on, e.g.
    /// "chars/hero_a(Clone)" gives "hero_a(Clone)", then "hero_a".
    /// </summary>
    private string ReviseResName(string resname)
    {
        string res = string.Empty;
        char[] charsplit = { '/' };
        string[] splitter = resname.Split(charsplit);
        if (splitter.Length > 0)
        {
            res = splitter[splitter.Length - 1];
        }

        string[] splitter1 = { "(Clone)" };
        splitter = res.Split(splitter1, StringSplitOptions.None);
        if (splitter.Length > 0)
        {
            return splitter[0];
        }
        else
        {
            return res;
        }

    }


    /// <summary>
    /// Negating all three scale axes and then rotating 180° about X maps (x,y,z) to (-x,-y,-z) and
    /// then to (-x,y,z), so the net effect mirrors across the YZ plane. The rotation replaces any
    /// existing local rotation.
    /// </summary>
    public void MirrorBody()
    {
        if (m_ResObj != null)
        {
            m_ResObj.transform.localScale = new Vector3(m_ResObj.transform.localScale.x * -1.0f, m_ResObj.transform.localScale.y * -1.0f, m_ResObj.transform.localScale.z * -1.0f);
            m_ResObj.transform.localRotation = Quaternion.Euler(new Vector3(180f, 0f, 0f));
        }
    }

    /// <summary>
    /// Returns false at once if the appearance or view is missing; otherwise returns true only if
    /// every ResetPart call succeeds.
    /// </summary>
    public bool ResetAvatar()
    {
        if (m_Appearance == null || m_CharacterView == null)
        {
            Utility.DebugLogError(" ResertAvatar (m_Appearance == null) ");
            return false;
        }

        bool result = true;
        m_InitScale = Vector3.one;
        // The body prefab comes from the item stored under the string key "2".
        if (m_Appearance.m_allItems.ContainsKey(2.ToString()))
        {
            if (m_Appearance.m_allItems[2.ToString()] != null)
            {

                string respath = m_Appearance.m_allItems[2.ToString()].m_ResName;
                string strname = string.Empty;
                char[] charsplit1 = { '/' };
                // The last path segment is compared with the current instance's name to tell
                // whether the body prefab changed.
                strname = NvGlobalFunc.GetLastString(respath, charsplit1);

                if (m_ResObj != null && m_ResObj.name != strname)
                {
                    // A different body clears every part as well, since parts hang on bones of the
                    // old body.
                    ClearAvatar();
                }

                if (m_ResObj == null)
                {
                    UnityEngine.Object objres = m_CharacterView.GetResAlreadyLoaded(respath);
                    if (objres == null)
                    {
                        Utility.DebugLogError("=======>check it ");
                        return false;
                    }
                    // Instantiate appends "(Clone)" to the name. Renaming to strname below lets
                    // the name check on the next reset match and keep the instance.
                    m_ResObj = UnityEngine.Object.Instantiate(objres) as GameObject;
                    if (m_ResObj.animation != null)
                    {
                        // Stops the legacy Animation component from playing its default clip on
                        // its own.
                        m_ResObj.animation.playAutomatically = false;
                    }
					
					if (strname!=String.Empty)
					{
                    	m_ResObj.name = strname;
					}
                    
                }
                // The scale is read from the prefab asset, not from the instance. This keeps the
                // m_Size factor applied on an earlier reset from compounding.
                UnityEngine.Object objparent = m_CharacterView.GetResAlreadyLoaded(respath);
                if (objparent != null)
                {
                    m_InitScale = (objparent as GameObject).transform.localScale;
                }



            }
        }

        // No body item, or a null one, yields an empty placeholder, so the code below always has
        // an object to parent.
        if (m_ResObj == null)
        {
            m_ResObj = new GameObject("ResObject");
        }
        if (m_ResObj != null)
        {
            // The body takes the parent's world position and rotation, and its local scale is
            // reset to the base scale.
            m_ResObj.transform.parent = m_ParentObj.transform;
            m_ResObj.transform.position = m_ParentObj.transform.position;
            m_ResObj.transform.rotation = m_ParentObj.transform.rotation;

            m_ResObj.transform.localScale = m_InitScale;

        }
        // Only the placeholder is lifted 5 units above the parent.
        if (m_ResObj.name == "ResObject")
        {
            m_ResObj.transform.localPosition = new Vector3(0f, 5f, 0f);
        }
        foreach (KeyValuePair<string, AppearanceItem> k in m_Appearance.m_allItems)
        {
            // ResetPart is evaluated before '&&', so every item is processed even after an earlier
            // failure.
            result = ResetPart(k.Value) && result;
        }

        // For example, m_Size 1200 with a prefab scale of (1,1,1) gives (1.2,1.2,1.2). The product
        // is stored back into m_InitScale for SetScale.
        float fScale = m_Appearance.m_Size / 1000f;
        m_ResObj.transform.localScale = new Vector3(m_InitScale.x * fScale, m_InitScale.y * fScale, m_InitScale.z * fScale);

        m_InitScale = m_ResObj.transform.localScale;
        // The avatar is left hidden, so the caller has to call SetVisable(true) to show it.
        SetVisable(false);
        return result;
    }

    private void SetZero(GameObject obj)
    {
        obj.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    public void CombineBody(bool IsVisable)
    {
        if (m_ResObj != null)
        {
            // Every call adds another combiner component to the body.
            combine = m_ResObj.AddComponent<SkinnedMeshCombinertest>();
            combine.m_IsVisable = IsVisable;
        }
    }

    /// <summary>
    /// Separately instantiated parts are destroyed with the deferred Destroy, while the body is
    /// destroyed immediately. Entries that point at the body are skipped so the body is not
    /// destroyed twice. Afterward the map is empty and m_ResObj is null, so the next ResetAvatar
    /// rebuilds everything.
    /// </summary>
    public void ClearAvatar()
    {
        foreach (NvEntity obj in m_PartObjs.Values)
        {
            if (obj != null && obj.m_EntityResObj != null && obj.m_EntityResObj != m_ResObj)
            {
                UnityEngine.Object.Destroy(obj.m_EntityResObj);
            }
        }

        if (m_ResObj != null)
        {
            UnityEngine.Object.DestroyImmediate(m_ResObj);
        }
        m_PartObjs.Clear();
        m_ResObj = null;
        combine = null;

    }

    public void DeletAvatar()
    {
        ClearAvatar();
        // With the appearance gone, any later ResetAvatar logs an error and returns false.
        m_Appearance = null;
    }

    /// <summary>
    /// Equip positions 1, 2, 3, 8, 9 and 10 are meshes inside the body: the matching child is
    /// shown, the other candidates are hidden, and the entry points at the body. Any other position
    /// is a separate prefab: an empty m_ResName removes it, a changed m_ResName replaces it, and
    /// the same name keeps the existing instance. Every path that keeps a part ends in
    /// SetPartRender.
    /// </summary>
    public bool ResetPart(AppearanceItem item)
    {
        bool result = true;

        if ((item.equippos == 1 || item.equippos == 3 || item.equippos == 2 || item.equippos == 8 || item.equippos == 9 || item.equippos == 10))
        {

            string objname = string.Empty;
            char[] charssplit = { '/' };
            // The child to show is named by the last segment of m_ResObjName, or of m_ResName when
            // that segment is empty.
            objname = NvGlobalFunc.GetLastString(item.m_ResObjName, charssplit);

            if (objname == string.Empty)
            {
                Utility.DebugLog("0----->check it !item.m_ResObjName:  " + item.m_ResObjName);
                objname = NvGlobalFunc.GetLastString(item.m_ResName, charssplit);
            }



            List<GameObject> partlist = new List<GameObject>();
            GetPartObjEx(item.equippos, item.m_ResObjName, ref partlist);
            if (partlist.Count > 0)
            {
                foreach (GameObject obj in partlist)
                {
                    // For example, GetPartObjOld can return up to four variants such as
                    // hero_upbody_01 to hero_upbody_04. Only the one whose name equals objname
                    // stays rendered.
                    if (objname == obj.name)
                    {
                        if (obj.renderer != null)
                        {
                            obj.renderer.enabled = true;
                        }
                        if (m_PartObjs.ContainsKey(item.equippos))
                        {
                            // m_EntityResObj is the body, so ClearAvatar does not destroy it as a
                            // part; m_ChildEntityResObj is the mesh that SetPartRender edits.
                            m_PartObjs[item.equippos].m_EntityResObj = m_ResObj;
                            m_PartObjs[item.equippos].m_ChildEntityResObj = obj;
                        }
                        else
                        {
                            NvEntity res = new NvEntity();
                            res.m_EntityResObj = m_ResObj;
                            res.m_ResName = item.m_ResName;
                            res.m_ChildEntityResObj = obj;
                            m_PartObjs.Add(item.equippos, res);
                        }
                    }
                    else
                    {
                        Utility.DebugLog("-----> partname: " + objname + "  obj.name:  " + obj.name);
                        if (obj.renderer != null)
                        {
                            obj.renderer.enabled = false;
                        }
                    }

                }

                result = result && SetPartRender(item);

                return result;
            }
            else
            {
                // When no candidate is found, both references point at the body, so SetPartRender
                // styles the first renderer it finds anywhere in the body.
                if (m_PartObjs.ContainsKey(item.equippos))
                {
                    m_PartObjs[item.equippos].m_EntityResObj = m_ResObj;
                    m_PartObjs[item.equippos].m_ChildEntityResObj = m_ResObj;
                }
                else
                {
                    NvEntity res = new NvEntity();
                    res.m_EntityResObj = m_ResObj;
                    res.m_ResName = item.m_ResName;
                    res.m_ChildEntityResObj = m_ResObj;
                    m_PartObjs.Add(item.equippos, res);
                }
                
                result = result && SetPartRender(item);

                return result;
            }


        }

        // An empty resource name means the slot is unequipped.
        if (item.m_ResName == string.Empty)
        {
            DeletePart(item.equippos);
            return true;
        }

        if (m_PartObjs.ContainsKey(item.equippos))
        {
            // CreatePart uses Add, so the old entry has to be removed first; an unchanged name
            // keeps the instance and only refreshes rendering.
            if (m_PartObjs[item.equippos].m_ResName != item.m_ResName)
            {
                DeletePart(item.equippos);
                result = result && CreatePart(item);
            }
        }
        else
        {
            result = result && CreatePart(item);
        }

        result = result && SetPartRender(item);

        return result;
    }

    /// <summary>
    /// A leading "player" is stripped from pathName, and the rest is appended to the body's scene
    /// path. For example, "player/body/arm" becomes &lt;body path&gt;/body/arm. If that lookup
    /// misses, the naming-convention search runs instead.
    /// </summary>
    private void GetPartObjEx(int equippos, string pathName, ref List<GameObject> partlist)
    {
        if(m_ResObj == null)
        {
            return;
        }

        if(pathName.StartsWith("player"))
        {
            pathName = pathName.Substring("player".Length);
        }

        // GameObject.Find returns only active objects, so an inactive child falls through to the
        // fallback search.
        GameObject target = GameObject.Find(NvGlobalFunc.GetGameObjectPath(m_ResObj) + pathName);
        if(target != null)
        {
            partlist.Add(target);
        }
        else
        {
            Utility.DebugLog("======" + NvGlobalFunc.GetGameObjectPath(m_ResObj) + pathName + "  not find");
            GetPartObjOld(equippos, ref partlist);
        }
    }

    /// <summary>
    /// Tries &lt;parent&gt;/&lt;body&gt;/body/&lt;body&gt;_&lt;short&gt;_0i and then the "Body"
    /// spelling, for i from 1 to 4. For example, a body "hero" at position 2 gives
    /// "P/hero/body/hero_upbody_01". Positions other than 1 to 3 leave shortname empty, which gives
    /// "hero__01".
    /// </summary>
    private void GetPartObjOld(int equippos, ref List<GameObject> partlist)
    {
        if(m_ResObj == null)
        {
            return;
        }

        string shortname = string.Empty;

        switch(equippos)
        {
            case 1:
                shortname = "skin";
                break;
            case 2:
                shortname = "upbody";
                break;
            case 3:
                shortname = "hip";
                break;
        }

        for(int i = 1; i < 5; i ++)
        {
            string path = m_ParentObj.name + "/" + m_ResObj.name + "/body/" + m_ResObj.name + "_" + shortname + "_0" + i;
            GameObject obj = GameObject.Find(path);
            if(obj != null)
            {
                partlist.Add(obj);
            }
            else
            {
                path = m_ParentObj.name + "/" + m_ResObj.name + "/Body/" + m_ResObj.name + "_" + shortname + "_0" + i;
                obj = GameObject.Find(path);
                if(obj != null)
                {
                    partlist.Add(obj);
                }
            }
        }        
    }

    /// <summary>
    /// Attaches a new prefab instance to a bone chosen by equippos: 0 is the head, 4 and 5 are the
    /// left and right weapon bones falling back to the hands, and 6 and 7 are the left and right
    /// shoulders. Any other position, or a bone that is not found, attaches to the body root.
    /// Returns false when there is no body or the prefab is not loaded.
    /// </summary>
    private bool CreatePart(AppearanceItem item)
    {
        if (m_ResObj == null)
        {
            Utility.DebugLogError("Check it!");
            return false;
        }

        GameObject parent = null;
        string path = string.Empty;
        bool needflipx = false;
        if (item.equippos == 0)
        {
            path = m_ParentObj.name + "/" + m_ResObj.name + "/root/spine/neck/head";

            parent = GameObject.Find(path);
        }
        else if (item.equippos == 5)
        {
            path = m_ParentObj.name + "/" + m_ResObj.name + "/root/spine/Right_collarbone/Right_shoulder/Right_elbow/Right_hand/Right_weapon";
            parent = GameObject.Find(path);

            if (parent == null)
            {
                path = m_ParentObj.name + "/" + m_ResObj.name + "/root/spine/Right_collarbone/Right_shoulder/Right_elbow/Right_hand";
                parent = GameObject.Find(path);
            }
            // Positions 5 and 7 negate all three scale axes of the instance.
            needflipx = true;
        }
        else if (item.equippos == 4)
        {
            path = m_ParentObj.name + "/" + m_ResObj.name + "/root/spine/Left_collarbone/Left_shoulder/Left_elbow/Left_hand/Left_weapon";
            parent = GameObject.Find(path);

            if (parent == null)
            {
                path = m_ParentObj.name + "/" + m_ResObj.name + "/root/spine/Left_collarbone/Left_shoulder/Left_elbow/Left_hand";
                parent = GameObject.Find(path);
            }
        }
        else if (item.equippos == 6)
        {
            path = m_ParentObj.name + "/" + m_ResObj.name + "/root/spine/Left_collarbone/Left_shoulder";
            parent = GameObject.Find(path);
        }
        else if (item.equippos == 7)
        {
            path = m_ParentObj.name + "/" + m_ResObj.name + "/root/spine/Right_collarbone/Right_shoulder";
            parent = GameObject.Find(path);

			needflipx = true;
        }

        if (parent == null)
        {
            parent = m_ResObj;
        }

        if (parent != null)
        {
            UnityEngine.Object objparent = m_CharacterView.GetResAlreadyLoaded(item.m_ResName);
            if (objparent == null)
            {
                Utility.DebugLogError("Check it!");
                return false;
            }
            GameObject mResObj = UnityEngine.Object.Instantiate(objparent) as GameObject;

            if (mResObj == null)
            {
                Utility.DebugLogError("===>>> mResObj==null! resobj: " + objparent.name);
            }

            if (parent == null)
            {
                Utility.DebugLogError("parent==null");
            }
            // The instance is attached at zero local position and identity rotation, keeping its
            // prefab scale unless it is flipped.
            mResObj.transform.parent = parent.transform;

            Vector3 pos = new Vector3(0, 0, 0);
            mResObj.transform.localPosition = pos;
            mResObj.transform.localRotation = Quaternion.identity;

            if (needflipx)
            {
                mResObj.transform.localScale = new Vector3(-1.0f * mResObj.transform.localScale.x, -1.0f * mResObj.transform.localScale.y, -1.0f * mResObj.transform.localScale.z);
            }

            NvEntity res = new NvEntity();
            res.m_EntityResObj = mResObj;
            res.m_ResName = item.m_ResName;
            res.m_ChildEntityResObj = mResObj;
            // Add throws if the slot is taken, so callers delete the old entry or check for it
            // first.
            m_PartObjs.Add(item.equippos, res);
            return true;
        }
        Utility.DebugLogError("Check it!");
        return false;
    }

    /// <summary>
    /// Does nothing for an empty slot.
    /// </summary>
    private void DeletePart(int equippos)
    {
        if (m_PartObjs.ContainsKey(equippos))
        {
            UnityEngine.Object.Destroy(m_PartObjs[equippos].m_EntityResObj);
            m_PartObjs.Remove(equippos);
        }
    }

    /// <summary>
    /// Styles the slot's mesh. It uses the first MeshRenderer found, otherwise the first
    /// SkinnedMeshRenderer, and applies a shader, texture, pixel patches and color to it. Reading
    /// .material gives that renderer its own material instance, so shared assets are not changed.
    /// Returns false when there is no entry, no material, or a bad color string.
    /// </summary>
    private bool SetPartRender(AppearanceItem item)
    {
        if (m_PartObjs.ContainsKey(item.equippos))
        {
            MeshRenderer tempmlr = m_PartObjs[item.equippos].m_ChildEntityResObj.GetComponentInChildren(typeof(MeshRenderer)) as MeshRenderer;
            if (tempmlr == null)
            {
                tempmlr = m_PartObjs[item.equippos].m_ChildEntityResObj.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
            }

            Material mainmr = null;

            if(tempmlr != null)
            {
                mainmr = tempmlr.material;
            }
            else
            {
                SkinnedMeshRenderer tempmlr1 = m_PartObjs[item.equippos].m_ChildEntityResObj.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
                if (tempmlr1 == null)
                {
                    tempmlr1 = m_PartObjs[item.equippos].m_ChildEntityResObj.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
                }

                if(tempmlr1 != null)
                {
                    mainmr = tempmlr1.material;
                }

            }
            if(mainmr == null)
            {
                Utility.DebugLogError("*****>  SetPartRender material == null ");
                return false;
            }


            if (m_CharacterView.m_Chargid > 0 && m_CharacterView.m_Chargid < 10)
            {
                // Materials already on either of these two shaders keep them; any other material
                // gets the vertex-color shader.
                if (mainmr.shader.name != "Mobile/Particles/Additive" && mainmr.shader.name != "Unlit/Transparent Colored")
                {
                    mainmr.shader = Shader.Find("Vertex/Vertex Color");
                }

            }
            else
            {
                if (mainmr.shader.name != "Mobile/Particles/Additive" && mainmr.shader.name != "Unlit/Transparent Colored")
                {
                    mainmr.shader = Shader.Find("Vertex/Vertex Color");
                }
            }


            string strname = string.Empty;
            char[] charsplit1 = { '/' };
            strname = NvGlobalFunc.GetLastString(item.m_TextureName, charsplit1);

            if (strname != string.Empty)
            {
                // Both names are compared without path or "(Clone)". For example, a current
                // "hero_a(Clone)" and an item "tex/hero_a" both reduce to "hero_a", so no reload
                // happens.
                if (mainmr.mainTexture != null && ReviseResName(mainmr.mainTexture.name) != strname || mainmr.mainTexture == null)
                {
                    Texture2D tex = m_CharacterView.GetResAlreadyLoaded(item.m_TextureName) as Texture2D;
                    mainmr.SetTexture("_MainTex", tex);
                }

                Texture2D curtexnew = mainmr.GetTexture("_MainTex") as Texture2D;
                if (item.m_TexUVChange != null && item.m_TexUVChange.Count > 0)
                {
                    // The patches are drawn on a copy of the current texture, so the loaded
                    // texture asset stays untouched; every patch is drawn on that same copy.
                    Texture2D newtex = (GameObject.Instantiate(curtexnew) as Texture2D);
                    for (int i = 0; i < item.m_TexUVChange.Count; ++i)
                    {
                        if (item.m_TexUVChange[i] != null && item.m_TexUVChange[i].m_NewTex != string.Empty)
                        {
                            Texture2D tempnewtex = m_CharacterView.GetResAlreadyLoaded(item.m_TexUVChange[i].m_NewTex) as Texture2D;
                            if (tempnewtex != null)
                            {
                                ChangeTexUVItem changeitem = item.m_TexUVChange[i];
                                ChageUV(changeitem, ref newtex, ref tempnewtex);
                                curtexnew = newtex;
                                curtexnew.Apply();

                                mainmr.SetTexture("_MainTex", curtexnew);

                            }
                        }
                    }
                }
            }
            string strfilter = string.Empty;
            string[] charscolsplit = { "(", ";", ")" };
            // A value such as "(255;128;0;255)" splits into four parts, and each is divided by
            // 255, so 128 becomes about 0.502. Any other number of parts fails the call, and
            // float.Parse throws on a part that is not numeric.
            string[] strline = item.m_MainColor.Split(charscolsplit, StringSplitOptions.RemoveEmptyEntries);
            if (strline.Length == 4)
            {
                Color maincolor = new Color();
                maincolor = Color.white;
                if (strline[0] != string.Empty && strline[1] != string.Empty && strline[2] != string.Empty && strline[3] != string.Empty)
                {
                    maincolor.r = (float.Parse(strline[0]) / 255.0f);
                    maincolor.g = (float.Parse(strline[1]) / 255.0f);
                    maincolor.b = (float.Parse(strline[2]) / 255.0f);
                    maincolor.a = (float.Parse(strline[3]) / 255.0f);
                }
                mainmr.color = maincolor;

                return true;
            }
            else
            {
                Utility.DebugLogError("*****>  check it");
                return false;
            }
        }

        Utility.DebugLogError("*****>  check it");
        return false;
    }

    /// <summary>
    /// Copies a Width×Height block from the fourth argument, the source, into curtex, the target;
    /// the ref arguments are never reassigned. Source columns start at m_NewTexU and source rows
    /// are always the top m_Height rows, because m_NewTexV is overwritten. The target row is
    /// flipped from a top origin to Unity's bottom origin. For example, with a target height of
    /// 256, m_CurTexV 0 and m_Height 32, the block is written to rows 224 to 255.
    /// </summary>
    private void ChageUV(ChangeTexUVItem muvitem, ref Texture2D curtex, ref Texture2D newtex)
    {
        // Works on a copy so the caller's item keeps its original coordinates.
        ChangeTexUVItem uvitem = new ChangeTexUVItem();

        uvitem.m_CurTexU = muvitem.m_CurTexU;
        uvitem.m_CurTexV = muvitem.m_CurTexV;

        uvitem.m_Width = muvitem.m_Width;
        uvitem.m_Height = muvitem.m_Height;

        uvitem.m_NewTexU = muvitem.m_NewTexU;
        uvitem.m_NewTexV = muvitem.m_NewTexV;

        uvitem.m_NewTex = muvitem.m_NewTex;

        uvitem.m_CurTexV = curtex.height - uvitem.m_CurTexV - uvitem.m_Height;
        int u = 0;

        uvitem.m_NewTexV = newtex.height - uvitem.m_Height;
        for (int ui = uvitem.m_NewTexU; ui < uvitem.m_Width + uvitem.m_NewTexU; ui++)
        {
            int v = 0;
            for (int vi = uvitem.m_NewTexV; vi < uvitem.m_Height + uvitem.m_NewTexV; vi++)
            {
                Color curtexpix = newtex.GetPixel(ui, vi);
                // Only nearly opaque source pixels are written, so transparent areas leave the
                // target as it was.
                if (curtexpix.a > 0.99f)
                {
                    curtex.SetPixel(uvitem.m_CurTexU + u, uvitem.m_CurTexV + v, curtexpix);
                }
                v++;
            }
            u++;
        }
        // GetPixel and SetPixel need textures that are readable.
        curtex.Apply();
    }

    public void SetAlpha(float alpha)
    {
    }

    public void SetVisable(bool isvisable)
    {
        if (m_ResObj != null)
        {
            // GetComponentsInChildren skips inactive children, so their renderers are left
            // unchanged.
            Renderer[] parts = m_ResObj.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in parts)
            {
                r.enabled = isvisable;
            }
        }
    }

    /// <summary>
    /// Keeps the current sign of each axis, so mirroring survives, and scales the base size. For
    /// example, a local scale of (-1.2,1.2,1.2), a base of (1.2,1.2,1.2) and a factor of 2 give
    /// (-2.4,2.4,2.4).
    /// </summary>
    public void SetScale(Vector3 scale)
    {
        if (m_ResObj != null)
        {
            Vector3 temp = m_ResObj.transform.localScale;
            Vector3 temp1 = new Vector3(Mathf.Sign(temp.x) * m_InitScale.x, Mathf.Sign(temp.y) * m_InitScale.y, Mathf.Sign(temp.z) * m_InitScale.z);
            m_ResObj.transform.localScale = new Vector3(temp1.x * scale.x, temp1.y * scale.y, temp1.z * scale.z);
        }
    }
}
