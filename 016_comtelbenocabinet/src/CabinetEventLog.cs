using System.IO;
using UnityEngine;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Where the cabinet's event files live: one folder a play under gameRecallDirectory.
    /// </summary>
    public static class CabinetEventLog
    {
        public static readonly string gameRecallDirectory = Path.Combine(Application.persistentDataPath, "gamerecall");
    }
}
