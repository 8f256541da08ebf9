using com.telbeno.common.hal;
using System;

namespace com.telbeno.common.light
{
    /// <summary>
    /// Pattern lights used when no light board answers: it names the legacy board, whose adapter
    /// needs no device, and does nothing else.
    /// </summary>
    public class DummyPatternLight : IPatternLight, HALInterface
    {
        public Type configClass => typeof(Object);

        public void initialize(io.IOEventManager eventManager, object config)
        {
        }

        public IPatternLight.LightControllerType getLightController()
        {
            return IPatternLight.LightControllerType.Bradatec;
        }

        public void reset()
        {
        }

        public void dispose()
        {
        }
    }
}
