/*
 * Wraps one slot of the paginated lobby: a CanvasGroup that controls visibility and input, plus a
 * fixed list of game icons. Each setter for alpha, input or position also raises a matching
 * callback with the applied value, so listeners can mirror the group's state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lobby
{
    public class LobbyIconGroup : MonoBehaviour
    {
        public Action<Vector3> onLocalPositionUpdated;
        public Action<float> onAlphaUpdated;
        public Action<bool> onCanvasGroupUpdated;

        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private List<LobbyGameIcon> iconsList = new List<LobbyGameIcon>();

        public List<LobbyGameIcon> IconsList => iconsList;


        public void SetGroupAlpha( float alpha )
        {
            canvasGroup.alpha = alpha;
            onAlphaUpdated?.Invoke(alpha);
        }


        public void SetCanvasGroupEnabled( bool enabled )
        {
            canvasGroup.interactable = enabled;
            // Input and raycast blocking change together, so a disabled group neither reacts to
            // clicks nor stops them from reaching what lies behind it.
            canvasGroup.blocksRaycasts = enabled;
            onCanvasGroupUpdated?.Invoke(enabled);
        }

        public float GetPositionX => gameObject.transform.localPosition.x;

        public void SetLocalPosition( Vector3 position )
        {
            transform.localPosition = position;
            onLocalPositionUpdated?.Invoke(transform.localPosition);
        }

        public void SetLocalPositionX( float positionX )
        {
            transform.localPosition = new Vector3( positionX, transform.localPosition.y, transform.localPosition.z );
            onLocalPositionUpdated?.Invoke(transform.localPosition);
        }

        public void SetIconsData( LobbyGameData gameData, int index )
        {
            // index must be a valid position in iconsList; the paginated container passes 0.
            iconsList[ index ].Setup( gameData );
        }

        public void SetIconsIteractable( bool value, bool affectAlpha = true )
        {
            for ( int i = 0; i < iconsList.Count; i++ )
            {
                iconsList[ i ].setInteractable( value, affectAlpha );
            }
        }
        
    }
    
   
}
