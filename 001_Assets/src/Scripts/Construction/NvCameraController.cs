/*
 * Turns touch gestures into tweened moves of a camera rig: one-finger drags pan it, pinches zoom
 * it along the view direction, and two-finger rotation yaws it within a limited angle. The gesture
 * handlers only add to a pending position offset or set a target rotation, and mark which kind of
 * operation happened in a bit mask. LateUpdate then applies the marked operations once per frame,
 * clamps the position to a cylinder around cameraBound, and clears the offset, rotation and mask,
 * so offsets never carry over into the next frame.
 */
using UnityEngine;

public class NvCameraController : MonoBehaviour
{
    /// <summary>
    /// Bit flags kept in m_ApplyMask for the current frame; EOP_MISC marks only gesture ends, so it
    /// feeds LastFingerOperation but starts no tween.
    /// </summary>
    private enum EOpMask
    {
        EOP_MOVEMENT = (1 << 0),
        EOP_PINCH = (1 << 1),
        EOP_ROTATION = (1 << 2),
        EOP_MISC = (1 << 3)
    };

    public float angleLimitation = 15.0f;
    public float angleDelta = 8.0f;
    public float zoomDelta = 48.0f;
    public float movementDelta = 48.0f;
    public float kinematicsRadius = 60.0f;
    public float kinematicsHeight = 60.0f;
    public float worldRatio = 1.0f;
    public float movementThreshold = 20.0f;
    public bool m_IsCanMoveCamera = true;

    private float m_currentYAngle = 0;
    private Vector3 targetPosition = Vector3.zero;
    private Quaternion targetRotation;

    public Transform cameraBound;
    public Transform cameraControllerTr;
    public Transform cameraTr;
    private int m_ApplyMask = 0;

    public PinchGestureRecognizer pinchGesture;
    public RotationGestureRecognizer rotationGesture;

    private bool g_CanRotation = true;

    /// <summary>
    /// Set every LateUpdate to whether any gesture bit, including a gesture end, was marked during
    /// that frame.
    /// </summary>
    public static bool LastFingerOperation = false;
    public bool CameraRotate 
    { 
        get
        {
            return this.g_CanRotation;
        }

        // Writes to PlayerPrefs only when the value actually changes; Start reads the same key
        // back, so the choice survives restarts.
        set
        {
            if (this.g_CanRotation != value)
            {
                this.g_CanRotation = value;
                UnityEngine.PlayerPrefs.SetInt("NV_CAMERA_ROTATE", value == true ? 1 : 0);
            }
            
        } 
    }

    protected void LateUpdate()
    {
        apply();
    }

    private void Start()
    {
        #region Listen to FingerMove events
        FingerGestures.OnFingerMoveBegin += HandleFingerGesturesOnFingerMoveBegin;
        FingerGestures.OnFingerMove += HandleFingerGesturesOnFingerMove;
        FingerGestures.OnFingerMoveEnd += HandleFingerGesturesOnFingerMoveEnd;
        #endregion

        #region Listen to Pinch events
        pinchGesture.OnPinchMove += OnPinchMove;
        pinchGesture.OnPinchEnd += OnPinchEnd;
		#endregion

		#region Listen to Rotation events
        rotationGesture.OnRotationMove += OnRotationMove;
        rotationGesture.OnRotationEnd += OnRotationEnd;
        if(UnityEngine.PlayerPrefs.HasKey("NV_CAMERA_ROTATE"))
        {
            // Assigns the field directly rather than the property, so loading the saved value does
            // not write it back.
            this.g_CanRotation = UnityEngine.PlayerPrefs.GetInt("NV_CAMERA_ROTATE") == 1;
        }
		#endregion
    }

	#region Event handlers
    private void HandleFingerGesturesOnFingerMoveEnd(int fingerIndex, Vector2 fingerPos)
    {
        m_ApplyMask |= (int)EOpMask.EOP_MISC;
        m_IsDraggable = false;
    }

    private void OnPinchMove(PinchGestureRecognizer source)
    {
        if( (UICamera.hoveredObject == null) && (cameraControllerTr != null))
        {
            // Each pinch event moves a fixed step whatever its strength: with zoomDelta 48 and
            // worldRatio 1, a positive Delta adds 48 units along the camera's forward direction,
            // and a negative one takes 48 away.
            targetPosition += cameraTr.forward * UnityEngine.Mathf.Sign(source.Delta) * zoomDelta * worldRatio;
            m_ApplyMask |= (int)EOpMask.EOP_PINCH;
            // Clearing the movement bit does not stop the offset from being applied, because apply
            // also runs the movement tween when the pinch bit is set.
            m_ApplyMask &= ~((int)EOpMask.EOP_MOVEMENT);

        }
    }

    private void OnPinchEnd(PinchGestureRecognizer source)
    {
        m_ApplyMask |= (int)EOpMask.EOP_MISC;
    }

    private void OnRotationMove(RotationGestureRecognizer source)
    {
        if(!g_CanRotation)
        {
            return;
        }
        if ((UICamera.hoveredObject == null) && (cameraControllerTr != null))
        {
            // Only the yaw is replaced; the rig's current pitch and roll are kept in the target
            // rotation.
            UnityEngine.Vector3 angles = cameraControllerTr.localRotation.eulerAngles;
            // With angleDelta 8 and angleLimitation 15, successive steps give 8, then 16 clamped
            // to 15, so the yaw stays within ±15 degrees.
            m_currentYAngle += UnityEngine.Mathf.Sign(source.RotationDelta) * angleDelta * worldRatio;
            m_currentYAngle = UnityEngine.Mathf.Clamp(m_currentYAngle, -angleLimitation, angleLimitation);
            angles.y = wrapAngle(m_currentYAngle);
            targetRotation = UnityEngine.Quaternion.Euler(angles);
            m_ApplyMask |= (int)EOpMask.EOP_ROTATION;
            // A drag offset added earlier in the same frame is then reset without being applied,
            // unless a pinch also marked its bit.
            m_ApplyMask &= ~((int)EOpMask.EOP_MOVEMENT);
            
        }
    }

    private void OnRotationEnd(RotationGestureRecognizer source)
    {
        if (!g_CanRotation)
        {
            // When rotation is off, the end event marks nothing, so it does not count toward
            // LastFingerOperation.
            return;
        }
        m_ApplyMask |= (int)EOpMask.EOP_MISC;
    }

	private void HandleFingerGesturesOnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
	{
        // Drags may start over empty space or over a UI object tagged "Draggable"; a drag that
        // starts on any other UI object is never marked draggable.
        if ((UICamera.hoveredObject == null) || (UICamera.hoveredObject.tag == "Draggable"))
        {
            if (FingerGestures.Touches.Count == 1)
            {
                // Screen y is stored in z so the finger delta lines up with the camera's forward
                // axis when it is transformed later.
                mLastFingerPos = new Vector3(fingerPos.x, 0, fingerPos.y);
            }
            m_IsDraggable = true;
        }
	}
	
	private void HandleFingerGesturesOnFingerMove(int fingerIndex, Vector2 fingerPos)
	{
        if (m_IsDraggable && FingerGestures.Touches.Count == 1)
        {
            Vector3 deltaPos = new Vector3(fingerPos.x, 0, fingerPos.y) - mLastFingerPos;
            // The last position is updated even when the step is too small to act on, so the
            // threshold applies per event and slow drags below it never add up.
            mLastFingerPos = new Vector3(fingerPos.x, 0, fingerPos.y);

            if (deltaPos.magnitude > movementThreshold)
            {
                // The rig moves opposite to the finger by a fixed movementDelta step: a 25-pixel
                // step passes a threshold of 20 and moves the rig 48 units, the same as a
                // 200-pixel step.
                Vector3 moveDir = -deltaPos.normalized;
                Vector3 worldMoveDir = cameraTr.TransformDirection(moveDir);
                // y is zeroed after the transform without normalizing again, so the step gets
                // shorter the more the camera is tilted.
                worldMoveDir.y = 0;

                targetPosition += worldMoveDir * movementDelta * worldRatio;
                m_ApplyMask |= (int)EOpMask.EOP_MOVEMENT;
            }
        }
	}
	#endregion
	
	private void OnDestroy()
	{
		// Unhook the events on destroy
		FingerGestures.OnFingerMoveBegin -= HandleFingerGesturesOnFingerMoveBegin;
		FingerGestures.OnFingerMove -= HandleFingerGesturesOnFingerMove;
        FingerGestures.OnFingerMoveEnd -= HandleFingerGesturesOnFingerMoveEnd;
        pinchGesture.OnPinchMove -= OnPinchMove;
        pinchGesture.OnPinchEnd -= OnPinchEnd;
        rotationGesture.OnRotationMove -= OnRotationMove;
        rotationGesture.OnRotationEnd -= OnRotationEnd;
	}
    
	#region Inner
    private bool m_IsDraggable = false;
    /// <summary>
    /// Runs once per frame after all gesture events; a movement and a rotation in the same frame
    /// each start their own tween.
    /// </summary>
    private void apply()
    {
        if( ((m_ApplyMask & (int)EOpMask.EOP_MOVEMENT) != 0) ||
            ((m_ApplyMask & (int)EOpMask.EOP_PINCH) != 0) )
        {
            applyMovementProc();
        }
        if( (m_ApplyMask & (int)EOpMask.EOP_ROTATION) != 0)
        {
            applyRotationProc();
        }
        
        LastFingerOperation = m_ApplyMask == 0 ? false : true;
        m_ApplyMask = 0;
        targetPosition = Vector3.zero;
        targetRotation = Quaternion.identity;
    }

    private void applyMovementProc()
    {
        // limitation
        Vector3 desiredPos = this.clampPosition(cameraControllerTr.localPosition + targetPosition);
        // Starting a new 0.6 s ease-out tween each frame retargets the motion, so a continuous
        // drag glides instead of jumping.
        TweenPosition tween = TweenPosition.Begin(cameraControllerTr.gameObject, 0.6f, desiredPos);
        tween.method = UITweener.Method.EaseOut;
    }

    private void applyRotationProc()
    {
        TweenRotation tween = TweenRotation.Begin(cameraControllerTr.gameObject, 0.6f, targetRotation);
        tween.method = UITweener.Method.EaseOut;
    }

    /// <summary>
    /// Clamps the rig position so that the camera, found by adding cameraTr.localPosition, stays
    /// inside a cylinder around cameraBound of height kinematicsHeight and radius kinematicsRadius.
    /// Example with height 60, center y 0 and camera local y 10: a rig y of 40 gives a camera y of
    /// 50, which is past 30, so the rig y becomes 30 - 10 = 20.
    /// </summary>
    private UnityEngine.Vector3 clampPosition(UnityEngine.Vector3 desiredPos)
    {
        UnityEngine.Vector3 kinematicsCenter = this.cameraBound.localPosition;
        UnityEngine.Vector3 now = desiredPos;
        UnityEngine.Vector3 desired = desiredPos + this.cameraTr.localPosition;

        float height = UnityEngine.Mathf.Abs(desired.y - kinematicsCenter.y);
        if (height > kinematicsHeight / 2)
        {
            now.y = UnityEngine.Mathf.Sign(desired.y - kinematicsCenter.y) * (kinematicsHeight / 2) + kinematicsCenter.y - this.cameraTr.localPosition.y;
        }

        UnityEngine.Vector3 desiredXZ = desired;
        UnityEngine.Vector3 centerXZ = kinematicsCenter;
        desiredXZ.y = 0;
        centerXZ.y = 0;
        float radius = UnityEngine.Vector3.Distance(desiredXZ, centerXZ);
        // The horizontal clamp ignores height, so it limits the camera to a circle in XZ and moves
        // it back onto the rim along its own direction from the center.
        if (radius > kinematicsRadius)
        {
            UnityEngine.Vector3 dir = desiredXZ - centerXZ;
            dir.Normalize();

            desiredXZ = dir * kinematicsRadius + centerXZ - this.cameraTr.localPosition;
            now.x = desiredXZ.x;
            now.z = desiredXZ.z;
            
        }

        return now;
    }

    /// <summary>
    /// Shifts the angle by 360 until it lies within ±angleLimitation; with the limit at 15, 370
    /// becomes 10. OnRotationMove passes an already clamped value, so it comes back unchanged
    /// there.
    /// </summary>
    private float wrapAngle(float angle)
    {
        while (angle > angleLimitation)
        {
            angle -= 360.0f;
        }
        while (angle < -angleLimitation)
        {
            angle += 360.0f;
        }

        return angle;
    }

    private void OnDrawGizmos()
    {
        if (cameraBound != null)
        {
            UnityEngine.Gizmos.color = UnityEngine.Color.white;
            // Draws only the radius as a sphere at the bound's world position; the height limit is
            // not drawn.
            UnityEngine.Gizmos.DrawWireSphere(cameraBound.position, kinematicsRadius);
        }
    }

    UnityEngine.Vector3 mLastFingerPos = UnityEngine.Vector3.zero;
	#endregion
}
