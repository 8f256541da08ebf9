/*
 * Holds an audio clip and a list of objects. On Start it reflects over the public properties of
 * every component on each listed object, and over those of Component itself.
 */
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FG2 {
    public class FG2_CustomAudioClipLocator : MonoBehaviour {
        [SerializeField]
        private AudioClip featureMusicSfx;

        public GameObject[] allObjects;
        public int WalterWasHere;

        private void Start() {
            foreach (var gameObj in allObjects) {
                foreach (var component in gameObj.GetComponents(typeof(Component))) {
                    var properties = component.GetType().GetProperties();

                    var supers = typeof(Component).GetProperties();
                }
            }
        }
    }
}
