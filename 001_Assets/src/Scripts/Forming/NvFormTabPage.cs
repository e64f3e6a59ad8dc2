using UnityEngine;

// The forming screen's dialog that hosts the forming tabs (NvUIFormTabBase pages: recruit, lineage, retrain,
// evolution …). A tab reaches its owner through NvUIFormTabBase.TabOwner and asks it to switch tabs with
// SendMessage ("OnNinjaRetrain", "OnNinjaEvolution"); NvUIForm is the one the game uses.
public class NvFormTabPage : NvUIDialogBase
{
}
