using com.telbeno.cabinet;
namespace com.telbeno.cabinet
{
    /// <summary>
    /// Utilities for PilotSender
    /// </summary>
    public class SenderUtils
    {
        /// <summary>
        /// Returns true when conditions to send data to server are met.
        /// <para>These are: network is available and the session token is valid.</para>
        /// </summary>
        public static bool canSendData { get => Cabinet.network.networkManager.isNetworkAvailable
                    && !Cabinet.model.isInvalidSessionToken;
        }
    }
}
