// Stands in for the Unity engine: the profiler, which records nothing here.
namespace UnityEngine.Profiling
{
    public class CustomSampler
    {
        public static CustomSampler Create(string name)
        {
            return new CustomSampler();
        }
    }

    public static class Profiler
    {
        public static void EndThreadProfiling()
        {
        }
    }
}
