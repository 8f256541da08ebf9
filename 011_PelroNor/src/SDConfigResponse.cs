/*
 * Models a Site Director configuration reply: a wrapper holding a config with a device name, a
 * name and key/value properties, plus lookups over those properties. getProperty searches keys
 * without regard to case. getURI and getSSL build on it to turn per-type host, port and SSL
 * properties into a URI or a flag.
 */
using System;
using System.IO.Compression;
using System.ServiceProcess;
using System.Diagnostics;

using Newtonsoft.Json;
using Microsoft.Win32;

using log4net;
using log4net.Layout;
using log4net.Appender;

using static System.Diagnostics.Debugger;
using static Pilot.Utilities.LogUtility;
using static Pilot.Utilities.Hardware;
using Pilot.Utilities;


namespace PelroNor
{
    public class SDConfigResponse
    {
        public SDConfig config { get; set; }
    }

    public class SDConfig
    {
        public string devicename { get; set; }
        public string name { get; set; }
        public SDProperties[] properties { get; set; }
        /// <summary>
        /// Returns the value of the first property whose key matches ignoring case, or an empty
        /// string if none matches; properties must not be null.
        /// </summary>
        public string getProperty(string key)
        {
            string result = "";
            key = key.ToLower();
            foreach (SDProperties prop in properties)
            {
                if (prop.key.ToLower() == key)
                {
                    result = prop.value;
                    break;
                }
            }
            return result;

        }

        public string getURI(string type)
        {
            string uri = "";
            string host = getProperty(string.Format("machine.{0}.host.name", type));
            string usessl = getProperty(string.Format("expand.{0}.useSSL", type));
            string port = "";
            string proto = "";
            if (usessl.ToLower() == "true")
            {
                proto = "https";
                port = getProperty(string.Format("expand.{0}.ssl.port", type));
            }
            else
            {
                proto = "http";
                port = getProperty(string.Format("expand.{0}.port", type));
            }
            uri = string.Format("{0}://{1}:{2}",proto,host,port);
            return uri;
        }

        /// <summary>
        /// Uses the same useSSL test as getURI, so the two always agree on the protocol.
        /// </summary>
        public bool getSSL(string type)
        {
            bool result = false;
            string usessl = getProperty(string.Format("expand.{0}.useSSL", type));
            if(usessl.ToLower() == "true")
            {
                result = true;
            }
            return result;
        }
    }

    public class SDProperties
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
