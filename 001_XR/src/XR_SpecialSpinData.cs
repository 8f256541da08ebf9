/*
 * Two serializable data holders for bonus results. SpecialSpinData records a spin's raw index, an
 * index into bonus data, a base and a feature bonus, each as a type and a value, plus a reel
 * position. BonusData pairs one bonus type with one value.
 */
using System;
using UnityEngine;

namespace XR
{
    [Serializable]
    public class SpecialSpinData
    {
        public int     RawIndex;
        public int     BonusDatasIndex;
        public BonusType BaseBonusType;
        public int               BaseBonusValue;
        public BonusType         FeatureBonusType;
        public int               FeatureBonusValue;
        public int               SymbolPositionOnReel;
        /// <summary>
        /// The constructor does not set SymbolPositionOnReel, so it stays at the int default of 0
        /// unless assigned afterwards.
        /// </summary>
        public SpecialSpinData(int rawIndex, int bonusDatasIndex, BonusType baseBonusType, int baseBonusValue,
            BonusType              featureBonusType, int featureBonusValue)
        {
            BonusDatasIndex = bonusDatasIndex;
            RawIndex = rawIndex;
            BaseBonusType = baseBonusType;
            BaseBonusValue = baseBonusValue;
            FeatureBonusType = featureBonusType;
            FeatureBonusValue = featureBonusValue;
        }
    }
    
    [Serializable]
    public class BonusData
    {
        public int       Value;
        public BonusType Type;
        public BonusData(BonusType type, int value)
        {
            Type  = type;
            Value = value;
        }

        /// <summary>
        /// Formats as the type name, a colon and the value; for example, a value of 25 gives
        /// "&lt;type name&gt;: 25".
        /// </summary>
        public override string ToString()
        {
            return $"{Type}: {Value}";
        }
    }
}
