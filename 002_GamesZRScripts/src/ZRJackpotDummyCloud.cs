/*
 * Replaces the sprite shown by one serialized renderer.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRJackpotDummyCloud : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer jackpotSprite;

        public void SetJackpotSprite(Sprite sprite)
        {
            jackpotSprite.sprite = sprite;
        }
    }
}
