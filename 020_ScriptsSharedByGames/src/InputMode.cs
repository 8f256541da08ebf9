/// <summary>
/// Where a game's tickets come from. Server (the default) is the cabinet's server, under all its
/// spellings; Local is the sample tickets shipped with the game; MANUAL is symbols set by hand.
/// </summary>
public enum InputMode
{
    Server,
    Local,
    MANUAL,

    SERVER = Server,
    CABINET = Server,
    Remote = Server,
    ReadingData = Server,
    AUTOMATIC = Server,
    LOCAL = Local,
    LocalSamples = Local,
}
