using System;
using System.Collections.Generic;
using Five;

namespace Water
{
	/// <summary>
	/// The limited-time events, one per seasonal pack. Their dates are the remote vars "start" and
	/// "finish" of the pack's collection, in seconds since 1970-01-01 UTC.
	/// </summary>
	public static class Events
	{
		public static readonly string[] ids = { "dracula", "frankenstein", "pumpkin", "gingerbread", "grinch", "rudolph", "santa", "snowman" };

		/// <summary>
		/// The events running now, found by Init.
		/// </summary>
		public static readonly List<string> running = new List<string>();

		public static void Init()
		{
			running.Clear();
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			foreach (string id in ids)
			{
				if (RemoteVars.Get<long>(id, "start") <= now && now < RemoteVars.Get<long>(id, "finish"))
				{
					running.Add(id);
				}
			}
		}
	}
}
