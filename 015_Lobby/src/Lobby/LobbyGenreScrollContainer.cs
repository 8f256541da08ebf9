/*
 * Builds a vertical scrolling list of game icons. Each SetGamesList call destroys the previous
 * icons, instantiates one prefab per game under contentParent and scrolls back to the top. The
 * spawned icons are kept so interactability can be switched on all of them and callers can reach
 * them for score updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lobby
{
    /// <summary>
    /// Base class for vertical scroll containers that display game icons by genre.
    /// </summary>
    public abstract class LobbyGenreScrollContainer : LobbyIconsContainerBase
    {
        [Header( "Scroll references" )]
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Transform contentParent;

        [Header( "Icon prefab" )]
        [SerializeField] private LobbyGameIcon gameIconPrefab;

        private readonly List<LobbyGameIcon> spawnedIcons = new List<LobbyGameIcon>();

        /// <summary>
        /// Unlike the base version this only toggles activation and leaves the X position
        /// untouched.
        /// </summary>
        public override void SetContainerEnabled( bool enabled )
        {
            gameObject.SetActive( enabled );
        }

        public override void SetGamesList( List<LobbyGameData> gameData )
        {
            ClearIcons();

            // Null or empty input leaves the container with no icons, since the old ones were
            // already cleared.
            if ( gameData == null || gameData.Count == 0 )
                return;

            foreach ( var data in gameData )
            {
                var icon = Instantiate( gameIconPrefab, contentParent );
                icon.Setup( data );
                spawnedIcons.Add( icon );
            }

            // Reset scroll position to top
            if ( scrollRect != null )
            {
                // In ScrollRect's normalized vertical scale, 1 is the top.
                scrollRect.verticalNormalizedPosition = 1f;
            }
        }

        public override void SetIconsIteractable( bool value, bool affectAlpha = true )
        {
            foreach ( var icon in spawnedIcons )
            {
                icon.setInteractable( value, affectAlpha );
            }
        }

        /// <summary>
        /// Gets all spawned game icons for score updates.
        /// </summary>
        public List<LobbyGameIcon> GetSpawnedIcons()
        {
            // This is the live list: the next SetGamesList empties and refills it.
            return spawnedIcons;
        }

        private void ClearIcons()
        {
            foreach ( var icon in spawnedIcons )
            {
                if ( icon != null )
                {
                    Destroy( icon.gameObject );
                }
            }

            spawnedIcons.Clear();
        }
    }
}
