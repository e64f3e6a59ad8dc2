/*
 * Holds construction-scene state: model, building id, location and view.
 */
using UnityEngine;

public class NvUIConstructionSceneManager : NvUIBaseSceneManager
{
	public NvConstructionModel m_Model;
	public int m_BuildingId;
	public int m_BuildingLoc;
    public NvUIConstructionSceneView m_View;
    
}
