using UnityEngine;
using System.Collections.Generic;

// Put on an instance of a UI prefab whose atlases were counted with NvGlobalFunc.AddAtlasTexture(m_RecorderName):
// when the instance is destroyed it gives its use back, and the atlas textures nobody uses any more are unloaded.
public class NvAtlasUnLoader : MonoBehaviour
{
	public string m_RecorderName = string.Empty;

	void OnDestroy()
	{
		AtlasHoldTable table = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
		NvAtlasRecorder recorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
		// Without both singletons there is nothing to give the use back to, so nothing is
		// unloaded.
		if (table == null || recorder == null)
		{
			return;
		}
		// Only the atlases whose last user was this recorder come back here, and only those are
		// unloaded.
		List<string> realUnload = NvGlobalFunc.PreUnloadAtlasTexture(m_RecorderName, table, recorder);
		NvGlobalFunc.RealRemoveAtlasTexture(table, realUnload);
	}
}
