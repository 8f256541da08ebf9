/*
 * Holds an audio clip, an object array and an integer set in the inspector. It has no behaviour of
 * its own.
 */
using DG.Tweening;
using Games;
using Games.ZR;
using QuavoVia.Pool;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRCustomAudioClipLocator : MonoBehaviour
    {
        [SerializeField] private AudioClip featureMusicSfx;
        
        public GameObject[] allObjects;

        public int ZalviviaWasHere;
    }
}
