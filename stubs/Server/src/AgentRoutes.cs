// Stands in for the servers the game agent calls: site director config, manufacturer activation, distribution server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>
    /// The game agent's routes and their state. Activation answers what ActivationStatus says;
    /// async_poll hands out the queued notifications until the agent acknowledges them.
    /// </summary>
    public class AgentRoutes
    {
        private readonly Server server;
        private readonly object sync = new object();
        private readonly List<KeyValuePair<int, JObject>> pending = new List<KeyValuePair<int, JObject>>();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private int nextId = 1;

        /// <summary>Site-director properties served in every cabinet's config, in order.</summary>
        public readonly List<KeyValuePair<string, string>> Properties;
        /// <summary>Config names (such as "cab-SERIAL") answered 404, as for a cabinet the site director does not know.</summary>
        public readonly HashSet<string> MissingConfigs = new HashSet<string>();
        /// <summary>"ok", "error" (with ActivationMessage), "upgrade" (with the offered versions), or an HTTP status code such as "401".</summary>
        public string ActivationStatus = "ok";
        public string ActivationMessage = "";
        public string OfferedVersion;
        public string OfferedAgentVersion;
        public string LocationName = "Stand-in site";
        /// <summary>Folder whose files are served under expand.version.url.</summary>
        public string PackagesDirectory = "packages";
        public int PollWaitMilliseconds = 5000;

        /// <summary>Each activation's path: deviceid/agent_version/version/ip/serial.</summary>
        public readonly List<string> Activations = new List<string>();
        public readonly List<int> AcknowledgedIds = new List<int>();
        public int KeepAlives;

        public AgentRoutes(Server server)
        {
            this.server = server;
            string http = server.Port.ToString();
            string https = server.SslPort.ToString();
            Properties = new List<KeyValuePair<string, string>>
            {
                Pair("machine.manufacturer.host.name", Server.Host),
                Pair("expand.manufacturer.useSSL", "false"),
                Pair("expand.manufacturer.port", http),
                Pair("expand.manufacturer.ssl.port", https),
                Pair("machine.maintenance.host.name", Server.Host),
                Pair("expand.maintenance.useSSL", "false"),
                Pair("expand.maintenance.port", http),
                Pair("expand.maintenance.ssl.port", https),
                Pair("expand.bundle.url", server.HttpAddress + "/bundles/"),
                Pair("bingo.enabled", "false"),
                Pair("expand.tournament.useSSL", "false"),
                Pair("tournament.enabled", "false"),
                Pair("pulltabs.singleTap.enabled", "true"),
                Pair("bingo.visibleOnLobby", "false"),
                Pair("expand.version.url", server.HttpAddress + "/versions/in"),
                Pair("expand.portal.url", server.HttpAddress),
                Pair("gameagent.package.name", "PelroNorRelease-%VERSION%.zip"),
                Pair("cabinet.package.name", "LTCabinetSimulator-%VERSION%.zip"),
                Pair("cabinet.app.name", "LTCabinetSimulator"),
                Pair("cabinet.app.dir", "LTCabinetSimulatorRelease"),
                Pair("cabinet.app.exe", "LTCabinetSimulator.exe"),
                Pair("cabinet.upgrade.restartOS", "false"),
                Pair("cabinet.app.writeStartBat", "true"),
                Pair("client.legacyprotocol.disabled", "true"),
            };
            server.Route("/config/", Config);
            server.Route("/device/activate_agent/", Activate);
            server.Route("/async_poll", Poll);
            server.Route("/ping/keep_alive", call => { Interlocked.Increment(ref KeepAlives); return Reply.Json(new { status = "ok" }); });
            server.Route("/versions/", Package);
            server.Route("/standin/notify/", call => Reply.Json(new { status = "ok", id = QueueNotification(call.Rest) }));
        }

        private static KeyValuePair<string, string> Pair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        public void SetProperty(string key, string value)
        {
            lock (sync)
            {
                Properties.RemoveAll(p => p.Key == key);
                Properties.Add(Pair(key, value));
            }
        }

        /// <summary>Queues a notification (such as "kill-app", or "data-update" with its type) for the next poll; returns its id.</summary>
        public int QueueNotification(string notification, string type = null)
        {
            lock (sync)
            {
                int id = nextId++;
                JObject data = new JObject { ["notification"] = notification };
                if (type != null)
                    data["type"] = type;
                pending.Add(new KeyValuePair<int, JObject>(id, data));
                Monitor.PulseAll(sync);
                return id;
            }
        }

        private Reply Config(Call call)
        {
            string name = call.Rest.Substring(0, Math.Max(0, call.Rest.Length - ".json".Length));
            lock (sync)
            {
                if (!call.Rest.EndsWith(".json") || MissingConfigs.Contains(name))
                    return Reply.Error(404);
                return Reply.Json(new
                {
                    config = new
                    {
                        devicename = name,
                        name = "StandIn",
                        properties = Properties.Select(p => new { key = p.Key, value = p.Value }).ToArray()
                    }
                });
            }
        }

        private Reply Activate(Call call)
        {
            string[] parts = call.Rest.Split('/');
            int code;
            lock (sync)
            {
                Activations.Add(call.Rest);
                if (int.TryParse(ActivationStatus, out code))
                    return Reply.Error(code);
                if (ActivationStatus == "error")
                    return Reply.Json(new { status = "error", message = ActivationMessage });
                if (ActivationStatus == "upgrade")
                    return Reply.Json(new { status = "upgrade", device = new { version = OfferedVersion, agent_version = OfferedAgentVersion } });
                string token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return Reply.Json(new
                {
                    status = "ok",
                    device = new
                    {
                        id_device = parts[0],
                        serial_number = parts[parts.Length - 1],
                        comm_token = token,
                        location_name = LocationName,
                        server_ssl = Server.SslHost + ":" + server.SslPort
                    }
                });
            }
        }

        /// <summary>
        /// Drops the acknowledged notifications, then answers the pending ones, waiting up to
        /// PollWaitMilliseconds for one to be queued. An unknown token gets error 2013.
        /// </summary>
        internal Reply Poll(Call call)
        {
            JObject body = JObject.Parse(call.Body);
            int[] acks = body["notificationsIdsToDelete"]?.ToObject<int[]>() ?? new int[0];
            lock (sync)
            {
                if (!tokens.Contains((string)body["tokenKey"]))
                    return Reply.Json(new { status = "error", code = 2013, message = "Invalid token" });
                AcknowledgedIds.AddRange(acks);
                pending.RemoveAll(n => acks.Contains(n.Key));
                if (pending.Count == 0)
                    Monitor.Wait(sync, PollWaitMilliseconds);
                return Reply.Json(new
                {
                    status = "ok",
                    answer = pending.Select(n => new { id = n.Key, data = n.Value }).ToArray()
                });
            }
        }

        private Reply Package(Call call)
        {
            string file = Path.Combine(PackagesDirectory, Path.GetFileName(call.Rest));
            return File.Exists(file) ? Reply.Bytes(File.ReadAllBytes(file)) : Reply.Error(404);
        }
    }
}
