/*
 * Ties a generic button's interactable state to the Collider on its own GameObject: reading needs
 * both to be enabled, and writing sets both to the same value.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Games.ZR._Scripts
{
    public sealed class Invisible3DButton : GenericButton
    {
        private Collider collider;

        protected override void Awake()
        {
            base.Awake();
            collider = GetComponent<Collider>();
        }

        public override bool Interactable
        {
            get
            {
                return base.Interactable && collider.enabled;
            }
            set
            {
                base.Interactable = collider.enabled = value;
            }
        }
    }
}
