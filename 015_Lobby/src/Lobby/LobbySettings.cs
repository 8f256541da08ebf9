using UnityEngine;

namespace Lobby
{
    /// <summary>
    /// The games shipped for the lobby: the three games built in (XR, ZR and CT), by the title the
    /// server lists them under.
    /// </summary>
    public class LobbySettings : ScriptableObject
    {
        public LobbyGameData[] Games = { Game("XR", "xr"), Game("ZR", "zr"), Game("CT", "ct") };

        private static LobbyGameData Game(string title, string tag)
        {
            LobbyGameData game = CreateInstance<LobbyGameData>();
            game.gameTitle = title;
            game.gameTag = tag;
            game.name = title;
            return game;
        }
    }
}
