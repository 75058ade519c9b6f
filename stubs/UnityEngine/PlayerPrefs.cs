// Stand-in for the Unity engine's PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath, read at first use, written by Save().
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs_;

		static string FilePath() { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }

		static Dictionary<string, object> Prefs()
		{
			if (prefs_ == null) {
				prefs_ = new Dictionary<string, object>();
				if (File.Exists(FilePath()))
					foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath())))
						prefs_[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
			}
			return prefs_;
		}

		public static bool HasKey(string key) { return Prefs().ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Prefs().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key)
		{
			object v;
			return Prefs().TryGetValue(key, out v) && v is string ? (string)v : "";
		}

		public static void SetInt(string key, int value) { Prefs()[key] = value; }
		public static void SetString(string key, string value) { Prefs()[key] = value; }

		public static void Save() { File.WriteAllText(FilePath(), JsonSerializer.Serialize(Prefs())); }
	}
}
