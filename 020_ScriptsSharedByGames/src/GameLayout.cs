/// <summary>
/// The game layout the games' layouts build on.
/// </summary>
public class GameLayout : AbstractGameLayout
{
}
