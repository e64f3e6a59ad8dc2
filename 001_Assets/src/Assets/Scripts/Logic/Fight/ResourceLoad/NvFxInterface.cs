/*
 * Spawns a copy of fxPrefab under this object and watches it until none of its parts is still
 * active, then clears bStart and calls the completion delegate once. CreateFx rescales the new
 * copy's effect behaviours by the stored speed rate and copies this object's layer onto every
 * transform. Update polls IsAliveAnimation each frame while bStart is set. Re-enabling the object
 * after its first Start destroys the copy and builds a new one. SetSpeed applies only the change
 * in rate to a copy that already exists.
 */
using UnityEngine;

public class NvFxInterface : MonoBehaviour {

	public GameObject fxPrefab;
	GameObject fxInst;
	bool bStart = false;
	float curSpeedRate = 1;
	bool bParse = false;
	Color modulationColor;
	
	public delegate void AnimCompleteDelegate(NvFxInterface fx);
	AnimCompleteDelegate animCompleteDelegate = null;

    bool bFirstStart = false;

	// Use this for initialization
	void Start () {

        if (fxPrefab != null)
        {
            CreateFx();
        }
        else
        {
            // Without a prefab, the completion delegate fires at once.
            AllEnd();
        }

        // OnEnable runs before the first Start, so this flag keeps that first enable from
        // restarting an effect that Start is about to create.
        bFirstStart = true;
	}

    void CreateFx()
    {
		if(fxPrefab==null)	return;

		// The prefab's world position, rotation and lossy scale become the copy's local values
		// relative to this object.
		Vector3 pos = fxPrefab.transform.position;
		Quaternion rotate = fxPrefab.transform.rotation;
		Vector3 scale = fxPrefab.transform.lossyScale;
		fxInst = Instantiate(fxPrefab) as GameObject;
		fxInst.transform.parent = transform;
		fxInst.transform.localPosition = pos;
		fxInst.transform.localRotation = rotate;
		fxInst.transform.localScale = scale;

		// A rate set before the copy existed is applied here as a whole ratio against the prefab's
		// default speed of 1.
		if (curSpeedRate != 1) {
			NcEffectBehaviour[] behaviours = fxInst.GetComponentsInChildren<NcEffectBehaviour>( fxInst );
			foreach (NcEffectBehaviour be in behaviours) {
				(be as NcEffectBehaviour).OnUpdateEffectSpeed( curSpeedRate, true );
			}
		}

		ChangeLayer( this.gameObject.layer );

		bStart = true;
		bParse = false;
    }

	public void ChangeLayer( int newLayer )
	{
		gameObject.layer = newLayer;

		if( fxInst != null )
		{
			Transform[]	childObjects = fxInst.GetComponentsInChildren<Transform>();
			foreach( Transform child in childObjects )
			{
				child.gameObject.layer = newLayer;
			}
		}
	}
	
	public void Restart()
	{
		if (fxInst != null) {
			Destroy (fxInst);
		}
		CreateFx ();
	}
	
	void Pause()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		// bStart turns false after AllEnd, so the delegate is called only once for each CreateFx.
		if(!bStart ||bParse)	return;
		if(!IsAliveAnimation())	{
			AllEnd();
		}
	}

    void OnEnable()
    {
        if (bFirstStart)
        {
            Restart();
        }
    }
	
	bool IsAliveAnimation()
	{
		if(fxInst==null)	return false;
		
		// Inactive children are searched too. The copy counts as alive as soon as any child passes
		// one of the tests below.
		Transform[] childObjs = fxInst.GetComponentsInChildren<Transform>( true );
		
		foreach (Transform child in childObjs) {
			int animAlpha = -1;
			int particleAlpha = -1;
			bool isRenderer = false;
			
			NcEffectBehaviour[] behaviours = child.gameObject.GetComponents<NcEffectBehaviour>();
			
			foreach (NcEffectBehaviour be in behaviours) {
				
				// A state of -1 is ignored. If a child has several behaviours, the last one that
				// reports 0 or 1 decides its state.
				switch (be.GetAnimationState()) {
				case 1:
					animAlpha = 1;
					break;
				case 0:
					animAlpha = 0;
					break;
				}
			}
			
			if (child.gameObject.particleSystem != null) {
				particleAlpha = 0;
				if (NgObject.IsActive (child.gameObject)) {
					if ((child.gameObject.particleSystem.enableEmission && child.gameObject.particleSystem.IsAlive()) 
						|| child.gameObject.particleSystem.particleCount > 0) {
						particleAlpha = 1;
					}
				}
			}
			
			if (particleAlpha < 1 && child.gameObject.particleEmitter != null) {
				particleAlpha = 0;
				if (NgObject.IsActive (child.gameObject)) {
					if (child.gameObject.particleEmitter.emit || child.gameObject.particleEmitter.particleCount > 0) {
						particleAlpha = 1;
					}
				}
			}
			if (child.gameObject.renderer != null) {
				if (child.gameObject.renderer.enabled && NgObject.IsActive (child.gameObject)) {
					isRenderer = true;
				}
			}
			
			if (animAlpha > 0) {
				return true;
			}
			if (particleAlpha == 1) {
				return true;
			}
			// An enabled renderer keeps the effect alive only when a mesh filter, trail or line
			// renderer is on the same object.
			if (isRenderer) {
				if (child.gameObject.GetComponent<MeshFilter> () != null 
					|| child.gameObject.GetComponent<TrailRenderer> () != null
					|| child.gameObject.GetComponent<LineRenderer> () != null) {
					return true;
				}
			}
		}
		return false;
	}
	
	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		animCompleteDelegate = del;
	}
	
	public void SetSpeed(float newSpeedRate)
	{
		if (bStart && fxPrefab != null) {
			if (newSpeedRate != curSpeedRate) {
				NcEffectBehaviour[] behaviours = fxInst.GetComponentsInChildren<NcEffectBehaviour>();
				foreach (NcEffectBehaviour be in behaviours) {
					(be as NcEffectBehaviour).OnUpdateEffectSpeed( newSpeedRate / curSpeedRate, true );
				}
			}
		}
		// The rate is stored even when no copy exists, so that CreateFx can apply it later.
		curSpeedRate = newSpeedRate;
	}
	
	public void SetColor(Color newColor)
	{
	}
	
	void AllEnd()
	{
		bStart = false;
		if (animCompleteDelegate != null)
			animCompleteDelegate(this);
	}
}
