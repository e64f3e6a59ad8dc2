using System;
using UnityEngine;

// A texture element showing an image streamed from a URL: RequestImage asks the ImageLoader for it and, when it
// arrives, shows it on the UITexture and raises eventOnImageLoadSuccess, else eventOnImageLoadFailed. Only the
// answer to the latest request counts; the texture it holds goes back to the loader when replaced or destroyed.
public class NvUIStreamedTexture : NvUIBase
{
	public event EventHandler eventOnImageLoadSuccess;
	public event EventHandler eventOnImageLoadFailed;

	private string m_Url = string.Empty;
	private Texture2D m_Texture;
	private UITexture m_UITexture;

	public UITexture uiTexture
	{
		get
		{
			if (m_UITexture == null)
			{
				m_UITexture = GetComponent<UITexture>();
				if (m_UITexture == null)
				{
					m_UITexture = GetComponentInChildren<UITexture>();
				}
			}
			return m_UITexture;
		}
	}

	public void RequestImage(string url)
	{
		m_Url = url;
		ImageLoader.getInstance().requestImage(url, OnImageLoaded);
	}

	void OnImageLoaded(string url, Texture2D tex, bool success)
	{
		if (this == null || url != m_Url)
		{
			return;
		}
		if (success && tex != null)
		{
			ReleaseTexture();
			m_Texture = tex;
			if (uiTexture != null)
			{
				uiTexture.mainTexture = tex;
			}
			if (eventOnImageLoadSuccess != null)
			{
				eventOnImageLoadSuccess(this, EventArgs.Empty);
			}
		}
		else if (eventOnImageLoadFailed != null)
		{
			eventOnImageLoadFailed(this, EventArgs.Empty);
		}
	}

	void ReleaseTexture()
	{
		if (m_Texture != null)
		{
			ImageLoader.getInstance().releaseTexture(m_Texture);
			m_Texture = null;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ReleaseTexture();
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		if (uiTexture != null)
		{
			uiTexture.enabled = flag;
		}
	}
}
