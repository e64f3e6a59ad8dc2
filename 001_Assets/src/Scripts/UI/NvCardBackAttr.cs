using UnityEngine;

// The back of a character card (NvCardProtrait.mPlayerBackAttr, shown when the card is turned): the elements (fire,
// water, wind, earth, thunder) with the pets' bonuses, the level, experience and what the next level needs, the
// trained attributes, the best scores, when the character was got and the name (or the player's guild).
// mCardBackOffset is the back's root, shown or hidden as the card turns.
public class NvCardBackAttr : MonoBehaviour
{
	public GameObject mCardBackOffset;

	public NvUINumLabel mPlayerFire;
	public NvUINumLabel mPlayerWater;
	public NvUINumLabel mPlayerWind;
	public NvUINumLabel mPlayerEarth;
	public NvUINumLabel mPlayerThunder;
	public NvUINumLabel mPlayerLv;

	public NvUILabel mPlayerEXP;
	public NvUILabel mPlayerNextLvNeed;
	public NvUILabel mPlayerSTR;
	public NvUILabel mPlayerWIZ;
	public NvUILabel mPlayerDEF;
	public NvUILabel mPlayerRES;
	public NvUILabel mPlayerDEX;
	public NvUILabel mPlayerTOP;
	public NvUILabel mPlayerTotalBlood;
	public NvUILabel mPlayerGetTime;
	public NvUILabel mPlayerName;
}
