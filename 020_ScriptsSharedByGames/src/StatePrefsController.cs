using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A state kept in the player preferences as JSON, under the owner's type and a name, so each
/// game keeps its own. A state not saved yet is a new T.
/// </summary>
public class StatePrefsController<T> where T : class, new()
{
    private readonly string key;

    public T CurrentState { get; private set; }

    public event Action<T> OnStateChanged;

    public StatePrefsController(MonoBehaviour owner, string prefsSaveName)
    {
        key = owner.GetType().Name + "_" + prefsSaveName;
        string json = PlayerPrefs.GetString(key, null);
        CurrentState = string.IsNullOrEmpty(json) ? new T() : JsonConvert.DeserializeObject<T>(json) ?? new T();
    }
}
