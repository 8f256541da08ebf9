/*
 * Failure response to consuming a ticket; it also carries a balance.
 */
using com.telbeno.common.network;

namespace com.telbeno.cabinet.model
{
    public class ConsumeTicketFailedResponse : Response
    {
        public int balance;
    }
}
