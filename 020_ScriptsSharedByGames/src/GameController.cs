/// <summary>
/// The old name of the game controller's states: where a game is between plays (IDLE), in a play,
/// or in a bonus.
/// </summary>
public static class GameController
{
    public enum GameState
    {
        IDLE,
        PLAYING,
        BONUS,
    }
}
