/*
 * Runs the collect step for the train collector symbol and stores collector counts in PlayerPrefs.
 * ProcessCollect keeps the callback and starts a coroutine. The coroutine runs the collector
 * controller's collect only when the grid's current symbols include that symbol, then invokes the
 * callback either way. Saved counts are keyed by input mode and symbol, so HandleInputUpdate sets
 * which key a save or load uses.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;

public class XR_CollectablesManager : MonoBehaviour
{
    [SerializeField] private SymbolType trainCollector;
    [SerializeField] private XR.XR_CollectorController trainCollectorController;
    [SerializeField] private XR.XR_Grid grid;
    [SerializeField] private XR.XRGameController gameController;

    private Action EventCollectFinished;

    private const string baseCollectionKey = "XR_baseGameGridCollector";

    private int currentWager;

    private InputMode currentInputMode;

    private void Start()
    {

    }

    private void OnDestroy()
    {

    }

    public void ProcessCollect(Action onFinishedCollection)
    {
        // Kept in a field, so a second ProcessCollect replaces the callback that any earlier
        // collection still running will invoke.
        EventCollectFinished = () =>
        {
            onFinishedCollection?.Invoke();
        };

        StartCoroutine(StartCollection());
    }

    public void ResetPlayerPrefs()
    {
        SaveCollector(trainCollector, 0);
    }

    private IEnumerator StartCollection()
    {
        if (grid.currentData.symbols.Contains(trainCollector))
        {
            yield return trainCollectorController.StartCollect(trainCollector);
        }

        EventCollectFinished?.Invoke();

        yield return null;
    }

    public bool HasCollectables(SymbolType[] symbols)
    {
        if (symbols.Contains(trainCollector))
        {
            return true;
        }

        return false;
    }

    public void HandleWeagerUpdate(int wager) 
    { 
        currentWager = wager;
    }

    public void HandleInputUpdate(InputMode input) 
    { 
        currentInputMode = input;
    }

    public void SaveCollector(SymbolType symbolID, int collectorCount)
    {
        // For example, input mode M and symbol S give the key XR_baseGameGridCollector_M_S.
        string value = baseCollectionKey + "_" + currentInputMode.ToString() + "_" + symbolID.ToString();
        PlayerPrefs.SetInt(value, collectorCount);
    }

    public int GetCollector(SymbolType symbolID)
    {
        string key = baseCollectionKey + "_" + currentInputMode.ToString() + "_" + symbolID.ToString();
        // Returns 0 when nothing has been saved under the key.
        return PlayerPrefs.GetInt(key, 0);
    }
}
