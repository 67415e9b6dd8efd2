// Stand-in for the maker's framework (Five): its typed key/value store of the player's progress.
// It is kept in a file in the persistent data path, loaded at start-up and written by SaveProgress.
// No encryption here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Five
{
	public static class SecurePrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		public static bool IsInitialized { get; private set; }

		/// <summary>Reads the store from its file (empty when there is none).</summary>
		public static void Load(string path)
		{
			file = path;
			values.Clear();
			if (File.Exists(path))
				Deserialize(File.ReadAllBytes(path));
			IsInitialized = true;
		}

		public static void Save()
		{
			if (file == null)
				return;
			File.WriteAllBytes(file, Serialize());
		}

		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);

		public static long GetLong(string key) => Get<long>(key);
		public static int GetInt(string key) => Get<int>(key);
		public static float GetFloat(string key) => Get<float>(key);
		public static bool GetBool(string key) => Get<bool>(key);
		public static string GetString(string key) => values.TryGetValue(key, out object v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : string.Empty;

		public static void SetLong(string key, long value) => values[key] = value;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetBool(string key, bool value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value;

		/// <summary>Adds to the stored number (0 when unset) and returns the new value.</summary>
		public static long AddLong(string key, long by = 1)
		{
			SetLong(key, GetLong(key) + by);
			return GetLong(key);
		}

		public static int AddInt(string key, int by = 1)
		{
			SetInt(key, GetInt(key) + by);
			return GetInt(key);
		}

		public static float AddFloat(string key, float by = 1)
		{
			SetFloat(key, GetFloat(key) + by);
			return GetFloat(key);
		}

		/// <summary>Every key with its type and value, as JSON bytes.</summary>
		public static byte[] Serialize()
		{
			Dictionary<string, string[]> data = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> pair in values)
				data[pair.Key] = new[] { pair.Value.GetType().Name, Convert.ToString(pair.Value, CultureInfo.InvariantCulture) };
			return JsonSerializer.SerializeToUtf8Bytes(data);
		}

		/// <summary>Replaces everything with what Serialize wrote.</summary>
		public static void Deserialize(byte[] bytes)
		{
			Dictionary<string, string[]> data = JsonSerializer.Deserialize<Dictionary<string, string[]>>(bytes);
			values.Clear();
			foreach (KeyValuePair<string, string[]> pair in data)
				values[pair.Key] = Convert.ChangeType(pair.Value[1], Type.GetType("System." + pair.Value[0]), CultureInfo.InvariantCulture);
		}

		static T Get<T>(string key)
		{
			return values.TryGetValue(key, out object v) ? (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture) : default;
		}

		internal static void Reset()
		{
			values.Clear();
			file = null;
			IsInitialized = false;
		}
	}
}
