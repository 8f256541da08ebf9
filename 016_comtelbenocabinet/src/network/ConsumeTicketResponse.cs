/*
 * Response to consuming a ticket: the ticket as a raw Newtonsoft JObject, balance values, form and
 * variant names, notifications, a serial and the ticket id.
 */
using com.telbeno.common.network;
using Newtonsoft.Json.Linq;

namespace com.telbeno.cabinet.network
{
    public class ConsumeTicketResponse : Response
    {
        public JObject ticket;
        public int[] balance;
        public string form;
        public string form_variant;
        public Notification[] notification;
        public int serial;
        public int ticket_id;
    }
}
