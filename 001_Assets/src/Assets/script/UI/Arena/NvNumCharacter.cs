/*
 * One digit sprite: SetCharacter shows the sprite named prefixStr plus the digit and hides it for
 * negative values.
 */
using UnityEngine;

public class NvNumCharacter : MonoBehaviour
{
    public UISprite mImage;
    public string prefixStr = string.Empty;
    private string mNumString;
    private int mNum;
    private bool mAutoSize = true;
    public bool autoSize
    {
        set
        {
            mAutoSize = value;
        }
    }
    void Start ()
    {
        if(mImage != null)
            mNumString = mImage.spriteName;
        // Num reports -1 until the first non-negative SetCharacter.
        mNum = -1;
	}

    public int Num
    {
        get
        {
            return mNum;
        }
    }
    public void SetCharacter(int num)
    {
        if (mImage == null)
            return;

        // Hiding leaves mNum unchanged, so Num still returns the last digit shown.
        if (num < 0)
        {
            mImage.enabled = false;
            return;
        }

        if (mImage.enabled == false)
            mImage.enabled = true;

        mNum = num;
        mNumString = prefixStr + num.ToString();
        // The sprite is reassigned only when the name changes; for example, prefix "n" and 7 give
        // "n7". MakePixelPerfect resizes it only when autoSize is on.
        if (mImage.spriteName != mNumString)
        {
            mImage.spriteName = mNumString;
            if (mAutoSize == true)
                mImage.MakePixelPerfect();

        }


    }
}
