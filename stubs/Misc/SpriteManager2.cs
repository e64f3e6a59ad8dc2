// Stand-in for EZGUI / SpriteManager 2 (Above and Beyond Software): not the library itself, only SpriteBase, PackedSprite
// and TextureAnim with the members the game calls. The project has no sprite sheets, so an animation that is played
// completes on the next frame (unless it loops forever) and the anim-complete delegate is called.
using System;
using UnityEngine;

[Serializable]
public class TextureAnim
{
	public int loopCycles;          // 0 plays once, n repeats n times, -1 loops forever
	public float framerate = 15f;
}

public class SpriteBase : MonoBehaviour
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	public int defaultAnim;
	public Color color = Color.white;
	[SerializeField] float m_Framerate = 15f;

	AnimCompleteDelegate m_AnimComplete;
	TextureAnim m_CurAnim;
	bool m_Animating;
	int m_PlayFrame;

	protected virtual TextureAnim[] Anims { get { return null; } }

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { m_AnimComplete = del; }

	public void PlayAnim(int index)
	{
		TextureAnim[] anims = Anims;
		m_CurAnim = anims != null && index >= 0 && index < anims.Length ? anims[index] : null;
		if (m_CurAnim != null) m_Framerate = m_CurAnim.framerate;
		m_Animating = true;
		m_PlayFrame = Engine.FrameCount;
	}

	public void SetFramerate(float fps)
	{
		m_Framerate = fps;
		if (m_CurAnim != null) m_CurAnim.framerate = fps;
	}

	public float GetFps() { return m_Framerate; }

	public void SetColor(Color c) { color = c; }

	void Update()
	{
		if (!m_Animating || Engine.FrameCount <= m_PlayFrame || (m_CurAnim != null && m_CurAnim.loopCycles < 0)) return;
		m_Animating = false;
		if (m_AnimComplete != null) m_AnimComplete(this);
	}
}

public class PackedSprite : SpriteBase
{
	public TextureAnim[] textureAnimations = new TextureAnim[0];

	protected override TextureAnim[] Anims { get { return textureAnimations; } }
}
