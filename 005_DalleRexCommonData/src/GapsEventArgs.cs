/*
 * Carries a site object and its gap list to event handlers; the constructor does not set
 * messagesSent or allMessagesSent, so they start at 0 and false.
 */
using System;
using System.Collections.Generic;
using DalleRex.CommonData;

namespace DalleRex.CommonData
{
    public class GapsEventArgs : EventArgs
    {
        public PWObject		sitePWObject;
        public List<Gaps>	gapList;
        public int			messagesSent;
        public bool allMessagesSent;

        public GapsEventArgs(PWObject objPWObject, List<Gaps> objGapInfo) {
            sitePWObject = objPWObject;
            gapList = objGapInfo;
        }
    }
}
