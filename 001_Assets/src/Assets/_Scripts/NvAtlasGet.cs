using UnityEngine;

// Put on an instance of a UI prefab (m_UIName): loads the atlas textures the prefab needs (NvAtlasRecorder) and
// then sets them on the instance's sprites.
public class NvAtlasGet : MonoBehaviour
{
	public string m_UIName = string.Empty;

	void Start()
	{
		NvAtlasRecorder recorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
		AtlasHoldTable table = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
		string[] needAtlas = recorder.GetUINeedAtlas(m_UIName);
		table.PreLoadAtlasTex(needAtlas, delegate()
		{
			if (this != null)
			{
				NvGlobalFunc.SetAtlasTexture(gameObject);
			}
		});
	}
}
