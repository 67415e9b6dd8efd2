// Stand-in for UnityEngine.WWW. There is no network here: a request is answered, a frame later, by
// the server stand-in registered for the url's host; an unknown host gives an error.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly Dictionary<string, Func<string, string>> servers = new Dictionary<string, Func<string, string>>();
		readonly string url;
		readonly int startFrame;
		bool answered;
		string reply;
		string failure;

		static WWW()
		{
			Reset();
		}

		public WWW(string url)
		{
			this.url = url;
			startFrame = Time.frameCount;
		}

		/// <summary>Host side: the stand-in that answers for a host name.</summary>
		public static void Serve(string host, Func<string, string> server) => servers[host] = server;

		internal static void Reset()
		{
			servers.Clear();
			Serve(SubscriptionServer.Host, SubscriptionServer.Reply);
		}

		public bool isDone
		{
			get
			{
				if (!answered && Time.frameCount > startFrame)
					Answer();
				return answered;
			}
		}

		/// <summary>Aborts the request: no answer is fetched after this.</summary>
		public void Dispose() => answered = true;

		public string error => isDone ? failure : null;
		public string text => isDone ? reply : null;

		void Answer()
		{
			answered = true;
			string host = new Uri(url).Host;
			if (!servers.TryGetValue(host, out Func<string, string> server))
			{
				failure = "Cannot resolve destination host";
				return;
			}
			try
			{
				reply = server(url);
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}
	}
}
