// Stand-in for the maker's cloud key-value store: the "cloud" is a file of its own in a folder that
// every device of the player reaches (folder; by default in the system's temp folder). SetBytes
// queues a value; Synchronize writes the queued values there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Albeza
{
	public static class CloudPrefs
	{
		static readonly Dictionary<string, byte[]> queued = new Dictionary<string, byte[]>();

		/// <summary>The account's cloud: one folder for every device, never a device's own data folder.</summary>
		public static string folder = Path.Combine(Path.GetTempPath(), "water-cloud");

		static string File => Path.Combine(folder, "cloud.json");

		public static byte[] GetBytes(string key) => Read().TryGetValue(key, out byte[] value) ? value : null;

		public static void SetBytes(string key, byte[] value) => queued[key] = value;

		public static bool Synchronize()
		{
			try
			{
				Dictionary<string, byte[]> cloud = Read();
				foreach (KeyValuePair<string, byte[]> pair in queued)
					cloud[pair.Key] = pair.Value;
				Directory.CreateDirectory(folder);
				System.IO.File.WriteAllBytes(File, JsonSerializer.SerializeToUtf8Bytes(cloud));
				queued.Clear();
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return false;
			}
		}

		static Dictionary<string, byte[]> Read()
		{
			return System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, byte[]>>(System.IO.File.ReadAllBytes(File)) : new Dictionary<string, byte[]>();
		}

		internal static void Reset() => queued.Clear();
	}
}
