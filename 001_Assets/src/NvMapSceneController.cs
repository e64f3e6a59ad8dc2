using UnityEngine;
using NetworkUtils;

// The controller of the world map scene (object "MapSceneController"): NvMapSceneView asks it for the world map
// (50000 worldMap: the regions open to the player) when the map opens; the answer goes into the scene's
// NvMapSceneModel (names, descriptions and states of the regions).
public class NvMapSceneController : ControllerBase
{
	public NvMapSceneModel mModel;

	protected override void OnAwake()
	{
		base.OnAwake();
		// A model set in the inspector wins, then one below this object, else a new one on the
		// model node.
		if (mModel == null)
		{
			mModel = GetComponentInChildren<NvMapSceneModel>();
		}
		if (mModel == null)
		{
			mModel = m_modelNode.AddComponent<NvMapSceneModel>();
		}
		addModel(mModel);
	}

	public void requestWorldMapData()
	{
		// Drops an earlier registration first, so ProcessData stays registered once however often
		// the map opens.
		unregisterDataObserver((uint)ENetworkCmd.eNC_MSG_GET_WORLD_MAP, ProcessData);
		registerDataObserver((uint)ENetworkCmd.eNC_MSG_GET_WORLD_MAP, new ControllerBase.dataObserver(ProcessData));
		mModel.requestNetworkMessage((uint)ENetworkCmd.eNC_MSG_GET_WORLD_MAP, null);
	}

	private void ProcessData(object obj)
	{
		MsgWorldMap data = obj as MsgWorldMap;
		// Replies of another type are ignored.
		if (data != null)
		{
			mModel.ParseData(data);
		}
	}
}
