/*
 * Shape of one HAL JSON entry: type name under "class", fallback text, and raw parameters.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.telbeno.common.hal
{
    public class HALInterfaceConfig
    {
        [JsonProperty("class")]
        public string clazz;
        public string fallback;
        public JObject parameters;
    }
}
