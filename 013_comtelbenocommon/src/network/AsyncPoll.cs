/*
 * Long-poll request body: a token and the ids of notifications already received.
 */
using System.Collections.Generic;
using com.telbeno.common.utils;

namespace com.telbeno.common.network
{
    public class AsyncPoll :Jsonable
    {   
        public string tokenKey;
        public List<long> notificationsIdsToDelete;
    }
}
