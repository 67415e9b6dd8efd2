// Stand-in for the game's subscription server (not rebuilt): it tells the day number and when the
// next day starts, from this machine's clock. WWW answers with it for its host name.
using System;

namespace UnityEngine
{
	static class SubscriptionServer
	{
		internal const string Host = "subscription-server.example";

		/// <summary>{"d": days since 1970-01-01 UTC, "r": seconds until the next UTC midnight}.</summary>
		internal static string Reply(string url)
		{
			DateTime now = DateTime.UtcNow;
			long day = (long)(now - DateTime.UnixEpoch).TotalDays;
			long seconds = (long)Math.Ceiling((now.Date.AddDays(1) - now).TotalSeconds);
			return "{\"d\":" + day + ",\"r\":" + seconds + "}";
		}
	}
}
