/*
 * Plays a result panel that compares a pet before and after strengthening. Play fills up to eleven
 * attribute lines for keys that both characters share. It sets the portrait, the level and point
 * labels (green where the value changed, black otherwise), and starts a coroutine. The coroutine
 * runs the level bar step, waits for its done flag, then tweens the points bar. mPlaying blocks
 * new calls until OnClose hides the panel, clears the flag and removes any iTween components left
 * on the bars. setVisible pushes visibility down to every child widget.
 */
using System.Collections;
using UnityEngine;

public class NvUIPetStrengthenSuccess : NvUIBase
{
#region components

        public ShowAttrsLine[] mAttrLines = new ShowAttrsLine[11];
        private NvFormingProxy.FormingCharacter mFromChr;

#endregion
#region variables
        private NvFormingProxy.FormingCharacter mToChr;



	public NvUIImage mImgProtrait;
        public NvUIImage mImgProtraitFrame;
        public NvUIImage mImgProtraitRank;
        public NvUIProgressBar mPBLv;
        public NvUIProgressBar mPBPts;
        public NvUILabel mLblLevelFrom;
        public NvUILabel mLblLevelTo;
        public NvUILabel mLblPtsFrom;
        public NvUILabel mLblPtsTo;
        public NvUILabel mLblSkillName;
        public UILabel mStaticLevel;
        public UILabel mStaticSealPower;
        public UILabel mStaticSkill;

	private bool mPlaying = false;
#endregion

	#region 框架方法
	private bool mInited = false;

	/// <summary>
	/// Utility.enumWidgets calls this for each child transform. A child with its own NvUIBase sets
	/// its own visibility and true is returned. Otherwise its collider and game object are toggled
	/// directly and false is returned.
	/// </summary>
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase uibase = tr.GetComponent<NvUIBase>();
		if (uibase != null)
		{
			uibase.setVisible(flag);
			return true;
		}
		if(tr.collider != null)
		{
			tr.collider.enabled = flag;
		}
		tr.gameObject.active = flag;
		return false;
	}

	override public void setVisible(bool flag)
	{
		base.setVisible(flag);
		Utility.enumWidgets(this.transform, new Utility.widgetCallback(this.setVisibleCallback), flag);
	}
	#endregion

public float mInterval = 0.01f;

        #region 接口方法
        public void Play(NvFormingProxy.FormingCharacter fromChr, NvFormingProxy.FormingCharacter toChr)
        {
            // mPlaying is set before the argument check, so a call with null or identical
            // characters also blocks later calls until OnClose resets it.
            if (mPlaying)
                return;
            mPlaying = true;
            if (fromChr != null && toChr != null && fromChr != toChr)
            {
                mFromChr = fromChr;
                mToChr = toChr;

                // Init runs at most once per component, guarded by mInited.
                if (!mInited)
                {
                    mInited = true;
                    Init();
                }

                // Prepare hides every attribute line first, so lines filled by an earlier Play do
                // not stay on screen when fewer attributes match this time.
                Prepare();

                var fromAttrs = NvGlobalFunc.GetPetAttrsList(mFromChr, false);
                var toAttrs = NvGlobalFunc.GetPetAttrsList(mToChr, false);

                int iLine = 0;
                // Lines are filled in fromAttrs order, and only for keys that are also in toAttrs.
                // iLine stops at the array length, so with 13 shared attributes only the first 11
                // are shown.
                foreach (var pair in fromAttrs)
                {
                    if (toAttrs.ContainsKey(pair.Key) && iLine < mAttrLines.Length)
                    {
                        mAttrLines[iLine].m_IsVisable = true;
                        mAttrLines[iLine].m_AttrName = pair.Value.attrname;
                        mAttrLines[iLine].m_FromValue = pair.Value.attrvalue;
                        mAttrLines[iLine].m_ToValue = toAttrs[pair.Key].attrvalue;
                        mAttrLines[iLine].ApplyAttrLine();
                        iLine++;
                    }
                }

                mImgProtrait.spriteName = mToChr.protraitName;
                mImgProtraitFrame.spriteName = Utility.School2SpriteName(mToChr.school);
                mImgProtraitRank.spriteName = Utility.Rank2SpriteName(mToChr.rank);
                
                // The bracketed hex prefix is a color code in the label markup: black for the old
                // value, green when the new value differs.
                mLblLevelFrom.text = "[000000]" + mFromChr.characterLv;
                if (mFromChr.characterLv != mToChr.characterLv)
                {
                    mLblLevelTo.text = "[00ff00]" + mToChr.characterLv;
                }
                else
                {
                    mLblLevelTo.text = "[000000]" + mToChr.characterLv;
                }

                mLblPtsFrom.text = "[000000]" + mFromChr.exp;
                if (mFromChr.exp != mToChr.exp)
                {
                    mLblPtsTo.text = "[00ff00]" + mToChr.exp;
                }
                else
                {
                    mLblPtsTo.text = "[000000]" + mToChr.exp;
                }

                // The points bar is first set to its final value; StartPtsAnimation restarts it
                // from the old exp when exp went up.
                mPBPts.valueText = string.Empty;
                mPBPts.MaxValue = mToChr.max_exp;
                mPBPts.Value = mToChr.exp;
                if (mFromChr.exp > mToChr.max_exp)
                {
                    Utility.DebugLog("################# mFromChr.exp > mToChr.max_exp ");
                }

                // StartLvAnimation runs within this same call and overwrites this bar's max and
                // value with 100 and 50.
                mPBLv.MaxValue = mToChr.characterLv;
                mPBLv.Value = (float)fromChr.characterLv;
                // Clearing the flag before the coroutine starts makes it wait for this run's level
                // step, not an earlier one.
                m_IsFinishedLvAnimation = false;

                StartCoroutine(StartDescPanelAnim());

            }

        }

        private IEnumerator StartDescPanelAnim()
        {
            StartLvAnimation();
            // Polls every 0.1 seconds. OnLvAnimationDone sets the flag, either at once or when the
            // level tween completes.
            while (!m_IsFinishedLvAnimation)
            {
                yield return new WaitForSeconds(0.1f);
            }
            StartPtsAnimation();
        }

        private void StartLvAnimation()
        {
            // When the old level is not higher than the new one, the bar is set to half and marked
            // done at once. Otherwise it tweens from 50 to 100 over 0.2 seconds through UpdateLv.
            if (mFromChr.characterLv <= mToChr.characterLv)
            {
                mPBLv.m_maxValue = (float)100;
                mPBLv.Value = (float)50;
                OnLvAnimationDone();
            }
            else
            {
                int from = 50;
                int to = 100;
                mPBLv.m_maxValue = (float)100;
                mPBLv.m_value = (float)50;
                // iTween reaches UpdateLv and OnLvAnimationDone by name as messages on this game
                // object, so renaming those methods leaves the tween without its callbacks.
                iTween.ValueTo(gameObject,
                  iTween.Hash(
                      "from", from,
                      "to", to,
                      "time", 0.2f,
                      "easetype", iTween.EaseType.linear,
                      "onupdate", "UpdateLv",
                      "oncompletetarget", gameObject,
                      "oncomplete", "OnLvAnimationDone"));
            }
        }

        private void StartPtsAnimation()
        {
            // Points animate only upward, from the old exp to the new exp over 0.2 seconds against
            // the new max_exp. For example, going from 30 to 80 of 100 moves the bar from 0.3 full
            // to 0.8 full.
            if (mToChr.exp > mFromChr.exp)
            {
                mPBPts.m_maxValue = (float)mToChr.max_exp;
                mPBPts.Value = (float)mFromChr.exp;
                int from = mFromChr.exp;
                int to = mToChr.exp;

                iTween.ValueTo(gameObject,
              iTween.Hash(
                  "from", from,
                  "to", to,
                  "time", 0.2f,
                  "easetype", iTween.EaseType.linear,
                  "onupdate", "UpdatePts",
                  "oncompletetarget", gameObject,
                  "oncomplete", "OnPtsAnimationDone"));
            }
            else
            {
                mPBPts.m_maxValue = (float)mToChr.max_exp;
                mPBPts.Value = (float)mToChr.exp;
                OnLvAnimationDone();
            }
        }

        public bool m_IsFinishedLvAnimation = false;

        private void OnLvAnimationDone()
        {
            m_IsFinishedLvAnimation = true;
        }

        private void OnPtsAnimationDone()
        {
            // Reached only after the upward points tween; when exp has reached max_exp, the
            // localized text replaces the empty value text.
            if (mToChr.exp >= mToChr.max_exp)
            {
                mPBPts.valueText = "[000000]" + (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager)
                      .GetValue("PtsIsFull");
            }
        }

        private void UpdateLv(float val)
        {
            mPBLv.Value = val;
        }

        private void UpdatePts(float val)
        {
            mPBPts.Value = val;
        }

        void Update()
        {


        }



        private void Prepare()
        {
            NvLocalizationManager localMG = Singlton.getInstance("NvLocalizationManager")
                      as NvLocalizationManager;
            mStaticLevel.text = localMG
                      .GetValue("Level");
            mStaticSealPower.text = localMG
                      .GetValue("SealPower");
            if (mStaticSkill != null)
            {
                mStaticSkill.text = localMG.GetValue("Skill");
            }

            // Every line, including ones this Play will not use, is reset to hidden.
            for (int i = 0; i < mAttrLines.Length; i++)
            {
                mAttrLines[i].m_IsVisable = false;
                mAttrLines[i].ApplyAttrLine();
            }
        }



        private void Init()
        {
           

        }


        public void OnClose()
        {
            setVisible(false);
            mPlaying = false;
            // Removing the iTween components stops any tween still running, so its callbacks do
            // not reach a hidden panel.
            var pbLvTween = mPBLv.GetComponent<iTween>();
            if (pbLvTween != null)
            {
                Destroy(pbLvTween);
            }
            var pbPtsTween = mPBPts.GetComponent<iTween>();
            if (pbPtsTween != null)
            {
                Destroy(pbPtsTween);
            }
        }
        #endregion
}
