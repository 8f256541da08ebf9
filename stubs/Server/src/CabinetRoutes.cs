// Stands in for the servers the terminal's cabinet calls: manufacturer activation and key rotation, the distribution server's session, voucher, meter, log and status routes, and its long poll.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>
    /// The cabinet's routes and the session's state. Only a cabinet it was told of (serial and
    /// security key) activates; each rotate_key gives that cabinet a new key. The credit grows with
    /// each bill or voucher stacked and falls with each voucher printed; vouchers print with the
    /// next number; meters and logs posted are kept and listed under /standin/.
    /// </summary>
    public class CabinetRoutes
    {
        private readonly Server server;
        private readonly AgentRoutes agent;
        private readonly object sync = new object();
        /// <summary>Security key of each known cabinet, by serial number.</summary>
        private readonly Dictionary<string, string> keys = new Dictionary<string, string>();
        /// <summary>The serial each comm token was given to.</summary>
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly List<KeyValuePair<int, object>> pending = new List<KeyValuePair<int, object>>();
        private int nextNotificationId = 1;

        public int Credit;
        public long NextVoucher = 100000000001;
        public long NextJackpotVoucher = 900000000001;
        /// <summary>1 while the terminal is enabled by the server, 0 once disabled.</summary>
        public int Enabled = 1;
        /// <summary>Amount of each voucher printed or issued, by barcode.</summary>
        public readonly Dictionary<long, int> Vouchers = new Dictionary<long, int>();
        public readonly List<long> PaidVouchers = new List<long>();
        public readonly List<JToken> Meters = new List<JToken>();
        public readonly List<JToken> Logs = new List<JToken>();
        public readonly List<JToken> Statuses = new List<JToken>();
        public int PollWaitMilliseconds = 5000;

        public CabinetRoutes(Server server, AgentRoutes agent)
        {
            this.server = server;
            this.agent = agent;
            server.Route("/device/activate_5_0/", Activate);
            server.Route("/device/rotate_key/", RotateKey);
            server.Route("/session/cash_amount_1_0/", call => Session(call, 0));
            server.Route("/voucher/get_next_voucher/", call => Json(new { status = "ok", next_voucher = NextVoucher.ToString(), next_jackpot_voucher = NextJackpotVoucher.ToString() }));
            server.Route("/device/get_device_status/", call => Json(new { status = "ok", answer = new { enabled = Enabled, inHours = true, notOpeningToday = false } }));
            server.Route("/get_term_disable/", call => Json(new { status = "ok", answer = new[] { new { enabled = Enabled } } }));
            server.Route("/session/bill_inserted/", call => Json(new { status = "ok" }));
            server.Route("/session/bill_stacked/", call => Stacked(call, Amount(call, 1)));
            server.Route("/voucher/voucher_inserted/", VoucherInserted);
            server.Route("/voucher/voucher_stacked/", VoucherStacked);
            server.Route("/voucher/print_voucher/", PrintVoucher);
            server.Route("/meter/send_meters/", call => Keep(Meters, JToken.Parse(Form(call)["jsonInput"])));
            server.Route("/device/send_logs/", call => Keep(Logs, JToken.Parse(call.Body)));
            server.Route("/device/set_cabinet_status/", call => Keep(Statuses, JToken.Parse(Form(call)["jsonInput"])));
            server.Route("/device/help_request/", call => Json(new { status = "ok" }));
            server.Route("/async_poll", Poll);
            server.Route("/standin/cabinet/", Control);
        }

        /// <summary>Makes a cabinet known to the server with the security key it holds.</summary>
        public void AddCabinet(string serial, string securityKey)
        {
            lock (sync)
                keys[serial] = securityKey;
        }

        /// <summary>Queues a long-poll notification for the cabinet; returns its id.</summary>
        public int QueueNotification(string notification, string type = null, object body = null)
        {
            lock (sync)
            {
                int id = nextNotificationId++;
                // The cabinet reads the body as a string holding JSON.
                pending.Add(new KeyValuePair<int, object>(id, new { notification, type, body = body == null ? null : JsonConvert.SerializeObject(body) }));
                Monitor.PulseAll(sync);
                return id;
            }
        }

        /// <summary>Sets whether the server enables the terminal, and tells the cabinet.</summary>
        public void SetEnabled(bool enabled)
        {
            Enabled = enabled ? 1 : 0;
            QueueNotification("data-update", "DEVICE_ENABLED", new { enabled = Enabled });
        }

        private static Reply Json(object value)
        {
            return Reply.Json(value);
        }

        private Reply Keep(List<JToken> list, JToken value)
        {
            lock (sync)
                list.Add(value);
            return Json(new { status = "ok" });
        }

        /// <summary>The fields of a multipart form body, as the cabinet posts them.</summary>
        private static Dictionary<string, string> Form(Call call)
        {
            return Regex.Matches(call.Body, "name=\"([^\"]+)\";?\r\n\r\n(.*?)\r\n--", RegexOptions.Singleline)
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        }

        /// <summary>The path segment at index (after the route's prefix) as an amount.</summary>
        private static int Amount(Call call, int index)
        {
            return int.Parse(call.Rest.Split('/')[index]);
        }

        /// <summary>Activation path: deviceid/version/ip/security_key/serial_number.</summary>
        private Reply Activate(Call call)
        {
            string[] parts = call.Rest.Split('/');
            string serial = parts[4];
            lock (sync)
            {
                string key;
                if (!keys.TryGetValue(serial, out key) || key != parts[3])
                    return Reply.Error(401);
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = serial;
                return Json(new
                {
                    status = "ok",
                    device = new
                    {
                        device_id = parts[0] == "" ? serial : parts[0],
                        device_alias = serial,
                        session_token = token,
                        comm_token = token,
                        server = Server.Host + ":" + server.Port,
                        server_ssl = Server.SslHost + ":" + server.SslPort,
                        location_name = agent.LocationName,
                        location_address = "1 Loopback Road",
                        location_city = "Localhost",
                        location_state = "LH",
                        location_zip = "00000",
                        location_phone = "000000000",
                        organization_name = "Stand-in charity",
                        timezone = 0,
                        voucher_line1 = agent.LocationName
                    },
                    manufacturer_config = new object[0]
                });
            }
        }

        /// <summary>Gives the cabinet of the comm token a new security key.</summary>
        private Reply RotateKey(Call call)
        {
            string token = call.Rest.Split('/')[0];
            lock (sync)
            {
                string serial;
                if (!tokens.TryGetValue(token, out serial))
                    return Reply.Error(401);
                keys[serial] = Guid.NewGuid().ToString("N");
                return Json(new { security_key = keys[serial] });
            }
        }

        private Reply Session(Call call, int add)
        {
            lock (sync)
            {
                Credit += add;
                return Json(new { status = "ok", cash = Credit, token = "player-" + call.Rest.Split('/')[0] });
            }
        }

        /// <summary>bill_stacked path: comm_token/value/stacked/guid; a note not stacked adds nothing.</summary>
        private Reply Stacked(Call call, int amount)
        {
            return Session(call, call.Rest.Split('/')[2] == "1" ? amount : 0);
        }

        /// <summary>voucher_inserted path: comm_token/barcode/ip; only an unpaid voucher of this server is good.</summary>
        private Reply VoucherInserted(Call call)
        {
            long barcode = long.Parse(call.Rest.Split('/')[1]);
            lock (sync)
            {
                int amount;
                if (!Vouchers.TryGetValue(barcode, out amount) || PaidVouchers.Contains(barcode))
                    return Json(new { status = "error", message = "Voucher not valid.", error_description = "Voucher not valid." });
                return Json(new { status = "ok", answer = new[] { new { barcode, amount, status = "PRINTED" } } });
            }
        }

        /// <summary>voucher_stacked path: comm_token/barcode/stacked/ip.</summary>
        private Reply VoucherStacked(Call call)
        {
            string[] parts = call.Rest.Split('/');
            long barcode = long.Parse(parts[1]);
            lock (sync)
            {
                int amount = 0;
                if (parts[2] == "1" && Vouchers.TryGetValue(barcode, out amount))
                    PaidVouchers.Add(barcode);
                return Session(call, amount);
            }
        }

        /// <summary>The voucher printed for a cash-out: its amount leaves the credit.</summary>
        private Reply PrintVoucher(Call call)
        {
            JObject voucher = JObject.Parse(Form(call)["jsonInput"]);
            long barcode = (long)voucher["barcode"];
            int amount = (int)voucher["amount"];
            lock (sync)
            {
                Vouchers[barcode] = amount;
                NextVoucher = Math.Max(NextVoucher, barcode + 1);
                return Session(call, -amount);
            }
        }

        /// <summary>
        /// Drops the acknowledged notifications, then answers the pending ones, waiting up to
        /// PollWaitMilliseconds for one. A token this server did not give to a cabinet is the
        /// game agent's poll.
        /// </summary>
        private Reply Poll(Call call)
        {
            JObject body = JObject.Parse(call.Body);
            long[] acks = body["notificationsIdsToDelete"]?.ToObject<long[]>() ?? new long[0];
            bool cabinet;
            lock (sync)
                cabinet = tokens.ContainsKey((string)body["tokenKey"] ?? "");
            if (!cabinet)
                return agent.Poll(call);
            lock (sync)
            {
                pending.RemoveAll(n => acks.Contains(n.Key));
                if (pending.Count == 0)
                    Monitor.Wait(sync, PollWaitMilliseconds);
                if (pending.Count == 0)
                    return Json(new { status = "ok", message = "no-new-messages" });
                return Json(new { status = "ok", answer = pending.Select(n => new { id = n.Key, data = n.Value }).ToArray() });
            }
        }

        /// <summary>
        /// By hand: cabinet/SERIAL/KEY makes a cabinet known; credit, vouchers, meters and logs list
        /// the state; enable and disable set the terminal's state; notify/NAME[/TYPE] queues a
        /// notification.
        /// </summary>
        private Reply Control(Call call)
        {
            string[] parts = call.Rest.Split('/');
            switch (parts[0])
            {
                case "add":
                    AddCabinet(parts[1], parts[2]);
                    return Json(new { status = "ok" });
                case "enable":
                case "disable":
                    SetEnabled(parts[0] == "enable");
                    return Json(new { status = "ok" });
                case "notify":
                    return Json(new { status = "ok", id = QueueNotification(parts[1], parts.Length > 2 ? parts[2] : null) });
                case "credit":
                    return Json(new { credit = Credit });
                case "vouchers":
                    lock (sync)
                        return Json(Vouchers.Select(v => new { barcode = v.Key, amount = v.Value, paid = PaidVouchers.Contains(v.Key) }));
                case "meters":
                    lock (sync)
                        return Json(Meters);
                case "logs":
                    lock (sync)
                        return Json(Logs);
            }
            return Reply.Error(404);
        }
    }
}
