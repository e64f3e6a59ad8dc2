/*
 * Spawns one dialog from dlgPrefab as a child of this object, opens it, then removes this spawner
 * component; with no prefab the component removes itself at once.
 */
using UnityEngine;

public class DialogSpawner : MonoBehaviour {
	
	public Object dlgPrefab = null;
	private bool m_IsCreated = false;
	
	// Use this for initialization
	public void Start () {
		if(dlgPrefab != null){
            Utility.InstantiateAsyn(dlgPrefab, delegate(Object realobj)
            {
                GameObject newDlg = (GameObject)realobj;

                // prepare
                newDlg.transform.parent = this.transform;
                newDlg.name = dlgPrefab.name;
                newDlg.transform.localScale = Vector3.one;
                // Set even when the instance has no NvUIDialogBase and is destroyed below, so
                // Update still removes the spawner.
                m_IsCreated = true;

                // preOpen
                NvUIDialogBase dialog = newDlg.GetComponent<NvUIDialogBase>();
                if (dialog != null)
                {
                    NvUITab uiTab = newDlg.GetComponentInChildren<NvUITab>();
                    if (uiTab != null)
                    {
                        dialog.mTab = uiTab;
                    }
                    dialog.OnCreated();
                    // OnCreated runs after the tab is assigned and before openDialog(0).
                    dialog.openDialog(0);
                }
                else
                {
                    Object.Destroy(newDlg);
                }

            });
		}else{
			Object.Destroy(this);
		}
	}
	
	public bool IsCreated()
	{
		return m_IsCreated;
	}
	
	private void Update()
	{
		if(m_IsCreated){Destroy(this);}
	}
}
