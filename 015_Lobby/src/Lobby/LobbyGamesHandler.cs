/*
 * Keeps the lobby's game list, splits it into hot and top lists, and pages through the main list
 * one game at a time with a wrapping cursor. SetupNewGameData filters server data against the
 * terminal's lobby ordering and raises the three update callbacks. GetInitialGames, GetNextGames
 * and GetPreviousGames share currentPosition and directionPositive, so after each reset the
 * initial call must come first for the cursor to line up with the visible window. The mocked setup
 * skips the filter and puts every game in the top list.
 */
using System;
using System.Collections.Generic;
using com.telbeno.cabinet.network;
using System.Linq;
using com.telbeno.common.log;
using Newtonsoft.Json;
using UnityEngine;

namespace Lobby
{
    public class LobbyGamesHandler : MonoBehaviour
    {
        private static readonly ILog logger = LoggerFactory.getLogger( typeof( LobbyGamesHandler ) );

        public Action<List<LobbyGameData>> onGamesListUpdated;
        public Action<List<LobbyGameData>> onHotGamesListUpdated;
        public Action<List<LobbyGameData>> onTopGamesListUpdated;

        /// <summary>
        /// Cursor into games: after a forward call it points just past the right edge of the
        /// visible window, and after a backward call just before its left edge, wrapping within
        /// 0..Count-1.
        /// </summary>
        private int currentPosition = 0;

        public List<LobbyGameData> games = new List<LobbyGameData>();
        public List<LobbyGameData> hotGames = new List<LobbyGameData>();
        public List<LobbyGameData> topGames = new List<LobbyGameData>();
        /// <summary>
        /// True when the last move was forward; tells the next call whether the cursor must first
        /// jump across the window.
        /// </summary>
        bool directionPositive = true;

        private const int MAX_GAMES_DISPLAYED = 4;
        private const int ALLOWED_GAMES_PER_PAGINATION = MAX_GAMES_DISPLAYED / 4; //1

        public List<LobbyGameData> GetCurrentGameData => games;
        public List<LobbyGameData> GetHotGames => hotGames;
        public List<LobbyGameData> GetTopGames => topGames;

        /// <summary>
        /// Test path: every received game goes into both games and topGames, hotGames stays empty,
        /// and the cursor is reset even when nothing changed.
        /// </summary>
        public void SetupNewGameDataMocked( LobbyGameData[] newGamesData )
        {
            games = new List<LobbyGameData>( newGamesData );
            hotGames = new List<LobbyGameData>();
            topGames= new List<LobbyGameData>( newGamesData );
            
            
            currentPosition = 0;
            directionPositive = true;
            
            onGamesListUpdated?.Invoke( games );
            onHotGamesListUpdated?.Invoke( hotGames );
            onTopGamesListUpdated?.Invoke( topGames );
        }

        public void SetupNewGameData( LobbyGameData[] newGamesData )
        {
            List<LobbyGameData> receivedGames = new List<LobbyGameData>( newGamesData );
            List<LobbyGameData> allowedGames = new List<LobbyGameData>();
            List<LobbyGameData> newHotGames = new List<LobbyGameData>();
            List<LobbyGameData> newTopGames = new List<LobbyGameData>();

            // Without lobby info or an ordering nothing passes the filter, and the lists end up
            // empty.
            if ( GameTerminal.Instance.lobbyInfo != null && GameTerminal.Instance.lobbyInfo.lobby_ordering != null )
            {
                // Keeps the order of the received array, not of lobby_ordering; e.g. received [A,
                // B, C] with ordering entries for C (HOT) and A gives games [A, C], hotGames [C]
                // and topGames [A].
                for ( int i = 0; i < receivedGames.Count; i++ )
                {
                    // Matched by title; the first entry with that title decides the icon type, and
                    // games with no entry are dropped.
                    var currentLobbyEntry = GameTerminal.Instance.lobbyInfo.lobby_ordering?.FirstOrDefault( g => g.title == receivedGames[ i ].gameTitle );

                    if ( currentLobbyEntry != null )
                    {
                        allowedGames.Add( receivedGames[ i ] );

                        var iconType = currentLobbyEntry.iconType;
                        if ( iconType == LobbyEntry.IconType.HOT )
                        {
                            newHotGames.Add( receivedGames[ i ] );
                        }
                        else
                        {
                            newTopGames.Add( receivedGames[ i ] );
                        }
                    }
                }
            }

            // Check if games changed (compare tags only - scores will always change)
            if ( allowedGames.Count == games.Count )
            {
                // Tags are compared position by position, so the same games in a new order count
                // as a change and reset paging.
                bool allSame = true;
                for ( int i = 0 ; i < allowedGames.Count ; i++ )
                {
                    if ( !allowedGames[ i ].gameTag.Equals( games[ i ].gameTag ) )
                    {
                        allSame = false;
                        break;
                    }
                }

                // Only the stored lists are re-sent here: the newly received entries are not kept,
                // and the cursor and direction stay where they were.
                if ( allSame )
                {
                    // Games are the same, just notify icons to update scores in place
                    onGamesListUpdated?.Invoke( games );
                    onHotGamesListUpdated?.Invoke( hotGames );
                    onTopGamesListUpdated?.Invoke( topGames );
                    return;
                }
            }
            
            // Lists are replaced rather than cleared, so lists handed out earlier keep their old
            // contents.
            games = allowedGames;

            hotGames = newHotGames;
            topGames = newTopGames;
            
            currentPosition = 0;
            directionPositive = true;
            
            onGamesListUpdated?.Invoke( games );
            onHotGamesListUpdated?.Invoke( hotGames );
            onTopGamesListUpdated?.Invoke( topGames );
        }



        /// <summary>
        /// Returns the first MAX_GAMES_DISPLAYED games from the cursor, wrapping; with 4 games or
        /// fewer it returns the live list itself. The cursor is not reset here but by setup, so
        /// with 6 games this returns 0-3 and leaves the cursor at 4.
        /// </summary>
        public List<LobbyGameData> GetInitialGames()
        {
            if ( games == null || games.Count <= MAX_GAMES_DISPLAYED )
                return games;
            
            directionPositive = true;

            List<LobbyGameData> gamesToRetrieve = new List<LobbyGameData>();

            while ( gamesToRetrieve.Count < MAX_GAMES_DISPLAYED )
            {
                gamesToRetrieve.Add( games[ currentPosition ] );
                currentPosition++;

                if ( currentPosition >= games.Count )
                {
                    currentPosition = 0;
                }
            }

            return gamesToRetrieve;
        }

        /// <summary>
        /// Returns the single game to append on the right, or null when empty, or the whole list
        /// when it fits on screen. With 6 games after the initial window 0-3 it returns game 4
        /// (cursor 5), then game 5 (cursor 0).
        /// </summary>
        public List<LobbyGameData> GetNextGames()
        {
            if( games == null || games.Count == 0 )
                return null;

            if ( games.Count <= MAX_GAMES_DISPLAYED )
                return games;

            List<LobbyGameData> gamesToRetrieve = new List<LobbyGameData>();


            // After a backward move the cursor sits before the left edge; MAX_GAMES_DISPLAYED + 1
            // = 5 steps (i runs 4 down to 0) carry it over the 4 visible games to just past the
            // right edge.
            if ( !directionPositive )
            {
                for ( int i = MAX_GAMES_DISPLAYED; i >= 0; i-- )
                {
                    currentPosition++;

                    if ( currentPosition >= games.Count )
                    {
                        currentPosition = 0;
                    }
                }
            }
            
            while ( gamesToRetrieve.Count < ALLOWED_GAMES_PER_PAGINATION )
            {
                gamesToRetrieve.Add( games[ currentPosition ] );
                currentPosition++;

                if ( currentPosition >= games.Count )
                {
                    currentPosition = 0;
                }
            }


            directionPositive = true;


            return gamesToRetrieve;

        }

        /// <summary>
        /// Mirror of GetNextGames that returns the game to prepend on the left. Continuing the
        /// 6-game trace with window 2-5 and cursor 0, it steps back 5 to cursor 1, returns game 1,
        /// and leaves the cursor at 0, just before the new window 1-4.
        /// </summary>
        public List<LobbyGameData> GetPreviousGames()
        {
            if( games == null || games.Count == 0 )
                return null;

            if ( games.Count <= MAX_GAMES_DISPLAYED )
                return games;

            List<LobbyGameData> gamesToRetrieve = new List<LobbyGameData>();


            if ( directionPositive )
            {
                for ( int i = MAX_GAMES_DISPLAYED; i >= 0; i-- )
                {
                    currentPosition--;

                    if ( currentPosition < 0 )
                    {
                        currentPosition = games.Count - 1;
                    }
                }
            }
            
            
            while ( gamesToRetrieve.Count < ALLOWED_GAMES_PER_PAGINATION )
            {
                gamesToRetrieve.Add( games[ currentPosition ] );
                currentPosition--;

                if ( currentPosition < 0 )
                {
                    currentPosition = games.Count - 1;
                }
            }
            

            // Games are collected right to left; reversing puts them back in list order, which
            // changes nothing for the single game taken now.
            gamesToRetrieve.Reverse();
            directionPositive = false;
            
            return gamesToRetrieve;

        }

    }
}
