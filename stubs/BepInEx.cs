// Stand-in for the mod loader (BepInEx): the plug-in base class, its attributes, its settings file
// and its log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The version argument is dropped here, whereas BepInEx keeps it as the plug-in's Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        // The loader starts a dependency first; the stand-in loads no other plug-in.
        public BepInDependency(string dependencyGuid, DependencyFlags flags)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    // Holds the values of one settings file: "[Section]" lines, then "Key = value" lines; "#" starts
    // a comment.
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> m_stored = new Dictionary<(string, string), string>();
        private readonly Dictionary<(string, string), object> m_entries = new Dictionary<(string, string), object>();

        public ConfigFile(string path)
        {
            if (!File.Exists(path)) { return; }
            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) { continue; }
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq > 0) { m_stored[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim(); }
            }
        }

        /// <summary>
        /// This stub only reads the file; BepInEx also writes bound entries and their defaults back
        /// to it.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            ConfigEntry<T> entry = new ConfigEntry<T>(configDescription?.AcceptableValues) { Value = defaultValue };
            if (m_stored.TryGetValue((section, key), out string stored))
            {
                entry.Value = (T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture);
            }
            m_entries[(section, key)] = entry;
            return entry;
        }

        // How an in-game settings manager reaches an entry to change it while the game runs.
        public bool TryGetEntry<T>(string section, string key, out ConfigEntry<T> entry)
        {
            entry = m_entries.TryGetValue((section, key), out object found) ? found as ConfigEntry<T> : null;
            return entry != null;
        }
    }

    public class ConfigEntry<T>
    {
        private readonly AcceptableValueBase m_acceptable;
        private T m_value;

        internal ConfigEntry(AcceptableValueBase acceptable)
        {
            m_acceptable = acceptable;
        }

        // A value outside the acceptable range is kept at its nearest end.
        public T Value
        {
            get => m_value;
            set => m_value = m_acceptable != null ? (T)m_acceptable.Clamp(value) : value;
        }
    }

    public class ConfigDescription
    {
        // The text and the tags are for an in-game settings manager, which the stand-in does not have.
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            AcceptableValues = acceptableValues;
        }

        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T m_min;
        private readonly T m_max;

        /// <summary>
        /// Any pair is accepted here, while BepInEx throws when minValue is not below maxValue.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            m_min = minValue;
            m_max = maxValue;
        }

        public override object Clamp(object value)
        {
            if (m_min.CompareTo(value) > 0) { return m_min; }
            return m_max.CompareTo(value) < 0 ? m_max : value;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string m_sourceName;

        public ManualLogSource(string sourceName)
        {
            m_sourceName = sourceName;
        }

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{m_sourceName}] {data}");
    }
}
