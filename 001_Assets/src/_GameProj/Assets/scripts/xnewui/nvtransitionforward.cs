/*
 * Drives a target transform's local position, rotation and scale through properties, and resizes
 * the owning UIPanel's clip range to match the scale. Awake records the panel's clip range as a
 * base size; when clipping is on, it first widens that range by mClipOffset and the screen ratio.
 * After that, Update rewrites all current values to mTarget every frame. The Position and Rotation
 * setters apply at once when mTarget is set and otherwise raise mNeedApply. Without an owner panel
 * at Awake, the component stays uninitialized and Update does nothing.
 */
using UnityEngine;

public class NvTransitionForward : MonoBehaviour
{
    public Transform mTarget;
    public UIPanel mOwnerPanel;
    public Vector3 mPosition = Vector3.zero;
    public Vector3 mScale = Vector3.one;
    public Quaternion mRotation = Quaternion.identity;
    /// <summary>
    /// Base clip range captured in Awake; its z and w components are multiplied by the current
    /// scale whenever the clip range is recomputed.
    /// </summary>
    private Vector4 mPanelOriginSize = Vector4.zero;

    private bool mInitialized;
    private bool mNeedApply;
    private Vector3 mCurrentPosition = Vector3.zero;
    private Vector3 mCurrentScale = Vector3.one;
    private Quaternion mCurrentRotation = Quaternion.identity; 
    public Vector2 mClipOffset = Vector2.zero;

    public bool mApplyLocalScale = true;

    public Vector3 Position
    {
        get
        { 
            return mPosition;
        }
        set
        { 
            mPosition = value;
            if(mCurrentPosition!=mPosition)
            {
                mCurrentPosition = mPosition;
                if(mTarget!=null)
                {
                    // The z coordinate is always forced to 0 on the target.
                    mTarget.localPosition = new Vector3 (mCurrentPosition.x, mCurrentPosition.y, 0.0f);;
                }
                else
                {
                    mNeedApply = true;
                }
            }
        }
    }
    public Vector3 Scale
    {
        get
        { 
            return mScale;
        }
        set
        { 
            // Before Awake has initialized the component, scale assignments are ignored entirely.
            if (mInitialized)
            {
                mScale = value;
                if(mCurrentScale!=mScale)
                {
                    mCurrentScale = mScale;
                    if(mTarget!=null && mOwnerPanel!=null)
                    {
                        if(mApplyLocalScale) mTarget.localScale = mCurrentScale;
                        // For example, a base width of 301 and scale x 0.3 give 90.3, which Ceil
                        // rounds up to a clip width of 91; the x and y centre values are kept
                        // unchanged.
                        Vector4 t_Size = new Vector4(mPanelOriginSize.x,mPanelOriginSize.y,Mathf.Ceil(mCurrentScale.x*mPanelOriginSize.z),Mathf.Ceil(mCurrentScale.y*mPanelOriginSize.w));
                        mOwnerPanel.clipRange =t_Size;
                    }          
                    else
                    {
                        mNeedApply = true;
                    }
                }
            }          
        }
    }
    public Quaternion Rotation
    {
        get
        { 
            return mRotation;
        }
        set
        { 
            mRotation = value;
            if(mCurrentRotation!=mRotation)
            {
                mCurrentRotation = mRotation;
                if(mTarget!=null)
                {
                    mTarget.localRotation = mCurrentRotation;
                }
                else
                {
                    mNeedApply = true;
                }
            }
        }
    }
    void Awake()
    {
        if(mOwnerPanel!=null)
        {
            if(mOwnerPanel.clipping!=0)
            {
                Vector4 t_Size = mOwnerPanel.clipRange;
                // For example, a clip width of 400, offset x 20 and screen ratio x 1.5 give
                // Ceil(420 * 1.5) = 630.
                t_Size.z = Mathf.Ceil((t_Size.z+mClipOffset.x)*Utility.GetScreenRatio().x);
                t_Size.w = Mathf.Ceil((t_Size.w+mClipOffset.y)*Utility.GetScreenRatio().y);
                mOwnerPanel.clipRange = t_Size;
            }
            mPanelOriginSize = mOwnerPanel.clipRange;
            mInitialized = true;
        }
    }
    void Update () 
    {
        if (!mInitialized) { return; }
        if (mTarget != null)
        {
            if (mNeedApply)
            {
            }
            // The flag is cleared every frame because all values are rewritten to the target below
            // regardless of it.
            mNeedApply = false;
            Vector3 t_tp = mCurrentPosition; t_tp.z = 0;
            mTarget.localPosition = t_tp;
            if (mApplyLocalScale) mTarget.localScale = mCurrentScale;
            mTarget.localRotation = mCurrentRotation;
            if (mOwnerPanel != null)
            {
                Vector4 t_Size = new Vector4(mPanelOriginSize.x, mPanelOriginSize.y, Mathf.Ceil(mCurrentScale.x * mPanelOriginSize.z), Mathf.Ceil(mCurrentScale.y * mPanelOriginSize.w));
                mOwnerPanel.clipRange = t_Size;
            } 
        }
    }
}
