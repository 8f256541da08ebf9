/*
 * Keeps a five-flag collector row for one collector symbol type, saved in PlayerPrefs as a string
 * of '0' and '1'. The key combines baseCollectionKey, the current input mode and the symbol type.
 * GetCollector loads the string, treating a full '11111' as empty, turns it into collectorGrid and
 * redraws the collector slots, with uncollected ones darkened. SaveCollector writes the current
 * flags, or all zeros on reset. HandleInputUpdate sets the input mode before loading, because the
 * key depends on it. ProcessCollect stores the completion callback and starts the StartCollection
 * coroutine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using _Core._Scripts.Utility;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace XR
{
    public partial class XR_TruePersisitantManager : MonoBehaviour
    {
        [SerializeField] SymbolType collectorSymbolType;
        [SerializeField] protected float collectInterval = 1;
        [SerializeField] XRGameController gameController;
        [SerializeField] protected XR_Grid modularGrid;



        [SerializeField] bool resetCollectorOnStart;

        Action EventCollectFinished;

        /// <summary>
        /// Matches collectorGrid only after a conversion, so SaveCollector converts before it
        /// writes.
        /// </summary>
        private string BinaryString = "00000";
        /// <summary>
        /// Its length of 5 sets the length of the stored string and the number of collector slots
        /// that are read.
        /// </summary>
        private bool[] collectorGrid = new bool[5];
        public bool[] CollectorGrid => collectorGrid;

        const string baseCollectionKey = "XR_baseGameGridCollector";

        private int currentWager;

        InputMode currentInputMode;

        [SerializeField] private List<SkeletonAnimation> collectorSlotSpines;
        [SerializeField] private List<AnimationReferenceAsset> collectorSlotAnimationBasedOnRow;
        [SerializeField] private List<XR_GridSlot> collectorSlotSymbols;

        private const int DEFAULT_LAYER_ORDER = 0;
        private const int FORWARD_LAYER_ORDER = 5;
        private const int TRIGGERED_LAYER_ORDER = 15;

        private void Update()
        {
            // Pressing R clears every flag and spine state and saves zeros for the current key.
            if(Input.GetKeyDown(KeyCode.R))
            {
                ResetAllAnimationsToStatic();
            }
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
        }

        public void ConvertGridToBinary(bool emptyGrid = false)
        {
            StringBuilder sb = new StringBuilder(collectorGrid.Length);

            if (emptyGrid)
            {
                // Writes zeros without touching collectorGrid, so a reset save leaves the
                // in-memory flags unchanged.
                sb.Append('0', collectorGrid.Length);
            }
            else 
            { 
                for (int i = 0; i < collectorGrid.Length; i++)
                {
                    sb.Append(collectorGrid[i] ? '1' : '0');
                }
            }

            BinaryString = sb.ToString();
        }

        private void ConvertBinaryToGrid()
        {
            string binary = BinaryString ?? new string('0', collectorGrid.Length);

            // Strings of the wrong length are padded or cut to 5: for example, "101" becomes
            // "10100" and "1010111" becomes "10101".
            if (binary.Length != collectorGrid.Length)
            {
                if (binary.Length < collectorGrid.Length)
                    binary = binary.PadRight(collectorGrid.Length, '0');
                else
                    binary = binary.Substring(0, collectorGrid.Length);
            }

            // Any character other than '1' reads as false. A new array replaces the old one, so
            // earlier CollectorGrid references go stale.
            collectorGrid = binary.Select(c => c == '1').ToArray();
        }

        private void ResetAllAnimationsToStatic()
        {
            for (int i = 0; i < collectorGrid.Length; i++)
            {
                collectorGrid[i] = false;
            }

            for (int i = 0; i < collectorSlotSpines.Count; i++)
            {
                if (collectorSlotSpines[i] != null)
                {
                    collectorSlotSpines[i].ClearState();
                }
            }

            for (int i = 0; i < collectorGrid.Length; i++)
            {
                // Indexes collectorSlotSymbols by the grid length, so that list needs at least
                // five entries.
                collectorSlotSymbols[i].Appear(false);
                collectorSlotSymbols[i].Darken(true, false);
            }

            SaveCollector(true);
        }

        private void SetAnimation()
        {
            for (int i = 0; i < collectorGrid.Length; i++)
            {
                collectorSlotSymbols[i].SetSymbol(collectorSymbolType);
                collectorSlotSymbols[i].AppearRaw();
                // Collected slots stay lit and uncollected ones are darkened.
                collectorSlotSymbols[i].Darken(!collectorGrid[i], false);
                UnityEngine.Debug.Log($"Set Animation for collector slot {i} to collected state: {collectorGrid[i]}");
            }
        }

        public void ProcessCollect(Action onFinishedCollection, XR_Grid grid, bool inFeature = false)
        {

            // Wrapping the callback lets a null onFinishedCollection pass without a check at the
            // call site.
            EventCollectFinished = () => onFinishedCollection?.Invoke();
            StartCoroutine(StartCollection(inFeature, grid));
        }

        public void ResetPlayerPrefs()
        {
            SaveCollector(true);
        }

        #region Helpers

        public static Vector2Int GetCoord(int index)
        {
            // For example, index 7 gives column 2 and row 1.
            return new Vector2Int(index % 5, index / 5); // x = column, y = row
        }

        public void ResetTriggeredCollectors()
        {
            for(int i = 0; i < collectorGrid.Length; i++)
            {
                collectorGrid[i] = false;
            }

            // Unlike a reset save, this clears the real flags first, so memory and storage both
            // end up all false.
            SaveCollector(false);
            SetAnimation();
        }

        public bool HasEnoughCollected()
        {
            // True only when all five flags are set. Because GetCollector turns a stored "11111"
            // into zeros, a full row does not survive a reload.
            return collectorGrid.All(b => b);
        }

        #endregion

        public void HandleInputUpdate(InputMode input)
        {
            currentInputMode = input;
            GetCollector();
        }

        public void SaveCollector(bool resetCollectorGrid = false)
        {
            string key = $"{baseCollectionKey}_{currentInputMode}_{collectorSymbolType.ToString()}";

            ConvertGridToBinary(resetCollectorGrid);
            PlayerPrefs.SetString(key, BinaryString);
        }

        public void GetCollector()
        {
            string key = $"{baseCollectionKey}_{currentInputMode}_{collectorSymbolType.ToString()}";
            var blarg = PlayerPrefs.GetString(key, "00000");

            // A fully collected row loads as empty, so a completed collector starts over on the
            // next load.
            if(blarg == "11111")
            {
                blarg = "00000";
            }

            BinaryString = blarg;
            ConvertBinaryToGrid();
            // The slots are redrawn right after loading, so changing the input mode updates the
            // visuals to that mode's saved state.
            SetAnimation();
        }
    }
}
