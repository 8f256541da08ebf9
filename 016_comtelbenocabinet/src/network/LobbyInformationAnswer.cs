/*
 * Models the lobby reply: the ordered game entries plus features, business day, form list and
 * timing settings, with a lookup of an entry by title. Each LobbyEntry keeps the raw icon, mode
 * and tag strings from the server. Two computed properties, left out of System.Text.Json output,
 * turn those strings into enum values on demand.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using com.telbeno.common.log;
using com.telbeno.common.network;
using logger = com.telbeno.common.log.Log.Logger;


namespace com.telbeno.cabinet.network {
    public class LobbyEntry
    {
        /// <summary>
        /// HOT has the same underlying value as POPULAR, so the two compare equal.
        /// </summary>
        public enum IconType
        {
            NEW,
            POPULAR,
            UPDATED,
            UPDATED_MW,
            UPDATED_MBW,
            UPDATED_CF,

            // The names the lobby (015) uses: new ones, and older spellings of the same value
            HOT = POPULAR,
        }
        
        /// <summary>
        /// iconMode only ever yields LOW, HIGH or BOTH; PIX and PULLTABS follow with values 3 and
        /// 4.
        /// </summary>
        public enum Mode
        {
            LOW,
            HIGH,
            BOTH,

            // The names the lobby (015) uses: new ones, and older spellings of the same value
            PIX,
            PULLTABS,
        }
        
        public string title;
        public int order;
        public string icon; // A icon of the entry in the list - null if no icon
        public string mode;
        public List<string> tags; // A tag of the entry in the list - null if no tag

        [JsonIgnore]
        public IconType? iconType 
        {
            // Checks the icon and the tags in a fixed priority order and returns the first match,
            // so icon null with tags ["UPDATED","NEW"] gives NEW. The EmAlta tag also means NEW.
            // Matching is exact and case-sensitive, null tags count as none, and no match returns
            // null.
            get
            {
                bool HasTag(string tagName) => tags != null && tags.Contains(tagName);
                
                if (icon == "NEW" || HasTag("NEW") || HasTag("EmAlta"))
                {
                    return IconType.NEW;
                }
                
                if (icon == "POPULAR" || HasTag("POPULAR"))
                {
                    return IconType.POPULAR;
                }

                if (icon == "UPDATED" || HasTag("UPDATED"))
                {
                    return IconType.UPDATED;
                }

                if (icon == "UPDATED_MW" || HasTag("UPDATED_MW"))
                {
                    return IconType.UPDATED_MW;
                }

                if (icon == "UPDATED_MBW" || HasTag("UPDATED_MBW"))
                {
                    return IconType.UPDATED_MBW;
                }

                if (icon == "UPDATED_CF" || HasTag("UPDATED_CF"))
                {
                    return IconType.UPDATED_CF;
                }
                
                return null;
            }
        }

        [JsonIgnore]
        public Mode? iconMode
        {
            // Maps only the exact strings LOW, HIGH and BOTH; any other mode, including null,
            // gives null.
            get
            {
                if (mode == "LOW")
                {
                    return Mode.LOW;
                }
                
                if (mode == "HIGH")
                {
                    return Mode.HIGH;
                }
                
                if (mode == "BOTH")
                {
                    return Mode.BOTH;
                }
                
                return null;
            }
        }
    }


    public class LobbyInformationAnswer : Response {
        public LobbyEntry[] lobby_ordering;
        public List<FeatureItem> features;
        public BusinessDay business_day;
        public List<string> forms;
        public string update_time;
        public int update_content_spread_window;
        public int activate_device_spread_window;

        /// <summary>
        /// Scans lobby_ordering in order and returns the first entry whose title matches exactly,
        /// or null if none does. lobby_ordering must be non-null.
        /// </summary>
        public LobbyEntry getGameByTitle(string title) {
            foreach (var entry in lobby_ordering) {
                if (entry.title == title) {
                    return entry;
                }
            }
            return null;
        }
    }

    public class FeatureItem {
        public string title;
    }
}
