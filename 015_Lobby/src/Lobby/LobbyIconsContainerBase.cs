using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lobby
{
    /// <summary>
    /// Base class for all lobby icon containers (paginated and scroll-based).
    /// </summary>
    public abstract class LobbyIconsContainerBase : MonoBehaviour
    {
        public Action<Vector3> onLocalPositionUpdated;
        /// <summary>
        /// Disabled containers are parked at this local x. Enabling always puts them back at 0.
        /// </summary>
        private const float OFFSET_POSITION = 1440f;

        /// <summary>
        /// Sets the games list to display.
        /// </summary>
        public abstract void SetGamesList( List<LobbyGameData> gameData );

        /// <summary>
        /// Sets whether icons in this container are interactable.
        /// </summary>
        public abstract void SetIconsIteractable( bool value, bool affectAlpha = true );

        /// <summary>
        /// Shows or hides the container (GameObject activation).
        /// </summary>
        public virtual void SetContainerEnabled( bool enabled )
        {
            // The position is set before activation, so the container never appears at a stale x.
            if ( enabled )
            {
                SetLocalPositionX( 0f );
                gameObject.SetActive( true );
            }
            else
            {
                SetLocalPositionX( OFFSET_POSITION );
                gameObject.SetActive( false );
            }
        }

        public float GetPositionX => gameObject.transform.localPosition.x;

        public void SetLocalPosition( Vector3 position )
        {
            transform.localPosition = position;
            onLocalPositionUpdated?.Invoke( transform.localPosition );
        }

        public void SetLocalPositionX( float positionX )
        {
            transform.localPosition = new Vector3( positionX, transform.localPosition.y, transform.localPosition.z );
            onLocalPositionUpdated?.Invoke( transform.localPosition );
        }
    }
}
