/*
 * When its GameObject is destroyed, sends the stored method name to the stored listener object.
 * SetListener arms it and ResetListener disarms it. Nothing is sent unless both a listener and a
 * non-empty name are set, and DontRequireReceiver avoids an error when no method matches.
 */
using UnityEngine;

public class NvDestroyListen : MonoBehaviour
{
    private GameObject m_Listener;
    private string m_CallBack=string.Empty;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        Utility.DebugLogWarning("======>>>>> OnDestroy");
        if (m_Listener != null && m_CallBack != string.Empty)
        {
            m_Listener.SendMessage(m_CallBack, SendMessageOptions.DontRequireReceiver);
        }

    }
    public void SetListener(GameObject listener, string callbak)
    {
        m_Listener = listener;
        m_CallBack = callbak;
    }

    public void ResetListener()
    {
        m_Listener = null;
        m_CallBack = string.Empty;
    }
}
