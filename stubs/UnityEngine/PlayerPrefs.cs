// Stand-in for Unity's PlayerPrefs: ints and strings kept in a JSON file, at the path in
// PLAYER_PREFS_FILE or else in the user's local application data. A null key is absent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYER_PREFS_FILE");
				return string.IsNullOrEmpty(path) ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StrategyGame", "playerprefs.json") : path;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				// Changing PLAYER_PREFS_FILE between calls reloads from the new file and drops any
				// unsaved values, which Unity's PlayerPrefs has no counterpart for.
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = new Dictionary<string, object>();
					if (File.Exists(loadedFrom))
						foreach (KeyValuePair<string, JsonElement> pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom)))
							values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? (object)pair.Value.GetInt32() : pair.Value.GetString();
				}
				return values;
			}
		}

		public static bool HasKey(string key)
		{
			return key != null && Values.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return HasKey(key) && Values[key] is int ? (int)Values[key] : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return HasKey(key) && Values[key] is string ? (string)Values[key] : defaultValue;
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
