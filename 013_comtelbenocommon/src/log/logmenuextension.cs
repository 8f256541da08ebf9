/*
 * Builds the path of a logs folder under Unity's persistent data path, using the platform's
 * directory separator.
 */
using System.IO;
using UnityEngine;

namespace com.telbeno.common.log
{
    public static class LogMenuExtension
    {
        private static string logdirectory()
        {
            return (Application.persistentDataPath + "/logs").Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
