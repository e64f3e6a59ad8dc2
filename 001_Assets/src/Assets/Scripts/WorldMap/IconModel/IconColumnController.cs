/*
 * Binds the on-screen icon slots of one map column to their IconModel data and refreshes how they
 * look. AddIconObject must run first: it collects the child slots icon1 up to msMaxIcon, wires
 * their clicks and drags to the owning NvAreaController, and stores them in mIconList.
 * UpdateIconColumn then reads the IconModel on each stored slot. It hides the slot, its lock or
 * its connector points from the id, state and child links, which IconColumnModel.LinkChild must
 * already have filled in.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconColumnController : MonoBehaviour
{
    public NvAreaController mController = null;
    public IconColumnModel mColumnModel = new IconColumnModel();
    public List<GameObject> mIconList = new List<GameObject>();

	// Use this for initialization
  	void Start ()
    {
	}
	
	// Update is called once per frame
  	void Update ()
    {
	}

    /// <summary>
    /// The list is not cleared first, so each further call appends another set of slots;
    /// mController must already be assigned.
    /// </summary>
    public void AddIconObject()
    {
        for (int i = 0; i < IconColumnModel.msMaxIcon; ++i)
        {
            Transform icon = transform.Find("icon" + (i + 1));
            if (icon == null)
            {
                Utility.DebugLogWarning("Can't find icon" + (i + 1));
            }
            mIconList.Add(icon.gameObject);
            AddButtonMessage(icon.gameObject);
            // Pointing each slot's UIDragPanelContents at the column group's draggable panel lets
            // a drag that starts on an icon still scroll that panel.
            icon.GetComponent<UIDragPanelContents>().draggablePanel = mController.mGroup.GetComponent<UIDraggablePanel>();
        }
    }

    /// <summary>
    /// A click on the slot then sends ShowMessage to the controller's object; the slot must already
    /// carry a UIButtonMessage.
    /// </summary>
    private void AddButtonMessage(GameObject obj)
    {
        UIButtonMessage script = obj.GetComponent<UIButtonMessage>();
        script.target = mController.gameObject;
        script.functionName = "ShowMessage";
    }

    public GameObject GetIconObject(int i)
    {
        return mIconList[i];
    }

    public void UpdateIconColumn()
    {
        foreach (GameObject icon in mIconList)
        {
            IconModel model = icon.GetComponent<IconModel>();

            // no icon need to create.
            if (model.mId == 0)
            {
                // An id of 0 marks an empty slot: the whole slot and its children are hidden and
                // none of the checks below run.
                icon.SetActiveRecursively(false);
                continue;
            }

            // clear and not need to see lock.
            if (model.meState == IconModel.E_STATE.E_CLEAR || model.meState == IconModel.E_STATE.E_OPEN)
            {
                // Cleared and open stages look the same: lock hidden and background swapped to the
                // icon2 sprite.
                Transform script = icon.transform.Find("lock");
                if (script != null)
                {
                    script.gameObject.SetActiveRecursively(false);
                }

                Transform script2 = icon.transform.Find("Background");
                if (script2 != null)
                {
                    script2.GetComponent<UISprite>().spriteName = "icon2";
                }
            }

            // has no any child up
            if (model.mChildUp == 0)
            {
                // A child link of 0 means nothing connects that way, so that connector point is
                // hidden; this method never switches a point back on.
                Transform pointLine = icon.transform.Find("pointU");
                if (pointLine != null)
                {
                    pointLine.gameObject.active = false;
                }
            }

            // has no any child down
            if (model.mChildDown == 0)
            {
                Transform pointLine = icon.transform.Find("pointD");
                if (pointLine != null)
                {
                    pointLine.gameObject.active = false;
                }
            }

            // has no any child left
            if (model.mChildLeft == 0)
            {
                Transform pointLine = icon.transform.Find("pointL");
                if (pointLine != null)
                {
                    pointLine.gameObject.active = false;
                }
            }

            // has no any child right
            if (model.mChildRight == 0)
            {
                Transform pointLine = icon.transform.Find("pointR");
                if (pointLine != null)
                {
                    pointLine.gameObject.active = false;
                }
            }

            // A locked root stage with both a start and an end date above 0 gets the same unlocked
            // look, though its state stays E_LOCK.
            if (model.meState == IconModel.E_STATE.E_LOCK && model.mParentId == 0 && model.mStartData > 0 && model.mEndData > 0)
            {
                Transform script = icon.transform.Find("lock");
                if (script != null)
                {
                    script.gameObject.SetActiveRecursively(false);
                }

                Transform script2 = icon.transform.Find("Background");
                if (script2 != null)
                {
                    script2.GetComponent<UISprite>().spriteName = "icon2";
                }
            }      
        }
    }
}
