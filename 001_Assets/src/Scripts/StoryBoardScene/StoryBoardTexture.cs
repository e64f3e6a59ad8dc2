/*
 * Shows one storyboard page. BeginIn fades the texture and panel widgets from 0.01 to 1 over 0.5
 * seconds while the label types out, and InEnd then enters STAT_NORMAL. From there a continue
 * input, or 60 seconds in that state, calls BeginOut, which fades back down; OutEnd then hides
 * everything and deactivates the object with STAT_END.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryBoardTexture : MonoBehaviour {

	public enum E_STORY_TEXTURE_STAT
	{
		STAT_NULL = 0,
		STAT_FADEIN,//播放淡入
		STAT_ANI_PLAY,
		STAT_NORMAL,
		STAT_FADEOUT,//淡出中
		STAT_END,//彻底消失
	}

	public int m_Idx = 0;
	public UIPanel m_AnimePanel;
	public Animation m_Anim = null;
	/// <summary>
	/// Seconds spent in STAT_NORMAL before the page fades out by itself.
	/// </summary>
	private float m_NoramlTime = 60.0f;
	public UILabel m_ContinueLbl;
	public StoryBoardSceneController m_Controller;
	public CommonUITexture m_Texture;
	public UILabel m_Lbl;
	public E_STORY_TEXTURE_STAT m_Stat;
	float m_StartNormalTime = 0.0f;
	private List<UIWidget> mWidgets = new List<UIWidget> (); 


	// Use this for initialization
	void Start ()
	{
		m_Stat = E_STORY_TEXTURE_STAT.STAT_NULL;
		m_ContinueLbl.gameObject.SetActiveRecursively(false);
		return;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_Stat == E_STORY_TEXTURE_STAT.STAT_NORMAL)
		{
			// BeginOut switches the state to STAT_FADEOUT, so this fires only once per page.
			m_StartNormalTime += Time.deltaTime;
			if(m_StartNormalTime > m_NoramlTime)
			{
				BeginOut();
			}
		}
	}
	
	void OnContinue()
	{
		if(m_Stat == E_STORY_TEXTURE_STAT.STAT_NORMAL)
		{
			BeginOut();
		}
	}

	public void SetTexture(string name)
	{
		m_Texture.ChangeStoryTexture(name);
		m_Lbl.text = m_Controller.m_CurrentText;
	}

	public void BeginIn()
	{
		// The collider stays disabled until the typewriter callback ShowContinue enables it again.
		m_Collider.enabled=false;
		m_ContinueLbl.gameObject.SetActiveRecursively(false);
		m_AnimePanel.gameObject.SetActiveRecursively(true);
		// Widgets are added without clearing the list first, so only OutEnd empties it.
		foreach(UIWidget widget in m_AnimePanel.gameObject.GetComponentsInChildren<UIWidget>())
		{
			mWidgets.Add (widget);
			widget.alpha = 0f;
		}
		if(m_Anim != null)
		{
			m_Anim.Play();
		}
		// Stopping any running tween first keeps an earlier fade from reaching its own completion
		// handler.
		iTween.Stop (gameObject);
		//实现动画过程渐入
		
		iTween.ValueTo (gameObject, iTween.Hash (
			"from",0.01d,
			"to", 1,
            "time",0.5d,
            "easetype",iTween.EaseType.linear,
            "onupdate", "SetTextureAlpha",
			"oncompletetarget",this.gameObject,
			"oncomplete","InEnd"));
		TypewriterEffect tw = m_Lbl.gameObject.GetComponent<TypewriterEffect>();

		tw.BeginEft ();
		tw.m_CallBack = ShowContinue;
		m_Stat = E_STORY_TEXTURE_STAT.STAT_FADEIN;
	}

	public void SetTextureAlpha(float v)
	{
		m_Texture.SetStroryTextureAlpha (v);
		foreach(UIWidget widget in mWidgets)
		{
			widget.alpha = v;
		}
	}

	void ShowContinue()
	{
		m_ContinueLbl.gameObject.SetActiveRecursively(true);
		m_Collider.enabled=true;
	}

	public void BeginOut()
	{
		iTween.Stop (gameObject);

		iTween.ValueTo (gameObject, iTween.Hash (
			"from",1,
			"to", 0.01f,
			"time",0.5d,
			"easetype",iTween.EaseType.linear,
			"onupdate", "SetTextureAlpha",
			"oncomplete","OutEnd",
			"oncompletetarget",gameObject
			));

		m_Stat = E_STORY_TEXTURE_STAT.STAT_FADEOUT;
	}

	void InEnd()
	{
		m_Stat = E_STORY_TEXTURE_STAT.STAT_NORMAL;
		m_StartNormalTime = 0;
	}

	void OutEnd()
	{
		m_ContinueLbl.gameObject.SetActiveRecursively(false);
		m_AnimePanel.gameObject.SetActiveRecursively(false);
		// After this m_AnimePanel is null, so the page cannot run BeginIn again, since BeginIn
		// needs the panel.
		m_AnimePanel = null;
		m_Anim = null;
		mWidgets.Clear();
		m_Stat = E_STORY_TEXTURE_STAT.STAT_END;
		gameObject.SetActiveRecursively(false);
	}
	
	public BoxCollider m_Collider;
}
