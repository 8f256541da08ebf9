using System.Linq;

namespace com.telbeno.cabinet.network
{
    /// <summary>
    /// The site director's configuration of this device: its name and a list of key/value
    /// properties (CabinetModel.mockedLastSDResponse is one).
    /// </summary>
    public class SiteDirectorResponse
    {
        public Config config;

        public class Config
        {
            public string devicename;
            public string name;
            public Property[] properties;

            /// <summary>
            /// The value of the first property with this key, or def when there is none.
            /// </summary>
            public string getValue(string key, string def = null)
            {
                Property property = properties?.FirstOrDefault(p => p.key == key);
                return property != null ? property.value : def;
            }
        }

        public class Property
        {
            public string key;
            public string value;
        }
    }
}
