using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.meters;
using com.telbeno.common.storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.telbeno.cabinet.storage
{
    /// <summary>
    /// Secure storage kept in one file of the run, so meters, sequences and logs survive a
    /// restart. Every write saves the whole file: the SHA-256 of the content on the first line,
    /// the content (JSON) on the second. A file whose content does not match its hash, or that
    /// cannot be read, is corrupted: isCorrupted() says so, reads give defaults and writes throw,
    /// so the file is never silently reset. Only clear() starts it anew.
    /// </summary>
    public class FileStorage : IStorage
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(FileStorage));

        public class FileStorageConfig
        {
            /// <summary>
            /// The file; a relative path is under Application.persistentDataPath.
            /// </summary>
            public string file = "securestorage.dat";
        }

        private class CircularList
        {
            public int index = -1;
            public List<string> items = new List<string>();
        }

        private class Content
        {
            public Dictionary<string, JToken> values = new Dictionary<string, JToken>();
            public Dictionary<string, CircularList> circular = new Dictionary<string, CircularList>();
        }

        private readonly object fileLock = new object();
        private string filePath;
        private Content content;
        private bool corrupted;

        public Type configClass => typeof(FileStorageConfig);

        public void initialize(IOEventManager eventManager, object config)
        {
            string file = ((FileStorageConfig)config).file;
            filePath = Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file);
        }

        /// <summary>
        /// Reads the file, or starts an empty one when there is none.
        /// </summary>
        public void open()
        {
            lock (fileLock)
            {
                content = new Content();
                corrupted = false;
                if (!File.Exists(filePath))
                {
                    save();
                    return;
                }

                try
                {
                    string[] lines = File.ReadAllText(filePath).Split(new[] { '\n' }, 2);
                    if (lines.Length == 2 && lines[0] == hash(lines[1]))
                    {
                        content = JsonConvert.DeserializeObject<Content>(lines[1]);
                        return;
                    }
                }
                catch (Exception e)
                {
                    logger.EXCEPTION(LogCategory.SECURESTORAGE, e);
                }

                logger.ERROR(LogCategory.SECURESTORAGE, "SECURE STORAGE CORRUPTED: ", filePath);
                content = new Content();
                corrupted = true;
            }
        }

        public bool isCorrupted()
        {
            return corrupted;
        }

        public void set<T>(string path, SecureStorageKey key, T value)
        {
            lock (fileLock)
            {
                checkWritable();
                content.values[address(path, key)] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                save();
            }
        }

        public T get<T>(string path, SecureStorageKey key)
        {
            lock (fileLock)
            {
                ensureOpen();
                return content.values.TryGetValue(address(path, key), out JToken value) ? value.ToObject<T>() : default(T);
            }
        }

        /// <summary>
        /// The names one level below path: list("GAME") gives the games, list("GAME/poker") their
        /// ids.
        /// </summary>
        public string[] list(string path)
        {
            lock (fileLock)
            {
                ensureOpen();
                string prefix = path + "/";
                return content.values.Keys.Concat(content.circular.Keys)
                    .Where(k => k.StartsWith(prefix))
                    .Select(k => k.Substring(prefix.Length).Split('/')[0])
                    .Distinct().ToArray();
            }
        }

        public long increment(string path, SecureStorageKey key, long increment)
        {
            lock (fileLock)
            {
                long value = get<long>(path, key) + increment;
                set(path, key, value);
                return value;
            }
        }

        /// <summary>
        /// Writes the next of limit slots, going back to the first after the last.
        /// </summary>
        public void setCircular(string path, SecureStorageKey key, string value, int limit)
        {
            lock (fileLock)
            {
                checkWritable();
                string name = address(path, key);
                if (!content.circular.TryGetValue(name, out CircularList list))
                {
                    list = content.circular[name] = new CircularList();
                }

                list.index = (list.index + 1) % limit;
                if (list.index < list.items.Count)
                {
                    list.items[list.index] = value;
                }
                else
                {
                    list.items.Add(value);
                }
                save();
            }
        }

        /// <summary>
        /// The slot of the last setCircular, or -1 when there was none.
        /// </summary>
        public int currentCircularIndex(string path, SecureStorageKey key)
        {
            lock (fileLock)
            {
                ensureOpen();
                return content.circular.TryGetValue(address(path, key), out CircularList list) ? list.index : -1;
            }
        }

        /// <summary>
        /// The values from the oldest to the last written.
        /// </summary>
        public string[] getAllCircular(string path, SecureStorageKey key, int limit)
        {
            lock (fileLock)
            {
                ensureOpen();
                if (!content.circular.TryGetValue(address(path, key), out CircularList list))
                {
                    return new string[0];
                }

                int count = list.items.Count;
                return Enumerable.Range(list.index + 1, count).Select(i => list.items[i % count]).ToArray();
            }
        }

        public int countCircular(string path, SecureStorageKey key, int limit)
        {
            lock (fileLock)
            {
                ensureOpen();
                return content.circular.TryGetValue(address(path, key), out CircularList list) ? Math.Min(list.items.Count, limit) : 0;
            }
        }

        public void clear<T>(string path, SecureStorageKey key)
        {
            lock (fileLock)
            {
                checkWritable();
                content.values.Remove(address(path, key));
                content.circular.Remove(address(path, key));
                save();
            }
        }

        /// <summary>
        /// Empties the storage, a corrupted one too.
        /// </summary>
        public void clear()
        {
            lock (fileLock)
            {
                content = new Content();
                corrupted = false;
                save();
            }
        }

        public void reset()
        {
        }

        public void dispose()
        {
        }

        private static string address(string path, SecureStorageKey key)
        {
            return path + "/" + key;
        }

        private void ensureOpen()
        {
            if (content == null)
            {
                open();
            }
        }

        private void checkWritable()
        {
            ensureOpen();
            if (corrupted)
            {
                throw new SecurityException("SECURE STORAGE CORRUPTED", filePath, true);
            }
        }

        private void save()
        {
            string json = JsonConvert.SerializeObject(content);
            string temporary = filePath + ".tmp";
            File.WriteAllText(temporary, hash(json) + "\n" + json);
            // The old file is swapped for the new one at once, so a stop mid-save leaves one whole.
            if (File.Exists(filePath))
            {
                File.Replace(temporary, filePath, null);
            }
            else
            {
                File.Move(temporary, filePath);
            }
        }

        private static string hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
