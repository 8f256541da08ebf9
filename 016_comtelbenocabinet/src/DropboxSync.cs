namespace com.telbeno.cabinet
{
    /// <summary>
    /// The Dropbox client the cabinet would send its logs with. There is none here: Main stays
    /// null until one is set, and the access token the site director sends is kept for it.
    /// </summary>
    public class DropboxSync
    {
        public static DropboxSync Main;

        public string accessToken { get; private set; }

        public void configureAcessToken(string token)
        {
            accessToken = token;
        }
    }
}
