/*
 * Long-poll reply: a Response whose answer holds the received notifications.
 */
using com.telbeno.common.utils;

namespace com.telbeno.common.network
{
    public class LongPollResponse : Response
    {
        public Notification[] answer;
    }
}
