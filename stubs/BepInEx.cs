// Stand-in for the BepInEx plug-in loader: the plug-in attributes, BaseUnityPlugin and its
// config file (BepInEx/config/<GUID>.cfg under the working folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        /// <summary>
        /// Both arguments are ignored here; BepInEx keeps them as DependencyGUID and Flags and
        /// checks that a hard dependency is loaded.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            string guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"), true);
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public ConfigDescription(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public abstract class ConfigEntryBase
    {
        internal string section, key, description;
        internal abstract string Text { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Setting Value here neither saves nor raises an event; in BepInEx the setter raises
        /// SettingChanged and saves the file when SaveOnConfigSet is on.
        /// </summary>
        public T Value { get; set; }
        internal override string Text => ConfigFile.Write(Value);
    }

    /// <summary>
    /// Sections of "Key = value" lines; a value stored by a user is read back on the next start.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string, string), string> stored = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = Path.GetFullPath(configPath);
            if (!File.Exists(path))
            {
                return;
            }
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    stored[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                }
            }
        }

        public string ConfigFilePath => path;

        /// <summary>
        /// Binding the same section and key twice makes a second entry here, where BepInEx returns
        /// the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var entry = new ConfigEntry<T> { section = section, key = key, description = configDescription?.Description, Value = defaultValue };
            if (stored.TryGetValue((section, key), out string text))
            {
                try
                {
                    entry.Value = (T)Read(text, typeof(T));
                }
                catch (FormatException)
                {
                }
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string>();
            foreach (ConfigEntryBase entry in entries)
            {
                // A section header is written for every entry, where BepInEx writes one header per
                // section with that section's entries grouped under it.
                lines.Add($"[{entry.section}]");
                lines.Add("");
                if (!string.IsNullOrEmpty(entry.description))
                {
                    lines.Add("## " + entry.description);
                }
                lines.Add($"{entry.key} = {entry.Text}");
                lines.Add("");
            }
            File.WriteAllLines(path, lines);
        }

        internal static string Write(object value)
        {
            if (value is Vector3 v)
            {
                return string.Join(", ", new[] { v.x, v.y, v.z }.Select(f => f.ToString(CultureInfo.InvariantCulture)));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture).ToLowerInvariant();
        }

        private static object Read(string text, Type type)
        {
            if (type == typeof(Vector3))
            {
                float[] parts = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(parts[0], parts[1], parts[2]);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
