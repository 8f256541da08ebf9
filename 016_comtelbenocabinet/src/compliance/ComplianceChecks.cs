using System;
using System.IO;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.log;
using com.telbeno.common.log;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.compliance
{
    /// <summary>
    /// The start-up checks that lock the cabinet: the install folder against the manifest the
    /// build writes into it (checksum.txt, made by HashUtils.createChecksumFile), and the secure
    /// storage. A failed check leaves the cabinet in CABINET_INVALID_STATE.
    /// </summary>
    public static class ComplianceChecks
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(ComplianceChecks));

        public const string CHECKSUM_FILE = "checksum.txt";

        /// <summary>
        /// The install folder: the folder the program runs from.
        /// </summary>
        public static readonly string applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;

        public static void performeChecksumCheck(Action<HashUtils.ChecksumResult> onPass, Action<HashUtils.ChecksumResult> onFail)
        {
            performeChecksumCheck(applicationDirectory, onPass, onFail);
        }

        /// <summary>
        /// Checks every file of the folder against the manifest in it, on a background thread;
        /// onPass or onFail gets the result there.
        /// </summary>
        public static void performeChecksumCheck(string directory, Action<HashUtils.ChecksumResult> onPass, Action<HashUtils.ChecksumResult> onFail)
        {
            HashUtils.performeChecksumCheck(Path.Combine(directory, CHECKSUM_FILE), directory, onPass, onFail);
        }

        public static void goToInvalidChecksumState(string expectedChecksum, string fileChecksum)
        {
            logger.ERROR(LogCategory.CHECKSUM, "INVALID CHECKSUM: expected ", expectedChecksum, " found ", fileChecksum);
            Cabinet.ramManager.auditLogInvalidChecksum(new InvalidChecksumError(expectedChecksum, fileChecksum));
            Cabinet.gameEvents.dispatch(GameEventType.GAME_INVALID_STATE, "INVALID CHECKSUM");
            Cabinet.FSM.Go(CabinetState.CABINET_INVALID_STATE);
        }

        /// <summary>
        /// origin says which check found it, screenMessage is what the screen shows.
        /// </summary>
        public static void markSecureStorageAsCorrupted(string origin, string screenMessage)
        {
            SecureStorageError error = new SecureStorageError(origin + ": " + screenMessage);
            logger.ERROR(LogCategory.STORAGE, "SECURE STORAGE CORRUPTED at ", error.timestamp, ": ", error.description);
            goToSecureStorageCorruptedState(screenMessage);
        }

        public static void goToSecureStorageCorruptedState(string screenMessage)
        {
            Cabinet.gameEvents.dispatch(GameEventType.GAME_SHOW_CORRUPTED_MESSAGE, screenMessage);
            Cabinet.FSM.Go(CabinetState.CABINET_INVALID_STATE);
        }
    }
}
