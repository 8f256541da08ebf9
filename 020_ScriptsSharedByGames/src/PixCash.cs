/// <summary>
/// Pix cash-in from the game's button bar; its members come with the games that call them.
/// </summary>
public static class PixCash
{
}
