using System.Collections.Generic;
using System.Globalization;
using com.telbeno.common.utils;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace com.telbeno.cabinet.io.Persistence
{
    public static class PersistedInRegistry
    {
        /// <summary>
        /// Held while a value's key is open. Mono's registry shares one handle among all open
        /// RegistryKey objects of a path, and disposing one marks the others deleted (SetValue
        /// throws, GetValue gives null), so no thread (e.g. a sender reading the serial) may
        /// dispose a key another thread is using.
        /// </summary>
        public static readonly object keyLock = new object();
    }

    /// <summary>
    /// A named value in a registry key, read on every get and written on every set. Until it is
    /// first set, get returns the default. The key is the game terminal's (SOFTWARE\TelbeNo\Game
    /// Terminal); subclasses name others.
    /// </summary>
    public abstract class PersistedInRegistryValue<T>
    {
        protected readonly string name;
        protected readonly T defaultValue;

        protected PersistedInRegistryValue(string name, T defaultValue)
        {
            this.name = name;
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// Opens the key, creating it when missing. The caller disposes it.
        /// </summary>
        protected virtual RegistryKey openKey()
        {
            return RegistryKey.OpenBaseKey(RegistryUtils.getBaseKey(), RegistryView.Registry64)
                .CreateSubKey(RegistryUtils.subKeyPilotName() + "\\Game Terminal", true);
        }

        protected virtual string toText(T value) => JsonConvert.SerializeObject(value);

        protected virtual T fromText(string text) => JsonConvert.DeserializeObject<T>(text);

        public virtual T Value
        {
            get
            {
                lock (PersistedInRegistry.keyLock)
                using (RegistryKey key = openKey())
                {
                    object text = key.GetValue(name);
                    return text == null ? defaultValue : fromText(text.ToString());
                }
            }
            set
            {
                lock (PersistedInRegistry.keyLock)
                using (RegistryKey key = openKey())
                {
                    string text = toText(value);
                    // The registry holds no null: a null value is removed, so get gives the default.
                    if (text == null)
                    {
                        key.DeleteValue(name, false);
                    }
                    else
                    {
                        key.SetValue(name, text);
                    }
                }
            }
        }
    }

    public class PersistedInRegistryString : PersistedInRegistryValue<string>
    {
        public PersistedInRegistryString(string name, string defaultValue = null) : base(name, defaultValue)
        {
        }

        protected override string toText(string value) => value;

        protected override string fromText(string text) => text;
    }

    public class PersistedInRegistryBool : PersistedInRegistryValue<bool>
    {
        public PersistedInRegistryBool(string name, bool defaultValue = false) : base(name, defaultValue)
        {
        }

        protected override string toText(bool value) => value.ToString();

        protected override bool fromText(string text) => text == "1" || (text != "0" && bool.Parse(text));
    }

    public class PersistedInRegistryInteger : PersistedInRegistryValue<int>
    {
        public PersistedInRegistryInteger(string name, int defaultValue = 0) : base(name, defaultValue)
        {
        }

        protected override string toText(int value) => value.ToString(CultureInfo.InvariantCulture);

        protected override int fromText(string text) => int.Parse(text, CultureInfo.InvariantCulture);
    }

    public class PersistedInRegistryFloat : PersistedInRegistryValue<float>
    {
        public PersistedInRegistryFloat(string name, float defaultValue) : base(name, defaultValue)
        {
        }

        protected override string toText(float value) => value.ToString("R", CultureInfo.InvariantCulture);

        protected override float fromText(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The list is kept as JSON; until it is set, get gives a new empty list.
    /// </summary>
    public class PersistedInRegistryList<T> : PersistedInRegistryValue<List<T>>
    {
        public PersistedInRegistryList(string name) : base(name, null)
        {
        }

        public override List<T> Value
        {
            get => base.Value ?? new List<T>();
            set => base.Value = value;
        }
    }
}
