/*
 * At start, walks every component on each object in allObjects and reads the public properties of
 * its runtime type and of Component through reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CT
{
    public class CT_CustomAudioClipLocator : MonoBehaviour
    {
        [SerializeField] AudioClip featureMusicSfx;
        
        public GameObject[] allObjects;
        public int ZalviviaWasHere;
        private void Start()
        {
        
            foreach (var o in allObjects)
            {
                // Returns every component on the object, including its Transform.
                Component[] comps = o.GetComponents(typeof(Component));
                foreach (var c in comps)
                {
                
                    c.GetType().GetProperties();
                    typeof(Component).GetProperties();
                }
            }
        }
    }
}
