using UnityEngine;
using UnityEngine.Video;

namespace Lobby
{
    /// <summary>
    /// A game the lobby shows: its title, tag, demo videos and where they load from.
    /// </summary>
    public class LobbyGameData : ScriptableObject
    {
        public string gameTitle;
        public string gameTag;
        public bool AvailableAtVersion = true;
        public VideoClip[] videos = new VideoClip[0];

        public string LobbyVideoPath => gameTag + "/LobbyVideo";

        public string LobbyIdleVideoPath => gameTag + "/LobbyIdleVideo";

        public string getVideoPath(string mode)
        {
            return gameTag + "/LobbyVideo_" + mode;
        }
    }
}
