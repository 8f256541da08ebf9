/// <summary>
/// The categories of the games' and the lobby's log lines.
/// </summary>
public enum GameLogCategory
{
    Autoplay,
    BONUS,
    BONUS_LAYOUT,
    BUTTON_BAR,
    Buttons,
    COINS,
    DEFINITIONS,
    FREE_SPINS,
    Feature,
    Flow,
    GAME_LOGIC,
    GAME_TERMINAL,
    HACKS,
    INFRA,
    LOADING,
    LOBBY,
    Logic,
    Operator,
    RENDERING,
    Reels,
    SOUND,
    STATE_ENGINE,
    USER_INPUT,

    Bonus = BONUS,
}
