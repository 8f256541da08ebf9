/*
 * Scene-wide coordinator for the girl characters and the tiger, reached through the static
 * Instance. It picks a random girl for a win loop and plays the bonus animation with its audio on
 * every girl. It also switches the layout between base game and free spins: the girls move out or
 * back, the tiger moves between its two positions, and the active object swaps between the tiger
 * and its transition object.
 */
using System.Collections;
using System.Linq;
using ScriptsSharedByGames;
using UnityEngine;

namespace CT
{
    public class CT_CharacterAnimationManager : MonoBehaviour
    {
        [SerializeField] private CT_CharacterAnimationController[] characterAnimationControllers;
        [SerializeField] private CT_TigerAnimationController tigerAnimController;
        [SerializeField] private CT_TigerTransitionAnimationController tigerTransitionAnimController;
        [SerializeField] private Vector3 tigerFreeSpinPosition;
        [Header("Audio")]
        [SerializeField] private CustomAudioClip bonusTriggerAudioClip;

        private Vector3 tigerDefaultPosition;
        public static CT_CharacterAnimationManager Instance { get; private set; }

        private void Awake()
        {
            // Only the first instance is kept; a later duplicate destroys this component, not its
            // GameObject, and Awake still runs the line below.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy( this );
            }
            // Captures the tiger's base-game position so that SetBaseTigerTransform(true) can
            // restore it.
            tigerDefaultPosition = tigerAnimController.transform.localPosition;
        }
        
        public void SetWinAnimationOnNormalWin()
        {
            // The int overload of Random.Range excludes the maximum, so with 3 controllers the
            // index is 0, 1 or 2. It is cast to CharacterType, and GetController then matches it
            // against each controller's own CharacterType, not its array position.
            int randomIndex = Random.Range( 0, characterAnimationControllers.Length );
            SetAnimationOnLoop( (CharacterType)randomIndex, GirlAnimationState.WIN );
        }
        
        public void SetAnimationOnLoop(CharacterType characterType, GirlAnimationState state = GirlAnimationState.IDLE)
        {
            var controller = GetController(characterType);
            if (controller == null)
            {
                Debug.LogError( $"[CT_CharacterAnimationManager , SetAnimationOnLoop] Controller is null for type:{characterType}." );
                return;
            }
            
            controller?.SetAnimationOnLoop(state);
        }

        public IEnumerator PlayBonusAnimation(GirlAnimationState state)
        {
            bonusTriggerAudioClip?.Play();
            // Each girl's animation runs as its own coroutine on this manager and the routine ends
            // immediately, so a caller yielding on it does not wait for the animations.
            foreach (var controller in characterAnimationControllers)
            {
                StartCoroutine( controller?.PlayAnimationThenIdle( state ) );
            }

            yield break;
        }

        public IEnumerator FreeSpinToBaseGameTransitionRoutine()
        {
            // The tiger is hidden and the transition object shown while the transition plays; they
            // are swapped back once it finishes.
            SetTigerGameObjectsActiveState( false );
            
            SetGirlCharactersPosition( false );
            yield return tigerTransitionAnimController.PlayTigerTransition();
            
            SetBaseTigerTransform( false );
            SetTigerGameObjectsActiveState(true);
            SetTigerAnimOnLoop( TigerAnimationState.IDLE );
        }
        
        public void SetCharactersStateInBaseGame()
        {
            //Girls
            SetGirlCharactersPosition( true );
            
            //Tiger.
            SetBaseTigerTransform( true );
            SetTigerGameObjectsActiveState( true );
            
            //Set Idle animation
            SetTigerAnimOnLoop( TigerAnimationState.IDLE );
        }
        
        public void SetTigerAnimOnLoop( TigerAnimationState state)
        {
            tigerAnimController?.SetAnimationOnLoop( state );
        }
        
        
        private void SetTigerGameObjectsActiveState(bool active = true)
        {
            tigerAnimController?.gameObject.SetActive( active );
            // The tiger and its transition object are always given opposite active states.
            tigerTransitionAnimController?.gameObject.SetActive( !active );
        }
        
        private void SetBaseTigerTransform(bool isInBaseGame)
        {
            if (tigerAnimController == null)
            {
                Debug.LogError( $"[CT_CharacterAnimationManager, SetBaseTigerTransform] Tiger Animation Controller is null." );
                return;
            }
            Vector3 newPos = isInBaseGame ? tigerDefaultPosition : tigerFreeSpinPosition;
            tigerAnimController.transform.localPosition = newPos;
        }
        
        private void SetGirlCharactersPosition(bool inBaseGame)
            {
                    foreach (var controller in characterAnimationControllers)
                    {
                        if (inBaseGame)
                        {
                            controller.ResetPosition();
                        }
                        else
                        {
                            controller.MoveOutsideForFreeSpin();
                        }
                    }
            }
        
        private CT_CharacterAnimationController GetController(CharacterType characterType)
        {
            // Returns the first controller whose type matches, or null when none does;
            // SetAnimationOnLoop logs that case.
            var controller = characterAnimationControllers.FirstOrDefault( x => x.CharacterType == characterType );
            return controller;
        }
    }
}
