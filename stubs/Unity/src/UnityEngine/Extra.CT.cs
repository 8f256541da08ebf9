// Stands in for the Unity engine: the particle stop options the CT game (007) calls; nothing is drawn.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting,
    }

    public partial class ParticleSystem
    {
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
        }
    }
}
