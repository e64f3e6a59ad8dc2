/*
 * Shows five attribute bars for a pet being retrained, going from its current values to new ones.
 * Prepare records the starting values, lock icons and bar ranges from a character and keeps a
 * clone. Play takes the target; Step and OnSpinFinished then chain one 0.5-second tween per bar in
 * order, each drawn through OnSpinUpdate. eventOnFinished is raised after the fifth bar. At the
 * end the target becomes the stored origin, so Reset redraws the bars from the last played result.
 * ApplyLockStatus refreshes the lock icons from the lock view's selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NvUIRetrainAttributeView : NvUIBase
{
        /// <summary>
        /// One row of the view; serializable, so its widgets can be assigned per attribute in the
        /// inspector.
        /// </summary>
        [Serializable]
        public class Bar
        {
            public NvUIImage m_ImgLocker;
            public NvUILabel m_LblStaticAttr;
            public NvUILabel m_LblFrom;
            public NvUILabel m_LblTo;
            public NvUILabel m_LblFull;
            public NvUIImage m_ImgArrow;
            public NvUIProgressBar m_AttrBar;
        }

        /// <summary>
        /// Five rows, matched by index to the localization keys STR, WIZ, DEF, RES, DEX and to the
        /// fields t_str through t_dex.
        /// </summary>
        public Bar[] m_Attrs = new Bar[5];
        private NvLocalizationManager m_LocalizationMgr;
        public NvUIAttributeLockView m_AttributeLockView;
        private NvFormingProxy.FormingCharacter m_OriginChr;
        private NvFormingProxy.FormingCharacter m_TargetChr;

        private bool m_IsPlaying = false;



        

        void Awake()
        {
            m_LocalizationMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager; 
            string[] statics = new string[] 
            {
                m_LocalizationMgr.GetValue("STR"),
                m_LocalizationMgr.GetValue("WIZ"),
                m_LocalizationMgr.GetValue("DEF"),
                m_LocalizationMgr.GetValue("RES"),
                m_LocalizationMgr.GetValue("DEX")
            };
            string pointFull = m_LocalizationMgr.GetValue("PtsIsFull");
            int i = 0;
            // Labels are filled by position, so the array must hold no more than five rows, or
            // statics[i++] runs past its end.
            foreach (var bar in m_Attrs)
            {
                bar.m_LblStaticAttr.text = statics[i++];
                bar.m_LblFull.text = pointFull;
            }
        }

        #region 框架方法
        protected bool setVisibleCallback(Transform tr, object args)
        {
            bool flag = (bool)args;
            NvUIBase uibase = tr.GetComponent<NvUIBase>();
            if (uibase != null)
            {
                uibase.setVisible(flag);
                return true;
            }
            if (tr.collider != null)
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

        #region 接口方法
        public void Prepare(NvFormingProxy.FormingCharacter chr)
        {
            if (chr == null)
            {
                setVisible(false);
                m_OriginChr = null;
            }
            else
            {
                setVisible(true);
                // The five values are copied in the same fixed order as the rows; Step compares
                // target values against this array.
                origin_attr_pts = new int[] 
                { 
                    chr.t_str, 
                    chr.t_wiz, 
                    chr.t_def, 
                    chr.t_res, 
                    chr.t_dex
                };
                int i = 0;
                List<int> lockeds = new List<int>();
                // A null lockedAttrs means nothing is locked. Entries are row indexes, so {0, 3}
                // shows locks on the first and fourth rows.
                if (chr.lockedAttrs != null)
                {
                    lockeds.AddRange(chr.lockedAttrs);
                }
                foreach (var bar in m_Attrs)
                {
                    if (lockeds.Contains(i))
                    {
                        bar.m_ImgLocker.setVisible(true);
                    }
                    else
                    {
                        bar.m_ImgLocker.setVisible(false);
                    }
                    bar.m_LblFull.setVisible(false);
                    bar.m_LblTo.setVisible(false);
                    bar.m_LblFrom.text = origin_attr_pts[i].ToString();
                    bar.m_AttrBar.MaxValue = chr.single_max_pts;
                    bar.m_AttrBar.Value = (float)origin_attr_pts[i++];
                    
                }
                // A non-null m_OriginChr is what Reset needs to redraw, and what Step reads the
                // cap from.
                m_OriginChr = chr.Clone();
            }

        }

        public void ApplyLockStatus()
        {
            // Runs only while the view is visible. Lock icons come from the lock view's
            // ResultIndex, again as row indexes, with null meaning nothing is locked.
            if (visible)
            {
                foreach (var bar in m_Attrs)
                {
                    bar.m_ImgLocker.setVisible(false);
                }
                List<int> lockeds = new List<int>();
                if (m_AttributeLockView.ResultIndex != null)
                {
                    lockeds.AddRange(m_AttributeLockView.ResultIndex);
                }
                for (int i = 0; i < m_Attrs.Length; i++)
                {
                    Bar bar = m_Attrs[i];
                    if (lockeds.Contains(i))
                    {
                        bar.m_ImgLocker.setVisible(true);
                    }
                    else
                    {
                        bar.m_ImgLocker.setVisible(false);
                    }
                }
            }
        }

        public event EventHandler eventOnFinished;

        public void Play(NvFormingProxy.FormingCharacter target)
        {
            // A call while a run is in progress, or with a null target, is ignored.
            if (!m_IsPlaying && target != null)
            {
                m_IsPlaying = true;
                m_TargetChr = target.Clone();
                target_attr_pts = new int[] 
                { 
                    target.t_str, 
                    target.t_wiz, 
                    target.t_def, 
                    target.t_res, 
                    target.t_dex
                };
               
                // Starting at -1 makes the first Step move to row 0.
                m_step = -1;
                Step();
            }
        }
        int[] origin_attr_pts;
        int[] target_attr_pts;
        int m_step = 0;
        /// <summary>
        /// Moves to the next row and starts its tween, and returns false once all five rows are
        /// done. For example, origin 40 and target 55 shows a green 55 and tweens the bar from 40
        /// to 55; a lower target shows red, an equal one white.
        /// </summary>
        bool Step()
        {
            m_step++;
            if (m_step < 5)
            {
                Bar bar = m_Attrs[m_step];
                bar.m_LblTo.setVisible(true);
                string color = "[ffffff]";
                if (target_attr_pts[m_step] > origin_attr_pts[m_step])
                {
                    color = "[00ff00]";
                }
                else if (target_attr_pts[m_step] < origin_attr_pts[m_step])
                {
                    color = "[ff0000]";
                }
                bar.m_LblTo.text = color + (target_attr_pts[m_step]).ToString();
                // The full label compares against the origin character's cap, which Prepare also
                // used as the bar maximum.
                if (target_attr_pts[m_step] >= m_OriginChr.single_max_pts)
                {
                    bar.m_LblFull.setVisible(true);
                }
                // iTween calls OnSpinUpdate and OnSpinFinished by name on this game object, and
                // OnSpinFinished calls Step again, so the rows play strictly one after another.
                iTween.ValueTo(gameObject,
                    iTween.Hash(
                        "from", (float)origin_attr_pts[m_step],
                        "to", (float)target_attr_pts[m_step],
                        "time", 0.5f,
                        "easetype", iTween.EaseType.linear,
                        "oncompletetarget", gameObject,
                        "oncomplete", "OnSpinFinished",
                        "onupdate", "OnSpinUpdate"));
                return true;
            }
            else
            {
                return false;
            }
        }

        void OnSpinUpdate(float val)
        {
            // m_step still points at the row whose tween is running, since only Step advances it.
            Bar bar = m_Attrs[m_step];
            bar.m_AttrBar.Value = val;
        }

        void OnSpinFinished()
        {
            if (!Step())
            {
                m_IsPlaying = false;
                // The played target becomes the stored origin. origin_attr_pts itself is rebuilt
                // only by Prepare or Reset.
                m_OriginChr = m_TargetChr;
                m_TargetChr = null;
                target_attr_pts = null;
                if (eventOnFinished != null)
                {
                    eventOnFinished(this, EventArgs.Empty);
                }
            }
        }

        public void Reset()
        {
            // Does nothing until Prepare has stored a character. It hides the result labels and
            // redraws the bars from the stored origin.
            if (m_OriginChr != null)
            {
                origin_attr_pts = new int[] 
                { 
                    m_OriginChr.t_str, 
                    m_OriginChr.t_wiz, 
                    m_OriginChr.t_def, 
                    m_OriginChr.t_res, 
                    m_OriginChr.t_dex
                };
                int i = 0;
                foreach (var bar in m_Attrs)
                {
                    bar.m_LblFull.setVisible(false);
                    bar.m_LblTo.setVisible(false);
                    bar.m_LblFrom.text = origin_attr_pts[i].ToString();
                    bar.m_AttrBar.MaxValue = m_OriginChr.single_max_pts;
                    bar.m_AttrBar.Value = (float)origin_attr_pts[i++];
                }
            }
        }
    #endregion
}
