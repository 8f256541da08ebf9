/*
 * Plain data record for one business day: date, timezone, start and finish times in two forms, and
 * an activation spread window.
 */
namespace com.telbeno.cabinet.network
{
    public class BusinessDay
    {
        public string date;
        public string timezone;
        public string start_time;
        public string finish_time;
        public string start_time_in_timezone;
        public string finish_time_in_timezone;
        public int activate_device_spread_window_minutes;
    }
}
