/*
 * Drives a dialog that previews an equipment upgrade from an NvEquipmentStrengthenInfo. Play
 * resets the view to base attributes and calls ShowAttr, which fills the title, icon, level digit
 * images and up to m_AttrUIItem.Length attribute rows. A not-max layout shows current and new
 * level digits with a cost line, while a max layout hides those controls and puts strMax in red
 * beside each value. m_Info and m_IsShowBaseAttr are shared with OnShowOtherAttr, which flips
 * between the base list and the m_EquipWXAttr list and redraws. init must run before use to set
 * the anchor cameras and hook the toggle button.
 */
using UnityEngine;

/// <summary>
/// 装备强化
/// </summary>

public class NvEquipmentStrengthenDialog : NvUIBase
{
    
    public NvUILabel mLblTitle;
	public UISprite m_Bar;
	public NvEquipmentAttrUIItem[] m_AttrUIItem;
    public NvUIImage[] mImgCurLv;
    public NvUIImage[] mImgNewLv;
	public NvUIImage[] mImgMaxLv;
	public NvUIImage mImgArrow;
	public NvUIImage mImgLv;
	public NvUIImage mImgIcon;
	public NvUILabel mLblCoinName;
	public NvUILabel mLblCoinNum;
	public NvUIImage mImgCoin;
	public NvUIButton mBtnOk;
	public NvUIButton mBtnCancel;
	public NvUIButton mBtnEnsure;
	public NvUIButton mBtnShowOtherAttrs;
	public UIAnchor mMainAr;
	public UIAnchor mBtnAr;
    public BoxCollider mLockCollider;
	/// <summary>
	/// Set to STATUS_OPENED only by ShowAttr; init and CloseView set it back to STATUS_INIT.
	/// </summary>
	private STATUS mStatus;
	/// <summary>
	/// Holds the last info drawn so the toggle can redraw it; while it is still null, clicking the
	/// toggle does nothing.
	/// </summary>
	private NvEquipmentStrengthenInfo m_Info = null;
	/// <summary>
	/// True draws m_EquipBaseAttr, false draws m_EquipWXAttr.
	/// </summary>
	private bool m_IsShowBaseAttr=true;
	private enum STATUS
	{
		STATUS_INIT=0,
		STATUS_OPENED,
		_STATUS_NUM
	}
	
	public bool isOpened
	{
		get{ return mStatus==STATUS.STATUS_OPENED;	}
	}

    /// <summary>
    /// Each call adds OnShowOtherAttr to the click event again, so after two calls one click flips
    /// the flag twice and the view stays the same.
    /// </summary>
    public void init(NvCommonUIManager mgr)
    {
		 this.gameObject.transform.localPosition = Vector3.zero;
       	this.gameObject.transform.localRotation = Quaternion.identity;
        this.gameObject.transform.localScale = Vector3.one;
		mMainAr.uiCamera = mgr.SystemUICamera;
		mBtnAr.uiCamera = mgr.SystemUICamera;
		mStatus = STATUS.STATUS_INIT;
		mBtnShowOtherAttrs.eventOnClick += OnShowOtherAttr;
    }
    /// <summary>
    /// ShowAttr disables this collider on every draw, so a lock set before Play is cleared once the
    /// dialog fills.
    /// </summary>
    public void LockStatus(bool flag)
    {
        mLockCollider.enabled = flag;
    }
	public void CloseView()
	{
        // The tutorial is told about the close before the dialog hides.
        NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
        if (tutorial != null)
            tutorial.TutorialStrength(E_TUTORIAL_SUB_STEP.STEP_5_12_CLOSE_UI);
		mStatus = STATUS.STATUS_INIT;
		setVisible(false);
	}

	private void OnShowOtherAttr(object sender,object context){
		if(m_Info!=null){
			// Flips the list, then redraws the same info.
			m_IsShowBaseAttr=!m_IsShowBaseAttr;
			ShowAttr(m_Info);
		}

	}
	
	public void Play(NvEquipmentStrengthenInfo info)
	{
        NvTutorial tutorial = NvTutorialManager.getInstance().CurrentTutorial;
        if (tutorial != null)
            tutorial.TutorialStrength(E_TUTORIAL_SUB_STEP.STEP_11_4_CLICK_OK);

		// Every new info starts on the base list, whatever the toggle showed last time.
		m_IsShowBaseAttr=true;
		ShowAttr(info);
	}

	private void ShowAttr(NvEquipmentStrengthenInfo info){
		// With null info nothing changes: visibility, status and m_Info all stay as they were.
		if (info != null)
		{
			m_Info=info;
			// The override cascades to child widgets, which brings back controls that an earlier
			// max draw hid; each branch below then hides what it doesn't use.
			setVisible(true);
            mLockCollider.enabled = false;
			mStatus = STATUS.STATUS_OPENED;
			// SetItemQualityColor supplies the opening colour tag, and "[-]" closes it after the
			// name.
			mLblTitle.text=Utility.SetItemQualityColor(info.rank)+info.equipName+"[-]";
			mImgIcon.spriteName = info.iconName;
			mImgIcon.transform.localScale = info.iconScale;
			

			mLblCoinNum.setVisible(false);
			m_Bar.gameObject.SetActive(info.HasRate);
			bool isHasWXAttr=info.HasMagicAttr();
			// On the base list the button works only if the item has magic attributes; on the
			// other list it is always enabled so the user can switch back. The background image
			// and the skin's normal style get the same sprite name.
			if(m_IsShowBaseAttr){
				if(info.HasMagicAttr()){
					mBtnShowOtherAttrs.setEnable(true);
					mBtnShowOtherAttrs.Background.getImage(0).spriteName="wuxing_on";
					mBtnShowOtherAttrs.m_skin.normalStyle[0].spriteName="wuxing_on";
				}else{
					mBtnShowOtherAttrs.setEnable(false);
					mBtnShowOtherAttrs.Background.getImage(0).spriteName="wuxing_off";
					mBtnShowOtherAttrs.m_skin.normalStyle[0].spriteName="wuxing_off";
				}
			}else{
				mBtnShowOtherAttrs.setEnable(true);
				mBtnShowOtherAttrs.Background.getImage(0).spriteName="jiben";
				mBtnShowOtherAttrs.m_skin.normalStyle[0].spriteName="jiben";
			}

			if (!info.isMax)
			{
				for (int i = 0; i<m_AttrUIItem.Length; ++i)
				{
					m_AttrUIItem[i].m_MaxValueLb.gameObject.active=false; 
				}

				for (int i = 0; i<m_AttrUIItem.Length; ++i)
				{
					m_AttrUIItem[i].m_MaxValueLb.gameObject.active=false; 
				}




				mBtnEnsure.setVisible(false); 
				mImgMaxLv[0].setVisible(false); 
				
				mImgMaxLv[1].setVisible(false);
				mImgMaxLv[2].setVisible(false);

				// Two digit images: [0] holds the ones and [1] the tens, fixed at "1". For
				// example, curLv 13 gives [1]="1" and [0]="3". A level of 20 or more matches
				// neither branch, so the images keep their previous state.
				if (info.curLv<10)
				{
					mImgCurLv[1].setVisible(false);
					mImgCurLv[0].setVisible(true);
					mImgCurLv[0].spriteName=""+info.curLv; 
				}
				else if (info.curLv<20)
				{
					mImgCurLv[1].setVisible(true);
					mImgCurLv[1].spriteName="1";
					mImgCurLv[0].setVisible(true);
					mImgCurLv[0].spriteName=""+(info.curLv-10); 
				}
				Utility.DebugLog("!!!!!!!!! !!!!!!!! !!!!!!!  info.curLv: " + info.curLv);

				if (info.newLv<10)
				{
					mImgNewLv[1].setVisible(false);
					mImgNewLv[0].setVisible(true);
					mImgNewLv[0].spriteName=""+info.newLv; 
				}
				else if (info.newLv<20)
				{
					mImgNewLv[1].setVisible(true);
					mImgNewLv[1].spriteName="1";
					mImgNewLv[0].setVisible(true);
					mImgNewLv[0].spriteName=""+(info.newLv-10); 
				}
				// All rows are cleared first, so rows past the list's count stay blank instead of
				// showing data from an earlier draw.
				for (int i = 0; i<m_AttrUIItem.Length; ++i)
				{
					m_AttrUIItem[i].m_NameLb.text=string.Empty;
					m_AttrUIItem[i].m_CurValueLb.text=string.Empty;
					m_AttrUIItem[i].m_NewValueLb.text=string.Empty;
					m_AttrUIItem[i].m_Img.gameObject.active=false;
				}


				if(m_IsShowBaseAttr){
					// Entries beyond m_AttrUIItem.Length are skipped; this layout shows the
					// current name, current value and new value.
					for (int i = 0; i<info.m_EquipBaseAttr.Count; ++i)
					{
						if (i<m_AttrUIItem.Length)
						{
							m_AttrUIItem[i].m_NameLb.text   =info.m_EquipBaseAttr[i].curname;
							m_AttrUIItem[i].m_CurValueLb.text=info.m_EquipBaseAttr[i].curvalue;
							m_AttrUIItem[i].m_NewValueLb.text=info.m_EquipBaseAttr[i].newvalue;
							m_AttrUIItem[i].m_Img.gameObject.active=true;
							
						}
					}
				}else{
					for (int i = 0; i<info.m_EquipWXAttr.Count; ++i)
					{
						if (i<m_AttrUIItem.Length)
						{
							m_AttrUIItem[i].m_NameLb.text   =info.m_EquipWXAttr[i].curname;
							m_AttrUIItem[i].m_CurValueLb.text=info.m_EquipWXAttr[i].curvalue;
							m_AttrUIItem[i].m_NewValueLb.text=info.m_EquipWXAttr[i].newvalue;
							m_AttrUIItem[i].m_Img.gameObject.active=true;
						}
					}
			    }
				// Name and amount are joined by a space in one label, since mLblCoinNum was hidden
				// above.
				mLblCoinName.text = string.Format("{0} {1}", info.coinName, info.coinNum);

			}
			else if (info.isMax)
			{
				for (int i = 0; i<mImgCurLv.Length; ++i)
				{
					mImgCurLv[i].setVisible(false);
				}
				for (int i = 0; i<mImgNewLv.Length; ++i)
				{
					mImgNewLv[i].setVisible(false); 
				}
				for (int i = 0; i<m_AttrUIItem.Length; ++i)
				{
					m_AttrUIItem[i].m_NewValueLb.gameObject.active=false;
				}
				for (int i = 0; i<m_AttrUIItem.Length; ++i)
				{
					m_AttrUIItem[i].m_Img.gameObject.active=false; 
				}

				mBtnOk.setVisible(false); 
				mBtnCancel.setVisible(false);
				mLblCoinName.setVisible(false); 
				mLblCoinNum.setVisible(false);
				mImgLv.setVisible(false); 
				mImgArrow.setVisible(false); 
				mImgCoin.setVisible(false);

				Utility.DebugLog("!!!!!!!!! !!!!!!!! !!!!!!!  info.curLv: " + info.curLv);
				// The max layout uses mImgMaxLv[1] for ones and [2] for tens, so 15 gives [2]="1"
				// and [1]="5"; [0] stays hidden.
				if (info.curLv<10)
				{
					mImgMaxLv[2].setVisible(false);
					mImgMaxLv[1].setVisible(true);
					mImgMaxLv[1].spriteName=info.curLv.ToString();
				}
				else if (info.curLv<20)
				{
					mImgMaxLv[2].setVisible(true);
					mImgMaxLv[2].spriteName="1";
					mImgMaxLv[1].setVisible(true);
					mImgMaxLv[1].spriteName=""+(info.curLv-10); 
				}

				for (int i = 0; i<m_AttrUIItem.Length; ++i)
				{
					m_AttrUIItem[i].m_NameLb.text=string.Empty;
					m_AttrUIItem[i].m_CurValueLb.text=string.Empty;
					m_AttrUIItem[i].m_MaxValueLb.text=string.Empty;
					m_AttrUIItem[i].m_Img.gameObject.active=false;
				}


				// At max, each row shows the new name and value, with strMax in red (the [ff0000]
				// tag) in the max column.
				if(m_IsShowBaseAttr){
					for (int i = 0; i<info.m_EquipBaseAttr.Count; ++i)
					{
						if (i<m_AttrUIItem.Length)
						{
							m_AttrUIItem[i].m_NameLb.text   =info.m_EquipBaseAttr[i].newname;
							m_AttrUIItem[i].m_CurValueLb.text=info.m_EquipBaseAttr[i].newvalue;
							m_AttrUIItem[i].m_MaxValueLb.text="[ff0000]"+info.strMax+"[-]";
							
						}
					}
				}else{
					for (int i = 0; i<info.m_EquipWXAttr.Count; ++i)
					{
						if (i<m_AttrUIItem.Length)
						{
							m_AttrUIItem[i].m_NameLb.text   =info.m_EquipWXAttr[i].newname;
							m_AttrUIItem[i].m_CurValueLb.text=info.m_EquipWXAttr[i].newvalue;
							m_AttrUIItem[i].m_MaxValueLb.text="[ff0000]"+info.strMax+"[-]";
						}
					}
				}
				

			}
		}
	}

    /// <summary>
    /// args must be a boxed bool. A child carrying NvUIBase gets its own setVisible and the
    /// callback returns true; any other child has its collider and active state set directly and
    /// returns false.
    /// </summary>
    private bool setVisibleCallback(Transform tr, object args)
    {
        bool flag = (bool)args;
        NvUIBase ui = tr.GetComponent<NvUIBase>();
        if (ui != null)
        {
            ui.setVisible(flag);
            return true;
        }
        if (tr.collider != null)
        {
            tr.collider.enabled = flag;
        }
        tr.gameObject.active = flag;
        return false;
    }

    /// <summary>
    /// The base state is set first, then every child widget is visited with the same flag.
    /// </summary>
    public override void setVisible(bool flag)
    {
        base.setVisible(flag);

        Utility.enumWidgets(transform, 
                            new Utility.widgetCallback(setVisibleCallback), 
                            flag);
    }

}
