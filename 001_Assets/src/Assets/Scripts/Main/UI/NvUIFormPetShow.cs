/*
 * Shows one pet on a dialog. The caller passes the character in with SetPet. Once the avatar show
 * reports that it has been created, a timer check runs Apply, which loads that character's avatar.
 * When the avatar has loaded, OnAvatarLoaded starts a coroutine that shows the avatar and the
 * button node and scales both up from near zero; the avatar is set visible again once both tweens
 * report finished. The ok button clears the avatar, plays a sound and closes the dialog. SetPet
 * must be called before the timer fires, or Apply logs an error and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	public class NvUIFormPetShow : NvUIDialogBase
	{
		//公共
		private NvSoundController mSoundController;
		private NvLocalizationManager mLocalMgr;

		private NvPlayer mCurrentPlayer;

		private string mResName = string.Empty;

		private bool m_inited;

		//界面
		public NvAvatarShow mAvatarShow;

		private NvCardPetProtrait mCardProtrait;
		private NvCardBG mCardBG;
		public Transform m_BtnNode;

		//数据
		private NvCharaListDataProxy mCharaListDataProxy;

		//状态 
		private NvFormingProxy.FormingCharacter mPetChara;
		private List<TweenScale> mTweenScales = new List<TweenScale>();
        private NvTimerController m_TimerCtr;

		//创建之后销毁之前
#region 框架消息
		protected override void OnDlgCreate()
		{
			base.OnDlgCreate();
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
			mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;

			// OnAvatarLoaded is subscribed once here, so every later CreateAvatar call on this
			// show comes back into this dialog.
			mAvatarShow.eventOnAvatarLoaded += new OnElementTriggered(OnAvatarLoaded);

			mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			mAvatarShow.setVisible(false);
            m_TimerCtr = Singlton.getInstance("NvTimerController") as NvTimerController; 
            (m_BtnNode).gameObject.SetActiveRecursively(false);

            if (!mAvatarShow.IsCreatOk())
            {
                mAvatarShow.CreateAvatarShow(SetAvatarShowOk);
            }
        
		}

        void SetAvatarShowOk(UnityEngine.Object obj)
        {
        }

		protected override void OnDlgInit()
		{
			mAvatarShow.m_Avatarvis = false;
            // IsCanApply gates Apply, so the avatar is requested only after the avatar show has
            // finished its own creation.
            m_TimerCtr.SetTimer(this, Apply, null, IsCanApply, null);
		}

        private bool IsCanApply(object arg)
        {
            if (mAvatarShow.IsCreatOk())
                return true;
            else
                return false;
        }


        protected void Apply(object argb)
        {
            if (mPetChara != null)
             ShowAvatar(mPetChara);
             else
            {
                // Without pet data there is nothing to show, so the dialog closes itself.
                Utility.DebugLogError("Check it mPetData == null!");
                closeDialog();
            }
        }


		//设置伙伴数据
        public void SetPet(NvFormingProxy.FormingCharacter petdata)
        {
            mPetChara = petdata;
        }

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if ((mAvatarShow != null))
			{
				mAvatarShow.Clear(true);
				if (mAvatarShow != null && mAvatarShow.gameObject != null)
				{
				    GameObject.Destroy(mAvatarShow.gameObject);
				}
			}
		}
#endregion
		
#region 创建问题
		private void OnAvatarLoaded(object sender, object context)
		{
			// ShowAvatar is the only thing that sets this flag, so avatar loads this dialog did
			// not ask for do not start the reveal. Clearing the flag stops a second load event
			// from running the animation twice.
			if(mPlayGacha)
			{
                Unlock();
                
				mPlayGacha = false;
                StartCoroutine(BeginScaleAvatarShow());
			}
		}
#endregion

#region 创建角色显示
		private bool mPlayGacha = false;

		private void ShowAvatar(NvFormingProxy.FormingCharacter data)
		{
			mAvatarShow.setVisible(false);
			if (mCardProtrait == null)
			{
				// The portrait and background components are looked up once and cached; later
				// calls reuse them.
				mCardProtrait = mAvatarShow.AvatarConverScript.GetComponent<NvCardPetProtrait>();
			}
			if (mCardBG == null)
			{
				mCardBG = mAvatarShow.AvatarBGScript as NvCardBG;
			}
            if (mCardBG != null)
            {
		mCardBG.SetRank(data.rank);
            }
			mAvatarShow.CreateAvatar(data.characterId, 1, -1);
			mPlayGacha = true;
		}

		private IEnumerator BeginScaleAvatarShow()
		{
			// Waiting for the end of the frame gives the loaded avatar a frame before it is made
			// visible and scaled.
			yield return new WaitForEndOfFrame();
			mAvatarShow.setVisible(true);
			mAvatarShow.SetAvatarVisible(true);
			
			// The avatar and the buttons both start at 0.01 scale and grow to full size over 0.2
			// seconds.
			mAvatarShow.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
			if(mCardProtrait != null)
			{
				mCardProtrait.SetAttr(mPetChara);
			}
            (m_BtnNode).gameObject.SetActiveRecursively(true);
			TweenScale AvatarShowScaleTween = TweenScale.Begin(mAvatarShow.gameObject, 0.2f, Vector3.one);
			AvatarShowScaleTween.from = new Vector3(0.01f, 0.01f, 1f);
			AvatarShowScaleTween.eventReceiver = this.gameObject;
			AvatarShowScaleTween.callWhenFinished = "OnTweenScaleFinished";
			mTweenScales.Add(AvatarShowScaleTween);
			TweenScale HireButtonScaleTween = TweenScale.Begin(m_BtnNode.gameObject, 0.2f, Vector3.one);
			HireButtonScaleTween.from = new Vector3(0.01f, 0.01f, 1f);
			HireButtonScaleTween.eventReceiver = this.gameObject;
			HireButtonScaleTween.callWhenFinished = "OnTweenScaleFinished";
			mTweenScales.Add(HireButtonScaleTween);
		}

		private void OnTweenScaleFinished(TweenScale tw)
		{
			// Each of the two tweens calls back here when it finishes. After two are added and two
			// removed, the list is empty and the avatar is set visible.
			if(mTweenScales.Count > 0)
			{
				mTweenScales.Remove(tw);
			}
			if(mTweenScales.Count == 0)
			{
				mAvatarShow.SetAvatarVisible(true);
			}
		}
#endregion

		//响应问题
#region 按钮响应
		void OnOk()
		{
			mAvatarShow.Clear(true);
			NvSoundController mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
			mSoundController.PlaySe("se_choose",false);
			closeDialog();
		}
#endregion
	}
