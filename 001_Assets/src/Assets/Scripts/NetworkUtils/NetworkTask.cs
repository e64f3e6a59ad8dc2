/*
 * Holds one scheduled network request, with its id, arguments, receiver and data object, plus a
 * private timer that tick advances each frame and reset zeroes.
 */
using UnityEngine;

namespace NetworkUtils
{
    #region NvNetworkUtils

    //----------------------------------------------------------------------------------------

    public class NetworkTask
    {
        public uint             id;
        public NetworkArgument  arg;

        public float            schedularGapSec;
        public bool             processOnlyOnDataChanged;
        public INetworkListener recevier;
        public System.Object   dataObj;

        /// <summary>
        /// Adds dt to the timer and returns true once it strictly exceeds schedularGapSec, then
        /// zeroes it and drops any overshoot; with a gap of 1.0 and dt of 0.4, the timer reads 0.4,
        /// 0.8 and 1.2, so the third call returns true.
        /// </summary>
        public bool tick(float dt)
        {
            bool bl = false;
            this.ticking += dt;
            if (this.ticking > this.schedularGapSec)
            {
                this.ticking = 0.0f;
                bl = true;
            }
            return bl;
        }

        public void reset()
        {
            this.ticking = 0.0f;
        }

        private float           ticking;
    }

    #endregion

}
