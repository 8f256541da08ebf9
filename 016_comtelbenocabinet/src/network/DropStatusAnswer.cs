/*
 * Data record for one drop with its ids and timestamps; the timestamps are nullable, so an absent
 * value stays null rather than becoming 0.
 */
namespace com.telbeno.cabinet.network
{
    public class DropStatusAnswer
    {
        public int id_drop { get; set; }
        public int id_site { get; set; }
        public int id_quarter { get; set; }
        public long? start_timestamp { get; set; }
        public long? end_timestamp { get; set; }
        public long? start_drop_timestamp { get; set; }
        public long? create_timestamp { get; set; }
        public long? update_timestamp { get; set; }
    }
}
