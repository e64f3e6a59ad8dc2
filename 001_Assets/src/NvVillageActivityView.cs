/*
 * Declares a three-state hide/enable/disable enum and a score, name and description record for
 * activity bonuses.
 */
using UnityEngine;

public enum ACTIVITY_BONUS_ITEM_STATE
{
	E_HIDE = 0,		
	E_ENABLE,
	E_DISABLE
};

public struct ActivityBonusInfo
{
	public int score;
	public string name;
	public string description;
};
