using UnityEngine;

/// <summary>
/// A video-deck window of a game, with the game's controller, layout and button bar.
/// </summary>
public class GameVideoDeckWindowBase<TController, TLayout, TButtonBar> : CanvasGroupVideoDeckWindow
    where TController : AbstractGameController
    where TLayout : AbstractGameLayout
    where TButtonBar : MonoBehaviour
{
    [SerializeField] protected TButtonBar buttonBar;

    protected TController gameController;
    protected TLayout layout;

    protected virtual void Start()
    {
        gameController = Singleton<AbstractGameController>.InstanceAs<TController>();
        layout = Singleton<AbstractGameLayout>.InstanceAs<TLayout>();
    }
}
