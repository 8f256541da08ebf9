/*
 * Serializable record tying a prize kind to its jackpot object, value text and prize.
 */
using System;
using TMPro;
using UnityEngine;

namespace CT
{
    [Serializable]
    public class JackpotMeterHandler
    {
        public PrizeKind PrizeKind;
        public GameObject jackpotGO;
        public TextMeshPro jackpotValueText;
        public int jackpotPrize;
    }
}
