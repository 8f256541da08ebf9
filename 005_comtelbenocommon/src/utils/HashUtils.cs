/*
 * Builds and verifies a checksum manifest for a directory tree. generateChecksumList hashes every
 * file except checksum.txt with SHA-256 into relative-path|hex lines, then appends a CHECKSUM|
 * line holding the hash of all those lines joined. createChecksumFile writes that list to
 * checksum.txt. checkCheckSum regenerates the list and compares it line by line with a given
 * manifest. performeChecksumCheck runs that check on a background thread and reports through
 * onPass or onFail, and the static interruptChecksumFlag lets another thread end a running check
 * as passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace com.telbeno.common.utils
{
    public class HashUtils
    {
        private static readonly log.ILog logger = log.LoggerFactory.getLogger(typeof(HashUtils));

        /// <summary>
        /// success is set true only by a full match or by an interrupt. failList collects missing
        /// inputs and mismatching lines.
        /// </summary>
        public class ChecksumResult
        {
            public bool success = false;
            public string expectedGlobalChecksum = null;
            public string fileGlobalChecksum = null;
            public List<string> failList = new List<string>();
        }
        
        /// <summary>
        /// Read only during the comparison loop, not while files are hashed. checkCheckSum clears
        /// it when acting on it, so one set skips a single check.
        /// </summary>
        public static bool interruptChecksumFlag = false;
        
        public static string computeFileChecksum(string filename)
        {
            using (var sha256 = SHA256.Create())
            {
                using (var stream = File.OpenRead(filename))
                {
                    // Streams the file through SHA-256, so large files are not loaded whole.
                    return bytesToString(sha256.ComputeHash(stream));
                }
            }
        }

        public static string computeStringChecksum(string data)
        {
            using (var sha256 = SHA256.Create())
            {
                // ASCII encoding maps each non-ASCII character to '?' before hashing. Generation
                // and checking both go through here, so their results still agree.
                var bytes = Encoding.ASCII.GetBytes(data);
                var hash = sha256.ComputeHash(bytes);
                return bytesToString(hash);
            }
        }

        public static string bytesToString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            // Two lowercase hex digits per byte, for example 0x0A becomes 0a, so a SHA-256 hash
            // yields 64 characters.
            foreach (byte b in bytes)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }     
        
        public static void performeChecksumCheck(string checksumfile, string directory, Action<ChecksumResult> onPass, Action<ChecksumResult> onFail)
        {
            var t = new Thread(() =>
            {
                logger.info("[CHECKSUM     ] Performing checksum tests");
                var result = checkCheckSum(checksumfile, directory);
                // onFail or onPass runs on this worker thread, not on the caller's thread.
                if (!result.success)
                {
                    foreach (var msg in result.failList)
                    {
                        logger.error("[CHECKSUM     ] Checksum failed: " + msg);
                    }
                    onFail?.Invoke(result);
                    return;
                }

                logger.info("[CHECKSUM     ] Checksums succeded");
                onPass?.Invoke(result);
            });
            t.IsBackground = true;
            t.Start();
        }
        
        public static ChecksumResult checkCheckSum(string checksumFilename, string appDirectory, Action<float, string> progressCallback = null)
        {
            ChecksumResult result = new ChecksumResult();

            // Missing inputs are recorded without returning early. The try below then throws, the
            // exception is logged, and result comes back with success false.
            if (!File.Exists(checksumFilename))
            {
                result.failList.Add($"{checksumFilename} not found!");
            }

            if (!Directory.Exists(appDirectory))
            {
                result.failList.Add($"{appDirectory} not found!");
            }
            try
            {
                var chlist = generateChecksumList(appDirectory, progressCallback).ToArray();
                // The last line of each list is the CHECKSUM| line, so field 1 after splitting on
                // '|' is the global hash.
                var generatedGlobalChecksum = chlist[chlist.Length -1].Split('|')[1];
                
                var expectedChecksums = File.ReadAllLines(checksumFilename);
                var expectedGlobalChecksum = expectedChecksums[expectedChecksums.Length - 1].Split('|')[1];


                // A count mismatch returns at once. No individual lines are reported, and both
                // global checksum fields stay null.
                if (chlist.Length != expectedChecksums.Length)
                {
                    result.failList.Add("Wrong number of files");
                    return result;
                }

                for (int i = 0; i < chlist.Length; i++)
                {
                    // An interrupt passes the check immediately, even if mismatches were already
                    // found.
                    if (interruptChecksumFlag)
                    {
                        interruptChecksumFlag = false;
                        logger.debug("[CHECKSUM     ] checksum test bypassed");
                        result.success = true;
                        return result;
                    }

                    
                    // Compares whole lines, path and hash together, at the same position. The
                    // check therefore depends on both lists having their files in the same order.
                    if (!chlist[i].Equals(expectedChecksums[i]))
                    {
                        result.failList.Add("FAIL|" + chlist[i] + " <=> " + expectedChecksums[i]);
                    }
                }
                
                result.expectedGlobalChecksum = expectedGlobalChecksum;
                result.fileGlobalChecksum = generatedGlobalChecksum;
                // Passes only when the global hash matches and no line mismatched.
                result.success = result.fileGlobalChecksum.Equals(result.expectedGlobalChecksum) && result.failList.Count == 0;
            }
            catch (Exception e)
            {
                // Any exception leaves success false, including a manifest with no lines.
                logger.error(e.Message);
                logger.error(e.StackTrace);
            }

            return result;
        }
        
        private static string[] getfilenamesForChecksum(string directory)
        {
            // A substring match on the full path, so any file whose path contains checksum.txt
            // anywhere is left out.
            return Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Where(x => !x.Contains("checksum.txt")).ToArray();
        }

        public static void createChecksumFile(string buildDirectory, Action<float, string> progressCallback)
        {
            string checksumFile = Path.Combine(buildDirectory, "checksum.txt");

            if (File.Exists(checksumFile))
            {
                File.Delete(checksumFile);
            }

            var generatedChecksums = generateChecksumList(buildDirectory, progressCallback);
            
            File.WriteAllLines(checksumFile, generatedChecksums.ToArray());
        }

        public static List<string> generateChecksumList(string buildDirectory, 
            Action<float, string> progressCallback)
        {
            int fileIndex = 0;
            var files = getfilenamesForChecksum(buildDirectory);

            List<string> checksumList = new List<string>();
            var sb = new StringBuilder();
            foreach (var filename in files)
            {
                var checksum = computeFileChecksum(filename);
                // Trimming a trailing separator makes the +1 below skip exactly one separator. For
                // example build/ with build/app/a.dll gives app/a.dll.
                buildDirectory = buildDirectory.TrimEnd('/');
                buildDirectory = buildDirectory.TrimEnd('\\');
                
                var filez = filename.Substring(buildDirectory.Length + 1);

                var line = filez + "|" + checksum;
                
                checksumList.Add(line);
                sb.AppendLine(line);

                if (progressCallback != null)
                {
                    // Reported before the index advances, so progress runs from 0 to (n-1)/n and
                    // never reaches 1. With 4 files it reports 0, 0.25, 0.5, 0.75.
                    progressCallback((float)fileIndex / (float)files.Length, filez);
                }

                fileIndex++;
            }
            
            // AppendLine adds Environment.NewLine after each line, so the global hash depends on
            // the platform's newline.
            var lastLine = computeStringChecksum(sb.ToString());
            checksumList.Add("CHECKSUM|" + lastLine);

            return checksumList;
            
        }
    }
}
