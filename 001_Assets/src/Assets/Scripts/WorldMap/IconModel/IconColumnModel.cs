/*
 * Holds the stage models of one world-map column and derives the links between them. Callers fill
 * the column with AddIconModel. LinkChild then sets each model's up and down links from its
 * neighbours in this column, and its left and right links from the adjacent columns, by matching
 * parent ids. SetIconTexture shows or hides each model's foreground icon from its state and icon
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconColumnModel
{
    public static int msMaxIcon = 3;

    public List<IconModel> mIconModel = new List<IconModel>();

    public void AddIconModel(IconModel model)
    {
        // The check only logs: the model is added even when the column already holds msMaxIcon
        // models.
        if (mIconModel.Count == msMaxIcon)
        {
            Utility.DebugLogWarning("More than 3 model in column.");
        }
        mIconModel.Add(model);
    }

    public IconModel GetIconModel(int i)
    {
        return mIconModel[i];
    }

    /// <summary>
    /// A model gets a link when the other model names it as parent. Example: ids [5, 6, 7] where 6
    /// has parent 5 and 7 has parent 6 give 5.mChildDown = 6 and 6.mChildDown = 7. Either neighbour
    /// column may be null, and only the first matching model in it is used.
    /// </summary>
    public void LinkChild(IconColumnModel nextColumnModel, IconColumnModel preColumnModel)
    {
        int count = mIconModel.Count;
        for (int i = 0; i < count; ++i)
        {
            if (i < count - 1 && mIconModel[i + 1].mParentId == mIconModel[i].mId)
            {
                mIconModel[i].mChildDown = mIconModel[i + 1].mId;
            }

            if (i > 0 && mIconModel[i - 1].mParentId == mIconModel[i].mId)
            {
                mIconModel[i].mChildUp = mIconModel[i - 1].mId;
            }
        }

        foreach (IconModel model1 in mIconModel)
        {
            if (model1.mId == 0)
            {
                continue;
            }

            if (nextColumnModel != null)
            {
                Utility.DebugLog("Find right column " + model1.mId);
                foreach (IconModel model2 in nextColumnModel.mIconModel)
                {
                    if (model2.mParentId == model1.mId)
                    {
                        Utility.DebugLog("Find right child " + model2.mId);
                        model1.mChildRight = model2.mId;
                        break;
                    }
                }
            }

            if (preColumnModel != null)
            {
                foreach (IconModel model2 in preColumnModel.mIconModel)
                {
                    if (model2.mParentId == model1.mId)
                    {
                        model1.mChildLeft = model2.mId;
                        break;
                    }
                }
            }
        }
    }

    public void SetIconTexture()
    {
        foreach (IconModel model in mIconModel)
        {
            if (model.meState != IconModel.E_STATE.E_LOCK
                && model.mResIconName != string.Empty)
            {
                Utility.DebugLog("Change texture :" + model.mResIconName);
                UISprite spriteForeground = model.transform.Find("Foreground").GetComponent<UISprite>();
                spriteForeground.enabled = true;
                spriteForeground.spriteName = model.mResIconName;

                // The sprite scale is set to 77 by 77 each time the icon is shown.
                spriteForeground.gameObject.transform.localScale = new Vector3(77.0f, 77.0f, 1.0f);
            }
            else
            {
                // Locked models, or ones with no icon name, get a hidden foreground.
                model.transform.Find("Foreground").GetComponent<UISprite>().enabled = false;
            }
        }
    }
}
