using System.Collections;
using _Core._Scripts.Utility;
using UnityEngine;

namespace XR
{
    public partial class XR_TruePersisitantManager
    {
        /// <summary>
        /// Each slot of grid showing the collector symbol marks its column collected: the column's
        /// collector slot plays the animation of the slot's row and lights up. The row is saved
        /// and EventCollectFinished raised after collectInterval. inFeature collects without
        /// waiting.
        /// </summary>
        private IEnumerator StartCollection(bool inFeature, XR_Grid grid)
        {
            bool collected = false;
            for (int i = 0; i < grid.slotsList.Count; i++)
            {
                if (grid.slotsList[i].Symbol != collectorSymbolType) continue;

                Vector2Int coord = GetCoord(i);
                if (coord.x >= collectorGrid.Length || collectorGrid[coord.x]) continue;

                collectorGrid[coord.x] = true;
                collected = true;
                if (coord.x < collectorSlotSpines.Count && collectorSlotSpines[coord.x] != null && coord.y < collectorSlotAnimationBasedOnRow.Count)
                {
                    collectorSlotSpines[coord.x].AnimationState.SetAnimation(0, collectorSlotAnimationBasedOnRow[coord.y], false);
                }
                collectorSlotSymbols[coord.x].SetSortingOrder(TRIGGERED_LAYER_ORDER);
                collectorSlotSymbols[coord.x].Darken(false, !inFeature);
            }

            SaveCollector(false);
            if (collected && !inFeature)
            {
                yield return WaitForSecondsCustom.Get(collectInterval);
            }
            EventCollectFinished?.Invoke();
        }
    }
}
