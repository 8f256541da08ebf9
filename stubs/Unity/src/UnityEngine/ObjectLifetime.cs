// Stands in for the Unity engine: keeping an object across scene loads; the stand-in loads no scenes, so every object stays.
namespace UnityEngine
{
    public partial class Object
    {
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }
}
