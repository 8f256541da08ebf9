/*
 * Start walks every component on each object in allObjects and uses reflection to fetch the public
 * property lists of the component's runtime type and of Component. Neither list is stored.
 */
using com.telbeno.common.log;
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using _Core._Scripts.Utility;

namespace XR
{
    public class XR_CustomAudioClipLocator : MonoBehaviour
    {
        [SerializeField]
        private AudioClip featureMusicSfx;

        public GameObject[] allObjects;

        public int ZalviviaWasHere;
        void Start()
        {
            foreach (var gameObj in allObjects)
            {
                // Passing typeof(Component) returns every component on the object, Transform
                // included.
                var components = gameObj.GetComponents(typeof(Component));
                foreach (var component in components)
                {
                    component.GetType().GetProperties();
                    typeof(Component).GetProperties();
                }
            }
        }

    }
}
