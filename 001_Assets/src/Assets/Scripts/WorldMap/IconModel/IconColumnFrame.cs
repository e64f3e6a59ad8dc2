using UnityEngine;

public class IconColumnFrame : MonoBehaviour
{
    public Transform m_WidthOffsetTr;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns the offset transform's local x scaled by the screen ratio. Returns NaN when no
    /// offset transform is set.
    /// </summary>
    public float GetWidth()
    {
        if (m_WidthOffsetTr != null)
        {
            Vector3 ScreenRatio = Utility.GetScreenRatio();
            return m_WidthOffsetTr.localPosition.x * ScreenRatio.x;
        }
        else
        {
            return float.NaN;
        }
    }
}
