/*
 * Base component for collector features whose state of type T is persisted under prefsSaveName. On
 * each scene load it builds a StatePrefsController, subscribes the subclass's OnStateChanged to it
 * and pushes the current state once. On destroy it removes both subscriptions. The progress, save
 * and collect members do nothing here and are meant to be overridden.
 */
using System;
using UnityEngine;

namespace CT
{
    public abstract class CT_AbstractCollectorController<T> : MonoBehaviour
    where T : class, new()
    {
        [SerializeField] protected string prefsSaveName;
        protected StatePrefsController<T> CollectorsState;
        public event Action EvtCollectProgressUpdated;
        public virtual int CurrentCollectCount => 0;
        protected abstract void OnStateChanged(T state);

        protected virtual void Start()
        {
            Singleton<AbstractGameController>.Instance.OnSceneLoadedEvent += OnSceneLoaded;
        }
        
        protected virtual void OnDestroy()
        {
            if (CollectorsState != null)
            {
                CollectorsState.OnStateChanged -= OnStateChanged;
            }

            Singleton<AbstractGameController>.IfInstanceNotNull(gameController =>
            {
                gameController.OnSceneLoadedEvent -= OnSceneLoaded;
            });
        }

        protected virtual void OnSceneLoaded()
        {
            CollectorsState = new StatePrefsController<T>(Singleton<AbstractGameController>.Instance, prefsSaveName);
            CollectorsState.OnStateChanged += OnStateChanged;
            // Calling the handler directly makes the subclass apply the loaded state at once
            // instead of waiting for the first change event.
            OnStateChanged(CollectorsState.CurrentState);
        }

        public virtual void SaveCollectorsState()
        {
        }
        
        public virtual int GetProgress(Vector2Int position)
        {
            return 0;
        }

        public virtual void SetProgress(Vector2Int position, int value)
        {
        }
        
        public virtual void ProcessCollect(Action onFinishedCollection) {
        }

        protected void InvokeProgressUpdatedEvent()
        {
            EvtCollectProgressUpdated?.Invoke();
        }

    }
}
