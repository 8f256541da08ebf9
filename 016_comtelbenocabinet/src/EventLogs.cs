using System.Collections.Generic;
using System.Linq;
using com.telbeno.cabinet.log;
using com.telbeno.common.meters;
using Newtonsoft.Json;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// The event logs the operator menu lists (Cabinet.eventLogs): the last MAX_EVENTS of each
    /// type and the voucher audit, kept as rings in the secure storage; the plays come from the
    /// RAM manager's audit log.
    /// </summary>
    public class EventLogs
    {
        public const string PATH = "AUDITLOG";
        public const int MAX_EVENTS = 100;

        private static readonly Dictionary<EventLog.LogType, SecureStorageKey> typeKeys = new Dictionary<EventLog.LogType, SecureStorageKey>
        {
            { EventLog.LogType.SECURITY, SecureStorageKey.AUDITLOG_EVENTS_SECURITY },
            { EventLog.LogType.CASH, SecureStorageKey.AUDITLOG_EVENTS_CASH },
            { EventLog.LogType.BILL_VALIDATOR, SecureStorageKey.AUDITLOG_EVENTS_BILL_VALIDATOR },
            { EventLog.LogType.TICKET_PRINTER, SecureStorageKey.AUDITLOG_EVENTS_TICKET_PRINTER },
            { EventLog.LogType.VOUCHER, SecureStorageKey.AUDITLOG_EVENTS_VOUCHER },
            { EventLog.LogType.HARDWARE, SecureStorageKey.AUDITLOG_EVENTS_HARDWARE },
        };

        public void saveEventLog(EventLog log)
        {
            save(typeKeys[log.type], log);
        }

        public void saveVoucherAuditLog(EventLog log)
        {
            save(SecureStorageKey.AUDITLOG_VOUCHERS, log);
        }

        /// <summary>
        /// The logs of one type, newest first (oldest first when reverse), count of them after
        /// skipping skip.
        /// </summary>
        public EventLog[] getEventLogs(EventLog.LogType type, int count, int skip, bool reverse)
        {
            return getEventLogs(list(typeKeys[type]), count, skip, reverse);
        }

        /// <summary>
        /// A page of logs already listed: count of them after skipping skip, in the given order
        /// (turned round when reverse).
        /// </summary>
        public EventLog[] getEventLogs(EventLog[] logs, int count, int skip, bool reverse)
        {
            IEnumerable<EventLog> ordered = reverse ? logs.Reverse() : logs;
            return ordered.Skip(skip).Take(count).ToArray();
        }

        public int eventLogsCountForType(EventLog.LogType type)
        {
            return Cabinet.HAL.storage.countCircular(PATH, typeKeys[type], MAX_EVENTS);
        }

        /// <summary>
        /// The vouchers printed and taken in, newest first.
        /// </summary>
        public EventLog[] listVoucherAuditLogs()
        {
            return list(SecureStorageKey.AUDITLOG_VOUCHERS);
        }

        public int gameRecallLogCount()
        {
            return Cabinet.ramManager.listPlayLogs().Count;
        }

        /// <summary>
        /// The plays, newest first, count of them after skipping skip.
        /// </summary>
        public List<GameRecallLog> getGameRecallLogs(int count, int skip)
        {
            return Cabinet.ramManager.listPlayLogs().Skip(skip).Take(count).ToList();
        }

        /// <summary>
        /// Empties every event ring and the voucher audit.
        /// </summary>
        public void clear()
        {
            foreach (SecureStorageKey key in typeKeys.Values.Append(SecureStorageKey.AUDITLOG_VOUCHERS))
            {
                Cabinet.HAL.storage.clear<string>(PATH, key);
            }
        }

        private void save(SecureStorageKey key, EventLog log)
        {
            Cabinet.HAL.storage.setCircular(PATH, key, JsonConvert.SerializeObject(log), MAX_EVENTS);
        }

        private EventLog[] list(SecureStorageKey key)
        {
            return Cabinet.HAL.storage.getAllCircular(PATH, key, MAX_EVENTS)
                .Reverse()
                .Select(JsonConvert.DeserializeObject<EventLog>)
                .ToArray();
        }
    }
}
