/*
 * Battery source fed by configuration. initialize keeps the BatteryConfigs object, and every query
 * reads its batteries array. The status strings in that array are the only state, and setStatus
 * rewrites one of them.
 */
using com.telbeno.common.hal;
using com.telbeno.common.model;
using System;

namespace com.telbeno.common.battery
{
    public class MockBattery : IBattery, HALInterface
    {
        private io.IOEventManager _manager;

        public Type configClass
        {
            get { return typeof(BatteryConfigs); }
        }

        public class BatteryConfig
        {
            public String name;
            public String status;
        }

        public class BatteryConfigs
        {
            public BatteryConfig[] batteries;
        }

        private BatteryConfigs configs;

        public void initialize(io.IOEventManager manager, object cfg)
        {
            this._manager = manager;
            // If cfg is another type, the cast throws InvalidCastException. A null cfg is stored
            // as null, and later calls then throw NullReferenceException.
            this.configs = (BatteryConfigs)cfg;
        }

        public void setStatus(int batteryNumber, BatteryStatus status)
        {
            // Any status other than CORRECT, including ERROR, is stored as "LOW".
            configs.batteries[batteryNumber - 1].status = status == BatteryStatus.CORRECT ? "OK" : "LOW";
        }

        public int getBatteryCount()
        {
          return  configs.batteries.Length;
        }

        public string getBatteryName(int batteryNumber)
        {
            return configs.batteries[batteryNumber].name;
        }

        public BatteryStatus getBatteryStatus(int batteryNumber)
        {
            // Only the exact string "OK" maps to CORRECT. Any other text, or null, yields LOW, so
            // this method never reports ERROR.
            return configs.batteries[batteryNumber].status == "OK" ? BatteryStatus.CORRECT : BatteryStatus.LOW;
        }

        public void reset()
        {

        }

        public void dispose()
        {

        }
    }
}
