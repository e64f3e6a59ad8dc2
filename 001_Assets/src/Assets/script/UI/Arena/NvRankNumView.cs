/*
 * Shows ranks 1 to 10 as digits; any other value shows Image instead.
 */
using UnityEngine;

public class NvRankNumView : MonoBehaviour
{
    public NvNumber NumControl;
    public UISprite Image;

    public void SetRankNum(int num)
    {
       if(NumControl == null || Image == null)
        {
            return;
        }

        if(num <= 0 || num > 10)
        {
            Image.enabled = true;
            // Passing -1 makes NvNumber hide every digit slot.
            NumControl.setNumber(-1);
        }
        else
        {
            NumControl.setNumber(num);
            Image.enabled = false;
        }

    }
}
