/*
 * Holds serialized references only, an audio clip, an object array and an integer, with no logic.
 */
using UnityEngine;

namespace Games.BF._Scripts
{
    public class BFCustomAudioClipLocator : MonoBehaviour
    {
        [SerializeField] private AudioClip featureMusicSfx;
        public GameObject[] allObjects;
        public int WalterWasHere;
    }
}
