namespace PelroNor
{
    /// <summary>
    /// Body of an async_poll request: the device's token and the ids of the notifications handled
    /// since the previous poll.
    /// </summary>
    public class AsyncPollDTO
    {
        public string tokenKey;
        public int[] notificationsIdsToDelete;
    }
}
