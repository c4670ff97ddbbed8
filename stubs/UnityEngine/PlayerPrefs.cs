// Stand-in for Unity's UnityEngine.PlayerPrefs: typed values (int, float, string) kept in a file in Player.DataFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;

		private static string FilePath
		{
			get { return Path.Combine(Player.DataFolder, "PlayerPrefs.txt"); }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							string value = Uri.UnescapeDataString(parts[2]);
							values[Uri.UnescapeDataString(parts[0])] = parts[1] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
								: parts[1] == "float" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
						}
				}
				return values;
			}
		}

		internal static void Unload()
		{
			values = null;
		}

		/// <summary>
		/// Only this call writes values to the file; Unity also writes its preferences to disk when
		/// the application quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Player.DataFolder);
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t"
				+ (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t"
				+ Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}
	}
}
