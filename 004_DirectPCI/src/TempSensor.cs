using System;

namespace DirectPCI
{
    /// <summary>Temperature sensor functions.</summary>
    public class TempSensor
    {
        /// <summary>Defined in dpci_core_api.h: sensor numbers (specify as arithmetic index).</summary>
        [Comment("Defined in dpci_core_api.h")]
        public const int SENSOR_ONBOARD = 0;
        /// <summary>
        /// Arithmetic indices for sensor_no; the mask constants below are derived from them by
        /// shifting.
        /// </summary>
        public const int SENSOR_REMOTE = 1;

        /// <summary>Defined in dpci_core_api.h: sensor numbers (specify as a bitmask).</summary>
        public const int SENSOR_MASK_ONBOARD = (1 << (SENSOR_ONBOARD));
        /// <summary>
        /// 1 &lt;&lt; SENSOR_REMOTE is 2, and SENSOR_MASK_ONBOARD is 1.
        /// </summary>
        public const int SENSOR_MASK_REMOTE = (1 << (SENSOR_REMOTE));
        /// <summary>
        /// Equals 3, so dpci_ts_check_state queries both sensor 0 and sensor 1; bit N selects
        /// sensor N.
        /// </summary>
        public const int SENSOR_MASK_ALL = (SENSOR_MASK_ONBOARD | SENSOR_MASK_REMOTE);

        /// <summary>Defined in dpci_core_api.h: sensor alarm settings</summary>
        public const int ALARM_NONE = 0;
        /// <summary>
        /// dpci_ts_configure takes one of these as its alarm argument.
        /// </summary>
        public const int ALARM_CRIT = 1;
        public const int ALARM_HIGHLO = 2;

        /// <summary>Defined in dpci_core_api.h: temperature states (-1 indicates error).</summary>
        public const int STATE_INVALID = -1;
        /// <summary>
        /// Same value as a failed call, so a -1 from dpci_ts_check_state cannot be told apart from
        /// an invalid state.
        /// </summary>
        public const int STATE_NORMAL = 0;
        public const int STATE_LOW = 1;
        public const int STATE_HIGH = 2;
        /// <summary>
        /// dpci_ts_check_state reports the combined state of all queried sensors as one of these
        /// values.
        /// </summary>
        public const int STATE_CRIT = 3;

        /// <summary>Initialize the temperature sensor subsystem (no-op for PSM2 and above boards).</summary>
        /// <return>On success, 0 is returned; -1 means the temperature sensor subsystem is not supported.</return>
        public static int dpci_ts_init() { return Module1.dpci_ts_init(); }

        /// <summary>Query number of sensors.</summary>
        /// <return>On error, -1 is returned; positive value on success.</return>
        public static int dpci_ts_numsensors() { return Module1.dpci_ts_numsensors(); }

        /// <summary>Configure a sensor.</summary>
        /// <param name="sensor_no">Index of sensor to configure.</param>
        /// <param name="high">High threshold.</param>
        /// <param name="low">Low threshold.</param>
        /// <param name="crit">Critical threshold.</param>
        /// <param name="offset">Temperature reading calibration offset.</param>
        /// <param name="alarm">ALARM_NONE, ALARM_HIGHLO, ALARM_CRIT</param>
        /// <return>On success, 0 is returned; -1 on error.</return>
        public static int dpci_ts_configure(int sensor_no, int high, int low, int crit, int offset, int alarm) { return Module1.dpci_ts_configure(sensor_no, high, low, crit, offset, alarm); }

        /// <summary>Wait for an alarm (high/low/crit signaled by a sensor).</summary>
        /// <param name="timeout_ms">Timeout value in milliseconds.</param>
        /// <return>On delivery of alarm, 0 is returned; -1 on error; 1 on timeout.</return>
        public static int dpci_ts_wait_alarm(uint timeout_ms) { return Module1.dpci_ts_wait_alarm(timeout_ms); }

        /// <summary>Get temperature state string from a temperature state value.</summary>
        /// <param name="state">Temperature state (dpci_ts_state) value.</param>
        /// <return>Temperature state name associated with state; "<invalid>" on error.</return>
        public static unsafe String dpci_ts_state_name(int state) { return helper.toCLRString(Module1.dpci_ts_state_name(state)); }

        /// <summary>Query temperature states for various sensors, up to SENSOR_MAX_SENSORS may be listed.</summary>
        /// <note>The given sensor numbers must not exceed the count returned by dpci_ts_numsensors.</note>
        /// <param name="sensor_mask">Bitmask of sensors for which to query states in. Bit N set = Query sensor #N for temperature status</param>
        /// <param name="variableArgs">Variable arguments parameters (each is an output int* parameter to an int to)</param>
        /// <return>On success, combined temperature state of all queried sensors: STATE_LOW, STATE_HIGH, STATE_NORMAL, STATE_CRIT; STATE_INVALID or -1 on error.</return>
        public static int dpci_ts_check_state(uint sensor_mask, params object[] variableArgs) { return Module1.dpci_ts_check_state(sensor_mask, variableArgs); }
    }
}
