/*
 * Keeps a UI billboard entity following this GameObject on screen. Awake picks a camera. A dirty
 * flag, raised by Awake and the setters, makes Update start DirtyUpdate, which asks
 * NvGameUIManager to spawn the prefab once its atlases are preloaded and then places and sizes it.
 * On clean frames Update places the entity again whenever the camera moves or turns, or this
 * object's summed position changes. In orthographic mode the entity sits at the projected screen
 * point with depth as z; otherwise it sits at the world point with the camera's last rotation, and
 * OnDestroy hands it back to the manager.
 */
using UnityEngine;
using System.Collections;

public class NvBillboard: MonoBehaviour
{
    [System.ComponentModel.DefaultValue(null)]
    public GameObject	m_billboardEntity = null;
	public GameObject	m_billboardPrefab = null;
    [System.ComponentModel.DefaultValue(null)]
    public Camera       m_billboardCamera = null;

	public float	m_depth = 0.0f;
    public Vector3	m_offset = Vector3.zero;
    public Vector3  m_scale = Vector3.one;

    /// <summary>
    /// Raised by Awake and the setters; Update consumes it by starting one DirtyUpdate and clearing
    /// it.
    /// </summary>
    bool			m_dirty = false;
    /// <summary>
    /// Set while an atlas preload and spawn is in flight, so DirtyUpdate runs started by later
    /// setter calls wait instead of requesting a second entity.
    /// </summary>
    bool			m_spawnPending = false;
    /// <summary>
    /// Cached result of calcWorldPos; applyPosition places the entity from this value in both
    /// modes, so it must be refreshed before that call.
    /// </summary>
    Vector3			m_lastWorldPos = Vector3.zero;

    public bool		m_orthographics = true;
    /// <summary>
    /// Becomes true on the first Update that sees a spawned entity, so the initial OnActivate and
    /// the spawn event are sent once.
    /// </summary>
    bool            m_inited = false;
    bool            m_active = true;

    /// <summary>
    /// Only updated in perspective mode; applyPosition copies it onto the entity so the billboard
    /// turns with the camera.
    /// </summary>
    private Quaternion m_lastCamRotation = Quaternion.identity;
    private Vector3   m_lastCamPosition = Vector3.zero;

    private NvGameUIManager mGameUIManager;

	/// Notification target for an event indicating the billboard has spawned.
	public GameObject EventReceiver = null;

	/// Name of the method to call for the event.  Default is
	/// "OnBillboardSpawned", which will be called with one parameter as
	/// data: a reference to the spawned billboard.
	public string EventFunc = "OnBillboardSpawned";
    
    public Vector3 location {
        get
        {			
			// craziness to account for flat UI
			return calcWorldPos();
        }
    }

    public Vector3 scale {
        get { return m_scale; }
        set {
            if (m_scale != value) {
                m_scale = value;
                m_dirty = true;
            }
        }
    }

    public Vector3 offset {
        get { return m_offset; }
        set {
            if (m_offset != value) {
                m_offset = value;
                m_dirty = true;
            }
        }
    }

    public bool activate {
        get { return m_active; }
        set
        {
            if(m_active != value)
            {
                m_active = value;
                if(m_billboardEntity != null)
                {
                    if(value)
                    {
                        // The cached position is refreshed before placing, since the object may
                        // have moved while the entity was inactive.
                        m_lastWorldPos = this.calcWorldPos();
                        applyPosition();
                    }
                    m_billboardEntity.SendMessage("OnActivate",m_active,SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

	public float depth
	{
		get { return m_depth; }
		set
		{
			// Changes under 1e-6 are ignored so float noise does not start another DirtyUpdate.
			if (Mathf.Abs(m_depth-value) > 1e-06f )
			{
				m_depth = value;
				m_dirty = true;
			}
		}
	}

    public GameObject Entity {
        get {
            return m_billboardEntity;
        }
    }

    void Awake()
    {		
        mGameUIManager = Singlton.getInstance("NvGameUIManager") as NvGameUIManager;
        if (m_billboardCamera == null)
        {
            // Falls back to the camera cached by the UI manager; Update keeps retrying this each
            // frame until one is available.
            m_billboardCamera = mGameUIManager.CachedMainCamera;
        }			
        m_dirty = true;
    }

    void Update()
    {
        if (m_billboardCamera != null)
        {
            if(!m_inited && m_billboardEntity != null)
            {
                m_inited = true;
                m_billboardEntity.SendMessage("OnActivate",m_active,SendMessageOptions.DontRequireReceiver);
				// Sent after the entity receives its active state; the receiver gets this
				// component as the argument.
				if (EventReceiver != null && EventFunc != string.Empty) {
					EventReceiver.SendMessage(EventFunc, this, SendMessageOptions.DontRequireReceiver);
				}
            }
            if(m_dirty)
            {
                // Each dirty frame starts its own coroutine; all of them wait for the entity and
                // then apply position and scale again.
                StartCoroutine(DirtyUpdate());
                m_dirty = false;
            }
            else
            {
                // Rotation is not copied in orthographic mode, so there only camera moves and
                // object moves trigger placement.
                if(!m_orthographics)
                {
                    if(m_lastCamRotation != m_billboardCamera.transform.rotation)
                    {
                        m_lastCamRotation = m_billboardCamera.transform.rotation;
                        applyPosition();
                    }
                }
                if(m_lastCamPosition != m_billboardCamera.transform.position)
                {
                    m_lastCamPosition = m_billboardCamera.transform.position;
                    applyPosition();
                }
                // Checked every frame because calcWorldPos sums local positions, so a move of this
                // object or any ancestor shows up here.
                Vector3 currLocation = this.calcWorldPos();
                if(currLocation != m_lastWorldPos)
                {
                    m_lastWorldPos = currLocation;
                    applyPosition();
                }
            }
        }
        else
        {
            m_billboardCamera = mGameUIManager.CachedMainCamera;
        }
    }
    
    IEnumerator DirtyUpdate()
    {
        // Requests a spawn only when no entity exists and none is pending; with no prefab it logs
        // a warning and destroys this GameObject.
        if(m_billboardEntity==null && !m_spawnPending)
        {
            if(m_billboardPrefab!=null)
            {
                if(mGameUIManager!=null)
                {
                    string[] needatlas = (Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder).GetUINeedAtlas(m_billboardPrefab.name);
                    m_spawnPending = true;
                    (Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable).PreLoadAtlasTex(needatlas, ()=>{
                        // Runs once the atlases are preloaded; the entity starts inactive, and the
                        // first Update that sees it then sends the real active state.
                        m_billboardEntity = mGameUIManager.AddBillboardEntity(m_billboardPrefab,m_orthographics,this.gameObject);
                        m_spawnPending = false;
                        m_billboardEntity.SendMessage("OnActivate", false,SendMessageOptions.DontRequireReceiver);
                    });
                }
            }
            else
            {
                Utility.DebugLogWarning("NvBillboard: No billboard prefab for spawn");
                Destroy(gameObject);
            }        
        }
	
        // Polls each frame until the preload callback has assigned the entity.
        while (m_billboardEntity==null)
            yield return 1;
		

		m_lastWorldPos = this.calcWorldPos();
        this.applyPosition();
		
        if(m_orthographics)
        {
            // Example: a screen ratio of (0.8, 1.2) gives a factor of 1.2, so a scale of (1,1,1)
            // becomes (1.2, 1.2, 1); z stays 1.
            Vector2 ratio = GetScaleOfRatio();
            m_billboardEntity.transform.localScale = new Vector3(m_scale.x*ratio.x,m_scale.y*ratio.y,1);
        }
        else
        {
            m_billboardEntity.transform.localScale = m_scale;
        }
    }

    Vector2 GetScaleOfRatio()
    {
        Vector3 v = Utility.GetScreenRatio();
        // 1 minus the smaller of (1-x, 1-y) equals the larger of x and y, so both axes use the
        // larger ratio component.
        float min = Mathf.Min(1 - v.x, 1 - v.y);
        float m = 1 - min;
		return new Vector2(m, m);
    }

    void applyPosition()
    {
        if(m_orthographics)
        {
            // Screen pixels go straight into localPosition, so in this branch m_offset is in
            // pixels, while in the other branch it is in world units.
            Vector3 screenPos = m_billboardCamera.WorldToScreenPoint(m_lastWorldPos);
            // Example: a depth of 100 gives z = -50.
            screenPos.z = m_depth * -0.5f;//max sorting order allow is -16383
            if(m_billboardEntity != null) m_billboardEntity.transform.localPosition = screenPos + m_offset;
        }
        else
        {
            if (m_billboardEntity != null) {
                m_billboardEntity.transform.position = m_lastWorldPos + m_offset;
                m_billboardEntity.transform.rotation = m_lastCamRotation;
            }
        }        
    }

    void OnDestroy()
    {
        if(m_billboardEntity!=null)
        {
            if(mGameUIManager != null)
            {
                // Removed through the manager with the same mode flag it was added with; the
                // direct Destroy covers the case where no manager was found.
                mGameUIManager.RemoveBillboardEntity(m_billboardEntity,m_orthographics);
            }
            else
            {
                Destroy(m_billboardEntity);
            }
            m_billboardEntity = null;
        }
    }

    Vector3	calcWorldPos()
    {
        // Adds the local positions of this object and each ancestor, ignoring their rotation and
        // scale; a child at (1,2,0) under a parent at (10,0,0) gives (11,2,0).
        Vector3 ret = gameObject.transform.localPosition;
        for (Transform tr = gameObject.transform.parent; tr != null; tr = tr.parent)
        {
            ret += tr.localPosition;
        }
        return ret;
    }
}
