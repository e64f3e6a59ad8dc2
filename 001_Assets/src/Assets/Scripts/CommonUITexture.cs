using UnityEngine;

// Puts a picture loaded by name on the UITexture of its object: a portrait, a tutorial picture, a story-board
// picture or a raid-area background, each from its folder under "UI Prefabs/" through the AssetBundleLoader.
// TransparentTex is a clear texture to show while a picture is not there yet.
public class CommonUITexture : MonoBehaviour
{
	const string kPortraitPath = "UI Prefabs/Portrait/";
	const string kTutorialPath = "UI Prefabs/Tutorial/";
	const string kStoryPath = "UI Prefabs/StoryBoard/";
	const string kRaidAreaPath = "UI Prefabs/RaidBoss/";

	static Texture2D s_TransparentTex;

	private UITexture m_UITexture;
	private string m_RequestedPath = string.Empty;

	public static Texture TransparentTex
	{
		get
		{
			if (s_TransparentTex == null)
			{
				s_TransparentTex = new Texture2D(1, 1);
				s_TransparentTex.SetPixel(0, 0, new Color(0f, 0f, 0f, 0f));
				s_TransparentTex.Apply();
			}
			return s_TransparentTex;
		}
	}

	public UITexture uiTexture
	{
		get
		{
			if (m_UITexture == null)
			{
				m_UITexture = GetComponent<UITexture>();
			}
			return m_UITexture;
		}
	}

	public void ChangePortraitTexture(string name)
	{
		ChangeTexture(kPortraitPath + name);
	}

	public void ChangeTutorialTexture(string name)
	{
		ChangeTexture(kTutorialPath + name);
	}

	public void ChangeStoryTexture(string name)
	{
		ChangeTexture(kStoryPath + name);
	}

	public void ChangeRaidAreaTexture(string name)
	{
		ChangeTexture(kRaidAreaPath + name);
	}

	public void SetStroryTextureAlpha(float alpha)
	{
		if (uiTexture != null)
		{
			uiTexture.alpha = alpha;
		}
	}

	// Shows the clear texture until the picture is loaded; only the latest request is shown.
	void ChangeTexture(string path)
	{
		m_RequestedPath = path;
		if (uiTexture != null)
		{
			uiTexture.mainTexture = TransparentTex;
		}
		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		loader.LoadSingleAsset(path, OnTextureLoaded, path);
	}

	void OnTextureLoaded(object loadObj, AssetLoadHandle args, bool isError)
	{
		if (this == null || isError || (args.ExArg as string) != m_RequestedPath)
		{
			return;
		}
		Texture tex = loadObj as Texture;
		if (tex != null && uiTexture != null)
		{
			uiTexture.mainTexture = tex;
		}
	}
}
