/*
 * Light output with nothing behind it. Every call is accepted and ignored, getSchema returns 0,
 * and playOneShot never invokes onPlayCompleted, so callers waiting on that callback are not
 * notified.
 */
using com.telbeno.common.hal;
using System;

namespace com.telbeno.common.light
{
    public class DummyErrorLight : ILight, HALInterface
    {
        public Type configClass
        {
            get { return typeof(Object); }
        }

        public void initialize(io.IOEventManager eventManager, object config)
        {

        }

        public void dispose()
        {

        }

        public void reset()
        {

        }

        public void playBackgroundLoop(string name)
        {

        }

        public void playOneShot(string name, Action onPlayCompleted)
        {

        }


        public void buttonLight(int number, bool value)
        {

        }

        /// <summary>
        /// The frame array is neither read nor changed.
        /// </summary>
        public void writeFrame(ref byte[] rgbvalues)
        {
        }

        public int getSchema()
        {
            return 0;
        }

        public void stopBackgroundLoop()
        {
        }

        public void setEnabled(bool enabled)
        {
        }
    }
}
