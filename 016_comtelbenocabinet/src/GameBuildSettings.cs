namespace com.telbeno.cabinet
{
    /// <summary>
    /// Settings fixed when the terminal is built.
    /// </summary>
    public class GameBuildSettings
    {
        /// <summary>
        /// Where the manufacturer's server is when the site director gives no usable address.
        /// </summary>
        public string manufacturerURL;
    }
}
