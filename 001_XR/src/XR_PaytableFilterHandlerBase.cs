/*
 * Holds the subset of a paytable array that passes a check defined by a subclass. Update rebuilds
 * that subset from a full array and exposes it through PaytableValues.
 */
using System;
using System.Collections.Generic;

namespace XR
{
    public abstract class XR_PaytableFilterHandlerBase<PAYTABLE> where PAYTABLE : class
    {
        protected string formIDFilter;

        private PAYTABLE[] paytableValues;
        public PAYTABLE[] PaytableValues => paytableValues;

        /// <summary>
        /// A reused scratch list that collects matches before they are copied into the array.
        /// </summary>
        private List<PAYTABLE> paytableValuesAuxList = new List<PAYTABLE>();

        public XR_PaytableFilterHandlerBase(string formIDFilter)
        {
            this.formIDFilter = formIDFilter;
        }

        public void Update(PAYTABLE[] paytable)
        {
            int validationCounter = 0;
            paytableValuesAuxList.Clear();
            // A null argument throws here, and an empty one produces a zero-length result.
            for (int i = 0; i < paytable.Length; i++)
            {
                if (PaytableValidation(paytable[i]))
                {
                    paytableValuesAuxList.Add(paytable[i]);
                    validationCounter++;
                }
            }

            if (paytableValues == null)
            {
                paytableValues = new PAYTABLE[validationCounter];
            }
            else if (paytableValues.Length != validationCounter)
            {
                // The array is reallocated only when the match count changes. With five entries of
                // which three match, it ends with length 3.
                Array.Resize(ref paytableValues, validationCounter);
            }

            for (int i = 0; i < validationCounter; i++)
            {
                paytableValues[i] = paytableValuesAuxList[i];
            }
        }

        protected abstract bool PaytableValidation(PAYTABLE paytable);
    }
}
