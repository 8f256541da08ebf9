using System.Collections.Generic;
using System.Linq;
using com.telbeno.common.meters;
using com.telbeno.common.storage;
using Newtonsoft.Json;

namespace com.telbeno.cabinet.log
{
    /// <summary>
    /// The play audit log: the last MAX_PLAYS game recall records, kept as a ring in secure
    /// storage so they survive a restart.
    /// </summary>
    public class AuditLog
    {
        public const string PATH = "AUDITLOG";
        public const int MAX_PLAYS = 100;

        private IStorage storage;

        public void initialize(IStorage storage)
        {
            this.storage = storage;
        }

        public void auditLogPlay(GameRecallLog log)
        {
            storage.setCircular(PATH, SecureStorageKey.AUDITLOG_PLAYS, JsonConvert.SerializeObject(log), MAX_PLAYS);
        }

        /// <summary>
        /// The kept plays, the newest first.
        /// </summary>
        public List<GameRecallLog> listPlayLogs()
        {
            return storage.getAllCircular(PATH, SecureStorageKey.AUDITLOG_PLAYS, MAX_PLAYS)
                .Reverse()
                .Select(JsonConvert.DeserializeObject<GameRecallLog>)
                .ToList();
        }
    }
}
