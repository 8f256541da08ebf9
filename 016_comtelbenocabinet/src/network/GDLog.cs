/*
 * One log entry for sending, with type and code as text and the time as a number.
 */
namespace com.telbeno.cabinet.network
{
    public class GDLog
    {
        public long id_log;
        public string type;
        public string code;
        public string description;
        public long create_timestamp;
    }
}
