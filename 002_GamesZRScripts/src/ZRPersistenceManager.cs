/*
 * Stores collector counts in PlayerPrefs under a key built from a fixed prefix, the current input
 * mode and the symbol, so each input mode keeps its own counts; missing keys read as 0.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRPersistenceManager : MonoBehaviour
    {
        // PlayerPrefs
        private const string baseCollectionKey = "ZRBaseGameGridCollector";
        private InputMode currentInputMode;

        public void HandleInputUpdate(InputMode input)
        {
            currentInputMode = input;
        }

        public void SaveCollector(SymbolType symbolID, int collectorCount)
        {
            PlayerPrefs.SetInt($"{baseCollectionKey}_{currentInputMode}_{symbolID}", collectorCount);
        }

        public int GetCollector(SymbolType symbolID)
        {
            return PlayerPrefs.GetInt($"{baseCollectionKey}_{currentInputMode}_{symbolID}", 0);
        }
    }
}
