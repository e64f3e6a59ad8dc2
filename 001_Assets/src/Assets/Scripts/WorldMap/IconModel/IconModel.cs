/*
 * Stage data attached to one icon slot on the world map. SetModel copies a RegionMapBase record
 * into the fields and takes the scene and icon file names from the resource table. It does not set
 * the state, which stays E_LOCK until other code changes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconModel : MonoBehaviour
{
    public enum E_STATE
    {
        E_OPEN,
        E_CLEAR,
        E_LOCK,
    }

    public int mId; //dungeon_id
    public int mPos; //位置
    public int mCost;
    public string mName; //街名
    public string mDescription; //街の説明マップ名（天国等）
	public string mSceneName;
    public int mChildRight; //右につながるやつ
    public int mChildLeft; //左に繋がるやつ
    public int mChildUp; //上に繋がるやつ
    public int mChildDown; //下に繋がるやつ
    public int mParentId; //親になるやつ
    public int mStartData; //オープン日
    public int mEndData; //終了日
    public int mMaxBattle;
    public int mEventId; //このマップ中にお起こるイベントのＩＤ
    public int mRewardExp; //報酬経験値
    public int mRewardGold; //ゴールド
	public string mResIconName = string.Empty;


    public E_STATE meState = E_STATE.E_LOCK;

    public RegionMonster mMonsterInfo;

    /// <summary>
    /// resource must hold the keys "0" (scene file) and "1" (icon sprite name), or the dictionary
    /// indexer throws KeyNotFoundException.
    /// </summary>
    public void SetModel(RegionMapBase model, Dictionary<string, CommonRes> resource)
    {
        mId = model.dungeon_id;
        mPos = model.pos;
        mParentId = model.req_dungeon_id;
        mCost = model.energy_cost;

		mSceneName = resource["0"].res_filename;
		mResIconName = resource["1"].res_filename;

        mStartData = model.start_date;
        mEndData = model.end_date;
        mMaxBattle = model.max_battle;
        mEventId = model.event_id;
        mRewardExp = model.reward.exp;
        mRewardGold = model.reward.gold;
        mMonsterInfo = model.monster_info;
    }

    /// <summary>
    /// True only for stages with no event id.
    /// </summary>
    public bool CanPatrol()
    {
        return mEventId == 0;
    }
}
