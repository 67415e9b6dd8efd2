// Stand-in for the maker's analytics tracker (Albeza.Tracker, also named Hcg.Tracker): it merges an
// event's payloads, lets the game add to them through its events, and keeps what it logged.
using System;
using System.Collections.Generic;
using Five;

namespace Albeza
{
	public class Tracker : Singleton<Tracker>
	{
		public static event Action<string, Dictionary<string, object>> onEventLogged;
		public static event Action<Dictionary<string, string>> onUserPropertiesUpdated;
		public static event Action<Dictionary<string, object>> onPayloadBasicCreated;
		public static event Action<Dictionary<string, object>> onPayloadIAPCreated;

		public readonly List<(string id, Dictionary<string, object> payload)> events = new List<(string, Dictionary<string, object>)>();
		public readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();

		public static bool IsReady => IsInstantiated && SecurePrefs.IsInitialized;

		public void Log(string eventId, params Dictionary<string, object>[] payloads)
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			foreach (Dictionary<string, object> part in payloads)
				foreach (KeyValuePair<string, object> pair in part)
					payload[pair.Key] = pair.Value;
			events.Add((eventId, payload));
			onEventLogged?.Invoke(eventId, payload);
		}

		public void UpdateUserProperties() => onUserPropertiesUpdated?.Invoke(userProperties);

		public static Dictionary<string, object> PayloadBasic()
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			onPayloadBasicCreated?.Invoke(payload);
			return payload;
		}

		public static Dictionary<string, object> PayloadIAP(string iapID)
		{
			Dictionary<string, object> payload = new Dictionary<string, object> { { "iapID", iapID } };
			onPayloadIAPCreated?.Invoke(payload);
			return payload;
		}

		/// <summary>Counts one more of this kind and returns the count.</summary>
		public static long AddOrder(string key) => SecurePrefs.AddLong("tracker_order_" + key);

		/// <summary>Rounded to two decimals.</summary>
		public static double Decimal(double value) => Math.Round(value, 2);

		internal static void Reset()
		{
			onEventLogged = null;
			onUserPropertiesUpdated = null;
			onPayloadBasicCreated = null;
			onPayloadIAPCreated = null;
		}
	}
}
