/*
 * Serializable record of a list of line match patterns and a bonusTriggering flag.
 */
using System.Collections.Generic;

namespace CT
{
    [System.Serializable]
    public struct CT_WinlineControllerData
    {
        public List<PaytableValues.Logic.LineMatchPattern> lineMatchPattern;
        public bool bonusTriggering;
    }
}
