using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The video deck of a game: one of its windows open at a time (ChangeWindow), and the look-up
/// layer over them, which TurnOffLookup hides.
/// </summary>
public class GameVideoDeckControllerBase<TController, TLayout, TButtonBar, TWindow> : MonoBehaviour
    where TController : AbstractGameController
    where TLayout : AbstractGameLayout
    where TButtonBar : MonoBehaviour
    where TWindow : CanvasGroupVideoDeckWindow
{
    [SerializeField] protected TWindow[] windows = new TWindow[0];
    [SerializeField] protected CanvasGroup lookup;

    protected TController gameController;

    private TWindow currentWindow;

    protected virtual void Start()
    {
        gameController = Singleton<AbstractGameController>.InstanceAs<TController>();
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Closes the open window and opens the one of that name; force opens it again when it is
    /// already open. onChanged is called once it is open.
    /// </summary>
    public void ChangeWindow(string windowName, bool animated, bool force, Action onChanged)
    {
        TWindow window = windows.FirstOrDefault(w => w.name == windowName);
        if (window == null || (window == currentWindow && window.IsOpen && !force))
        {
            onChanged?.Invoke();
            return;
        }
        if (currentWindow != null && currentWindow != window)
            currentWindow.Close(animated);
        currentWindow = window;
        window.Open(animated, onChanged);
    }

    public void TurnOffLookup()
    {
        if (lookup == null) return;
        lookup.alpha = 0f;
        lookup.blocksRaycasts = false;
    }
}
