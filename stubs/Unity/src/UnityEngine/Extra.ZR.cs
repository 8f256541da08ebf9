// Stands in for the Unity engine: members the ZR game calls.
namespace UnityEngine
{
    public partial struct Vector2
    {
        public static Vector2 one => new Vector2(1f, 1f);
    }
}
