/*
 * A batch of log entries tagged with the cabinet's serial number.
 */
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.network
{
    public class GDLogs : Jsonable
    {
        public string serial_number;

        public GDLog[] logs;
    }
}
