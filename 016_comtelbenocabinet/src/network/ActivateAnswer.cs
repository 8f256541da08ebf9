/*
 * Carries the answer to a device activation: a Device record with identity, tokens, server
 * addresses, location details and messages, a nested LocationConfig, and a list of manufacturer
 * key/value settings. The only behavior is a lookup that returns the value stored for a given
 * manufacturer key, or a default when the key is absent.
 */
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public class ActivateAnswer : Response
    {
        public Device device;

        public class Device
        {
            public string device_id;
            public string device_alias;
            public string session_token;
            public string comm_token;
            public string server;
            public string server_ssl;
            public string location_name;
            public string location_id;
            public string organization_name;
            public string business_date;
            public long timezone;
            public string msg_system;
            public string msg_terms_of_service;
            public string msg_privacy_policy;
            public string msg_daily_title;
            public string msg_daily_body;
            public string distributor_pin_code;
            public LocationConfig location_config;
            public string agent_version;
            public string version;
            public string location_address;
            public string location_city;
            public string location_state;
            public string location_zip;
            public string location_phone;
            public string voucher_line1;
        }

        public class LocationConfig
        {
            public bool pos_drawer_enabled;
            public bool pos_bundle_server_enabled;
            public string[] pos_bundle_versions;
            public string app_group;
            public string pos_help_url;
        }
        
        /// <summary>
        /// Key/value settings searched by getManufacturerConfigValue; array order decides which
        /// entry wins when a key repeats.
        /// </summary>
        public ManufacturerConfigItem[] manufacturer_config;

        public class ManufacturerConfigItem
        {
            public string id;
            public string key;
            public string value;
            public string updateTimestamp;
        }

        /// <summary>
        /// Scans manufacturer_config in array order and returns the value of the first item whose
        /// key is equal (ordinal, case-sensitive string equality), so later duplicates are never
        /// seen. With items [{key:"a",value:"1"},{key:"a",value:"2"}], asking for "a" gives "1",
        /// and asking for "b" gives defaultValue, which is null unless the caller passes one.
        /// </summary>
        public string getManufacturerConfigValue(string key, string defaultValue = null)
        {
            foreach (var item in manufacturer_config)
            {
                if (item.key == key)
                    return item.value;
            }
            return defaultValue;
        }
    }
}
