using System.Collections.Generic;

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

        /// <summary>
        /// The games built in, in simple form; the lobby shows those the server also allows.
        /// </summary>
        public List<string> allowedGamesInBuild = new List<string> { "xr", "zr", "ct" };

        public bool hacksEnabled;
    }
}
