/*
 * Carries the single security_key string returned by a key rotation reply.
 */
using com.telbeno.common.network;
using static com.telbeno.common.log.Log;

namespace com.telbeno.cabinet.network {
    public class RotateKeyAnswer {
        public string security_key;
    }
}
