/*
 * Wraps one VideoPlayer for the lobby: a clip is assigned, played, then stopped and cleared.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

namespace Lobby
{
    /// <summary>
    /// The lobby's demo video player.
    /// </summary>
    public class LobbyDemoVideo : MonoBehaviour
    {
        public VideoPlayer videoPlayer;

        /// <summary>
        /// Runs as a coroutine that only assigns the clip and ends at once.
        /// </summary>
        public IEnumerator PrepareVideo(VideoClip clip)
        {
            videoPlayer.clip = clip;
            yield break;
        }

        public void PlayVideo()
        {
            videoPlayer.Play();
        }

        public void StopAndRemoveVideo()
        {
            videoPlayer.Stop();
            videoPlayer.clip = null;
        }
    }
}
