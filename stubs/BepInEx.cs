// Stand-in for the parts of the mod loader (BepInEx) that the plug-ins use: the plug-in attributes and
// base class, config files under Paths.ConfigPath, keyboard shortcuts and log sources. The loader
// itself is not here: a host adds each plug-in to a GameObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin(string GUID, string Name, string Version) : Attribute
	{
		public string GUID { get; } = GUID;
		public string Name { get; } = Name;
		public string Version { get; } = Version;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BepInIncompatibility(string IncompatibilityGUID) : Attribute
	{
		public string IncompatibilityGUID { get; } = IncompatibilityGUID;
	}

	public static class Paths
	{
		public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			Config = new ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
		}

		public ConfigFile Config { get; }
	}
}

namespace BepInEx.Configuration
{
	public class ConfigFile
	{
		private readonly string m_path;
		private readonly Dictionary<(string, string), string> m_written = new();
		private readonly List<(string Section, string Key, string Description, string Default, Func<string> Value)> m_entries = new();

		public ConfigFile(string path)
		{
			m_path = path;
			if (!File.Exists(path))
				return;
			string section = "";
			foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
			{
				int equals = line.IndexOf('=');
				if (line.StartsWith('[') && line.EndsWith(']'))
					section = line[1..^1];
				else if (!line.StartsWith('#') && equals > 0)
					m_written[(section, line[..equals].Trim())] = line[(equals + 1)..].Trim();
			}
		}

		// The value a user wrote in the file wins over the default; the file is written again with
		// every entry bound so far.
		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			T value = m_written.TryGetValue((section, key), out string text) ? Read<T>(text) : defaultValue;
			ConfigEntry<T> entry = new(this, value, defaultValue);
			// Binding the same section and key twice adds a second row here; BepInEx hands back
			// the entry already bound.
			m_entries.Add((section, key, description, defaultValue.ToString(), () => entry.Value.ToString()));
			Save();
			return entry;
		}

		private static T Read<T>(string text) => typeof(T) == typeof(KeyboardShortcut)
			? (T)(object)KeyboardShortcut.Deserialize(text)
			: (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);

		internal void Save()
		{
			StringBuilder b = new();
			foreach (var section in m_entries.GroupBy(e => e.Section))
			{
				b.AppendLine($"[{section.Key}]").AppendLine();
				foreach (var e in section)
					b.AppendLine($"## {e.Description}").AppendLine($"# Default value: {e.Default}").AppendLine($"{e.Key} = {e.Value()}").AppendLine();
			}
			Directory.CreateDirectory(Path.GetDirectoryName(m_path));
			File.WriteAllText(m_path, b.ToString());
		}
	}

	public class ConfigEntry<T>
	{
		private readonly ConfigFile m_file;
		private T m_value;

		internal ConfigEntry(ConfigFile file, T value, T defaultValue)
		{
			m_file = file;
			m_value = value;
			DefaultValue = defaultValue;
		}

		public event EventHandler SettingChanged;

		public T DefaultValue { get; }

		// Setting a new value saves the file and tells the listeners.
		public T Value
		{
			get => m_value;
			set
			{
				if (Equals(m_value, value))
					return;
				m_value = value;
				m_file.Save();
				SettingChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public struct KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
	{
		public KeyCode MainKey { get; } = mainKey;
		public IEnumerable<KeyCode> Modifiers { get; } = modifiers;

		// Written as the main key, then its modifiers: "F8 + LeftControl".
		public override string ToString() => string.Join(" + ", Modifiers.Prepend(MainKey));

		public static KeyboardShortcut Deserialize(string text)
		{
			// An unknown key name throws here; BepInEx logs an error and returns
			// KeyboardShortcut.Empty instead.
			KeyCode[] keys = text.Split('+').Select(k => Enum.Parse<KeyCode>(k.Trim())).ToArray();
			return new KeyboardShortcut(keys[0], keys[1..]);
		}
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource(string sourceName)
	{
		public string SourceName { get; } = sourceName;

		public void LogInfo(object data) => Log("Info", data);
		public void LogWarning(object data) => Log("Warning", data);
		public void LogError(object data) => Log("Error", data);

		private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
	}

	public static class Logger
	{
		public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
	}
}
