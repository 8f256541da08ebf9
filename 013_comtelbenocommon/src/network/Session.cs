/*
 * Data shapes for a new session: a token, a name and cash, nested under a session field.
 */
using System;
using com.telbeno.common.log;
using Newtonsoft.Json;

namespace com.telbeno.common.network
{
    public class NewSession
    {
        public String token;
        public String name;
        public Int32 cash;
    }
    public class NewSessionBody
    {
        public NewSession session;
    }
}
