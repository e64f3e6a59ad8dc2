/*
 * Shows an integer across the Characters slots. The last slot holds the ones digit, higher digits
 * fill toward index 0, and leading zeros are hidden.
 */
using UnityEngine;

public class NvNumber : MonoBehaviour
{
    public NvNumCharacter[] Characters;

    int mDigit;

	// Use this for initialization
	void Start ()
    {
        mDigit = Characters.Length;
	}

    public void setAutoSize(bool autoSize)
    {
        foreach(NvNumCharacter obj in Characters)
        {
            obj.autoSize = autoSize;
        }
    }
    /// <summary>
    /// The digit count is re-read on every call, so it does not depend on Start having run. Zero is
    /// handled separately so that exactly one "0" shows, in the last slot.
    /// </summary>
    public void setNumber(int num)
    {
        mDigit = Characters.Length;
        if (mDigit <= 0)
            return;

        if(num == 0)
        {
            for(int i = 1;i <= mDigit;++i)
            {
                if(i == 1)
                {
                    Characters[mDigit - i].SetCharacter(0);
                }
                else
                {
                    Characters[mDigit - i].SetCharacter(-1);
                }
            }
            return;
        }

        int currentNum;
        int mod = 10;

        // Example with 3 slots and 45: slot [2] gets 45%10=5, slot [1] gets 45/10%10=4, and slot
        // [0] gets 45/100%10=0, which the loop below hides. Digits beyond the slot count are
        // dropped, so 1234 shows "234". For -1 the ones remainder is -1 and is hidden, and the
        // higher digits become 0.
        for (int i = 1; i <= mDigit; ++i)
        {
            if(i == 1)
            {
                currentNum = num % mod;
                Characters[mDigit - i].SetCharacter(currentNum);
            }
            else
            {
                currentNum = num / mod;
                currentNum %= 10;
                mod *= 10;
                Characters[mDigit - i].SetCharacter(currentNum);
            }
        }

        //hide first zeroes
        for(int i = 0 ;i < mDigit - 1; ++i )
        {
            // Scans from the most significant slot and stops at the first nonzero digit. The loop
            // bound excludes the last slot, so at least one slot can stay visible, and zeros
            // inside a number such as 105 are kept.
            if(Characters[i].Num == 0)
            {
                Characters[i].SetCharacter(-1);
            }
            else
                break;
        }
    }
}
