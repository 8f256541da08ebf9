using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.telbeno.cabinet;
using com.telbeno.cabinet.io.Persistence;
using com.telbeno.common.hal;
using com.telbeno.common.io;
using com.telbeno.common.log;
using Newtonsoft.Json.Linq;

namespace com.telbeno.hardware
{
    /// <summary>
    /// The cabinet's HAL built from a hardware profile shipped with the code: the resource
    /// "hal.&lt;profile&gt;.json" of this assembly (016_comtelbenocabinet/hal/), one entry per slot
    /// as {"class", "fallback", "parameters"}. A slot whose class cannot start gets its fallback
    /// class; only a slot with no working class is reported as failed.
    /// </summary>
    public class SimpleCabinetHAL : CabinetHAL
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(SimpleCabinetHAL));

        /// <summary>
        /// Entries that replace the profile's for this cabinet, by slot name.
        /// </summary>
        public class HALOverride
        {
            public Dictionary<string, HALInterfaceConfig> devices = new Dictionary<string, HALInterfaceConfig>();
        }

        public override List<string> initialize(IOEventManager eventManager, string profile, HALOverride halOverride)
        {
            JObject root;
            using (Stream stream = typeof(SimpleCabinetHAL).Assembly.GetManifestResourceStream("hal." + profile + ".json"))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("NO HARDWARE PROFILE " + profile);
                }
                root = JObject.Parse(new StreamReader(stream).ReadToEnd());
            }

            if (halOverride?.devices != null)
            {
                foreach (var device in halOverride.devices)
                {
                    root[device.Key] = JObject.FromObject(device.Value);
                }
            }

            List<string> failed = loadHalFromJSON(eventManager, root);

            JObject fallbacks = new JObject();
            foreach (string name in failed)
            {
                JToken fallback = root[name]?["fallback"];
                if (fallback != null && fallback.Type == JTokenType.String)
                {
                    logger.error($"[HAL          ] {name} falls back to {fallback}");
                    fallbacks[name] = new JObject { ["class"] = fallback, ["parameters"] = root[name]["parameters"] ?? new JObject() };
                }
            }
            List<string> fallbacksFailed = loadHalFromJSON(eventManager, fallbacks);

            PersistedInNVRAMandRegistry.storage = storage;
            return failed.Where(name => fallbacks[name] == null || fallbacksFailed.Contains(name)).ToList();
        }
    }
}
