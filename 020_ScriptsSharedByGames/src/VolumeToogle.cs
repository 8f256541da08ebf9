/// <summary>
/// The game's volume button: its animation is held while the info page is open.
/// </summary>
public class VolumeToogle : Singleton<VolumeToogle>
{
    public bool transitionAnimationEnabled = true;

    public void SetTransitionAnimtionOnInfoPage(bool enable)
    {
        transitionAnimationEnabled = enable;
    }
}
