/*
 * Gives collector components a saved state of type T, kept in prefs under prefsSaveName. Start
 * subscribes to the game controller's scene-loaded event. Each load creates a new prefs
 * controller, listens for its changes and at once passes the current state to OnStateChanged,
 * which subclasses implement. The other members return 0 or do nothing unless overridden.
 */
using System;
using _Core._Scripts.Utility;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace XR
{
    public abstract class XR_AbstractCollectorController<T> : MonoBehaviour where T : class, new()
    {
        [SerializeField]
        protected string prefsSaveName;
        protected StatePrefsController<T> CollectorsState;

        public virtual int CurrentCollectCount => 0;

        public event Action EvtCollectProgressUpdated;

        protected virtual void OnDestroy()
        {
            if (CollectorsState != null)
            {
                CollectorsState.OnStateChanged -= OnStateChanged;
            }

            // Detaches from the game controller only if an instance still exists.
            Singleton<AbstractGameController>.IfInstanceNotNull(gameController =>
            {
                gameController.OnSceneLoadedEvent -= OnSceneLoaded;
            });
        }

        protected virtual void Start()
        {
            Singleton<AbstractGameController>.Instance.OnSceneLoadedEvent += OnSceneLoaded;
        }

        protected virtual void OnSceneLoaded()
        {
            CollectorsState = new StatePrefsController<T>(Singleton<AbstractGameController>.Instance, prefsSaveName);
            CollectorsState.OnStateChanged += OnStateChanged;
            // Passing the loaded state right away lets subclasses match the saved state without
            // waiting for a change.
            OnStateChanged(CollectorsState.CurrentState);
        }

        public virtual void SaveCollectorsState()
        {

        }

        protected abstract void OnStateChanged(T state);

        public virtual int GetProgress(Vector2Int position)
        {
            return 0;
        }

        public virtual void SetProgress(Vector2Int position, int value)
        {

        }

        public virtual void ProcessCollect(Action onFinishedCollection)
        {
        }

        protected void InvokeProgressUpdatedEvent()
        {
            EvtCollectProgressUpdated?.Invoke();
        }
    }

    [Serializable]
    public class CollectableState
    {
        public int CollectCount;
    }
}
