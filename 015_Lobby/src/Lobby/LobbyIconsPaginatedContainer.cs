/*
 * Shows games page by page in a row of icon groups, one game per inner group, with the first and
 * last groups kept as hidden edge buffers. MoveLeft and MoveRight pick the neighbouring page,
 * wrapping at both ends, then start two coroutines: MoveRoutine slides every group by one page
 * width, and ExecutePaginationRoutine waits for it to end, commits the new page, snaps the groups
 * back to their resting positions, refills them and raises onPaginationEnded. While either
 * coroutine runs, further moves are refused; ForceFinish cuts both short. A page that is not full
 * is recentered around the original layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lobby
{
    public class LobbyIconsPaginatedContainer : LobbyIconsContainerBase
    {
        [Header( "Animation configs" )]
        [SerializeField] private float animationTime = 0.7f;
        [SerializeField] private AnimationCurve movimentAnimationCurve;

        [Header( "Icons group references" )]
        [SerializeField] private List<LobbyIconGroup> lobbyIconGroups = new List<LobbyIconGroup>();
        /// <summary>
        /// Resting X of each group for the current page; RecenterInnerSlots rebuilds it from the
        /// originals whenever a page is filled.
        /// </summary>
        private List<float> iconGroupPositions = new List<float>();
        /// <summary>
        /// X positions captured in Awake from the scene layout and only read afterwards, so every
        /// recentering starts from the same layout.
        /// </summary>
        private List<float> originalIconGroupPositions = new List<float>();


        /// <summary>
        /// Slide distance per game, and the fallback spacing between inner groups.
        /// </summary>
        private const float HORIZONTAL_OFFSET = 363f;


        private Coroutine moveRoutine;
        private Coroutine executePaginationRoutine;

        private bool positiveMoviment;
        private int currentPage = 0;

        private List<LobbyGameData> allGameData = new List<LobbyGameData>();
        /// <summary>
        /// Page to show once the slide finishes; -1 when no change is pending.
        /// </summary>
        private int pendingPage = -1;
        private int gamesPerPage = 1;
        private int totalPages = 1;

        public Action onPaginationEnded;
        public List<LobbyIconGroup> LobbyIconGroups => lobbyIconGroups;

        private void Awake()
        {
            iconGroupPositions = new List<float>();
            originalIconGroupPositions = new List<float>();
            for ( int i = 0 ; i < lobbyIconGroups.Count ; i++ )
            {
                float pos = lobbyIconGroups[ i ].GetPositionX;
                iconGroupPositions.Add( pos );
                originalIconGroupPositions.Add( pos );
            }
            
            // The two edge groups hold no game, so e.g. 6 groups give 4 games per page; with fewer
            // than 3 groups it is still 1.
            gamesPerPage = Mathf.Max( 1, lobbyIconGroups.Count - 2 );
        }

        /// <summary>
        /// Stops any slide in progress. The page is committed and onPaginationEnded raised only if
        /// a pagination was still pending; the edge groups are hidden by FinishAnimationAssertions.
        /// </summary>
        public void ForceFinish()
        {
            if ( moveRoutine != null )
            {
                StopCoroutine( moveRoutine );
                moveRoutine = null;
            }
            if ( executePaginationRoutine != null )
            {
                StopCoroutine( executePaginationRoutine );
                executePaginationRoutine = null;
                FinishAnimationAssertions();
                onPaginationEnded?.Invoke();
            }
        }

        /// <summary>
        /// Slides the groups left and shows the next page, wrapping from the last page to page 0.
        /// Returns false and does nothing while a slide runs, when there is no data, or when
        /// everything fits on one page; the parameter is not read.
        /// </summary>
        public bool MoveLeft(List<LobbyGameData> unused = null )
        {
            if ( moveRoutine != null || executePaginationRoutine != null )
                return false;

            if ( allGameData == null || allGameData.Count == 0 )
                return false;

            if ( totalPages <= 1 )
                return false;

            if ( currentPage >= totalPages - 1 )
            {
                pendingPage = 0;
            }
            else
            {
                pendingPage = currentPage + 1;
            }

            positiveMoviment = false;
            // Whole-page distance: with 4 games per page the row moves 363 * 4 = 1452 units.
            float distance = HORIZONTAL_OFFSET * gamesPerPage;

            // The callback clears moveRoutine when the slide ends, and that is the signal
            // ExecutePaginationRoutine waits for.
            moveRoutine = StartCoroutine( MoveRoutine( positiveMoviment, animationTime, movimentAnimationCurve, distance, () =>
                {
                    moveRoutine = null;
                } )
            );

            // Started second so it can wait on the slide that is already running.
            executePaginationRoutine = StartCoroutine( ExecutePaginationRoutine() );

            return true;
        }

        /// <summary>
        /// Mirror of MoveLeft: slides right and shows the previous page, wrapping from page 0 to
        /// the last one.
        /// </summary>
        public bool MoveRight(List<LobbyGameData> unused = null )
        {
            if ( moveRoutine != null || executePaginationRoutine != null )
                return false;

            if ( allGameData == null || allGameData.Count == 0 )
                return false;

            if ( totalPages <= 1 )
                return false;

            if ( currentPage <= 0 )
            {
                pendingPage = totalPages - 1;
            }
            else
            {
                pendingPage = currentPage - 1;
            }

            positiveMoviment = true;
            float distance = HORIZONTAL_OFFSET * gamesPerPage;

            moveRoutine = StartCoroutine( MoveRoutine( positiveMoviment, animationTime, movimentAnimationCurve, distance, () =>
                {
                    moveRoutine = null;
                } )
            );

            executePaginationRoutine = StartCoroutine( ExecutePaginationRoutine() );

            return true;
        }

        IEnumerator ExecutePaginationRoutine()
        {
            // The old content slides out first; the new page is only filled in after this wait.
            yield return new WaitWhile( () => moveRoutine != null );

            // Cleared before onPaginationEnded, so listeners can start another move right away.
            executePaginationRoutine = null;

            FinishAnimationAssertions();
            UpdateInteractableGroups();
            onPaginationEnded?.Invoke();
        }

        /// <summary>
        /// Commits pendingPage, puts every group back on its resting X (undoing the slide offset),
        /// refills the page and hides both edge groups.
        /// </summary>
        private void FinishAnimationAssertions()
        {
            if ( pendingPage >= 0 )
            {
                currentPage = pendingPage;
                pendingPage = -1;
            }


            for ( int i = 0 ; i < lobbyIconGroups.Count ; i++ )
            {
                lobbyIconGroups[ i ].SetLocalPositionX( iconGroupPositions[ i ] );
            }

            FillPage( currentPage );

            // With fewer than 2 groups there are no edge buffers to hide.
            if ( lobbyIconGroups.Count >= 2 )
            {
                lobbyIconGroups[ 0 ].SetGroupAlpha( 0f );
                lobbyIconGroups[ 0 ].SetCanvasGroupEnabled( false );

                int last = lobbyIconGroups.Count - 1;
                lobbyIconGroups[ last ].SetGroupAlpha( 0f );
                lobbyIconGroups[ last ].SetCanvasGroupEnabled( false );
            }
        }

        /// <summary>
        /// Moves each group away from its resting X, in the given direction, by distance times the
        /// curve value over time seconds. The loop can end before the curve reaches 1, and the
        /// final positions are not set here.
        /// </summary>
        IEnumerator MoveRoutine( bool positiveMoviment, float time, AnimationCurve curve, float distance,
            Action onEnd )
        {
            float direction = positiveMoviment ? 1 : -1;
            float movimentTimer = 0;
            float currentMomentMovimentedDistance = 0;

            while ( movimentTimer < time )
            {
                // Mathf.Lerp clamps its factor to 0..1, so curve values outside that range do not
                // overshoot.
                currentMomentMovimentedDistance = Mathf.Lerp(0, distance,
                    curve.Evaluate( movimentTimer / time ) );

                for ( int i = 0 ; i < iconGroupPositions.Count ; i++ )
                {
                    lobbyIconGroups[ i ].SetLocalPositionX( iconGroupPositions[ i ] +
                                                            currentMomentMovimentedDistance * direction );
                }

                // Uses scaled frame time, so the slide follows Time.timeScale.
                movimentTimer += Time.deltaTime;
                yield return null;
            }

            onEnd?.Invoke();
        }


        /// <summary>
        /// Replaces the data and returns to page 0. Null or empty input hides every group and
        /// leaves one empty page; otherwise totalPages is the rounded-up quotient, e.g. 10 games at
        /// 4 per page give 3 pages.
        /// </summary>
        public override void SetGamesList( List<LobbyGameData> gameData )
        {
            if ( gameData == null || gameData.Count == 0 )
            {
                allGameData = new List<LobbyGameData>();
                currentPage = 0;
                totalPages = 1;

                for ( int i = 0; i < lobbyIconGroups.Count; i++ )
                {
                    lobbyIconGroups[i].SetGroupAlpha( 0f );
                    lobbyIconGroups[i].SetCanvasGroupEnabled( false );
                }

                return;
            }

            // Copied so later changes to the caller's list do not affect paging.
            allGameData = new List<LobbyGameData>(gameData);

            currentPage = 0;
            totalPages = Mathf.Max(1, Mathf.CeilToInt((float)allGameData.Count / gamesPerPage));

            FillPage(currentPage);
            UpdateInteractableGroups();
        }

        /// <summary>
        /// Inner group i shows game pageIndex * gamesPerPage + i - 1, and groups past the end of
        /// the data are hidden. E.g. with 10 games, 4 per page, page 2: groups 1 and 2 show games 8
        /// and 9, and groups 3 and 4 are hidden.
        /// </summary>
        private void FillPage(int pageIndex)
        {

            int startIndex = pageIndex * gamesPerPage;
            
            int innerCount = lobbyIconGroups.Count - 2;

            // Number of games on this page, capped by the inner group count; it drives the
            // recentering.
            int visibleInThisPage = 0;

            for (int i = 0; i < innerCount; i++)
            {
                if (startIndex + i >= allGameData.Count)
                    break;

                visibleInThisPage++;
            }
            
            RecenterInnerSlots(visibleInThisPage);

            for (int i = 1; i < lobbyIconGroups.Count - 1; i++)
            {
                int gameIndex = startIndex + (i - 1);

                if (gameIndex < allGameData.Count)
                {
                    lobbyIconGroups[i].SetIconsData(allGameData[gameIndex], 0);
                    lobbyIconGroups[i].SetGroupAlpha(1f);
                    lobbyIconGroups[i].SetCanvasGroupEnabled(true);
                }
                else
                {
                    lobbyIconGroups[i].SetGroupAlpha(0f);
                    lobbyIconGroups[i].SetCanvasGroupEnabled(false);
                }

                // Positions come from the recentered layout, so a partly filled page sits centred.
                lobbyIconGroups[i].SetLocalPositionX(iconGroupPositions[i]);
            }
            
        }
        
        /// <summary>
        /// Rebuilds iconGroupPositions from the originals and lays the inner groups out at the
        /// original spacing, so the first visibleCount of them are centred on the midpoint of the
        /// original inner range. Hidden inner groups continue the row to the right, and the edge
        /// groups keep their original X.
        /// </summary>
        private void RecenterInnerSlots(int visibleCount)
        {
            int firstInnerIndex = 1;
            int lastInnerIndex = lobbyIconGroups.Count - 2;

            int innerSlotsCount = lastInnerIndex - firstInnerIndex + 1;

            if ( innerSlotsCount <= 0 )
                return;
            
            if ( originalIconGroupPositions != null && originalIconGroupPositions.Count >= lobbyIconGroups.Count )
            {
                iconGroupPositions = new List<float>( originalIconGroupPositions );
            }
            
            // Calculate step size from original layout
            float stepX = HORIZONTAL_OFFSET;
            // Spacing is taken from the first two inner groups; with a single inner group the
            // constant is used.
            if ( originalIconGroupPositions.Count >= lastInnerIndex + 1 )
            {
                if ( innerSlotsCount > 1 )
                {
                    stepX = originalIconGroupPositions[ firstInnerIndex + 1 ] - originalIconGroupPositions[ firstInnerIndex ];
                }
                else
                {
                    stepX = HORIZONTAL_OFFSET;
                }
            }

            // Original layout range for inner slots
            float firstOriginalX = 
                (originalIconGroupPositions.Count > firstInnerIndex)
                    ? originalIconGroupPositions[ firstInnerIndex ]
                    : -( ( innerSlotsCount - 1 ) * stepX ) * 0.5f;

            float lastOriginalX = 
                (originalIconGroupPositions.Count > lastInnerIndex)
                    ? originalIconGroupPositions[ lastInnerIndex ]
                    : ( innerSlotsCount - 1 ) * stepX * 0.5f;

            // With inner originals at -544.5, -181.5, 181.5 and 544.5 (step 363) the centre is 0;
            // 2 visible games then give -181.5, 181.5, 544.5 and 907.5, with the last two hidden.
            float centerOriginal = ( firstOriginalX + lastOriginalX ) * 0.5f;

            // With zero visible games the first slot lands half a step right of centre, where
            // nothing is shown.
            int clampedCount = Mathf.Clamp( visibleCount, 0, innerSlotsCount );
            float firstNewX = centerOriginal - ( clampedCount - 1 ) * stepX * 0.5f;
            
            for ( int i = 0 ; i < innerSlotsCount ; i++ )
            {
                int slotIndex = firstInnerIndex + i;
                float targetX = firstNewX + i * stepX;

                if ( slotIndex < 0 || slotIndex >= iconGroupPositions.Count )
                    continue;

                iconGroupPositions[ slotIndex ] = targetX;
            }

            if ( originalIconGroupPositions != null && originalIconGroupPositions.Count >= lobbyIconGroups.Count )
            {
                iconGroupPositions[ 0 ] = originalIconGroupPositions[ 0 ];
                iconGroupPositions[ lobbyIconGroups.Count - 1 ] =
                    originalIconGroupPositions[ lobbyIconGroups.Count - 1 ];
            }
        }
        
        


        /// <summary>
        /// Only hides the two edge groups; the inner groups keep whatever FillPage set.
        /// </summary>
        public void UpdateInteractableGroups()
        {
            for ( int i = 0 ; i < lobbyIconGroups.Count ; i++ )
            {
                if ( i == 0 || i == lobbyIconGroups.Count - 1 )
                {
                    lobbyIconGroups[ i ].SetGroupAlpha( 0f );
                    lobbyIconGroups[ i ].SetCanvasGroupEnabled( false );
                }
            }
        }

        public override void SetIconsIteractable( bool value, bool affectAlpha = true )
        {
            for ( int i = 0 ; i < lobbyIconGroups.Count ; i++ )
            {
                lobbyIconGroups[ i ].SetIconsIteractable( value, affectAlpha );
            }
        }

        /// <summary>
        /// Gets all LobbyGameIcon references from the visible icon groups.
        /// </summary>
        public List<LobbyGameIcon> GetVisibleIcons()
        {
            var allIcons = new List<LobbyGameIcon>();
            // Skips the edge buffers. A group hidden by alpha stays active, so its icons still
            // pass the isActiveAndEnabled filter; inner groups with no game on this page are skipped.
            for ( int i = 1 ; i < lobbyIconGroups.Count - 1 ; i++ )
            {
                // Same index formula as FillPage, so only groups holding a game on the current
                // page are collected.
                int gameIndex = currentPage * gamesPerPage + ( i - 1 );
                if ( gameIndex >= allGameData.Count )
                    continue;

                allIcons.AddRange( lobbyIconGroups[ i ].IconsList );
            }
            return allIcons.Where( i => i.isActiveAndEnabled ).ToList();
        }
    }
}
