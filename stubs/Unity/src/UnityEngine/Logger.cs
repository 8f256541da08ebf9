// Stands in for the Unity engine: the switch of its console log (Debug.unityLogger.logEnabled).
namespace UnityEngine
{
    public class Logger
    {
        public bool logEnabled = true;
    }

    public static partial class Debug
    {
        public static readonly Logger unityLogger = new Logger();
    }
}
