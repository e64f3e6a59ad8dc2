/*
 * Fades a character's renderers to alpha 0 or back to alpha 1 over time. SetFadeOut and SetFadeIn
 * record each renderer's shader, switch it to an alpha shader and set the starting alpha. Update
 * then moves the alpha by m_Speed per second, writes it to every tracked material and passes it to
 * NvCharacterView.SetAlpha. At the target, the state becomes FadeOver, shaders are restored only
 * after a fade-in, and FunOnOver runs. It needs an NvCharacterView on the same GameObject with a
 * built avatar.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvCharacterFade:MonoBehaviour
{
    #region 变量
    private NvCharacterView m_View;
    /// <summary>
    /// Defaults to a no-op in Awake, so Update can call it without a null check.
    /// </summary>
    public FadeOver FunOnOver;
    public delegate void FadeOver();
    #endregion
    #region 
    private float m_CurAlpha = 1.0f;
    private float m_TargetAlpha = 1.0f;

    /// <summary>
    /// Alpha units per second, so a full fade takes about 0.67 s.
    /// </summary>
    private float m_Speed = 1.5f;
    private FadeState m_FadeState = FadeState.FadeOver;


    /// <summary>
    /// Original shaders, restored when a fade-in finishes. After a fade-out they are kept, so the
    /// character stays on the alpha shader.
    /// </summary>
    public Dictionary<Renderer, Shader> m_ChangedMaterialMap = new Dictionary<Renderer, Shader>();
    public List<Renderer> m_NeedChangeColorMaterialMap = new List<Renderer>();
    #endregion
    void Awake()
    {
        FunOnOver = new FadeOver(DefaultFadeOver);
        m_View = GetComponent<NvCharacterView>();
    }
    void Start()
    {
    }
    void Update()
    {
        float mAlphaGap = Mathf.Abs(m_TargetAlpha - m_CurAlpha);
        if (m_FadeState != FadeState.FadeOver)
        {
            float deltaAmount = m_Speed * Time.deltaTime;

            // The last step snaps to the target instead of overshooting. For example, with a gap
            // of 0.02 and a step of 0.025, alpha becomes exactly the target.
            if (mAlphaGap <= deltaAmount)
            {
                FadeState finishedState = m_FadeState;
                m_FadeState = FadeState.FadeOver;
                m_CurAlpha = m_TargetAlpha;

                if (finishedState == FadeState.FadeIn)
                {
                    foreach (KeyValuePair<Renderer, Shader> kvp in m_ChangedMaterialMap)
                    {
                        kvp.Key.material.shader = kvp.Value;
                    }
                    m_ChangedMaterialMap.Clear();
                    m_NeedChangeColorMaterialMap.Clear();
                }

                FunOnOver();
            }
            else
            {
                // The step is made negative when fading out.
                deltaAmount *= (m_TargetAlpha - m_CurAlpha > 0) ? 1 : -1;

                m_CurAlpha += deltaAmount;

                //对有color属性的材质 可以不改shader 直接改alpha
                foreach (Renderer r in m_NeedChangeColorMaterialMap)
                {
                    Color c = r.material.color;
                    c.a = m_CurAlpha;
                    r.material.color = c;
                }
                m_View.SetAlpha(m_CurAlpha, m_TargetAlpha);
            }
        }
    }


    void DefaultFadeOver()
    {

    }

    public FadeState GetFadeState()
    {
        return m_FadeState;
    }

    public void SetFadeOut()
    {
        m_TargetAlpha = 0;
        m_FadeState = FadeState.FadeOut;

        // Requires m_Avatar.m_ResObj to be non-null.
        Renderer[] parts = m_View.m_Avatar.m_ResObj.GetComponentsInChildren<Renderer>();

        m_ChangedMaterialMap.Clear();
        m_NeedChangeColorMaterialMap.Clear();

        foreach (Renderer r in parts)
        {
            m_ChangedMaterialMap[r] = r.material.shader;
            m_NeedChangeColorMaterialMap.Add(r);

            r.material.shader = Shader.Find("Vertex/Vertex Color Alpha");

            Color c = r.material.color;
            c.a = 1.0f;
            r.material.color = c;
        }
    }

    public void SetFadeIn()
    {
        m_TargetAlpha = 1.0f;
        m_FadeState = FadeState.FadeIn;

        Renderer[] parts = m_View.m_Avatar.m_ResObj.GetComponentsInChildren<Renderer>();

        // A fade-in after a fade-out finds renderers already on the alpha shader. Taking shaders
        // recorded earlier from prevMap means the true originals are restored, not the alpha
        // shader.
        Dictionary<Renderer, Shader> prevMap = new Dictionary<Renderer, Shader>(m_ChangedMaterialMap);
        m_ChangedMaterialMap.Clear();
        m_NeedChangeColorMaterialMap.Clear();

        foreach (Renderer r in parts)
        {
            Shader orig;
            m_ChangedMaterialMap[r] = prevMap.TryGetValue(r, out orig) ? orig : r.material.shader;
            m_NeedChangeColorMaterialMap.Add(r);

            r.material.shader = Shader.Find("Vertex/Vertex Color Alpha");

            Color c = r.material.color;
            c.a = 0f;
            r.material.color = c;
        }

    }
}
