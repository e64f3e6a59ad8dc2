/*
 * Fills one cell of the multi-reward list, either an item icon scaled from its atlas sprite with a
 * +count, or a character portrait and school sprite with a rank and school line. Clear hides every
 * image and empties both labels so an unused cell shows nothing.
 */
using UnityEngine;

public class NvItemUseUnit : MonoBehaviour
{
    public NvUIImage    mIcon;
    public NvUIImage	mCharaImg;
    public NvUIImage    mCharaSchoolImg;
    public NvUILabel    mName;
    public NvUILabel    mNumber;

    /// <summary>
    /// Holds the last info passed to SetInfo.
    /// </summary>
    NvItemInfo          mInfo = new NvItemInfo();


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Clear()
    {
        mIcon.setVisible(false);
        mCharaImg.setVisible(false);
        mCharaSchoolImg.setVisible(false);
        mName.text = string.Empty;
        mNumber.text = string.Empty;
    }

    /// <summary>
    /// itemPrice 0 means an item; any other value is decoded digit by digit, as in
    /// NvItemUseMessage.Play.
    /// </summary>
    public void SetInfo(NvItemInfo info)
    {
        mInfo = info;

        mIcon.setVisible(true);
        mIcon.spriteName = info.iconName;

        if (info.itemPrice == 0)  //アイテム
        {
            mCharaImg.setVisible(false);
            mCharaSchoolImg.setVisible(false);

            // The icon is drawn at 1.5 times the sprite's outer size, so a 32 by 32 sprite becomes
            // 48 by 48; without a sprite it falls back to 48 by 48.
            if (mIcon.uiSprite != null && mIcon.uiSprite.GetAtlasSprite() != null)
            {
                Rect r = mIcon.uiSprite.GetAtlasSprite().outer;
                mIcon.transform.localScale = new Vector3(r.width * 1.5f, r.height * 1.5f, 1.0f);
            }
            else
            {
                mIcon.transform.localScale = new Vector3(48.0f, 48.0f, 1.0f);
            }

            mName.text = info.itemName;
            mNumber.text = "+" + info.itemMaxNum.ToString();
        }
        else                  //キャラ
        {
            mCharaImg.setVisible(true);
            mCharaSchoolImg.setVisible(true);

			// Prices from 550000 to 559999 take rank from the thousands digit modulo 5 and school
			// from the last two digits modulo 12, offset by 100.
			bool ba = ((info.itemPrice / 10000) == 55);
			
			if(ba)
			{
				int nJob = (info.itemPrice / 1000) % 10;

				
				int nRank = nJob % 5;
				int nSchool = ((info.itemPrice - info.itemPrice / 100 * 100 ) % 12);
				
				mCharaImg.spriteName = info.iconName ;
				mCharaSchoolImg.spriteName = Utility.School2SpriteName(nSchool + 100);

				mName.text = Utility.Rank2ColorCode(nRank) + info.itemName + "[-]";
				    
                NvLocalizationManager LocMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

				mNumber.text = LocMgr.GetValue(Utility.School2LocKey(nSchool+100)) + "  " + LocMgr.GetValue(Utility.MonsterRank2LocKey(nRank));
			}
			else
			{
				// Other prices read rank from the hundreds digit and school from the thousands
				// digit.
				int nRank = (info.itemPrice / 100) % 10;
				int nSchool = (info.itemPrice / 1000) % 10;
				
				mCharaImg.spriteName = info.iconName;
				mCharaSchoolImg.spriteName = Utility.School2SpriteName(nSchool);
				
				mName.text = Utility.Rank2ColorCode(nRank) + info.itemName + "[-]";
				
                NvLocalizationManager LocMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

				mNumber.text = LocMgr.GetValue(Utility.School2LocKey(nSchool)) + "  " + LocMgr.GetValue(Utility.Rank2LocKey(nRank));
			}
        }
    }
}
