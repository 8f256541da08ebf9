/*
 * Serializable value pairing a list of line match patterns with a bonus-triggering flag.
 */
using System.Collections.Generic;
using static PaytableValues.Logic;

namespace XR
{
    [System.Serializable]
    public struct XR_WinlineControllerData
    {
        /// <summary>
        /// Copies of this struct share the same list instance.
        /// </summary>
        public List<LineMatchPattern> lineMatchPattern;
        public bool bonusTriggering;
    }
}
