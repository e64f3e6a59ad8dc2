// Stand-in for NGUI (2.x): UIAtlas, a list of named sprites with their rectangles and the atlas material.
// The project has no atlas art, so an atlas holds only the sprites the code adds and a blank material.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
	}

	[HideInInspector][SerializeField] Material material;
	// NGUI 2.x keeps this private; the game's code reaches it directly (Test.cs: m_atlas.sprites.Clear()).
	[HideInInspector] public List<Sprite> sprites = new List<Sprite>();

	// The atlas material is art the project does not have: a blank material stands in for it.
	public Material spriteMaterial
	{
		get
		{
			if (material == null) material = new Material(Shader.Find("Unlit/Transparent Colored"));
			return material;
		}
		set { material = value; }
	}

	public List<Sprite> spriteList
	{
		get { return sprites; }
		set { sprites = value; }
	}

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in sprites)
			if (s != null && s.name == name) return s;
		return null;
	}
}
