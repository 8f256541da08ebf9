/*
 * Holds ticket text lines; a passed array is stored as that same array.
 */
namespace com.telbeno.common.model
{
    public class TicketDropInfo
    {
        public string[] lines;
        public TicketDropInfo(params string[] lines)
        {
            this.lines = lines;
        }
    }
}
