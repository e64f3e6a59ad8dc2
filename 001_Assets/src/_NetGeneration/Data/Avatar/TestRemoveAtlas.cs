using UnityEngine;

public class TestRemoveAtlas : MonoBehaviour {
	
	public TestRemoveAtlas()
	{
	}
	// Use this for initialization
	void Awake () {
	
		UISprite sp = gameObject.GetComponent<UISprite>();
		
		// Changes the material on the atlas itself, so every sprite using this atlas is affected.
		sp.atlas.spriteMaterial = Resources.Load("UI Prefabs/Atlases/UI/Battle/Battle", typeof(Material)) as Material;
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
