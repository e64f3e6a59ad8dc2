/*
 * Shows a character card: the front face has the core stats, level, experience and points bars and
 * the name, and the back face has elemental values, training values, guild and registration time.
 * The two SetAttr overloads fill the widgets, one from base data plus on-field pets and guild
 * info, the other from a forming character record. Both load a static focus table on the first
 * call, then set the rank sprite, the school frame sprites and the colours of the focused
 * attributes. AwakeImpl fills mAttrs and mLocalMgr, which SetAttr and SetFocusedAttr rely on.
 * OnTurnBtn flips between the faces through mCardStatus.
 */
using System.Collections.Generic;
using Ixdalor;
using NvLitJson;
using NvExtension;
using UnityEngine;

public class NvCardProtrait : NvUIBase
{
	/// <summary>
	/// Holds four frame images indexed by EFramePos; SetSchool assigns their sprite names, and
	/// setVisible requires every slot to be non-null.
	/// </summary>
	public NvUIImage[] mFrames = new NvUIImage[(int)EFramePos._Number_];

    public NvUINumLabel mAvatarDEF;
    public NvUINumLabel mAvatarDEX;
    public NvUINumLabel mAvatarRES;
    public NvUINumLabel mAvatarSTR;
    public NvUINumLabel mAvatarINT;
    public NvUINumLabel mAvatarLV;
    public NvUINumLabel mAvatarHP; 
    public NvUINumLabel mAvatarMP;
    
    public NvUILabel mAvatarName;
    public NvUIImage mAvatarRank;

    public NvUIProgressBar mExpBar;
    public NvUIProgressBar mPtsBar;

    public UIButton mBtnTurn;
	
    public GameObject mCardFrontOffset;
    public NvCardBackAttr mPlayerBackAttr;
    public GameObject playerChatBt;

    //私有成员
    NvUINumLabel[] mAttrs = new NvUINumLabel[5];
    /// <summary>
    /// Shared by all cards; the keys are school ids as strings, and each character of a value flags
    /// the mAttrs slot at that position.
    /// </summary>
    static Dictionary<string, string> s_FocusAttrBin = null;
    //静态成员变量
    static bool m_loaded = false;
    /// <summary>
    /// Yellow tint given to the numbers of focused attributes; other attributes are reset to white.
    /// </summary>
    static Color sFocusedColor = new Color(1.0f, 241.0f/ 255.0f, 0.0f, 1.0f);

    /// <summary>
    /// Assigned only by the pets/guild SetAttr overload, and only after every widget has been
    /// filled.
    /// </summary>
    public NvPlayerData.NvCharaBaseData mData = null;
    
    /// <summary>
    /// The entry _Number_ equals 4, the frame count, and sizes mFrames.
    /// </summary>
    private enum EFramePos
    {
        eFrame_Top = 0,
        eFrame_Left,
        eFrame_Right,
        eFrame_Bottom,
        _Number_,
    }

    /// <summary>
    /// In this class only CLOSE and TURNED are ever assigned; the two turning states are only
    /// checked, to block clicks in OnTurnBtn.
    /// </summary>
    public enum E_CARD_BACK_STATUS
    {
        STATUS_CLOSE = 0,
        STATUS_TURNED,
        STATUS_TURNNING_TO,
        STATUS_TURNNING_BACK,
        _NUM_,
    }

    NvLocalizationManager mLocalMgr = null;
    /// <summary>
    /// Set from data.player_id by the first SetAttr overload; it stays 0 for cards filled only by
    /// the forming overload.
    /// </summary>
    int playerid = 0;
    E_CARD_BACK_STATUS mCardStatus = E_CARD_BACK_STATUS.STATUS_CLOSE;
    
	protected override void AwakeImpl ()
	{
        base.AwakeImpl();

        // mAttrs has five slots, so these EAttribute values must fall in 0..4; HP has no slot
        // here, so SetFocusedAttr can only colour these five.
        mAttrs[(int)EAttribute.eAtt_STR] = mAvatarSTR;
        mAttrs[(int)EAttribute.eAtt_INT] = mAvatarINT;
        mAttrs[(int)EAttribute.eAtt_DEF] = mAvatarDEF;
        mAttrs[(int)EAttribute.eAtt_RES] = mAvatarRES;
        mAttrs[(int)EAttribute.eAtt_DEX] = mAvatarDEX;

        // The status is reset only when a turn button is wired.
        if (mBtnTurn != null)
        {
            mCardStatus = E_CARD_BACK_STATUS.STATUS_CLOSE;
        }

        if (mLocalMgr == null)
        {
            mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        }
	}

    /// <summary>
    /// Returns to the front-face state and hides the back, but leaves the front panel's active
    /// state unchanged.
    /// </summary>
    public void OnCardBackInit()
    {
        mCardStatus = E_CARD_BACK_STATUS.STATUS_CLOSE;
        OnSetCardBackPanelStatus(false);
    }
	
	/// <summary>
	/// Returns true after delegating to an NvUIBase on the transform. Otherwise it toggles the
	/// collider and any UIPanel (refreshing it when enabled) and the GameObject itself, then
	/// returns false. args must be a boxed bool or the casts throw.
	/// </summary>
	private bool setVisibleCallback(Transform tr, object args)
	{
		NvUIBase ub = tr.GetComponent<NvUIBase>();
		if(ub != null)
		{
			ub.setVisible((bool)args);
			return true;
		}
		if (tr.collider != null)
		{
			tr.collider.enabled = (bool)args; 
		}
		
		UIPanel up = tr.GetComponent<UIPanel>();
		if(up != null)
		{
			bool enabled = (bool)args;
			up.enabled = enabled;
			if(enabled)
            {
				up.Refresh();
			}
		}
		
		tr.gameObject.active = (bool)args;
		return false;
	}

    /// <summary>
    /// 把自身打开或者隐藏
    /// </summary>
    /// <param name="flag"></param>
    public override void setVisible(bool flag)
    {
        // Shows or hides every widget and both face roots at once. Showing therefore activates
        // front and back together, whatever mCardStatus is.
        foreach (var img in mFrames)
        {
            img.setVisible(flag);
        }
        mAvatarDEX.setVisible(flag);
        mAvatarDEF.setVisible(flag);
        mAvatarRES.setVisible(flag);
        mAvatarSTR.setVisible(flag);
        mAvatarINT.setVisible(flag);
        mAvatarLV.setVisible(flag);
        mAvatarHP.setVisible(flag);
        mAvatarMP.setVisible(flag);
        mAvatarName.setVisible(flag);
        mAvatarRank.setVisible(flag);
        mExpBar.setVisible(flag);
        mPtsBar.setVisible(flag);
        mBtnTurn.gameObject.SetActive(flag);
        mCardFrontOffset.SetActive(flag);
        mPlayerBackAttr.mCardBackOffset.SetActive(flag);
    }

	/// <summary>
	/// Does nothing when player or data is null, so earlier values and mData stay. playerName, when
	/// given, replaces the character name on the front.
	/// </summary>
	public void SetAttr(NvPlayer player, NvPlayerData.NvCharaBaseData data, NvPlayerData.NvPetAttrData[] petsOnfield, CharaGuildInfo gInfo, string playerName = null)
    {
        if (player != null && data != null)
        {
            // The flag is set before parsing, so if loading fails the table stays null for good
            // and SetFocusedAttr skips colouring.
            if (!m_loaded)
            {
                m_loaded = true;
                // FocusAttr
                TextAsset asset = Resources.Load("TXT/UserData/FocusAttr") as TextAsset;
                s_FocusAttrBin = JsonMapper.ToObject<Dictionary<string, string>>(asset.text);
            }
            // Six slots because HP is summed here too, though mAttrs has only five.
            int[] petAttr = new int[6];
            // The elements are zeroed, then summed over the pets, then the base values are added
            // below.
            mPlayerBackAttr.mPlayerFire.Value = 0;
            mPlayerBackAttr.mPlayerWater.Value = 0;
            mPlayerBackAttr.mPlayerWind.Value = 0;
            mPlayerBackAttr.mPlayerEarth.Value = 0;
            mPlayerBackAttr.mPlayerThunder.Value = 0;
            if (petsOnfield != null)
            {
                foreach (NvPlayerData.NvPetAttrData petData in petsOnfield)
                {
                    if (petData != null)
                    {
                        petAttr[(int)EAttribute.eAtt_STR] += petData.str;
                        petAttr[(int)EAttribute.eAtt_INT] += petData.wiz;
                        petAttr[(int)EAttribute.eAtt_DEF] += petData.def;
                        petAttr[(int)EAttribute.eAtt_RES] += petData.res;
                        petAttr[(int)EAttribute.eAtt_DEX] += petData.dex;
                        petAttr[(int)EAttribute.eAtt_HP] += petData.hp;

                        mPlayerBackAttr.mPlayerFire.Value += petData.fire;
                        mPlayerBackAttr.mPlayerWater.Value += petData.water;
                        mPlayerBackAttr.mPlayerWind.Value += petData.air;
                        mPlayerBackAttr.mPlayerEarth.Value += petData.earth;
                        mPlayerBackAttr.mPlayerThunder.Value += petData.thunder;
                    }
                }
            }
		
            // Each shown stat is base plus the sum over all pets: base STR 20 with pets at 5 and 7
            // shows 32. MP and level get no pet bonus.
            mAvatarDEF.Value = data.def + petAttr[(int)EAttribute.eAtt_DEF];
            mAvatarDEX.Value = data.dex + petAttr[(int)EAttribute.eAtt_DEX];
            mAvatarRES.Value = data.res + petAttr[(int)EAttribute.eAtt_RES];
            mAvatarSTR.Value = data.str + petAttr[(int)EAttribute.eAtt_STR];
            mAvatarINT.Value = data.wiz + petAttr[(int)EAttribute.eAtt_INT];
            mAvatarHP.Value = data.hp + petAttr[(int)EAttribute.eAtt_HP];
            mAvatarMP.Value = data.mp;
            mAvatarLV.Value = data.GetLv();
            mPlayerBackAttr.mPlayerLv.Value = mAvatarLV.Value;
                
            mExpBar.MaxValue = 100;
            // Progress within the level, truncated to an integer percent: min 100, max 300, exp
            // 150 gives 50/200*100 = 25. Max(1) keeps the bar from looking empty.
            float value = (int)(((float)(data.exp - data.min_exp) / (float)(data.max_exp - data.min_exp)) * 100);
            mExpBar.Value = Mathf.Max(1f, value);
            
            // mLocalMgr comes from AwakeImpl, so that must have run first.
            mPlayerBackAttr.mPlayerEXP.text = mLocalMgr.GetValue("ExpValueSmallColon") + data.exp.ToString();
            mPlayerBackAttr.mPlayerNextLvNeed.text = mLocalMgr.GetValue("LevelupRequest") + (data.max_exp - data.exp).ToString();
            
            mPlayerBackAttr.mPlayerFire.Value += data.fire;
            mPlayerBackAttr.mPlayerWater.Value += data.water;
            mPlayerBackAttr.mPlayerWind.Value += data.air;
            mPlayerBackAttr.mPlayerEarth.Value += data.earth;
            mPlayerBackAttr.mPlayerThunder.Value += data.thunder;
            mPlayerBackAttr.mPlayerSTR.text = data.training.str.ToString();
            mPlayerBackAttr.mPlayerWIZ.text = data.training.wiz.ToString();
            mPlayerBackAttr.mPlayerDEF.text = data.training.def.ToString();
            mPlayerBackAttr.mPlayerRES.text = data.training.res.ToString();
            mPlayerBackAttr.mPlayerDEX.text = data.training.dex.ToString();
            mPlayerBackAttr.mPlayerTOP.text = data.single_max_pts.ToString();
            mPlayerBackAttr.mPlayerTotalBlood.text = data.pts.ToString() + "/" + data.total_max_pts.ToString();
            playerid = data.player_id;

            // Copies experience onto the player only for ids up to CostSettings.max_hero_id.
            if (data.GetId() <= player.CostSettings.max_hero_id)
            {
                player.exp = data.exp;
                player.max_exp = data.max_exp;
                player.min_exp = data.min_exp;
            }
            
            mPtsBar.MaxValue = data.total_max_pts;
            // Floors at 0.001 so a zero-point character still gives the bar a value above zero.
            mPtsBar.Value = Mathf.Max(0.001f, (float)data.pts);
            
			// Both branches apply the same rank colour prefix and shadow; only the source of the
			// name differs.
			if(playerName == null)
			{
            	mAvatarName.text = Utility.Rank2ColorCode(data.rank) + data.charaName;
				Color shadowColor;
                if(Utility.RankShadowColor( data.rank, out shadowColor) ){
					mAvatarName.effectStyle = UILabel.Effect.Shadow;
					mAvatarName.effectColor = shadowColor;
				}else{
					mAvatarName.effectStyle = UILabel.Effect.None;
				}
			}else{
				mAvatarName.text = Utility.Rank2ColorCode(data.rank) + playerName;
				Color shadowColor;
                if(Utility.RankShadowColor( data.rank, out shadowColor) ){
					mAvatarName.effectStyle = UILabel.Effect.Shadow;
					mAvatarName.effectColor = shadowColor;
				}else{
					mAvatarName.effectStyle = UILabel.Effect.None;
				}
			}
            mPlayerBackAttr.mPlayerGetTime.text = Utility.TimeDisplay((double)data.reg_date, 7, 
                                                            Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager);

            // Writes the guild text into the back-face name label, so the back shows guild, not
            // the character name.
            SetGuild(gInfo);

            // mData is assigned last, after the frame sprites and attribute colours.
            SetRank(data.rank);
            SetSchool(data.school);
            SetFocusedAttr(data.school);
            mData = data;
        }
    }

    /// <summary>
    /// Forming variant: no pets, guild, player id or mData. The experience bar uses raw exp against
    /// max_exp (150 of 300 fills half) instead of subtracting min_exp. Both bars are floored at 1,
    /// and the back name label gets the coloured name.
    /// </summary>
    public void SetAttr(NvFormingProxy.FormingCharacter chr)
    {
        if (chr != null)
        {
            if (!m_loaded)
            {
                m_loaded = true;
                // FocusAttr
                TextAsset asset = Resources.Load("TXT/UserData/FocusAttr") as TextAsset;
                s_FocusAttrBin = JsonMapper.ToObject<Dictionary<string, string>>(asset.text);
            }
            mAvatarDEF.Value = chr.def;
            mAvatarDEX.Value = chr.dex;
            mAvatarRES.Value = chr.res;
            mAvatarSTR.Value = chr.str;
            mAvatarINT.Value = chr.wiz;
            mAvatarHP.Value = chr.hp;
            mAvatarMP.Value = chr.mp;
            mAvatarLV.Value = chr.characterLv;
            mExpBar.MaxValue = chr.max_exp;
            mExpBar.Value = Mathf.Max(1f, (float)chr.exp);
            mPtsBar.MaxValue = chr.max_pts;
            mPtsBar.Value = Mathf.Max(1f, (float)chr.pts);

            mPlayerBackAttr.mPlayerLv.Value = mAvatarLV.Value;

            mAvatarName.text = Utility.Rank2ColorCode(chr.rank) + chr.name;
			Color shadowColor;
            if(Utility.RankShadowColor( chr.rank, out shadowColor)){
                mAvatarName.effectStyle = UILabel.Effect.Shadow;
                mAvatarName.effectColor = shadowColor;
			}else{
                mAvatarName.effectStyle = UILabel.Effect.None;
			}

            mPlayerBackAttr.mPlayerName.text = Utility.Rank2ColorCode(chr.rank) + chr.name;
            mPlayerBackAttr.mPlayerEXP.text = mLocalMgr.GetValue("ExpValueSmallColon") + chr.exp.ToString();
            mPlayerBackAttr.mPlayerNextLvNeed.text = mLocalMgr.GetValue("LevelupRequest") + (chr.max_exp - chr.exp).ToString();
            mPlayerBackAttr.mPlayerFire.Value = chr.fire;
            mPlayerBackAttr.mPlayerWater.Value = chr.water;
            mPlayerBackAttr.mPlayerWind.Value = chr.air;
            mPlayerBackAttr.mPlayerEarth.Value = chr.earth;
            mPlayerBackAttr.mPlayerThunder.Value = chr.thunder;
            mPlayerBackAttr.mPlayerSTR.text = chr.t_str.ToString();
            mPlayerBackAttr.mPlayerWIZ.text = chr.t_wiz.ToString();
            mPlayerBackAttr.mPlayerDEF.text = chr.t_def.ToString();
            mPlayerBackAttr.mPlayerRES.text = chr.t_res.ToString();
            mPlayerBackAttr.mPlayerDEX.text = chr.t_dex.ToString();
            mPlayerBackAttr.mPlayerTOP.text = chr.single_max_pts.ToString();
            mPlayerBackAttr.mPlayerTotalBlood.text = chr.pts.ToString() + "/" + chr.max_pts.ToString();
            mPlayerBackAttr.mPlayerGetTime.text = Utility.TimeDisplay((double)chr.reg_date, 
                                                                        7, 
                                           Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager);			
            SetRank(chr.rank);
            SetSchool(chr.school);
            SetFocusedAttr(chr.school);
        }
    }

    /// <summary>
    /// A missing guild (null or guild_id 0) shows the NoGuild text, and only the null case is
    /// logged. Otherwise the GuildLabel format gets the guild name and the localized position, and
    /// the NGUI "[-]" closes the leading colour tag.
    /// </summary>
    void SetGuild(CharaGuildInfo gInfo)
    {
        NvLocalizationManager local = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        if (gInfo != null && gInfo.guild_id != 0)
        {
			mPlayerBackAttr.mPlayerName.text = NvGlobalFunc.TextColorBlack + string.Format(local.GetValue("GuildLabel"), 
				gInfo.guild_name, local.GetValue(Utility.GetGuildMemberLevelKey(gInfo.position))) + "[-]";
        }
        else
        {
            if (gInfo == null)
            {
                Utility.DebugLogError("card uid params guild info is null???");
            }
            mPlayerBackAttr.mPlayerName.text = local.GetValue("NoGuild");
        
        }
    }

    /// <summary>
    /// Ranks 0..5 choose a sprite; any other value leaves the previous sprite in place.
    /// </summary>
    void SetRank(int rank)
    {
        switch (rank)
        {
            case 0:
                {
                    mAvatarRank.spriteName = "lower";
                    break;
                }
            case 1:
                {
                    mAvatarRank.spriteName = "middle";
                    break;
                }
            case 2:
                {
                    mAvatarRank.spriteName = "up";
                    break;
                }
            case 3:
                {
                    mAvatarRank.spriteName = "land";
                    break;
                }
            case 4:
                {
                    mAvatarRank.spriteName = "sky";
                    break;
                }
            case 5:
                {
                    mAvatarRank.spriteName = "ying";
                    break;
                }
        }
    }

    /// <summary>
    /// Schools 1–6 and 8 pick a sprite prefix, so school 2 gives "shark_big_top", "shark_big_left"
    /// and so on. School 7 or an unknown school leaves the frames as they were.
    /// </summary>
    void SetSchool(int school)
    {
        string prefix = string.Empty;
        string surfix = string.Empty;
        switch (school)
        {
            case 1:
                {
                    prefix = "crow_big";

                    break;
                }
            case 2:
                {
                    prefix = "shark_big";
                    break;
                }
            case 3:
                {
                    prefix = "lizard_big";
                    break;
                }
            case 4:
                {
                    prefix = "fox_big";
                    break;
                }
            case 5:
                {
                    prefix = "butterfly_big";
                    break;
                }
            case 6:
                {
                    prefix = "bear_big";
                    break;
                }
            case 8:
                {
                    prefix = "ye_big";
                    break;
                }
        }
        if (prefix != string.Empty)
        {
            mFrames[(int)EFramePos.eFrame_Top].spriteName = prefix + "_top";
            mFrames[(int)EFramePos.eFrame_Left].spriteName = prefix + "_left";
            mFrames[(int)EFramePos.eFrame_Right].spriteName = prefix + "_right";
            mFrames[(int)EFramePos.eFrame_Bottom].spriteName = prefix + "_bottom";
        }
    }

    /// <summary>
    /// For each character of the school's entry, any char above '0' tints mAttrs[i] and anything
    /// else resets it to white. With "10010", slots 0 and 3 are focused. An entry longer than five
    /// characters overruns mAttrs. A school missing from the table keeps the previous colours.
    /// </summary>
    void SetFocusedAttr(int school)
    {
        if (s_FocusAttrBin != null && s_FocusAttrBin.ContainsKey(school.ToString()) )
        {
            string focused = s_FocusAttrBin[school.ToString()];
            for (int i = 0; i < focused.Length; ++i)
            {
                char ch = focused[i];
                if(ch > '0')
                {
                    mAttrs[i].NumColor = sFocusedColor;
                }
                else
                {
                    mAttrs[i].NumColor = Color.white;
                }
            }
        }
    }
    
    /// <summary>
    /// Toggles only the front root; the back is handled separately by OnSetCardBackPanelStatus.
    /// </summary>
    void OnSetCardFrontPanelStatus(bool flag)
    {
        mCardFrontOffset.SetActive(flag);
    }
    
    void OnSetCardBackPanelStatus(bool flag)
    {
        mPlayerBackAttr.mCardBackOffset.SetActive(flag);
    }

    /// <summary>
    /// Ignores clicks while either turning state is set. CLOSE switches to TURNED, showing the back
    /// and hiding the front, and TURNED switches back the other way.
    /// </summary>
    public void OnTurnBtn()
    {
        if(mCardStatus == E_CARD_BACK_STATUS.STATUS_TURNNING_TO || mCardStatus == E_CARD_BACK_STATUS.STATUS_TURNNING_BACK)
            return;
        
        if(mCardStatus == E_CARD_BACK_STATUS.STATUS_CLOSE)
        {
            mCardStatus = E_CARD_BACK_STATUS.STATUS_TURNED;
            OnSetCardBackPanelStatus(true);
            OnSetCardFrontPanelStatus(false);
        }
        else if(mCardStatus == E_CARD_BACK_STATUS.STATUS_TURNED)
        {
            mCardStatus = E_CARD_BACK_STATUS.STATUS_CLOSE;
            OnSetCardFrontPanelStatus(true);
            OnSetCardBackPanelStatus(false);
        }
    }

    /// <summary>
    /// Opens a player chat with playerid, which is 0 unless the pets/guild SetAttr overload has
    /// run.
    /// </summary>
    void OnPlayerChatClicked()
    {
        ChatSystem chatSys = Singlton.getInstance("ChatSystem") as ChatSystem;
        chatSys.Open(ChatSystem.CHATTYPE.TYPE_PLAYER, playerid);
    }
}
