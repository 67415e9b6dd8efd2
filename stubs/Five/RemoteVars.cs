// Stand-in for the maker's framework (Five): remote configuration values by collection and key.
// No remote config service is reachable here, so the values are the ones the game adds.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Five
{
	public static class RemoteVars
	{
		static readonly Dictionary<(string, string), object> values = new Dictionary<(string, string), object>();

		public static void Add(string collection, string key, object value) => values[(collection, key)] = value;

		/// <summary>The value converted to T; default(T) when unknown.</summary>
		public static T Get<T>(string collection, string key)
		{
			if (!values.TryGetValue((collection, key), out object value))
				return default;
			return value is T t ? t : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		internal static void Reset() => values.Clear();
	}
}
