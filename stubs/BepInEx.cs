// Stand-in for BepInEx, the mod loader that hosts this plugin inside Valheim: only the members the plugin calls.
// The real BepInEx can't be had here; this plays its part for the plugin's code, reading and writing a plain cfg file.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public string ProcessName { get; }

        public BepInProcess(string processName) => ProcessName = processName;
    }

    public static class Paths
    {
        /// <summary>
        /// Settable from outside here, which the tests use to redirect config files. BepInEx's own
        /// ConfigPath has no public setter.
        /// </summary>
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; }
        protected Configuration.ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new Logging.ManualLogSource(info.Name);
            Config = new Configuration.ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");

        public void LogDebug(object data) => Console.WriteLine($"[Debug  :{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        public string ConfigFilePath { get; }

        public ConfigFile(string configPath) => ConfigFilePath = configPath;

        // Reads "Key = Value" under [Section]; when absent, writes the entry with its default and returns that.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var lines = File.Exists(ConfigFilePath) ? File.ReadAllLines(ConfigFilePath) : new string[0];
            string current = null;
            foreach (var line in lines.Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2);
                else if (current == section && line.Contains('=') && line.Split('=')[0].Trim() == key)
                    return new ConfigEntry<T>(Parse<T>(line.Substring(line.IndexOf('=') + 1).Trim()));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.AppendAllLines(ConfigFilePath, new[] { $"[{section}]", $"# {description}", $"{key} = {defaultValue}", "" });
            return new ConfigEntry<T>(defaultValue);
        }

        private static T Parse<T>(string text)
        {
            if (typeof(T) == typeof(KeyboardShortcut))
                return (T)(object)new KeyboardShortcut(Enum.Parse<KeyCode>(text, true));
            return (T)Convert.ChangeType(text, typeof(T));
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here only stores it. BepInEx's entry also raises SettingChanged and, by
        /// default, saves the file.
        /// </summary>
        public T Value { get; set; }

        public ConfigEntry(T value) => Value = value;
    }

    /// <summary>
    /// Holds one key with no modifiers and parses only a bare key name, ignoring case. BepInEx's
    /// shortcut also takes modifier keys, joined by " + ".
    /// </summary>
    public struct KeyboardShortcut
    {
        public KeyCode MainKey { get; }

        public KeyboardShortcut(KeyCode mainKey) => MainKey = mainKey;

        public override string ToString() => MainKey.ToString();
    }
}
