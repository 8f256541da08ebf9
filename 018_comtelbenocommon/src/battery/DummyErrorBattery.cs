/*
 * Battery source that is always failing: it reports a single battery named "DUMMY" whose status is
 * ERROR, and its initialize, reset and dispose calls do nothing.
 */
using com.telbeno.common.hal;
using com.telbeno.common.model;
using System;

namespace com.telbeno.common.battery
{
    public class DummyErrorBattery : IBattery, HALInterface
    {
        public Type configClass
        {
            get { return typeof(Object); }
        }

        public void initialize(io.IOEventManager manager, object cfg)
        {

        }

        public int getBatteryCount()
        {
            return 1;
        }

        public string getBatteryName(int batteryNumber)
        {
            return "DUMMY";
        }

        /// <summary>
        /// batteryNumber is not checked, so every value, even one out of range, gets ERROR.
        /// </summary>
        public BatteryStatus getBatteryStatus(int batteryNumber)
        {
            return BatteryStatus.ERROR;
        }

        public void reset()
        {

        }

        public void dispose()
        {

        }
    }
}
