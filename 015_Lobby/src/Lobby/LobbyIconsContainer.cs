/*
 * Holds a pair of game icons and shows none, one or both of them. It reports which icons are
 * active through onIconsStateUpdated and every position change through onLocalPositionUpdated.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Lobby
{
    public class LobbyIconsContainer : MonoBehaviour
    {
        /// <summary>
        /// Both callbacks are invoked without a null check, so a listener must be attached before
        /// any setter or Setup method runs, or the call throws.
        /// </summary>
        public Action<Vector3> onLocalPositionUpdated;
        public Action<bool, bool> onIconsStateUpdated;

        [SerializeField] private LobbyGameIcon firstIcon;
        [SerializeField] private LobbyGameIcon secondIcon;

        public LobbyGameIcon GetFirstIcon => firstIcon;
        public LobbyGameIcon GetSecondIcon => secondIcon;
        public float GetPositionX => gameObject.transform.localPosition.x;

        public void SetLocalPosition( Vector3 position )
        {
            transform.localPosition = position;
            onLocalPositionUpdated.Invoke(transform.localPosition);
        }

        public void SetLocalPositionX( float positionX )
        {
            transform.localPosition = new Vector3( positionX, transform.localPosition.y, transform.localPosition.z );
            onLocalPositionUpdated.Invoke(transform.localPosition);
        }


        public void SetupEmpty()
        {
            firstIcon.SetGameObjectActive(false);
            secondIcon.SetGameObjectActive(false);
            // The two flags are the active state of the first and the second icon.
            onIconsStateUpdated.Invoke(false, false);
        }

        public void SetupOneIcon( LobbyGameData data )
        {
            firstIcon.SetGameObjectActive(true);
            secondIcon.SetGameObjectActive(false);
            // The icons are activated and their state reported before Setup fills in the data.
            onIconsStateUpdated.Invoke(true, false);
            
            firstIcon.Setup( data );
        }

        public void SetupTwoIcons( LobbyGameData firstData, LobbyGameData secondData )
        {
            firstIcon.SetGameObjectActive(true);
            secondIcon.SetGameObjectActive(true);
            onIconsStateUpdated.Invoke(true, true);
            
            firstIcon.Setup( firstData );
            secondIcon.Setup( secondData );
        }

        /// <summary>
        /// Here alpha is always affected as well; in the group and base versions this is optional.
        /// </summary>
        public void SetIconsIteractable( bool value )
        {
            firstIcon.setInteractable( value, true );
            secondIcon.setInteractable( value, true );
        }
    }
}
