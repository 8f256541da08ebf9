using System.Globalization;
using com.telbeno.common.meters;
using com.telbeno.common.storage;

namespace com.telbeno.cabinet.io.Persistence
{
    /// <summary>
    /// The secure storage that values kept in both places are also written to. The cabinet's HAL
    /// sets it when it builds its storage; until then only the registry is written.
    /// </summary>
    public static class PersistedInNVRAMandRegistry
    {
        public const string STORAGE_PATH = "NVRAM";
        public static IStorage storage;
    }

    /// <summary>
    /// A value of the game terminal's registry key that every set also writes to secure storage at
    /// its address (see GlobalDefs). Reads come from the registry.
    /// </summary>
    public abstract class PersistedInNVRAMandRegistryValue<T> : PersistedInRegistryValue<T>
    {
        protected readonly SecureStorageKey address;

        protected PersistedInNVRAMandRegistryValue(string name, SecureStorageKey address, T defaultValue) : base(name, defaultValue)
        {
            this.address = address;
        }

        public override T Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                IStorage storage = PersistedInNVRAMandRegistry.storage;
                // A corrupted storage is left as it is, for the corruption lock.
                if (storage != null && !storage.isCorrupted())
                {
                    storage.set(PersistedInNVRAMandRegistry.STORAGE_PATH, address, value);
                }
            }
        }
    }

    public class PersistedInNVRAMandRegistryString : PersistedInNVRAMandRegistryValue<string>
    {
        public PersistedInNVRAMandRegistryString(string name, SecureStorageKey address) : base(name, address, null)
        {
        }

        protected override string toText(string value) => value;

        protected override string fromText(string text) => text;
    }

    public class PersistedInNVRAMandRegistryBool : PersistedInNVRAMandRegistryValue<bool>
    {
        private readonly object valueLock = new object();

        public PersistedInNVRAMandRegistryBool(string name, SecureStorageKey address) : base(name, address, false)
        {
        }

        /// <summary>
        /// Value, with reads and writes from several threads one at a time.
        /// </summary>
        public bool ThreadSafeValue
        {
            get
            {
                lock (valueLock)
                {
                    return Value;
                }
            }
            set
            {
                lock (valueLock)
                {
                    Value = value;
                }
            }
        }

        protected override string toText(bool value) => value.ToString();

        protected override bool fromText(string text) => text == "1" || (text != "0" && bool.Parse(text));
    }

    public class PersistedInNVRAMandRegistryLong : PersistedInNVRAMandRegistryValue<long>
    {
        public PersistedInNVRAMandRegistryLong(string name, SecureStorageKey address) : base(name, address, 0L)
        {
        }

        /// <summary>
        /// False when the value was never set or cannot be read as a number.
        /// </summary>
        public bool TryGetValue(out long value)
        {
            value = 0L;
            lock (PersistedInRegistry.keyLock)
            using (var key = openKey())
            {
                object text = key.GetValue(name);
                return text != null && long.TryParse(text.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            }
        }

        protected override string toText(long value) => value.ToString(CultureInfo.InvariantCulture);

        protected override long fromText(string text) => long.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// An object kept as JSON; null until it is set.
    /// </summary>
    public class PersistedInNVRAMandRegistryObject<T> : PersistedInNVRAMandRegistryValue<T>
    {
        public PersistedInNVRAMandRegistryObject(string name, SecureStorageKey address) : base(name, address, default(T))
        {
        }
    }
}
