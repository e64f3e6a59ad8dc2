/*
 * Holds the labels, sprites and buttons of one raid boss ranking row, assigned in the Unity
 * inspector; it has no behaviour of its own.
 */
using UnityEngine;

public class NvRaidBossRankItem : MonoBehaviour {
	public readonly static int MAX_SHOW_RANK_COUNT = 3;
    public UILabel rank_1;
    public UILabel union_2;
    public UILabel level_3;
    public UILabel master_4;
    public UILabel score_5;
    public UILabel noRank_6;
    public UISprite rank_icon;
    public UISprite reward_icon0;
    public UISprite reward_icon1;
    public UISprite reward_icon2;
    public UIButton userBtn;
    public UIButton rewardBtn;
    public UISprite highlightBg;
	
}
