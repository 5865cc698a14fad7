// Stand-in for the BepInEx mod loader, which these machines lack: only the members that the plug-in
// calls. ConfigFile is a small working replacement that reads and writes "KEY = value" under [section].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public string GUID { get; }
		public string Name { get; }
		public string Version { get; }

		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}
	}

	public class BaseUnityPlugin : MonoBehaviour
	{
		protected Logging.ManualLogSource Logger { get; } = new Logging.ManualLogSource();
	}

	public static class Paths
	{
		/// <summary>
		/// The loader's config folder, BepInEx/config under the game's folder (here the working directory).
		/// </summary>
		public static string ConfigPath
		{
			get { return Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config"); }
		}
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
	}
}

namespace BepInEx.Configuration
{
	public class ConfigEntry<T>
	{
		public T Value { get; set; }
	}

	public class ConfigFile
	{
		private readonly string path;
		private readonly Dictionary<string, string> stored = new Dictionary<string, string>();
		private readonly List<(string section, string key, Func<object> value)> entries = new List<(string, string, Func<object>)>();

		/// <summary>
		/// A backslash in the path is a folder separator, as on the game's Windows host.
		/// </summary>
		public ConfigFile(string configPath, bool saveOnInit)
		{
			path = configPath.Replace('\\', Path.DirectorySeparatorChar);
			if (File.Exists(path))
			{
				string section = "";
				foreach (string line in File.ReadAllLines(path))
				{
					string text = line.Trim();
					int equals = text.IndexOf('=');
					if (text.StartsWith("[") && text.EndsWith("]"))
					{
						section = text.Substring(1, text.Length - 2);
					}
					else if (equals > 0)
					{
						stored[section + "\n" + text.Substring(0, equals).Trim()] = text.Substring(equals + 1).Trim();
					}
				}
			}
			else if (saveOnInit)
			{
				Save();
			}
		}

		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
			if (stored.TryGetValue(section + "\n" + key, out string text))
			{
				entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			}
			entries.Add((section, key, () => entry.Value));
			Save();
			return entry;
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			List<string> lines = new List<string>();
			foreach (string section in entries.Select(e => e.section).Distinct())
			{
				lines.Add("[" + section + "]");
				foreach (var entry in entries.Where(e => e.section == section))
				{
					object value = entry.value();
					string text = Convert.ToString(value, CultureInfo.InvariantCulture);
					lines.Add(entry.key + " = " + (value is bool ? text.ToLowerInvariant() : text));
				}
				lines.Add("");
			}
			File.WriteAllLines(path, lines);
		}
	}
}
