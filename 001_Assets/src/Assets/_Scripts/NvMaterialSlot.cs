/*
 * Declares NvDonateMaterialSlot and NvMaterialSlot, both empty subclasses of NvMaterialSlotBase.
 */
using UnityEngine;

public class NvDonateMaterialSlot: NvMaterialSlotBase
{

}


public class NvMaterialSlot : NvMaterialSlotBase
{ 
}
